/*
 * Drives the in-game HUD. It shows localized pause menu labels and the turn counter, and toggles
 * the pause menu on Cancel only while no other menu (resource panel, research menu or a village
 * panel) is open. Right click clears the local player's focus. The resource panel collects one
 * button per tile modification. Clicking a button asks the local player to confirm before the tile
 * handler buys that modification. Hiding the panel destroys all its buttons and forgets which
 * modifications were already listed.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using System;
using UnityEngine.SceneManagement;

public class GlobalUIHandler : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI turnInfo = null;
    public GameObject TurnButton;

    [SerializeField] TextMeshProUGUI PauseTitle = null;
    [SerializeField] TextMeshProUGUI PauseContinueLabel = null;
    [SerializeField] TextMeshProUGUI PauseSettingsLabel = null;
    [SerializeField] TextMeshProUGUI PauseQuitLabel = null;

    public GameObject pauseMenu = null;

    public GameObject RecourceUI = null;
    /// <summary>
    /// Records the modifications that already have a button, so the same one is not added twice
    /// while the panel is open.
    /// </summary>
    List<Tile> ButtonsInRecourceUI = new List<Tile>();

    private void Start()
    {
        PauseTitle.text = Localization.selected.Pause;
        PauseContinueLabel.text = Localization.selected.Continue;
        PauseSettingsLabel.text = Localization.selected.Settings;
        PauseQuitLabel.text = Localization.selected.Exit;
    }

    public bool IsMenuActive
    {
        get
        {
            // Checks the resource panel first, then the research menu, then every village's
            // General panel. The first open one makes this true.
            if (RecourceUI.activeSelf)
                return true;
            else if (GameManager.instance.player.IsReasearchMenuActive())
                return true;
            else
            {
                List<VillageController> villages = GameManager.instance.GetAllInteractables<VillageController>();
                foreach (VillageController village in villages)
                {
                    if (village.General.parent.gameObject.activeSelf)
                        return true;
                }
            }
            return false;
        }
    }

    private void Update()
    {
        // With another menu open, Cancel is ignored here, so Escape does not pop the pause menu
        // over it.
        if(Input.GetButtonDown("Cancel") && !IsMenuActive)
        {
            pauseMenu.SetActive(!pauseMenu.activeSelf);
        }

        if (Input.GetKeyDown(KeyCode.Mouse1))
            GameManager.instance.player.focus = null;
    }

    public void Continue()
    {
        pauseMenu.SetActive(!pauseMenu.activeSelf);
    }
    public void Settings()
    {
        // Loads build index 3 additively, so the settings scene opens on top of the running game
        // without unloading it.
        SceneManager.LoadScene(3, LoadSceneMode.Additive);
    }
    public void Exit()
    {
        Application.Quit();
    }


    public void PermissionToBuild(Tile tile, TileHandler tileHandler)
    {
        // The lambda defers the purchase: BuyTile runs only if the player accepts the
        // confirmation.
        GameManager.instance.player.OpenPermissionMenu("Build " + tile.name + " for " + tile.productionCost + " Production Coins?", () => tileHandler.BuyTile(tile));
    }
    
    public void ShowRecourceUI(TileHandler tileHandler, int modification)
    {
        Tile tile = tileHandler.tileInfo;
        if (ButtonsInRecourceUI.Contains(tile.modifications[modification]))
            return;

        // The last modification shown becomes the handler's toBuild, even though each button
        // passes its own modification to PermissionToBuild.
        tileHandler.toBuild = tile.modifications[modification];

        ButtonsInRecourceUI.Add(tile.modifications[modification]);
        GameObject newButton = Instantiate(GameManager.instance.ButtonPrefab, RecourceUI.transform.GetChild(0));
        newButton.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() => PermissionToBuild(tile.modifications[modification], tileHandler));
        newButton.transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite = tile.recourceIcon;
        RecourceUI.SetActive(true);
    }
    public void HideRecourceUI()
    {
        // Buttons are parented under the panel's first child, so only that container is cleared.
        // Clearing the list afterwards lets ShowRecourceUI add the same modifications again.
        foreach (Transform child in RecourceUI.transform.GetChild(0))
        {
            Destroy(child.gameObject);
        }
        ButtonsInRecourceUI.Clear();

        RecourceUI.SetActive(false);
    }

    public void SetTurnInfo(int current, int max) => turnInfo.text = $"{Localization.selected.Turn} {current}"; 
}

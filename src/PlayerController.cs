/*
 * Handles the local player's input and per-player state. Awake places one fog cloud on each map
 * tile, and a left click that hits a collider becomes either a move order or a new focus. It also
 * keeps the researched technologies, shows a yes/no dialog, and resets its units' moves at the
 * start of a turn. Every focus change, including the delayed one that SetFocus starts, goes
 * through the focus setter, which calls OnUnfocus on the old target before OnFocus on the new one.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// On the local player prefab: focus, clicks, fog, research and the permission dialog.
public class PlayerController : MonoBehaviour
{
    [HideInInspector] public PlayerManager manager;

    public Cloud cloudPrefab;
    /// <summary>
    /// Indexed [x, y] like map.tiles; NetworkUnit shows another player's model only where the cloud
    /// at its cell is inactive.
    /// </summary>
    public Cloud[,] clouds;

    [Header("Permission")]
    public GameObject PermissionMenu;
    public TextMeshProUGUI PermissionText;
    public Button PermissionYes;

    List<Technology> researched = new List<Technology>();
    Interacable _focus;

    public Interacable focus
    {
        get { return _focus; }
        set
        {
            // Setting the target that already has focus still unfocuses it and then focuses it
            // again.
            if (_focus != null)
                _focus.OnUnfocus();
            _focus = value;
            if (_focus != null)
                _focus.OnFocus();
        }
    }

    private void Awake()
    {
        // The map is built before the players are spawned.
        MapController map = GameManager.instance.map;
        clouds = new Cloud[map.size.x, map.size.y];
        for (int x = 0; x < map.size.x; x++)
        {
            for (int y = 0; y < map.size.y; y++)
            {
                clouds[x, y] = Instantiate(cloudPrefab, transform);
                clouds[x, y].transform.position = map.tiles[x, y].transform.position;
            }
        }
    }

    private void Update()
    {
        RaycastHit hit;
        // Acts only on the frame the left button goes down, and only when the ray hits something.
        if (!Input.GetMouseButtonDown(0) || !Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            return;

        // The hit collider is resolved to the TileHandler above it, and pos snaps the click to
        // that tile's grid cell, wherever on the tile the ray landed.
        TileHandler tile = hit.collider.GetComponentInParent<TileHandler>();
        Vector2Int pos = GameManager.instance.ToVector2Int(tile.transform.position);
        Vector3 target = GameManager.instance.ToVector3(pos);
        LocalUnit unit = focus as LocalUnit;
        VillageController village = tile.GetComponentInChildren<VillageController>();

        // Moving comes first: a focused LocalUnit that can reach the tile moves there, and the
        // server gets the unit's key and cell. Otherwise the click focuses a unit on the cell,
        // then a village owned by this player, then the tile itself.
        if (unit != null && unit.CanMoveTo(target))
        {
            unit.MoveTo(target);
            ClientSend.UnitMovement(unit._key, pos);
        }
        else if (GameManager.instance.GetUnit(pos) != null)
            focus = GameManager.instance.GetUnit(pos);
        else if (tile.villageOnTile && village.player == manager)
            focus = village;
        else
            focus = tile;
    }

    public void SetFocus(Interacable interactable, float delay)
    {
        StartCoroutine(_setFocus(interactable, delay));
    }

    IEnumerator _setFocus(Interacable interactable, float delay)
    {
        yield return new WaitForSeconds(delay);
        focus = interactable;
    }

    // Yes runs the action and closes; No is wired to close it.
    public void OpenPermissionMenu(string text, UnityAction action)
    {
        PermissionText.text = text;
        // Drops the listener from the previous call, so Yes runs only the latest action.
        PermissionYes.onClick.RemoveAllListeners();
        PermissionYes.onClick.AddListener(() =>
        {
            action();
            PermissionMenu.SetActive(false);
        });
        PermissionMenu.SetActive(true);
    }

    public bool IsReasearchMenuActive()
    {
        // True while the research menu of any village that GetAllInteractables returns is open,
        // whoever owns that village.
        foreach (VillageController village in GameManager.instance.GetAllInteractables<VillageController>())
        {
            ResearchMenu menu = village.GetComponentInChildren<ResearchMenu>();
            if (menu != null && menu.gameObject.activeInHierarchy)
                return true;
        }
        return false;
    }

    public void StartTurn()
    {
        foreach (Interacable interactable in manager.Interactables)
        {
            if (interactable is LocalUnit unit)
            {
                // Moves are zeroed before UpdateMoveablePos recomputes the reachable cells, so the
                // recomputation sees a fresh turn.
                unit.moves = 0;
                unit.UpdateMoveablePos();
            }
        }
    }

    public void Research(Technology tech, VillageController village)
    {
        // Marked first, so the refresh that paying triggers already sees it.
        researched.Add(tech);
        village.SubtractCost(tech.cost);
    }

    // No technology required counts as researched.
    public bool IsResearched(Technology tech)
    {
        return tech == null || researched.Contains(tech);
    }
}

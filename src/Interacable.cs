/*
 * Base class for anything a player can own and focus. On Awake it collects child canvases as its
 * UI and hides them, then subscribes to GameManager's turn event. It unsubscribes in OnDestroy.
 * Focus shows the UI and can move the camera target, and unfocus hides the UI and clears map
 * highlights. Awake uses GameManager.instance, so it must exist first.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Interacable : MonoBehaviour
{
    public bool hideUI = true;
    List<GameObject> ui = new List<GameObject>();

    public bool cameraTarget = false;

    [HideInInspector] public PlayerManager player;
    protected bool inFocus = false;

    private void Awake()
    {
        // Only direct children that carry a Canvas count as UI, and they start hidden.
        foreach (Transform child in transform)
        {
            if (child.GetComponent<Canvas>() != null)
                ui.Add(child.gameObject);
        }
        ShowUI(false);
        GameManager.instance.AddNextTurnCallback(this);
    }
    protected void ShowUI(bool b)
    {
        if (ui.Count > 0)
        {
            foreach (GameObject go in ui)
            {
                // Null entries are skipped, so canvases destroyed after Awake do not throw here.
                if (go != null)
                    go.SetActive(b);
            }
        }
    }

    public virtual void StartTurn() { }

    public virtual void OnFocus()
    {
        inFocus = true;
        if (cameraTarget)
            Camera.main.GetComponent<CameraHandler>().target = transform;
        ShowUI(true);
    }
    public virtual void OnUnfocus()
    {
        inFocus = false;
        if (ui.Count > 0)
            ShowUI(false);
        GameManager.instance.map.DeleteHighlights();
    }


    protected virtual void OnDestroy()
    {
        GameManager.instance.OnStartTurn -= StartTurn;
    }
}

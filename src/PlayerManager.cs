/*
 * Holds one player's lobby data and the list of interactables it owns. AddInteractable also sets
 * the interactable's owner to this player, while RemoveInteractable takes it off the list and
 * leaves that owner field unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

// Added to each player object by GameManager.SpawnPlayers.
public class PlayerManager : MonoBehaviour
{
    public int ID;
    public string username;
    public bool ready;
    public Color color;
    public bool isLocal;
    public PlayerController controller;
    public List<Interacable> Interactables = new List<Interacable>();

    private void Awake()
    {
        // Only the local player prefab has a PlayerController.
        controller = GetComponent<PlayerController>();
        // Decided by the prefab's components alone, in Awake, so it is known before any Start
        // runs.
        isLocal = controller != null;
        if (isLocal)
            controller.manager = this;
    }

    public void AddInteractable(Interacable interactable)
    {
        interactable.player = this;
        Interactables.Add(interactable);
    }

    public void RemoveInteractable(Interacable interactable)
    {
        Interactables.Remove(interactable);
    }
}

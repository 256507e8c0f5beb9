/*
 * Runs the multiplayer lobby screen as a singleton. JoinPlayer and DisconnectPlayer add and remove
 * one list item per player id, and the players dictionary maps each id to that item's
 * PlayerLobbyManager. The local player, found through Client.instance.myId, can roll a new colour
 * or toggle the ready state, and each change is sent to the server through ClientSend. Start
 * records the ready button's original colour and fills the labels from the selected language.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ServerLobbyManager : MonoBehaviour
{
    public static ServerLobbyManager instance;

    public Transform PlayerList;
    public GameObject PlayerLobbyItemPrefab;
    public GameObject ReadyButton;
    public TextMeshProUGUI NewColorLabel;
    public TextMeshProUGUI Title;

    [HideInInspector]
    public Color UnreadyColor;
    [Space]
    public Color ReadyColor = Color.cyan;
    public Dictionary<int, PlayerLobbyManager> players = new Dictionary<int, PlayerLobbyManager>();

    [Space(2)]
    public MapController MapPrefab;
    public int[,,] tiles;

    private void Awake()
    {
        // The first instance becomes the singleton. A later instance destroys only this component,
        // not its GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.Log("Instance already exists, destroying object!");
            Destroy(this);
        }
    }

    private void Start()
    {
        // The ready button's colour at start is saved as UnreadyColor.
        UnreadyColor = ReadyButton.GetComponent<Image>().color;

        Title.text = Localization.selected.MultiplayerLobby;
        NewColorLabel.text = Localization.selected.NewColor;
        ReadyButton.GetComponentInChildren<TextMeshProUGUI>().text = Localization.selected.Ready;
    }

    public void JoinPlayer(int _id, string _username)
    {
        GameObject playerobject = Instantiate(PlayerLobbyItemPrefab, PlayerList);
        playerobject.GetComponent<PlayerLobbyManager>().ID = _id;
        playerobject.GetComponent<PlayerLobbyManager>().Username = _username;
        // Dictionary.Add throws on an id that is already present, and by then the list item has
        // already been instantiated.
        players.Add(_id, playerobject.GetComponent<PlayerLobbyManager>());
    }

    public void DisconnectPlayer(int _id)
    {
        // The indexer throws KeyNotFoundException for an unknown id before anything is destroyed.
        GameObject obj = players[_id].gameObject;
        Destroy(obj);
        players.Remove(_id);
    }

    public void NewRandomColor()
    {
        PlayerLobbyManager player = players[Client.instance.myId];
        // Each channel is drawn uniformly from 0 to 1. Only the local player's entry changes, and
        // that new colour is what gets sent.
        player.Color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
        ClientSend.SendNewColor(player.Color);
    }

    public void ReadyButtonClicked()
    {
        PlayerLobbyManager player = players[Client.instance.myId];
        // Each click flips the state, so a second click makes the player unready again, and every
        // new state is sent.
        player.Ready = !player.Ready;
        ClientSend.SendReadyState(player.Ready);
    }


}

/*
 * Sets up and runs one match: a single scene-wide instance builds the map and pathfinder from the
 * lobby's tiles, gives each unit prefab an id and creates one player object per lobby player.
 * Units, villages and other interactables are spawned under their owner's transform and registered
 * with that owner's PlayerManager. Turn flow is event based: interactables subscribe to
 * OnStartTurn, and NextTurn fires it and then resets every player's ready flag. Lookup helpers
 * find interactables by type or grid position across all players, and ToVector2Int/ToVector3
 * convert between grid cells and world space on the y = 0 plane.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;


    [Header("Unit Prefabs")]
    [SerializeField] GameObject networkUnit = null;
    /// <summary>
    /// The list index of each prefab becomes its stats.typeId in Start, so SpawnUnit(int, int) can
    /// resolve a unit id sent over the network back to a prefab.
    /// </summary>
    [SerializeField] List<LocalUnit> prefabs = new List<LocalUnit>();
    public List<LocalUnit> unitPrefabs { get { return prefabs; } }

    [Header("Technologies")]
    [SerializeField] List<Technology> _technologies = new List<Technology>();
    public List<Technology> technologies { get { return _technologies; } }

    public PlayerController player { get; private set; }

    public MapController map;
    public GameObject LocalPlayerPrefab;
    public GameObject NetworkPlayerPrefab;

    public Pathfinder pathfinder;
    int currentTurn;
    public readonly int maxTurn = 30;

    /// <summary>
    /// Keyed by lobby player ID and filled by SpawnPlayers. Every search over interactables walks
    /// these values.
    /// </summary>
    public Dictionary<int, PlayerManager> players;

    [Header("UI/UX")]
    public GlobalUIHandler GlobalUI;

    public GameObject InfoSign;
    public GameObject TileFrame;
    public GameObject ButtonPrefab;
    public GameObject CoinPrefab;

    private void Awake()
    {
        // A second GameManager only logs a warning. The first one keeps the static reference.
        if (instance != null)
            Debug.LogWarning("More than one instance of GameManager found!");
        else
            instance = this;
    }

    private void Start()
    {
        currentTurn = 1;
        GlobalUI.SetTurnInfo(currentTurn, maxTurn);
        // The map must be built before the Pathfinder is created, because the pathfinder is
        // constructed from this map.
        map.Build(ServerLobbyManager.instance.tiles);
        pathfinder = new Pathfinder(map);

        //check if techs with identical names exists
        foreach (Technology tech in technologies)
        {
            string techName = tech.name;
            // Compares every ordered pair of technologies, so each pair with a shared name is
            // reported twice, once from each side.
            foreach (Technology t in technologies)
            {
                if (tech != t)
                    if (techName == t.name) //if it find the same name
                        Debug.LogWarning("There are more than one technology with the name " + techName + " assigned");
            }
        }

        //Give all unit prefabs an id.
        for (int i = 0; i < unitPrefabs.Count; i++)
        {
            // Ids follow list order. Reordering the prefab list changes which id means which unit
            // type.
            unitPrefabs[i].stats.typeId = i;
        }


        SpawnPlayers();
    }

    private void SpawnPlayers()
    {
        players = new Dictionary<int, PlayerManager>();
        foreach (PlayerLobbyManager lobbyPlayer in ServerLobbyManager.instance.players.Values)
        {
            GameObject playerObject;
            // Only the lobby entry whose ID matches this client's id gets the local prefab and
            // becomes the `player` property. Every other entry gets the network prefab.
            if (lobbyPlayer.ID == Client.instance.myId)
            {
                playerObject = Instantiate(LocalPlayerPrefab, transform);
                player = playerObject.GetComponent<PlayerController>();
                playerObject.name = lobbyPlayer.Username + " (Local)";
            }
            else
            {
                playerObject = Instantiate(NetworkPlayerPrefab, transform);
                playerObject.name = lobbyPlayer.Username + "(Network)";
            }

            // The PlayerManager is added at runtime and starts not ready. It carries the lobby ID,
            // name and colour that spawning and recolouring use later.
            PlayerManager manager = playerObject.AddComponent<PlayerManager>();
            manager.ID = lobbyPlayer.ID;
            manager.username = lobbyPlayer.Username;
            manager.ready = false;
            manager.color = lobbyPlayer.Color;

            players.Add(lobbyPlayer.ID, manager);
        }
    }


    /// <summary>
    /// Compares against the prefab GameObject names and returns the first match, or null if none
    /// matches.
    /// </summary>
    public LocalUnit GetUnitPrefab(string name)
    {
        foreach(LocalUnit prefab in unitPrefabs)
        {
            if (prefab.name == name)
                return prefab;
        }
        return null;
    }
    /// <summary>
    /// Local owners get a full LocalUnit with the owner's colour, the given key and camera focus.
    /// Remote owners get a generic NetworkUnit that borrows the mesh object of the requested prefab
    /// as its model.
    /// </summary>
    public void SpawnUnit(PlayerManager player, LocalUnit unitPrefab, int key, Vector2Int pos, bool spawnWithMoves = true)
    {

        if (player.isLocal)
        {
            LocalUnit unit = Instantiate(unitPrefab, player.transform);
            unit.transform.position = ToVector3(pos);
            // Setting moves to movesPerTurn marks the whole turn's budget as used, so MovesLeft
            // reports nothing left until moves changes again.
            if (!spawnWithMoves)
                unit.moves = unit.stats.movesPerTurn;

            //Recolor unit
            unit.GetComponentInChildren<MeshRenderer>().materials[1].color = player.color;
            unit._key = key;

            player.AddInteractable(unit);

            player.controller.SetFocus(unit, 0.05f);
        }
        else
        {
            NetworkUnit netUnit = Instantiate(networkUnit, player.transform).GetComponent<NetworkUnit>();
            netUnit.transform.position = ToVector3(pos);
            netUnit.model = unitPrefab.GetComponentInChildren<MeshRenderer>().gameObject;

            //Recolor unit
            netUnit.GetComponentInChildren<MeshRenderer>().materials[1].color = player.color;
            netUnit._key = key;

            player.AddInteractable(netUnit);
        }
    }
    /// <summary>
    /// Network-facing overload: resolves the player by lobby ID and the prefab by typeId index.
    /// Unknown ids throw from the dictionary or list indexer.
    /// </summary>
    public void SpawnUnit(int _playerId, int _unitId, int key, Vector2Int pos, bool spawnWithMoves = true)
    {
        PlayerManager player = players[_playerId];
        LocalUnit unitPrefab = unitPrefabs[_unitId];
        SpawnUnit(player, unitPrefab, key, pos, spawnWithMoves);
    }
    public void SpawnInteractable(PlayerManager player, Interacable interactablePrefab, TileHandler tile)
    {
        // Centres the object in its grid cell. For a tile at world (3, 0, 4) the cell is (3, 4),
        // so the object sits at (3.5, 0, 4.5).
        Vector2 tilePos = instance.ToVector2Int(tile.transform.position) + Vector2.one * 0.5f;
        Interacable go = Instantiate(interactablePrefab, tile.transform);
        go.transform.position = new Vector3(tilePos.x, 0, tilePos.y);
        player.AddInteractable(go);

        //Hide the show your allys villages UI
        if (!player.isLocal && go.GetType() == typeof(VillageController))
        {
            go.transform.GetChild(1).gameObject.SetActive(false);
        }
    }
    public delegate void StartTurn();
    public event StartTurn OnStartTurn;
    public void AddNextTurnCallback(Interacable i)
    {
        // Village handlers are put at the front of the invocation list and all others at the end,
        // so villages react to a new turn before every other interactable.
        if (i is VillageController)
            OnStartTurn = new StartTurn(i.StartTurn) + OnStartTurn;
        else
            OnStartTurn += i.StartTurn;
    }

    public delegate void Research();
    public event Research OnResearch;

    /// <summary>
    /// Order: advance the counter, refresh the turn label, start the local player's turn, notify
    /// all subscribers, then clear every ready flag and reset the button to the unready colour.
    /// </summary>
    public void NextTurn()
    {
        currentTurn++;
        GlobalUI.SetTurnInfo(currentTurn, maxTurn);
        player.StartTurn();
        OnStartTurn();
        foreach (var player in players.Values)
        {
            player.ready = false;
        }
        SetTurnButtonColor(false);
    }
    public void NextTurnButtonClicked()
    {
        // Toggles the local ready state, sends it to the server and recolours the button to match.
        player.manager.ready = !player.manager.ready;
        ClientSend.SendReadyState(player.manager.ready);

        SetTurnButtonColor(player.manager.ready);
    }
    public void SetTurnButtonColor(bool ready)
    {
        Color c;
        if (ready)
            c = ServerLobbyManager.instance.ReadyColor;
        else
            c = ServerLobbyManager.instance.UnreadyColor;
        GlobalUI.TurnButton.GetComponent<UnityEngine.UI.Image>().color = c;
        GlobalUI.TurnButton.GetComponentInChildren<UnityEngine.UI.Image>().color = c;
    }


    /// <summary>
    /// Walks each player's Interactables list and keeps the entries whose runtime type is T or
    /// derives from it. Returns an empty list when nothing matches.
    /// </summary>
    public List<T> GetAllInteractables<T>() where T : Interacable
    {
        List<T> intes = new List<T>();
        foreach (var player in players.Values)
        {
            foreach (Interacable child in player.Interactables)
            {
                Interacable i = child.GetComponent<Interacable>();
                if (i != null)
                    if (i is T)
                    {
                        intes.Add((T)i);
                    }
            }
        }
        return intes;

    }
    /// <summary>
    /// Scans the transform children of all players and needs an exact position match at (x, 0, y).
    /// Objects placed at cell centres, as SpawnInteractable does, are not found by integer
    /// coordinates.
    /// </summary>
    public Interacable GetInteractable(Vector2Int pos)
    {
        foreach (var player in players.Values)
        {
            foreach (Transform child in player.transform)
            {
                Interacable i = child.GetComponent<Interacable>();
                if (i != null && i.transform.position == new Vector3(pos.x, 0, pos.y))
                    return i;
            }
        }

        return null;
    }
    public LocalUnit GetUnit(Vector2Int pos)
    {
        // Searches only the local player's children, so units of other players are never returned.
        foreach (Transform child in player.transform)
        {
            LocalUnit i = child.GetComponent<LocalUnit>();
            if (i != null && i.transform.position == new Vector3(pos.x, 0, pos.y))
                return i;
        }
        return null;
    }
    public void ResearchCallback()
    {
        OnResearch();
    }


    public Vector2Int ToVector2Int(Vector3 pos)
    {
        // Casting truncates toward zero and maps world z to grid y. For example, (3.7, 0, 4.2)
        // becomes (3, 4).
        return new Vector2Int((int)pos.x, (int)pos.z);
    }
    public Vector3 ToVector3(Vector2Int pos)
    {
        return new Vector3(pos.x, 0, pos.y);
    }
}

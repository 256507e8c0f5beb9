/*
 * Turns each server packet into changes of game state, reading fields in exactly the order the
 * server wrote them after the id that Client.Update consumed. Lobby packets go to
 * ServerLobbyManager.instance, and match packets go to GameManager.instance and its map.
 * PlayerNewColor and PlayerReadyState choose between the two by checking GameManager.instance for
 * null. Units are found by player id and _key.
 */
using System.IO;
using UnityEngine;

// One handler for each ServerPackets member, reading the fields after the packet id.
public static class ClientHandle
{
    static Vector2Int ReadPos(BinaryReader r)
    {
        return new Vector2Int(r.ReadInt32(), r.ReadInt32());
    }

    /// <summary>
    /// Searches the player's interactables one by one for the NetworkUnit with this key, and
    /// returns null if none matches.
    /// </summary>
    static NetworkUnit FindUnit(int playerId, int key)
    {
        foreach (Interacable i in GameManager.instance.players[playerId].Interactables)
            if (i is NetworkUnit unit && unit._key == key)
                return unit;
        return null;
    }

    public static void Welcome(BinaryReader r)
    {
        Client.instance.myId = r.ReadInt32();
        ClientSend.WelcomeReceived();
        // The first player generates the map for everyone.
        if (Client.instance.myId == 1)
            ClientSend.SendMap(ServerLobbyManager.instance.MapPrefab.Generate());
    }

    public static void PlayerJoin(BinaryReader r)
    {
        ServerLobbyManager.instance.JoinPlayer(r.ReadInt32(), r.ReadString());
    }

    public static void PlayerDisconnect(BinaryReader r)
    {
        int id = r.ReadInt32();
        if (ServerLobbyManager.instance.players.ContainsKey(id))
            ServerLobbyManager.instance.DisconnectPlayer(id);
    }

    public static void PlayerNewColor(BinaryReader r)
    {
        int id = r.ReadInt32();
        Color color = new Color(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
        // In the match the player objects hold the state, before it the lobby entries.
        if (GameManager.instance != null)
            GameManager.instance.players[id].color = color;
        else
            ServerLobbyManager.instance.players[id].Color = color;
    }

    public static void PlayerReadyState(BinaryReader r)
    {
        int id = r.ReadInt32();
        bool ready = r.ReadBoolean();
        if (GameManager.instance != null)
            GameManager.instance.players[id].ready = ready;
        else
            ServerLobbyManager.instance.players[id].Ready = ready;
    }

    public static void Map(BinaryReader r)
    {
        // The ints come in [x, y, z] order, as the array lies in memory (little-endian).
        int[,,] map = new int[r.ReadInt32(), r.ReadInt32(), r.ReadInt32()];
        // map.Length counts all the ints, four bytes each: a 16 by 10 by 2 map reads 320 ints, or
        // 1280 bytes, in the order SendMap writes them.
        System.Buffer.BlockCopy(r.ReadBytes(map.Length * 4), 0, map, 0, map.Length * 4);
        ServerLobbyManager.instance.tiles = map;
    }

    public static void StartGameScene(BinaryReader r)
    {
        MainMenuManager.instance.NewGame();
    }

    public static void SpawnUnit(BinaryReader r)
    {
        // C# evaluates arguments left to right, so the three ints and the position are read in
        // packet order.
        GameManager.instance.SpawnUnit(r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), ReadPos(r));
    }

    public static void DespawnUnit(BinaryReader r)
    {
        int playerId = r.ReadInt32();
        // The player id is read before the key, in the same order UnitMovement reads them.
        NetworkUnit unit = FindUnit(playerId, r.ReadInt32());
        GameManager.instance.players[playerId].RemoveInteractable(unit);
        Object.Destroy(unit.gameObject);
    }

    public static void UnitMovement(BinaryReader r)
    {
        FindUnit(r.ReadInt32(), r.ReadInt32()).MoveTo(GameManager.instance.ToVector3(ReadPos(r)));
    }

    public static void SpawnVillage(BinaryReader r)
    {
        PlayerManager player = GameManager.instance.players[r.ReadInt32()];
        Vector2Int pos = ReadPos(r);
        // The village asset comes from the biom of the target tile.
        GameManager.instance.map.SpawnVillage(player, GameManager.instance.map.getBiom(pos).village, pos);
    }

    public static void NextTurn(BinaryReader r)
    {
        GameManager.instance.NextTurn();
    }

    public static void SwitchTile(BinaryReader r)
    {
        Vector2Int pos = ReadPos(r);
        MapController map = GameManager.instance.map;
        // The biom id is read before the tile id, the order ClientSend.SwitchTile writes them;
        // both index the lists that Init filled.
        map.GetTileHandler(pos).SwitchTile(map.bioms[r.ReadInt32()].tiles[r.ReadInt32()]);
    }
}

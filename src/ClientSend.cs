/*
 * Serialises each client action into a packet and hands it to Client.instance.Send. Every public
 * method writes its fields, in the order the server reads them, through the shared Send helper,
 * which frames them with a length and an id.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Builds the packets sent to the server: an int length, the ClientPackets id, then the fields.
/// </summary>
public static class ClientSend
{
    static void Send(ClientPackets id, System.Action<BinaryWriter> fields)
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        // A zero placeholder reserves the length slot, which is overwritten once the fields are
        // written.
        writer.Write(0);
        writer.Write((int)id);
        fields(writer);
        // The length counts the bytes after it.
        writer.Seek(0, SeekOrigin.Begin);
        // For example, a ready-state packet is 4 length bytes, 4 id bytes and 1 bool byte, 9 in
        // all, so 5 is written.
        writer.Write((int)stream.Length - 4);
        Client.instance.Send(stream.ToArray());
    }

    static void Write(BinaryWriter writer, Vector2Int pos)
    {
        writer.Write(pos.x);
        writer.Write(pos.y);
    }

    public static void WelcomeReceived()
    {
        // BinaryWriter writes the username with a length prefix, which BinaryReader.ReadString
        // reads back.
        Send(ClientPackets.welcomeReceived, w => { w.Write(Client.instance.myId); w.Write(MainMenuManager.instance.username.text); });
    }

    public static void SendNewColor(Color color)
    {
        Send(ClientPackets.playerNewColor, w => { w.Write(color.r); w.Write(color.g); w.Write(color.b); w.Write(color.a); });
    }

    public static void SendReadyState(bool ready)
    {
        Send(ClientPackets.playerReadyState, w => w.Write(ready));
    }

    public static void SendMap(int[,,] map)
    {
        Send(ClientPackets.map, w =>
        {
            for (int i = 0; i < 3; i++)
                w.Write(map.GetLength(i));
            // foreach walks a [x, y, z] array with z fastest.
            foreach (int value in map)
                w.Write(value);
        });
    }

    public static void UnitMovement(int key, Vector2Int pos)
    {
        Send(ClientPackets.unitMovement, w => { w.Write(key); Write(w, pos); });
    }

    public static void DespawnUnit(LocalUnit unit)
    {
        Send(ClientPackets.despawnUnit, w => w.Write(unit._key));
    }

    public static void SpawnUnit(int typeId, Vector2Int pos)
    {
        Send(ClientPackets.spawnUnit, w => { w.Write(typeId); Write(w, pos); });
    }

    public static void SpawnVillage(Vector2Int pos)
    {
        Send(ClientPackets.spawnVillage, w => Write(w, pos));
    }

    public static void SwitchTile(Vector2Int pos, Tile tile)
    {
        Send(ClientPackets.switchTile, w => { Write(w, pos); w.Write(tile.biom.id); w.Write(tile.id); });
    }
}

/*
 * Connects to the game server over TCP and carries packets both ways. A background thread reads
 * length-prefixed packets into a concurrent queue. Update, on the main thread, takes at most one
 * packet a frame, reads its int id and calls the matching ClientHandle method from the handlers
 * table. Send writes ready-made packets from ClientSend straight to the stream. The single
 * instance survives scene loads, and other code reaches it through the static instance.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// TCP connection to the game server; received packets are handed to ClientHandle, one a frame.
/// </summary>
public class Client : MonoBehaviour
{
    public static Client instance;
    public int myId;
    public int port = 26950;

    TcpClient socket;
    readonly ConcurrentQueue<byte[]> received = new ConcurrentQueue<byte[]>();

    /// <summary>
    /// A received id that is not in this table makes the lookup in Update throw
    /// KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<ServerPackets, System.Action<BinaryReader>> handlers = new Dictionary<ServerPackets, System.Action<BinaryReader>>
    {
        { ServerPackets.welcome, ClientHandle.Welcome },
        { ServerPackets.playerJoin, ClientHandle.PlayerJoin },
        { ServerPackets.playerDisconnect, ClientHandle.PlayerDisconnect },
        { ServerPackets.playerNewColor, ClientHandle.PlayerNewColor },
        { ServerPackets.playerReadyState, ClientHandle.PlayerReadyState },
        { ServerPackets.map, ClientHandle.Map },
        { ServerPackets.startGameScene, ClientHandle.StartGameScene },
        { ServerPackets.spawnUnit, ClientHandle.SpawnUnit },
        { ServerPackets.despawnUnit, ClientHandle.DespawnUnit },
        { ServerPackets.unitMovement, ClientHandle.UnitMovement },
        { ServerPackets.spawnVillage, ClientHandle.SpawnVillage },
        { ServerPackets.nextTurn, ClientHandle.NextTurn },
        { ServerPackets.switchTile, ClientHandle.SwitchTile }
    };

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Debug.Log("Instance already exists, destroying object!");
            Destroy(this);
        }
    }

    private void Start()
    {
        // The address is "host" or "host:port".
        string[] address = MainMenuManager.instance.ipAdress.text.Split(':');
        // int.Parse throws if the part after the colon is not a number; without a colon, the
        // default port 26950 stays.
        if (address.Length > 1)
            port = int.Parse(address[1]);
        // This constructor connects before returning, so Start blocks until the server answers or
        // the connection fails.
        socket = new TcpClient(address[0], port);
        socket.NoDelay = true;
        new Thread(Receive) { IsBackground = true }.Start();
    }

    void Receive()
    {
        // Each packet is queued whole (without its length) until the main thread handles it.
        try
        {
            BinaryReader reader = new BinaryReader(socket.GetStream());
            while (true)
                received.Enqueue(reader.ReadBytes(reader.ReadInt32()));
        }
        catch (System.Exception) { }
    }

    private void Update()
    {
        // One packet a frame, so a scene loaded by one packet starts before the next is handled.
        if (received.TryDequeue(out byte[] packet))
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(packet));
            handlers[(ServerPackets)reader.ReadInt32()](reader);
        }
    }

    public void Send(byte[] packet)
    {
        socket.GetStream().Write(packet, 0, packet.Length);
    }

    private void OnDestroy()
    {
        // Closing the socket makes the blocked read fail, which ends the receive thread through
        // its catch.
        socket?.Close();
    }
}

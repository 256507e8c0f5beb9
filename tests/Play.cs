using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the README starts it (the host's scenes, the player loop, its input commands), in-process, with
// the server stand-in and a raw second client (Peer) where the network is involved.
public sealed class Play : IDisposable
{
    static int nextPort = 27400;
    public readonly StringWriter output = new StringWriter();
    public readonly int port = nextPort++;
    GameServer.Server server;
    readonly List<Peer> peers = new List<Peer>();

    public Play()
    {
        Engine.Reset();
        Console.SetOut(output);
        Program.Setup();
        Frames(2);
    }

    public void Dispose()
    {
        Engine.Reset();
        peers.ForEach(p => p.Dispose());
        server?.Stop();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame();
    }

    // Each command is applied in its own frame, then the game settles for a few frames.
    public void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Engine.Do(command);
            Frames(3);
        }
    }

    public static void Until(Func<bool> done)
    {
        for (var end = DateTime.Now.AddSeconds(10); !done(); Thread.Sleep(1))
        {
            Assert.True(DateTime.Now < end, "timed out");
            Engine.Frame();
        }
    }

    void Serve()
    {
        if (server == null)
            (server = new GameServer.Server(port)).Start();
    }

    public Peer Peer(string name, int[,,] map = null)
    {
        Serve();
        var peer = new Peer(port, name, map);
        peers.Add(peer);
        return peer;
    }

    public void Join(string name)
    {
        Serve();
        Do("click JoinGameBtn", $"type IpInputField 127.0.0.1:{port}", "type UsernameInputField " + name, "click ConnectBtn");
    }

    // The peer joins the lobby first, as player 1, then the game as player 2.
    public Peer Lobby(int[,,] map = null)
    {
        Peer peer = Peer("bob", map);
        Join("alice");
        Until(() => ServerLobbyManager.instance != null && ServerLobbyManager.instance.players.Count == 2);
        return peer;
    }

    // A match on the fixed map, which the peer sends as player 1.
    public Peer Match()
    {
        Peer peer = Lobby(FixedMap());
        peer.Send(ClientPackets.playerReadyState, w => w.Write(true));
        Do("click ReadyButton");
        Until(() => GameManager.instance != null && Local<Settler>() != null);
        peer.Next(ServerPackets.playerReadyState);
        peer.Next(ServerPackets.spawnUnit);
        peer.Next(ServerPackets.spawnUnit);
        Frames(5);
        return peer;
    }

    // 8 x 6 tiles of grass with a mountain at (4, 3) and a forest at (6, 3); the game's settler starts at (5, 3).
    public static int[,,] FixedMap()
    {
        var map = new int[8, 6, 2];
        map[4, 3, 1] = 3;
        map[6, 3, 1] = 1;
        return map;
    }

    public static T Local<T>() where T : Interacable => GameManager.instance.player?.manager.Interactables.OfType<T>().FirstOrDefault(i => i);

    public static int[] Ints(BinaryReader r, int count) => Enumerable.Range(0, count).Select(i => r.ReadInt32()).ToArray();

    public static string Text(string name) => GameObject.Find(name).GetComponentInChildren<TMP_Text>().text;

    public static int Count(string name) => Engine.objects.Count(o => o && o.activeInHierarchy && o.name == name);

    // Moves the game's settler one step onto the forest, as in the map above.
    public void MoveOntoForest()
    {
        Do("mouse 5 3", "mouse 6 3");
        Frames(20);
    }

    // Settles the game's settler where it stands and lets the village start.
    public VillageController Settle()
    {
        Do("click Settle");
        Frames(5);
        return Local<VillageController>();
    }

    // Ends the turn on both sides.
    public void NextTurn(Peer peer)
    {
        peer.Send(ClientPackets.playerReadyState, w => w.Write(true));
        Do("click EndTurnBtn");
        Until(() => !GameManager.instance.player.manager.ready);
        Frames(3);
    }
}

// A raw client speaking the protocol, as a second player.
public sealed class Peer : IDisposable
{
    readonly TcpClient socket;
    readonly List<byte[]> received = new List<byte[]>();
    public readonly int id;

    public Peer(int port, string name, int[,,] map)
    {
        socket = new TcpClient("127.0.0.1", port);
        new Thread(() =>
        {
            try
            {
                var reader = new BinaryReader(socket.GetStream());
                while (true)
                {
                    byte[] packet = reader.ReadBytes(reader.ReadInt32());
                    lock (received)
                        received.Add(packet);
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        id = Next(ServerPackets.welcome).ReadInt32();
        Send(ClientPackets.welcomeReceived, w => { w.Write(id); w.Write(name); });
        if (map != null)
            Send(ClientPackets.map, w =>
            {
                for (int i = 0; i < 3; i++)
                    w.Write(map.GetLength(i));
                foreach (int value in map)
                    w.Write(value);
            });
    }

    public void Send(ClientPackets packet, Action<BinaryWriter> fields)
    {
        var body = new MemoryStream();
        var writer = new BinaryWriter(body);
        writer.Write((int)packet);
        fields(writer);
        var stream = socket.GetStream();
        stream.Write(BitConverter.GetBytes((int)body.Length));
        stream.Write(body.ToArray());
    }

    // The fields of the next packet of that kind, the game running while it waits.
    public BinaryReader Next(ServerPackets packet)
    {
        byte[] found = null;
        Play.Until(() =>
        {
            lock (received)
                found = received.FirstOrDefault(p => BitConverter.ToInt32(p, 0) == (int)packet);
            return found != null;
        });
        lock (received)
            received.Remove(found);
        return new BinaryReader(new MemoryStream(found, 4, found.Length - 4));
    }

    public bool Got(ServerPackets packet)
    {
        lock (received)
            return received.Any(p => BitConverter.ToInt32(p, 0) == (int)packet);
    }

    public void Dispose() => socket.Close();
}

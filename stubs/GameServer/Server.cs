// Stand-in for the game's server: relays the lobby and match packets between the clients
// (see README, "Protocol"). No game rules beyond starting the match and the turns.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        // Packet ids sent to the clients (the game's ServerPackets).
        enum S { welcome = 1, playerJoin, playerDisconnect, playerNewColor, playerReadyState, map, startGameScene, spawnUnit, despawnUnit, unitMovement, spawnVillage, nextTurn, switchTile }

        class Conn
        {
            public int id;
            public TcpClient socket;
            public string name;
            public bool ready;
        }

        readonly object locker = new object();
        readonly List<Conn> clients = new List<Conn>();
        readonly TcpListener listener;
        int nextId = 1, nextKey = 1;
        bool inGame;
        byte[] map;

        public Server(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (locker)
                foreach (Conn c in clients)
                    c.socket.Close();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    Conn c = new Conn { socket = listener.AcceptTcpClient() };
                    c.socket.NoDelay = true;
                    lock (locker)
                    {
                        c.id = nextId++;
                        clients.Add(c);
                        Console.WriteLine("Player " + c.id + " connected from " + c.socket.Client.RemoteEndPoint);
                        Send(c, Packet(S.welcome, c.id));
                    }
                    new Thread(() => Receive(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        void Receive(Conn c)
        {
            try
            {
                BinaryReader reader = new BinaryReader(c.socket.GetStream());
                while (true)
                {
                    byte[] body = reader.ReadBytes(reader.ReadInt32());
                    lock (locker)
                        Handle(c, BitConverter.ToInt32(body, 0), body[4..]);
                }
            }
            catch (Exception) { }
            lock (locker)
            {
                if (!clients.Remove(c))
                    return;
                c.socket.Close();
                Console.WriteLine("Player " + c.id + " disconnected");
                ToOthers(c, Packet(S.playerDisconnect, c.id));
                if (clients.Count == 0)
                    inGame = false;
            }
        }

        // f: the fields after the client's packet id, as the client wrote them.
        void Handle(Conn c, int id, byte[] f)
        {
            switch (id)
            {
                case 1: // welcomeReceived(id, username)
                    c.name = new BinaryReader(new MemoryStream(f, 4, f.Length - 4)).ReadString();
                    foreach (Conn o in clients)
                    {
                        if (o.name == null)
                            continue;
                        Send(c, Packet(S.playerJoin, o.id, o.name));
                        if (o != c)
                            Send(o, Packet(S.playerJoin, c.id, c.name));
                    }
                    break;
                case 2: ToOthers(c, Packet(S.playerNewColor, c.id, f)); break;
                case 3:
                    c.ready = f[0] != 0;
                    ToOthers(c, Packet(S.playerReadyState, c.id, f));
                    AllReady();
                    break;
                case 4: map = f; break;
                case 5: ToOthers(c, Packet(S.unitMovement, c.id, f)); break;
                case 6: ToOthers(c, Packet(S.despawnUnit, c.id, f)); break;
                case 7: ToAll(Packet(S.spawnUnit, c.id, f[..4], nextKey++, f[4..])); break;
                case 8: ToOthers(c, Packet(S.spawnVillage, c.id, f)); break;
                case 9: ToOthers(c, Packet(S.switchTile, f)); break;
            }
        }

        void AllReady()
        {
            List<Conn> players = clients.FindAll(o => o.name != null);
            if (!players.TrueForAll(o => o.ready))
                return;
            players.ForEach(o => o.ready = false);
            if (inGame)
            {
                ToAll(Packet(S.nextTurn));
                return;
            }
            inGame = true;
            ToAll(Packet(S.map, map));
            ToAll(Packet(S.startGameScene));
            int width = BitConverter.ToInt32(map, 0), height = BitConverter.ToInt32(map, 4), n = players.Count;
            for (int i = 0; i < n; i++)
                ToAll(Packet(S.spawnUnit, players[i].id, 0, nextKey++, (i + 1) * width / (n + 1), height / 2));
        }

        // Fields are ints, strings or raw bytes; the length counts the bytes after it.
        static byte[] Packet(S id, params object[] fields)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(0);
            writer.Write((int)id);
            foreach (object f in fields)
            {
                if (f is int i)
                    writer.Write(i);
                else if (f is string s)
                    writer.Write(s);
                else
                    writer.Write((byte[])f);
            }
            byte[] packet = stream.ToArray();
            BinaryPrimitives.WriteInt32LittleEndian(packet, packet.Length - 4);
            return packet;
        }

        void ToAll(byte[] packet)
        {
            ToOthers(null, packet);
        }

        void ToOthers(Conn c, byte[] packet)
        {
            foreach (Conn o in clients)
                if (o != c)
                    Send(o, packet);
        }

        static void Send(Conn c, byte[] packet)
        {
            // A dead client is dropped by its own receiving thread.
            try { c.socket.GetStream().Write(packet); }
            catch (Exception) { }
        }
    }
}

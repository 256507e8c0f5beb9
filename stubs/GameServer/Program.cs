// Stand-in for the game's server: `dotnet run --project stubs/GameServer [port]`.
using System;
using System.Threading;

namespace GameServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 26950;
            new Server(port).Start();
            Console.WriteLine("Server listening on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

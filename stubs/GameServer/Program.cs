// Stand-in for the game's servers (not rebuilt): command line entry, `GameServer [--port N] [--data DIR]`.
using System;
using System.Threading;

namespace GameServerStandIns
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 0;
            string data = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[++i]);
                else if (args[i] == "--data")
                    data = args[++i];
            }
            var server = new GameServerStandIn(data);
            Console.WriteLine(server.Start(port));
            Console.WriteLine("chat port " + server.ChatPort + ", data " + server.DataRoot);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

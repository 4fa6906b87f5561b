// Stand-in for the game's server: entry point, listens on 127.0.0.1 with HttpListener.
using System;
using System.Net;

namespace GameServer
{
    public static class Program
    {
        public const int DefaultPort = 5080;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            if (!string.IsNullOrEmpty(portText) && (!int.TryParse(portText, out port) || port <= 0 || port > 65535))
            {
                Console.Error.WriteLine("invalid port: " + portText);
                return 1;
            }

            string prefix = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();

            Router router = new Router();
            Console.WriteLine("listening on " + prefix);
            Console.Out.Flush();

            // One request at a time: the state needs no locks.
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                router.Handle(context);
            }

            return 0;
        }
    }
}

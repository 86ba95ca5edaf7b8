// Stand-in for the plugin web service: command-line entry point (PluginService.exe <data.json> <port>).
using System;
using System.Threading;

namespace PluginService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[1], out int port))
            {
                Console.Error.WriteLine("usage: PluginService.exe <data.json> <port>");
                return 2;
            }
            var host = new PluginServiceHost(args[0], port);
            host.Start();
            Console.WriteLine("Plugin service stand-in listening on " + host.BaseUrl);
            // Runs until killed; works in the foreground and when started in the background with '&'.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}

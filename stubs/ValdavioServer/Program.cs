// Stand-in for the club's server: `ValdavioServer FOLDER [PORT]` serves FOLDER on http://127.0.0.1:PORT/ until killed.
using System;
using System.IO;
using System.Threading;

namespace ValdavioServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("Usage: ValdavioServer FOLDER [PORT]   (PORT defaults to 5080)");
                return 2;
            }

            var folder = args[0];
            if (!Directory.Exists(folder))
            {
                Console.Error.WriteLine("No such folder: " + folder);
                return 2;
            }

            var port = 5080;
            if (args.Length == 2 && (!int.TryParse(args[1], out port) || port < 1 || port > 65535))
            {
                Console.Error.WriteLine("Not a port: " + args[1]);
                return 2;
            }

            var server = new FileServer(folder, port);
            server.Start();
            Console.Out.WriteLine($"Serving {server.Folder} on {server.Url}");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();

            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}

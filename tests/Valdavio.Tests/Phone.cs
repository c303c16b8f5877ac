/*
 * Each Phone gives one test its own temporary home folder and a file server on a free local port
 * serving that folder's server subfolder, seeded with empty grooming, feed, events and weather
 * files. VALDAVIO_HOME is set to the home folder, so the app's preferences and cache and the
 * test's own Preferences calls use that same folder. Run swaps the console's input and output,
 * calls the app's Main with the server address and hands back everything printed. Parallel tests
 * are turned off because the environment variable, the console and CrossInAppBilling.Current are
 * shared by the whole process.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using ValdavioServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valdavio.Tests
{
    // Starts the app the way the README's start command does, against the server stand-in
    // serving a folder that the test fills, with its own preferences and cache.
    public sealed class Phone : IDisposable
    {
        /// <summary>
        /// A new Guid in "N" form (32 hex digits, no dashes) keeps the folders of separate Phones
        /// apart.
        /// </summary>
        public readonly string Home = Path.Combine(Path.GetTempPath(), "valdavio-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string Data;
        FileServer server;

        public Phone()
        {
            Data = Path.Combine(Home, "server");
            // Creates Home, server and maps in one call, since CreateDirectory also makes missing
            // parents.
            Directory.CreateDirectory(Path.Combine(Data, "maps"));
            // Must be set before any Preferences or FileSystem use, as both read the variable on
            // each access.
            Environment.SetEnvironmentVariable("VALDAVIO_HOME", Home);
            // CrossInAppBilling.Current is static, so products and purchases added by an earlier
            // test are cleared before this one adds its own.
            CrossInAppBilling.Current.Clear();
            Write("grooming.json", new { trails = new object[0], reports = new object[0] });
            Write("feed.json", new { data = new object[0] });
            Write("events.json", new { data = new object[0] });
            Write("weather.json", new { STATION = new object[0] });
            // Listening on port 0 lets the system pick a free port; it is read and the listener
            // stopped so that FileServer can take the port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new FileServer(Data, port);
            server.Start();
        }

        public string Url => server.Url;

        /// <summary>
        /// Json.NET writes DateTime values as ISO 8601 strings in the JSON the app downloads.
        /// </summary>
        public void Write(string file, object data) => File.WriteAllText(Path.Combine(Data, file), JsonConvert.SerializeObject(data));

        public void StopServer() => server.Stop();

        // Runs the start command with these commands typed, and returns all it printed.
        public string Run(params string[] commands)
        {
            // Main may install its own SynchronizationContext; the one saved here is put back in
            // finally so later runs and tests start from it.
            var context = SynchronizationContext.Current;
            var output = new StringWriter();
            var (oldIn, oldOut) = (Console.In, Console.Out);
            // Commands are joined with "\n", so the app reads each one as its own input line.
            Console.SetIn(new StringReader(string.Join("\n", commands)));
            Console.SetOut(output);
            try
            {
                Valdavio.Phone.Program.Main(new[] { Url });
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
                SynchronizationContext.SetSynchronizationContext(context);
            }
            var text = output.ToString();
            // Any run whose output contains these markers fails the test, so every test checks
            // them without asking.
            Assert.DoesNotContain("[exception]", text);
            Assert.DoesNotContain("[binding]", text);
            return text;
        }

        // The text printed after the last command.
        public static string Last(string output) => output.Substring(output.LastIndexOf("\n> ") + 1);

        public void Dispose()
        {
            // Stops the server before deleting Home, which holds the folder the server reads from.
            server.Stop();
            Directory.Delete(Home, true);
        }
    }
}

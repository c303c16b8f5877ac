// Stand-in for the club's server: serves the files of one folder over HTTP on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace ValdavioServer
{
    public class FileServer
    {
        readonly string root;
        readonly HttpListener listener = new HttpListener();
        Task loop;

        public FileServer(string folder, int port)
        {
            if (string.IsNullOrWhiteSpace(folder))
                throw new ArgumentException("A folder is needed.", nameof(folder));

            root = Path.GetFullPath(folder);
            Folder = root;
            Port = port;
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
        }

        public string Folder { get; }

        public int Port { get; }

        public string Url { get; }

        public void Start()
        {
            listener.Start();
            loop = Task.Run(Listen);
        }

        public void Stop()
        {
            if (!listener.IsListening)
                return;

            listener.Stop();
            listener.Close();
            try
            {
                loop?.Wait(TimeSpan.FromSeconds(5));
            }
            catch (AggregateException)
            {
            }
        }

        async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }

                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                if (context.Request.HttpMethod != "GET")
                {
                    response.AddHeader("Allow", "GET");
                    Answer(response, 405, "Method Not Allowed");
                    return;
                }

                var path = FindFile(context.Request.Url.AbsolutePath);
                if (path == null)
                {
                    Answer(response, 404, "Not Found");
                    return;
                }

                var bytes = File.ReadAllBytes(path);
                response.StatusCode = 200;
                response.ContentType = ContentTypeOf(path);
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.OutputStream.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Request failed: " + ex.Message);
                try
                {
                    Answer(response, 500, "Internal Server Error");
                }
                catch (Exception)
                {
                }
            }
        }

        // The file that the URL path names inside the folder, or null when there is none
        // (or when the path leads out of the folder).
        string FindFile(string urlPath)
        {
            var relative = Uri.UnescapeDataString(urlPath ?? string.Empty).TrimStart('/');
            if (relative.Length == 0)
                return null;

            var full = Path.GetFullPath(Path.Combine(root, relative));
            var rootWithSeparator = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;
            if (!full.StartsWith(rootWithSeparator, StringComparison.Ordinal))
                return null;

            return File.Exists(full) ? full : null;
        }

        static string ContentTypeOf(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".json":
                    return "application/json";
                case ".pdf":
                    return "application/pdf";
                default:
                    return "application/octet-stream";
            }
        }

        static void Answer(HttpListenerResponse response, int status, string text)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(text + "\n");
            response.StatusCode = status;
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }
}

// Stand-in for Xamarin.Essentials' Launcher: prints the file the phone would open in another app.
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only a path is kept; Xamarin.Essentials' ReadOnlyFile also takes a content type.
    /// </summary>
    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }

        public Rectangle PresentationSourceBounds { get; set; } = Rectangle.Empty;
    }

    public static class Launcher
    {
        public static Task OpenAsync(OpenFileRequest request)
        {
            if (request?.File == null)
                throw new ArgumentNullException(nameof(request));

            var b = request.PresentationSourceBounds;
            Console.Out.WriteLine($"[open] {request.File.FullPath} (bounds {b.X},{b.Y},{b.Width}x{b.Height})");
            return Task.CompletedTask;
        }
    }
}

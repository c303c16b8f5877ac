/*
 * Backs the trails screen. One command opens the system maps app at a fixed latitude and
 * longitude, and three commands download a named PDF map and open it with the platform's file
 * viewer. Each PDF command passes the tapped view so the viewer can anchor to its on-screen
 * bounds.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Valdavio.Helpers;
using Valdavio.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Valdavio.ViewModels
{
    public class TrailsViewModels : ViewModelBase
    {

        public AsyncCommand OpenMapsCommand { get; } = new AsyncCommand(async () =>
        {
            await Xamarin.Essentials.Map.OpenAsync(43.984949, -121.526921);
        });

        public AsyncCommand<View> OpenSkiTrailsCommmand { get; }
        public AsyncCommand<View> OpenSnoParkCommmand { get; }
        public AsyncCommand<View> OpenSnowShoeCommmand { get; }

        public TrailsViewModels()
        {
            OpenSkiTrailsCommmand = new AsyncCommand<View>((view) => OpenPdf("skitrails.pdf", view));
            OpenSnoParkCommmand = new AsyncCommand<View>((view) => OpenPdf("snoparktrails.pdf", view));
            OpenSnowShoeCommmand = new AsyncCommand<View>((view) => OpenPdf("snoshoe.pdf", view));
        }

        async Task OpenPdf(string fileName, View view)
        {
            // The same cache path is reused for every download of a given map name.
            var file = Path.Combine(FileSystem.CacheDirectory, fileName);
            try
            {
                await ValdavioService.DownloadFile("maps/" + fileName, file);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
                await Application.Current.MainPage.DisplayAlert("Error", "Unable to download the map, check connection.", "OK");
                // A failed download returns before launching, so the viewer is not opened after a
                // failed download.
                return;
            }

            await Launcher.OpenAsync(new OpenFileRequest
            {
                File = new ReadOnlyFile(file),
                PresentationSourceBounds = view.GetAbsoluteBounds().ToSystemRectangle()
            });
        }
    }
}

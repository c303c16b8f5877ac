/*
 * Sets the cache's application id, registers three view models that pages later fetch as shared
 * instances, then shows the shell and applies the theme.
 */
using Valdavio.Helpers;
using Valdavio.ViewModels;
using MonkeyCache.FileStore;
using Xamarin.Forms;

namespace Valdavio
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            Barrel.ApplicationId = "valdavionordic";

            DependencyService.Register<GroomingViewModel>();
            DependencyService.Register<FeedViewModel>();
            DependencyService.Register<EventsViewModel>();

            MainPage = new AppShell();

            TheTheme.SetTheme();
        }
    }
}

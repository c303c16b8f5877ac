/*
 * Applies the stored theme choice to the running app and then colours the status bar and the
 * navigation bar to match. The light or dark branch is chosen from RequestedTheme, which is read
 * only after UserAppTheme has been set.
 */
using Valdavio.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Valdavio.Helpers
{
    public static class TheTheme
    {
        public static void SetTheme()
        {
            // Settings.Theme is cast to AppTheme; any value outside the three named cases reaches
            // default and leaves UserAppTheme unchanged.
            switch ((AppTheme)Settings.Theme)
            {
                case AppTheme.Unspecified:
                    Application.Current.UserAppTheme = OSAppTheme.Unspecified;
                    break;
                case AppTheme.Light:
                    Application.Current.UserAppTheme = OSAppTheme.Light;
                    break;
                case AppTheme.Dark:
                    Application.Current.UserAppTheme = OSAppTheme.Dark;
                    break;
                default:
                    break;
            }

            // The cast gives null when MainPage is not a NavigationPage, and both branches then
            // skip the bar colours.
            var navigationPage = Application.Current.MainPage as NavigationPage;

            // DependencyService.Get returns null when no platform implementation is registered;
            // the ?. calls then skip the status bar.
            var currentEnv = DependencyService.Get<IEnvironment>();

            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                currentEnv?.SetStatusBarColor(Color.Black, true);
                if(navigationPage != null)
                {
                    navigationPage.BarBackgroundColor = Color.Black;
                    navigationPage.BarTextColor = Color.White;
                }
            }
            else
            {
                currentEnv?.SetStatusBarColor(Color.White, false);
                if (navigationPage != null)
                {
                    navigationPage.BarBackgroundColor = Color.White;
                    navigationPage.BarTextColor = Color.Black;
                }
            }
        }
    }
}

using Valdavio.Views;
using Xamarin.Forms;

namespace Valdavio.Helpers
{
    public static class TheTheme
    {
        public static void SetTheme()
        {
            switch (Settings.Theme)
            {
                case 0:
                    Application.Current.UserAppTheme = OSAppTheme.Unspecified;
                    break;
                case 1:
                    Application.Current.UserAppTheme = OSAppTheme.Light;
                    break;
                case 2:
                    Application.Current.UserAppTheme = OSAppTheme.Dark;
                    break;
                default:
                    break;
            }

            var navigationPage = Application.Current.MainPage as NavigationPage;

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

// Stand-in for Xamarin.Essentials' AppTheme: the theme the user picks.
namespace Xamarin.Essentials
{
    public enum AppTheme
    {
        Unspecified,
        Light,
        Dark
    }
}

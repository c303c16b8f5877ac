/*
 * Sets up the app's Shell by loading its XAML layout, then registering three pages under string
 * routes so Shell navigation can open them by name.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Valdavio.Views;
 
namespace Valdavio
{
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public AppShell()
        {
            InitializeComponent();

            // Shell navigation has to use these exact route strings.
            Routing.RegisterRoute("InteractiveMapsPage", typeof(InteractiveMapsPage));
            Routing.RegisterRoute("ImageZoomPage", typeof(ImageZoomPage));

            Routing.RegisterRoute("PurchasesPage", typeof(PurchasesPage));
        }
    }
}

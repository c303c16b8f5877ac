/*
 * Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdavio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrailDescriptionsPage : ContentPage
    {
        public TrailDescriptionsPage()
        {
            // Builds the controls declared in XAML; run this before using them.
            InitializeComponent();
        }
    }
}

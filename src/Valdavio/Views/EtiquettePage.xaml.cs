/*
 * Code-behind for a Xamarin.Forms content page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Valdavio.ViewModels;
namespace Valdavio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EtiquettePage : ContentPage
    {
        public EtiquettePage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}

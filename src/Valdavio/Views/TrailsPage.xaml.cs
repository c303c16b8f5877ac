/*
 * Code-behind for a Xamarin.Forms page whose constructor only builds its XAML-declared layout.
 */
using Valdavio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdavio.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TrailsPage : ContentPage {
		public TrailsPage() {
			InitializeComponent();
		}
	}
}

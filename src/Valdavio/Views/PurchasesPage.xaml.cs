/*
 * Page that restores purchases through its view model when it appears with none loaded, and whose
 * button navigates back one level.
 */
using Xamarin.Forms;
using Valdavio.ViewModels;

namespace Valdavio.Views
{
    public partial class PurchasesPage : ContentPage
    {
        public PurchasesPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            var vm = (PurchasesViewModel)BindingContext;

            // Skips the restore if purchases are already loaded or a restore is running, so
            // reappearing does not repeat it.
            if (vm.Purchases.Count > 0 || vm.IsBusy)
            {
                return;
            }

            await vm.RestoreCommand.ExecuteAsync();
        }

        private async void Button_Clicked(object sender, System.EventArgs e)
        {
            await Shell.Current.GoToAsync("..");
        }
    }
}

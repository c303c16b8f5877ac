/*
 * Shows a grooming report feed bound to a GroomingViewModel from DependencyService, loading data
 * when the page appears.
 */
using Valdavio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdavio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroomingReportFeedPage : ContentPage
    {
        public GroomingReportFeedPage()
        {
            InitializeComponent();
            BindingContext = DependencyService.Get<GroomingViewModel>();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            var vm = (GroomingViewModel)BindingContext;
            // Returning early keeps each reappearance from reloading trails already shown, or from
            // starting a second refresh while one runs.
            if (vm.Trails.Count > 0 || vm.IsBusy)
                return;

            await vm.RefreshCommand.ExecuteAsync(false);
        }
    }
}

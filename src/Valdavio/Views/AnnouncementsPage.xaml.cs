/*
 * Page that takes its feed view model from the dependency service and, each time it appears,
 * starts a refresh only when no announcements are loaded and none is running.
 */
using Valdavio.ViewModels;
using Xamarin.Forms;

namespace Valdavio.Views
{
    public partial class AnnouncementsPage : ContentPage
    {
        public AnnouncementsPage() 
        {
            InitializeComponent();
            
            BindingContext = DependencyService.Get<FeedViewModel>();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var viewModel = (FeedViewModel)BindingContext;

            // Returning early when items exist or IsBusy is set keeps repeat visits from reloading
            // and avoids starting a second refresh alongside one still running.
            if (viewModel.Announcements.Count > 0 || viewModel.IsBusy)
            {
                return;
            }

            await viewModel.RefreshCommand.ExecuteAsync(false);
        }      
    }
}

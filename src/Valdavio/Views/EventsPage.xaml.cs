/*
 * Shows the events view model shared through DependencyService and loads events when the page
 * appears with none.
 */
using Valdavio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdavio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsPage : ContentPage
    {
        public EventsPage()
        {
            InitializeComponent();

            BindingContext = DependencyService.Get<EventsViewModel>();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var viewModel = (EventsViewModel)BindingContext;

            // Skipping when events exist or a load runs prevents reloads on later visits; an empty
            // list is retried on each appearance.
            if (viewModel.Events.Count > 0 || viewModel.IsBusy)
            {
                return;
            }

            await viewModel.RefreshCommand.ExecuteAsync(false);
        }
    }
}

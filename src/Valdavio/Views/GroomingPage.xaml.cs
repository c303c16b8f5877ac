/*
 * Drives a grooming report page through the view model it shares. When the page appears with no
 * reports, it triggers a refresh and may show a one-time news alert. Once reports exist, it counts
 * one app use per page instance and may request a store review or show a one-time support alert.
 * Tapping an image opens a zoom page, and tapping a tip-alert report jumps to the settings tab.
 */
using System;
using Valdavio.Helpers;
using Valdavio.Models;
using Valdavio.ViewModels;
using Plugin.StoreReview;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace Valdavio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroomingPage : ContentPage
    {
        /// <summary>
        /// Makes the use counter advance at most once per page instance, not on every reappearance.
        /// </summary>
        private bool increased;
        public GroomingPage()
        {
            InitializeComponent();
            // OnAppearing casts this back, so the registered service must be a GroomingViewModel.
            BindingContext = DependencyService.Get<GroomingViewModel>();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var vm = (GroomingViewModel) BindingContext;
            // Skips everything while a load is running so overlapping refreshes don't start.
            if (vm.IsBusy)
                return;

            if (vm.Reports.Count > 0)
            {
                if (increased)
                    return;

                increased = true;

                try
                {
                    // When offline the method returns before saving, so no use is counted, and
                    // since increased is already set this instance won't try again.
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                        return;

                    var use = Settings.TimesUsed;
                    use++;
                    // The review is requested only when the count lands exactly on 8, for example
                    // a stored 7 becomes 8 here.
                    if (use == 8)
                    {
                        try
                        {
                            await CrossStoreReview.Current.RequestReview(false);
                        }
                        catch
                        {
                            /* something went wrong */
                        }
                    }

                    if (use > 25 && Settings.ShowSupportPopUp)
                    {
                        Settings.ShowSupportPopUp = false;
                        await DisplayAlert("Support App Development",
                            "Thank you for using the Valdavio Nordic App, we hope you are enjoying it. Please consider supporting onging local app development, right here in Bend, by leaving a review or leaving a tip in the app through the Settings tab. We really appreciate it, and happy skiing!",
                            "OK");
                    }

                    // Saved only after both prompts; an exception thrown earlier is swallowed
                    // below and this count is lost.
                    Settings.TimesUsed = use;
                }
                catch (Exception)
                {
                   
                }

                return;
            }
            else
            {
                // With no reports yet, this path waits briefly, refreshes, and is the only path
                // that reaches the news alert.
                await System.Threading.Tasks.Task.Delay(200);

                await vm.RefreshCommand.ExecuteAsync(false);
            }

            if (Settings.ShowNews)
            {
                // Cleared before the alert is shown so it appears once even if the page reappears
                // meanwhile.
                Settings.ShowNews = false;
                await DisplayAlert("App Updates!",
                    "Live grooming reports are here! We have updated the app to make it easier to navigate, added more news along side announcements, and added a way to support local Bend app development with a small donation through the settings page. Enjoy, and happy skiing! -Alex",
                    "OK");
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var i = sender as Image;
            if (i?.Source == null)
                return;

            var u = i.Source as UriImageSource;
            if (u?.Uri == null)
                return;

            // The zoom page reads this static value, so it has to be set before navigating.
            ImageZoomPage.Image = u.Uri.AbsoluteUri;
            await Shell.Current.GoToAsync(nameof(ImageZoomPage));
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var g = e?.Item as GroomingReport;
            if (g == null || !g.IsTipAlert)
                return;

            // Only tip-alert items get here; the absolute route switches tabs instead of pushing
            // onto the grooming stack.
            await Shell.Current.GoToAsync("//SettingsPageTab/SettingsPage");
        }

    }
}

/*
 * Runs the settings page: three radio buttons pick the app theme, and each visit refreshes the
 * cached in-app purchase prices in the background. The constructor checks the button for the
 * stored theme before the loaded flag is set, so that first check writes nothing. OnAppearing runs
 * GetPrice on a worker thread with a cancellation source that OnDisappearing cancels. GetPrice
 * stores localized prices and a timestamp in Settings and pushes view model updates to the main
 * thread.
 */
using Valdavio.Helpers;
using Valdavio.ViewModels;
using Plugin.InAppBilling;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdavio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        const string productId = "valdaviotip";
        const string productIdSub = "valdaviosub";
        SettingsViewModel vm;
        bool loaded;
        /// <summary>
        /// Caches the BindingContext cast on first use; it stays null if the context is not a
        /// SettingsViewModel.
        /// </summary>
        SettingsViewModel VM => vm ?? (vm = BindingContext as SettingsViewModel);
        private CancellationTokenSource priceCTS;
        private CancellationToken priceToken;

        public SettingsPage()
        {
            InitializeComponent();
            BindingContext = new SettingsViewModel();

            var template = new ControlTemplate(LoadRadioButtonTemplate);
            RadioButtonSystem.ControlTemplate = template;
            RadioButtonLight.ControlTemplate = template;
            RadioButtonDark.ControlTemplate = template;

            // Theme is stored as an int; a value matching none of the three cases leaves every
            // button unchecked.
            switch ((AppTheme)Settings.Theme)
            {
                case AppTheme.Unspecified:
                    RadioButtonSystem.IsChecked = true;
                    break;
                case AppTheme.Light:
                    RadioButtonLight.IsChecked = true;
                    break;
                case AppTheme.Dark:
                    RadioButtonDark.IsChecked = true;
                    break;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Set only here, so CheckedChanged events raised by the constructor's IsChecked
            // assignments are ignored.
            loaded = true;

            // check if product price needs updating (older than 7 days); only occurs when visiting settings page
            if (!Settings.HasTipped && Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                priceCTS = new CancellationTokenSource();
                priceToken = priceCTS.Token;

                try
                {
                    // The token only stops the task from starting if it is already cancelled;
                    // GetPrice never checks it. Any failure, cancellation included, is swallowed.
                    await Task.Run(GetPrice, priceToken);
                }
                catch { } // Ignore
                finally
                {
                    priceCTS?.Dispose();
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            try
            {
                if (priceCTS != null && priceToken.CanBeCanceled)
                    priceCTS?.Cancel();
            }
            catch { } // Ignore
        }

        async Task GetPrice()
        {
            // Uses the page's IsBusy to skip a run while another is still in progress, for example
            // after leaving and quickly returning.
            if (IsBusy)
                return;

            if (Settings.HasTippedAnything)
                return;

            // Returns early only when both prices are cached and the date is fresh. With a
            // ProPriceDate 3 days old it returns; at 8 days old, or with either price empty, it
            // refreshes.
            if (!string.IsNullOrWhiteSpace(Settings.SubPrice) &&
                !string.IsNullOrWhiteSpace(Settings.ProPrice))
            {
                if (!(Settings.ProPriceDate.AddDays(7) < DateTime.UtcNow))
                    return;
            }

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                return;

            IsBusy = true;

            var billing = CrossInAppBilling.Current;

            try
            {
                // If the connection fails, the method returns, and the finally block still
                // disconnects and clears IsBusy.
                var connected = await billing.ConnectAsync();
                if (!connected)
                    return;

                // get product price and replace default value in settings if exists
                var itemsPro = await billing.GetProductInfoAsync(ItemType.InAppPurchase, new string[] { productId });
                var proPro = itemsPro?.FirstOrDefault(i => i.ProductId == productId);
                if (proPro != null)
                {
                    Settings.ProPrice = proPro.LocalizedPrice;
                    // The view model update is marshalled because this method runs on a Task.Run
                    // thread.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        VM.UpdatePrice();
                    });
                    Settings.ProPriceDate = DateTime.UtcNow;
                }

                var itemsSub = await billing.GetProductInfoAsync(ItemType.Subscription, new string[] { productIdSub });
                var subPro = itemsSub?.FirstOrDefault(i => i.ProductId == productIdSub);
                if (subPro != null)
                {
                    Settings.SubPrice = subPro.LocalizedPrice;
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        VM.UpdatePrice();
                    });
                    // Both products share the single ProPriceDate timestamp.
                    Settings.ProPriceDate = DateTime.UtcNow;
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                await billing.DisconnectAsync();
                IsBusy = false;
            }
        }

        void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (!loaded)
                return;

            // Both the button being unchecked and the one being checked raise this event.
            if (!e.Value)
                return; // only listen for the one that is checked

            var value = (sender as RadioButton)?.Value as string;
            if (string.IsNullOrWhiteSpace(value))
                return;

            // These strings must match the radio buttons' Value settings; an unknown value leaves
            // Theme unchanged, though SetTheme still runs.
            switch (value)
            {
                case "System":
                    Settings.Theme = (int)AppTheme.Unspecified;
                    break;
                case "Light":
                    Settings.Theme = (int)AppTheme.Light;
                    break;
                case "Dark":
                    Settings.Theme = (int)AppTheme.Dark;
                    break;
            }

            TheTheme.SetTheme();
        }

        /// <summary>
        /// Never reset, so the 31st tap and every tap after it navigates.
        /// </summary>
        int count = 0;
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            count++;
            if(count > 30)
            {
                await Shell.Current.GoToAsync(nameof(PurchasesPage));
            }
        }
    }
}

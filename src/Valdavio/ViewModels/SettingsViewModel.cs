/*
 * Backs the settings screen: the units preference, version text, support email, store review link,
 * licenses page, and donation and subscription purchases through the in-app billing plugin.
 * Purchase state lives in Settings flags (HasTipped, HasTippedSub, SubExpirationDate), which the
 * ProPrice and SubPrice labels read. Code that changes those flags must therefore call UpdatePrice
 * or raise the matching property change. PurchasePro and RestorePurchases follow one pattern:
 * IsBusy guard, network check, store connect, the work itself, then a finally block that
 * disconnects and clears IsBusy and IsBuying on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Plugin.InAppBilling;
using Plugin.StoreReview;
using Valdavio.Helpers;
using Xamarin.Forms;
using Xamarin.Essentials;

using Browser = Xamarin.Essentials.Browser;
namespace Valdavio.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        private bool isBuying = false;
        /// <summary>
        /// Product identifiers passed to PurchaseAsync and matched against restored purchases.
        /// </summary>
        private const string productId = "valdaviotip";
        private const string productIdSub = "valdaviosub";

        public SettingsViewModel()
        {
            OSSCommand = new AsyncCommand(() => Browser.OpenAsync("https://appmaker.example/oss-licenses/"));
            ReviewCommand = new Command(Review);
            BuyCommand = new AsyncCommand<string>(PurchasePro);
            RestoreCommand = new AsyncCommand(RestorePurchases);
            EmailCommand = new AsyncCommand(SendEmail);
        }

        /// <summary>
        /// Read from VersionTracking each time the binding evaluates it, so it reflects the
        /// installed version and build.
        /// </summary>
        public string Version => $"Copyright Refractored LLC v{VersionTracking.CurrentVersion} ({VersionTracking.CurrentBuild})";

        public AsyncCommand EmailCommand { get; }

        public AsyncCommand<string> BuyCommand { get; }

        public AsyncCommand RestoreCommand { get; }

        public AsyncCommand OSSCommand { get; }
        public Command ReviewCommand { get; }

        public bool IsBuying
        {
            get => isBuying;
            set
            {
                isBuying = value;
                OnPropertyChanged(nameof(IsBuying));
            }
        }

        /// <summary>
        /// Writes straight through to the persisted Settings value, and no other property in this
        /// class depends on it.
        /// </summary>
        public bool UseMetric
        {
            get => Settings.UseMetric;
            set
            {
                Settings.UseMetric = value;
                OnPropertyChanged(nameof(UseMetric));
            }
        }

        /// <summary>
        /// Label for the donation button: a thank-you once HasTipped is set, plain text while no
        /// price string is stored, and otherwise the stored price appended.
        /// </summary>
        public string ProPrice
        {
            get
            {
                if (Settings.HasTipped)
                    return "Thanks for Donating!";
                if (string.IsNullOrWhiteSpace(Settings.ProPrice))
                    return "Donate";

                return "Donate: " + Settings.ProPrice;
            }
        }

        public string SubPrice
        {
            get
            {
                // The thank-you shows only while the subscription is unexpired. Once
                // SubExpirationDate passes, the label offers the subscription again even though
                // HasTippedSub stays true.
                if (Settings.HasTippedSub && Settings.SubExpirationDate > DateTime.UtcNow)
                    return "Thanks for Subscribing!";
                if (string.IsNullOrWhiteSpace(Settings.SubPrice))
                    return "Subscribe";

                return "Subscribe: " + Settings.SubPrice + " a month";
            }
        }

        /// <summary>
        /// ProPrice and SubPrice are computed from Settings and raise no change events of their
        /// own, so this must be called after the Settings values behind them change.
        /// </summary>
        public void UpdatePrice()
        {
            OnPropertyChanged(nameof(ProPrice));
            OnPropertyChanged(nameof(SubPrice));
        }
        void Review()
        {

            // Picks the store review identifier by platform: Android gets one value, and every
            // other platform gets the other.
            if (DeviceInfo.Platform == DevicePlatform.Android)
                CrossStoreReview.Current.OpenStoreReviewPage("ANDROID_PACKAGE_ID");
            else
                CrossStoreReview.Current.OpenStoreReviewPage("APP_STORE_ID");
        }


        /// <summary>
        /// The argument "sub" selects the subscription product, and any other value, including
        /// null, means a one-time donation. Donations are refused once HasTipped is set, while
        /// subscriptions can be bought again. A null purchase or a user cancel returns silently,
        /// other failures raise an alert, and success is recorded in Settings.
        /// </summary>
        async Task PurchasePro(string sub)
        {
            var isSub = false;

            if (sub == "sub")
            {
                isSub = true;
                //Process subscription
                if (IsBusy)
                    return;

            }
            else
            {
                //process donate
                if (IsBusy || Settings.HasTipped)
                    return;
            }


            IsBusy = true;

            try
            {
                //Check internet acess first
                var hasInternet = Connectivity.NetworkAccess == NetworkAccess.Internet;
                if (!hasInternet)
                {
                    await Application.Current.MainPage.DisplayAlert("No internet", "Please check internet connection and try purchase again.", "OK");
                    return;
                }
                // ConnectAsync returning false is handled here with its own alert, while
                // exceptions from it fall to the general catch below.
                var connected = await CrossInAppBilling.Current.ConnectAsync();
                if (!connected)
                {


                    //Couldn't connect
                    await Application.Current.MainPage.DisplayAlert("Unable to Connect", "Unable to connect to the app store, check your internet connectivity and try again.", "OK");
                    return;
                }

                IsBuying = true;
                //check purchases

                InAppBillingPurchase purchase = null;
                if (isSub)
                {
                    //Try to purchase the subscription
                    purchase = await CrossInAppBilling.Current.PurchaseAsync(productIdSub, ItemType.Subscription, verifyPurchase: null);

                }
                else
                {
                    //In-app purchase
                    purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.InAppPurchase, verifyPurchase: null);

                }


                //Did it purchase?
                if (purchase == null)
                {
                    // A null result ends the flow with no message, and the finally block still
                    // disconnects.
                    return;
                }
                else
                {

                    if (purchase.State == PurchaseState.Purchased)
                    {
                        if (isSub)
                        {
                            // Expiration is set locally to one month from now, so SubPrice shows
                            // the thank-you until the same time next month. RestorePurchases later
                            // recomputes it from the store's transaction date.
                            Settings.SubExpirationDate = DateTime.UtcNow.AddMonths(1);
                        }

                        if (isSub)
                            Settings.HasTippedSub = true;
                        else
                            Settings.HasTipped = true;

                        // Raises ProPrice and SubPrice so the buttons switch to their thank-you
                        // labels.
                        UpdatePrice();
                        try
                        {
                            //Acknowledge the purchase on Android
                            if (DeviceInfo.Platform == DevicePlatform.Android)
                            {
                                // Acknowledgement errors are swallowed, so a completed purchase
                                // still counts as successful. RestorePurchases acknowledges again
                                // if the store still reports it unacknowledged.
                                await CrossInAppBilling.Current.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                            }

                        }
                        catch { }
                        return;
                    }
                    else
                    {
                        // Any state other than Purchased is raised as a general billing error,
                        // which the switch below maps to the generic message.
                        throw new InAppBillingPurchaseException(PurchaseError.GeneralError);
                    }
                }

            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                //Billing Exception handle this based on the type
                string message = string.Empty;
                switch (purchaseEx.PurchaseError)
                {
                    case PurchaseError.AppStoreUnavailable:

                        message = "Currently the app store seems to be unavailble. Try again later.";
                        break;
                    case PurchaseError.BillingUnavailable:

                        message = "Billing seems to be unavailable, please try again later.";
                        break;
                    case PurchaseError.PaymentInvalid:

                        message = "Payment seems to be invalid, please try again.";
                        break;
                    case PurchaseError.PaymentNotAllowed:

                        message = "Payment does not seem to be enabled/allowed, please try again.";
                        break;
                    // Cancelling leaves the message empty, so the check after the switch returns
                    // without logging or alerting.
                    case PurchaseError.UserCancelled:
                        break;
                    default:

                        message = "Something has gone wrong, please try again.";
                        break;

                }

                if (string.IsNullOrWhiteSpace(message))
                    return;

                Console.WriteLine("Issue connecting: " + purchaseEx);
                await Application.Current.MainPage.DisplayAlert("Uh Oh!", message, "OK");
            }
            catch (Exception ex)
            {
                //Something else has gone wrong, log it
                Console.WriteLine("Issue connecting: " + ex);
                // Non-billing failures show the exception message to the user as a code.
                await Application.Current.MainPage.DisplayAlert("Uh Oh!", "Looks like something has gone wrong, please try again. Code: " + ex.Message, "OK");
            }
            finally
            {
                //Disconnect, it is okay if we never connected
                await CrossInAppBilling.Current.DisconnectAsync();
                IsBusy = false;
                IsBuying = false;
            }
        }

        /// <summary>
        /// Queries both purchase types and restores the local flags. The donation is restored when
        /// any in-app purchase has the donation product id. The subscription is restored when the
        /// newest subscription transaction is less than a month old. foundStuff records whether
        /// either was restored, and a not-found alert follows when neither was.
        /// </summary>
        async Task RestorePurchases()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                //Check internet acess first
                var hasInternet = Connectivity.NetworkAccess == NetworkAccess.Internet;
                if (!hasInternet)
                {
                    await Application.Current.MainPage.DisplayAlert("No internet", "Please check internet connection and try purchase again.", "OK");
                    return;
                }

                var connected = await CrossInAppBilling.Current.ConnectAsync();
                if (!connected)
                {
                    //Couldn't connect
                    await Application.Current.MainPage.DisplayAlert("Unable to Connect", "Unable to connect to the app store, check your internet connectivity and try again.", "OK");
                    return;
                }

                // IsBuying is raised only after a successful connection, so the buying state never
                // appears on the offline or connect-failure paths.
                IsBuying = true;
                var foundStuff = false;
                //check purchases
                var purchasesInApp = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase);
                // A null result is skipped rather than treated as an error, so the subscription
                // query still runs.
                if (purchasesInApp != null)
                {
                    if (purchasesInApp.Any(p => p.ProductId == productId))
                    {
                        foundStuff = true;
                        Settings.HasTipped = true;
                        OnPropertyChanged(nameof(ProPrice));

                        if (DeviceInfo.Platform == DevicePlatform.Android)
                        {
                            var iap = purchasesInApp.FirstOrDefault(p => p.ProductId == productId);
                            // If iap is null the expression becomes true and no acknowledgement is
                            // attempted, so only a purchase known to be unacknowledged is sent.
                            // Errors from the call are ignored so the restore continues.
                            if (!(iap?.IsAcknowledged ?? true))
                            {
                                try
                                {
                                    await CrossInAppBilling.Current.AcknowledgePurchaseAsync(iap.PurchaseToken);
                                }
                                catch (Exception ex) { }
                            }
                        }
                    }
                }


                var purchasesSub = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription);

                if (purchasesSub != null)
                {
                    if (purchasesSub.Any(p => p.ProductId == productIdSub))
                    {
                        // The newest entry is taken from the whole subscription list, ordered by
                        // TransactionDateUtc, not only from entries matching productIdSub.
                        var purchase = purchasesSub.OrderByDescending(i => i.TransactionDateUtc).FirstOrDefault();

                        if (purchase == null)
                            return;


                        // A subscription counts as active for one month after its latest
                        // transaction. For example, a transaction 20 days ago gives an expiration
                        // about 10 days ahead, while one 40 days ago restores nothing.
                        if (purchase.TransactionDateUtc.AddMonths(1) > DateTime.UtcNow)
                        {
                            foundStuff = true;
                            Settings.HasTippedSub = true;
                            Settings.SubExpirationDate = purchase.TransactionDateUtc.AddMonths(1);

                            OnPropertyChanged(nameof(SubPrice));
                        }

                        //Check to see if we need to "ack" play subscription
                        if (DeviceInfo.Platform == DevicePlatform.Android)
                        {
                            // On Android the purchase is acknowledged even when the subscription
                            // is no longer active, as long as the store reports it unacknowledged.
                            if (!purchase.IsAcknowledged)
                            {
                                try
                                {
                                    await CrossInAppBilling.Current.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                                }
                                catch (Exception ex) { }
                            }
                        }

                    }
                }

                // The alert is skipped when either purchase was restored. An exception skips it
                // too and shows the error alert instead.
                if (!foundStuff)
                {
                    await Application.Current.MainPage.DisplayAlert("Hmmmm!", "Looks like we couldn't find your previous purchase. Tap on the purchase button to attempt to purchase or restore donation.", "OK");
                }




            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Uh Oh!", "Looks like something has gone wrong, please try again or tap on the Purchase button to attempt to restore this specific purchase.  Code: " + ex.Message, "OK");
            }
            finally
            {
                //Disconnect, it is okay if we never connected
                await CrossInAppBilling.Current.DisconnectAsync();
                IsBusy = false;
                IsBuying = false;
            }
        }

        /// <summary>
        /// Opens the platform mail composer, prefilled with app version, build, OS, OS version,
        /// manufacturer and device model, and leaves room for the user's text. Any exception from
        /// building or composing shows an alert that includes the error message.
        /// </summary>
        public async Task SendEmail()
        {

            try
            {
                var sb = new StringBuilder();

                sb.AppendLine("App Version: " + AppInfo.VersionString + " | Build: " + AppInfo.BuildString);
                sb.AppendLine($"OS: {DeviceInfo.Platform}");
                sb.AppendLine("OS Version: " + DeviceInfo.VersionString);
                sb.AppendLine("Manufacturer: " + DeviceInfo.Manufacturer);
                sb.AppendLine("Device Model: " + DeviceInfo.Model);
                sb.AppendLine(string.Empty);
                sb.AppendLine("Please let me know what issues you are having or supply feedback here:");

                var message = new EmailMessage
                {
                    Subject = "Valdavio Nordic Feedback/Support",
                    To = new List<string>(new[] { "support@appmaker.example" }),
                    Body = sb.ToString()
                };

                await Email.ComposeAsync(message);
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Unable to send email", "Looks like something has gone wrong. Please email support@appmaker.example directly. Error: " + ex.Message, "OK");
            }
        }
    }
}

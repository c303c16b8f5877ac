/*
 * Lists the user's store purchases for display. RestorePurchases checks network access and
 * connects to the billing service. It then refills Purchases with in-app purchases followed by
 * subscriptions sorted newest first. IsBusy blocks re-entry, and IsBuying is raised only once the
 * store connection is up. The finally block resets both and disconnects on every exit path,
 * including the early returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Valdavio.ViewModels
{
    public class PurchasesViewModel : ViewModelBase
    {
        private bool isBuying = false;
        public ObservableRangeCollection<InAppBillingPurchase> Purchases { get; } = new ObservableRangeCollection<InAppBillingPurchase>();

        public PurchasesViewModel()
        {
            RestoreCommand = new AsyncCommand(RestorePurchases);
        }


        public AsyncCommand RestoreCommand { get; }
        /// <summary>
        /// Kept separate from IsBusy so the view can show a purchase-in-progress state only after
        /// the store connection succeeds.
        /// </summary>
        public bool IsBuying
        {
            get => isBuying;
            set
            {
                isBuying = value;
                OnPropertyChanged(nameof(IsBuying));
            }
        }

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
                    // Returning inside try still runs the finally block, so IsBusy is reset and
                    // DisconnectAsync is called.
                    return;
                }
                var connected = await CrossInAppBilling.Current.ConnectAsync();
                if (!connected)
                {
                    await Application.Current.MainPage.DisplayAlert("Unable to Connect", "Unable to connect to the app store, check your internet connectivity and try again.", "OK");
                    return;
                }
                IsBuying = true;
                //check purchases

                var purchasesInApp = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase);
                // Cleared only after the first query returns, so a failure there leaves the
                // previous list. If the subscription query then fails, the list holds only in-app
                // purchases.
                Purchases.Clear();

                if (purchasesInApp.Any())
                {
                    Purchases.AddRange(purchasesInApp, NotifyCollectionChangedAction.Add);
                }

                var purchasesSub = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription);

                if (purchasesSub.Any())
                {
                    Purchases.AddRange(purchasesSub.OrderByDescending(i => i.TransactionDateUtc), NotifyCollectionChangedAction.Add);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from ConnectAsync or either query, ends here with the
                // exception message shown to the user.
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
    }




}

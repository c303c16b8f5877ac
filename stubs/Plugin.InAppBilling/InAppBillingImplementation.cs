// Stand-in for Plugin.InAppBilling's store: it answers unpaid; purchases and products exist only when a test places them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation
    {
        readonly object locker = new object();
        readonly Dictionary<ItemType, List<InAppBillingPurchase>> purchases = new Dictionary<ItemType, List<InAppBillingPurchase>>
        {
            [ItemType.InAppPurchase] = new List<InAppBillingPurchase>(),
            [ItemType.Subscription] = new List<InAppBillingPurchase>()
        };
        readonly Dictionary<ItemType, List<InAppBillingProduct>> products = new Dictionary<ItemType, List<InAppBillingProduct>>
        {
            [ItemType.InAppPurchase] = new List<InAppBillingProduct>(),
            [ItemType.Subscription] = new List<InAppBillingProduct>()
        };

        /// <summary>
        /// Always answers true at once, where the plugin connects to the platform's billing service
        /// and can answer false.
        /// </summary>
        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        /// <summary>
        /// Lists only what AddPurchase has placed, as a copy, instead of asking a store.
        /// </summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            lock (locker)
            {
                return Task.FromResult<IEnumerable<InAppBillingPurchase>>(purchases[itemType].ToList());
            }
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            lock (locker)
            {
                var ids = productIds ?? new string[0];
                var found = products[itemType].Where(p => ids.Contains(p.ProductId)).ToList();
                return Task.FromResult<IEnumerable<InAppBillingProduct>>(found);
            }
        }

        // The stand-in store takes no payment: every purchase fails as billing unavailable.
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            return Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException(PurchaseError.BillingUnavailable));
        }

        /// <summary>
        /// Answers true for any token, with no store to acknowledge it to.
        /// </summary>
        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken) => Task.FromResult(true);

        // For tests: what the store knows.
        public void AddPurchase(ItemType itemType, InAppBillingPurchase purchase)
        {
            if (purchase == null)
                throw new ArgumentNullException(nameof(purchase));

            lock (locker)
            {
                purchases[itemType].Add(purchase);
            }
        }

        public void AddProduct(ItemType itemType, InAppBillingProduct product)
        {
            if (product == null)
                throw new ArgumentNullException(nameof(product));

            lock (locker)
            {
                products[itemType].Add(product);
            }
        }

        public void Clear()
        {
            lock (locker)
            {
                foreach (var list in purchases.Values)
                    list.Clear();
                foreach (var list in products.Values)
                    list.Clear();
            }
        }
    }
}

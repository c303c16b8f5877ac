// Stand-in for Plugin.InAppBilling's data types: purchases, products, their states and the billing errors.
using System;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Purchased,
        Canceled,
        Refunded,
        Purchasing,
        Failed,
        Restored,
        Deferred,
        PaymentPending,
        Unknown
    }

    public enum ConsumptionState
    {
        NoYetConsumed,
        Consumed
    }

    public enum PurchaseError
    {
        AppStoreUnavailable,
        BillingUnavailable,
        PaymentInvalid,
        PaymentNotAllowed,
        UserCancelled,
        GeneralError
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }

        public string ProductId { get; set; }

        public DateTime TransactionDateUtc { get; set; }

        public bool AutoRenewing { get; set; }

        public ConsumptionState ConsumptionState { get; set; }

        public bool IsAcknowledged { get; set; }

        public PurchaseState State { get; set; }

        public string PurchaseToken { get; set; }
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }

        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error)
            : base("Unable to process purchase: " + error)
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    /// <summary>
    /// Empty here, while the plugin's interface declares a method for verifying a purchase.
    /// </summary>
    public interface IInAppBillingVerifyPurchase
    {
    }
}

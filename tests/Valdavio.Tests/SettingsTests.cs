/*
 * Drives the Settings tab: the theme choice with its saved value and status bar colour, the
 * store's answers to donating, subscribing and restoring, prices, the support email, review and
 * licence links, and a hidden purchases page. Products and purchases are put into
 * CrossInAppBilling.Current after the Phone is built, because its constructor clears them.
 */
using System;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xunit;

namespace Valdavio.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// A purchased, acknowledged purchase with a fixed order id; only the product and date
        /// vary.
        /// </summary>
        static InAppBillingPurchase Purchase(string productId, DateTime date) =>
            new InAppBillingPurchase { Id = "order-1", ProductId = productId, TransactionDateUtc = date, State = PurchaseState.Purchased, IsAcknowledged = true };

        [Fact]
        public void Theme_is_saved_and_applied_and_checked_after_a_restart()
        {
            using var phone = new Phone();

            var output = Phone.Last(phone.Run("tab Settings", "toggle Dark"));

            // Dark is saved as 2 and System as 0, the same order as AppTheme's members; each Get
            // uses a default other than the expected value, so a missing key cannot pass.
            Assert.Equal(2, Preferences.Get("Theme", 0));
            // Right after the toggle the status bar turns black with a dark tint, before the rest
            // of the page prints.
            Assert.StartsWith("> toggle Dark\n[status bar] #FF000000, dark tint True", output);
            // A new run reads the saved theme back and checks Dark's radio button.
            Assert.Contains("( ) System ( ) Light (o) Dark", Phone.Last(phone.Run("tab Settings")));
            Assert.Contains("[status bar] #FFFFFFFF, dark tint False", Phone.Last(phone.Run("tab Settings", "toggle System")));
            Assert.Equal(0, Preferences.Get("Theme", 2));
        }

        [Fact]
        public void The_store_answers_unpaid_donations_fail_and_restore_finds_nothing()
        {
            using var phone = new Phone();

            var output = phone.Run("tab Settings", "tap Donate", "tap Subscribe", "tap Restore Purchases");

            // Split's piece count minus one counts the alert: with no products in the store both
            // Donate and Subscribe are expected to fail.
            Assert.Equal(2, output.Split("[alert] Uh Oh!: Billing seems to be unavailable, please try again later. (OK)").Length - 1);
            Assert.Contains("[alert] Hmmmm!: Looks like we couldn't find your previous purchase.", output);
            // With no prices known both buttons keep their bare labels.
            Assert.Contains("[Donate]\n[Subscribe]", Phone.Last(output));
        }

        [Fact]
        public void Prices_show_when_the_store_gives_them()
        {
            using var phone = new Phone();
            // The donation is valdaviotip and the subscription valdaviosub; their prices are
            // expected in the button labels, the subscription's with "a month" after it.
            CrossInAppBilling.Current.AddProduct(ItemType.InAppPurchase, new InAppBillingProduct { ProductId = "valdaviotip", LocalizedPrice = "$2.99" });
            CrossInAppBilling.Current.AddProduct(ItemType.Subscription, new InAppBillingProduct { ProductId = "valdaviosub", LocalizedPrice = "$0.99" });

            Assert.Contains("[Donate: $2.99]\n[Subscribe: $0.99 a month]", phone.Run("tab Settings"));
        }

        [Fact]
        public void Restore_skips_an_expired_subscription_and_marks_a_donation()
        {
            using var phone = new Phone();
            // A subscription bought two months ago is expected to count as expired, so restore
            // finds nothing and Subscribe keeps its plain label.
            CrossInAppBilling.Current.AddPurchase(ItemType.Subscription, Purchase("valdaviosub", DateTime.UtcNow.AddMonths(-2)));

            var output = Phone.Last(phone.Run("tab Settings", "tap Restore Purchases"));
            Assert.Contains("[alert] Hmmmm!", output);
            Assert.Contains("[Subscribe]", output);

            // These are added to the same store, so the expired purchase is still there; the
            // donation and a two-day-old subscription are expected to be found and the donation
            // saved as HasTipped.
            CrossInAppBilling.Current.AddPurchase(ItemType.InAppPurchase, Purchase("valdaviotip", DateTime.UtcNow));
            CrossInAppBilling.Current.AddPurchase(ItemType.Subscription, Purchase("valdaviosub", DateTime.UtcNow.AddDays(-2)));
            output = Phone.Last(phone.Run("tab Settings", "tap Restore Purchases"));
            Assert.DoesNotContain("Hmmmm!", output);
            Assert.Contains("[Thanks for Donating!]\n[Thanks for Subscribing!]", output);
            Assert.True(Preferences.Get("HasTipped", false));
        }

        [Fact]
        public void Support_email_review_licences_and_version()
        {
            using var phone = new Phone();

            var output = phone.Run("tab Settings", "tap Email Support", "tap Leave a Review", "tap Open Source Licenses");

            // The email's body starts with the app version line, followed by OS lines later in the
            // body.
            Assert.Contains("[email] to: support@appmaker.example, subject: Valdavio Nordic Feedback/Support\nApp Version: ", output);
            Assert.Contains("OS: Android\nOS Version: 11\nManufacturer: ", output);
            Assert.Contains("[review] store page ANDROID_PACKAGE_ID", output);
            Assert.Contains("[browser] https://appmaker.example/oss-licenses/", output);
            Assert.Contains("Copyright Refractored LLC v", output);
        }

        [Fact]
        public void Thirty_one_taps_on_the_version_open_purchases_and_close_goes_back()
        {
            using var phone = new Phone();
            CrossInAppBilling.Current.AddPurchase(ItemType.InAppPurchase, Purchase("valdaviotip", DateTime.UtcNow));
            var taps = new string[33];
            taps[0] = "tab Settings";
            for (var i = 1; i < 32; i++)
                taps[i] = "tap Copyright";
            taps[32] = "tap Close";

            var output = phone.Run(taps);

            // The purchases page must appear exactly once over all 31 taps.
            Assert.Equal(1, output.Split("=== Purchases ===").Length - 1);
            Assert.Contains("=== Purchases ===\nProductId valdaviotip\nDate ", output);
            Assert.Contains("State Purchased", output);
            // Close returns straight to the Settings page.
            Assert.Contains("> tap Close\n=== Settings ===", output);
        }
    }
}

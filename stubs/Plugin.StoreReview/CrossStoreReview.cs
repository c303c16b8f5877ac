// Stand-in for Plugin.StoreReview: prints the review request or the store page the phone would open.
using System;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        public static StoreReviewImplementation Current { get; } = new StoreReviewImplementation();
    }

    public class StoreReviewImplementation
    {
        /// <summary>
        /// testMode is ignored here, while the plugin on Android uses it to ask a test review
        /// manager instead.
        /// </summary>
        public Task RequestReview(bool testMode)
        {
            Console.Out.WriteLine("[review] review requested");
            return Task.CompletedTask;
        }

        public void OpenStoreReviewPage(string appId)
        {
            Console.Out.WriteLine("[review] store page " + appId);
        }
    }
}

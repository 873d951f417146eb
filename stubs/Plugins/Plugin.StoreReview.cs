// Stand-in for Plugin.StoreReview on a device without an app store: no store app takes the request, which the
// device writes to its output.
using System;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    public interface IStoreReview
    {
        void OpenStoreListing(string appId);
        Task RequestReview(bool testMode);
    }

    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new NoStore();

        class NoStore : IStoreReview
        {
            public void OpenStoreListing(string appId) => Console.WriteLine($"[store] no store app for market://details?id={appId}");

            public Task RequestReview(bool testMode)
            {
                Console.WriteLine("[store] no store app to ask for a review");
                return Task.CompletedTask;
            }
        }
    }
}

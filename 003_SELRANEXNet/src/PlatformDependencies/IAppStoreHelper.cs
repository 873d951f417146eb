namespace SELRANEX.Net.PlatformDependencies
{
    /// <summary>
    /// Interface members are public by default, so the modifier on OpenAppStore changes nothing.
    /// </summary>
    public interface IAppStoreHelper
    {
        /// <summary>
        /// Platform specific call to open or show prompt to review the App in the StoreApp
        /// </summary>
        void RequestReviewOrOpenAppStore();

        /// <summary>
        /// Platform specific call to ask an external call to external web page or StoreApp
        /// </summary>
        public void OpenAppStore();
    }
}

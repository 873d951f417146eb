using System.Threading.Tasks;
using BraroNix.Lifecycle;
using BraroNix.Security;
using SELRANEX.Net.Configuration;

namespace SELRANEX.Net.Services.Notifications
{
    /// <summary>
    /// Asks MNS whether this version of the app may still be used, and decides whether the answer
    /// must be shown (Mns2LifecyclePage).
    /// </summary>
    public static class Mns2LifecycleService
    {
        /// <summary>
        /// Null when there is nothing to show: no answer, CanIgnore without a message, or an
        /// optional answer (CanIgnore, CanUpdate, CanIgnoreOrUpdate) that was shown before with the
        /// same version and message. MustUpdate, Blacklisted and Force are returned every time.
        /// </summary>
        public static async Task<Mns2LifecycleResponse> GetLifecycleResultToHandleAsync()
        {
            var result = await Lifecycle.UpdateCheckAsync(GlobalAppSettings.Settings.MnsAppId, GlobalAppSettings.Settings.TargetEnvironment);

            if (result == null || result.Status == Mns2Status.CanIgnore && string.IsNullOrEmpty(result.Message))
            {
                return null;
            }

            if (result.Status == Mns2Status.MustUpdate || result.Status == Mns2Status.Blacklisted || result.Status == Mns2Status.Force)
            {
                return result;
            }

            // The last optional answer shown is kept, so the same notice is not shown at every start. Its status,
            // version and message are kept as plain text: Json.NET's process-wide defaults change with the data loaded.
            var resultAsString = string.Join("\n", result.Status, result.LatestVersion, result.Message);
            if (HardwareValueStorage.TryGetValue(AppSettings.MnsLifecycleResultStorageKey, AppSettings.KeyChainPassword, out string handledResult)
                && handledResult == resultAsString)
            {
                return null;
            }

            HardwareValueStorage.SetValue(AppSettings.MnsLifecycleResultStorageKey, AppSettings.KeyChainPassword, resultAsString);
            return result;
        }
    }
}

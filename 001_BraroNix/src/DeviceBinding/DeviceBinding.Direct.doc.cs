using System.Threading.Tasks;
using BraroNix.Configuration;
using BraroNix.DeviceBinding.Shared.Results;
using JetBrains.Annotations;

namespace BraroNix.DeviceBinding
{
    /// <summary>
    /// Use this class to enroll a device using the Direct Enrollment option of the Device Binding API
    /// </summary>
    public static class Direct
    {
        /// <summary>
        /// One instance per process, shared by every call. It is set once by InitializeAsync and
        /// never cleared here.
        /// </summary>
        private static DeviceBindingInstance _deviceBinding;

        public static bool IsInitialized => _deviceBinding != null;

        /// <summary>
        /// Throws NotInitializedException before InitializeAsync rather than returning false.
        /// </summary>
        public static bool IsRegistered => Internal.InternalHelpers.ReturnValueOrThrowIfNotInitialized(typeof(Direct), _deviceBinding, _deviceBinding?.IsRegistered ?? false);

        /// <summary>
        /// Task that initializes the DeviceBinding Component.
        /// </summary>
        /// <param name="targetEnvironment">Target Environment setting</param>
        /// <param name="appId">Application ID setting</param>
        /// <param name="privateKey">EC Private Key setting</param>
        /// <returns></returns>
        [PublicAPI]
        public static Task InitializeAsync(TargetEnvironment targetEnvironment, string appId, string privateKey)
        {
            // A second call is ignored with a warning even if its arguments differ, so the first
            // environment and keys stay.
            if (_deviceBinding != null)
            {
                Logging.Logging.InternalLog(Logging.LogLevel.Warning, $"{nameof(Direct)} has already been initialized, calling this method again will not do anything.");
                return Task.CompletedTask;
            }

            if (string.IsNullOrEmpty(appId))
            {
                throw new System.ArgumentNullException(nameof(appId), "App ID is a required parameter");
            }

            if (string.IsNullOrEmpty(privateKey))
            {
                throw new System.ArgumentNullException(nameof(privateKey), "Private key is a required parameter");
            }

            // Assigned before the async initialization finishes. IsInitialized is then true, and a
            // failed initialization is not retried by calling again.
            _deviceBinding = new DeviceBindingInstance(DeviceBindingInstance.DeviceBindingStyle.Direct, targetEnvironment, appId, privateKey);
            return _deviceBinding.InitializeAsync();
        }

        /// <summary>
        /// Task that returns an Access Token to access the protected resource.
        /// </summary>
        /// <returns>The Access token</returns>
        [PublicAPI]
        public static Task<AccessTokenResult> GetAccessTokenAsync()
        {
            Internal.InternalHelpers.ThrowIfNotInitialized(typeof(Direct), _deviceBinding);
            return _deviceBinding.GetAccessTokenAsync();
        }

        /// <summary>
        /// Task that registers the current device to the DBO API.
        /// </summary>
        /// <returns>The state of the registration process</returns>
        [PublicAPI]
        public static Task<State> RegisterDeviceAsync()
        {
            Internal.InternalHelpers.ThrowIfNotInitialized(typeof(Direct), _deviceBinding);
            // Direct enrolment sends an empty string where Invite sends the user's email address.
            return _deviceBinding.RegisterAsync("");
        }

        /// <summary>
        /// Task that deregisters the current device from the DBO API.
        /// </summary>
        /// <returns>The state of the deregistration process</returns>
        [PublicAPI]
        public static Task<State> DeregisterDeviceAsync()
        {
            Internal.InternalHelpers.ThrowIfNotInitialized(typeof(Direct), _deviceBinding);
            return _deviceBinding.DeregisterAsync();
        }
    }
}

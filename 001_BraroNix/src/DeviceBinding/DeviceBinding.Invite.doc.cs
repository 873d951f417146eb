using System;
using System.Threading.Tasks;
using BraroNix.Configuration;
using BraroNix.DeviceBinding.Shared;
using BraroNix.DeviceBinding.Shared.Results;
using BraroNix.Logging;
using JetBrains.Annotations;

namespace BraroNix.DeviceBinding
{
    /// <summary>
    /// Use this class to enroll a device using the Invite Enrollment option of the Device Binding API
    /// </summary>
    public static class Invite
    {
        /// <summary>
        /// Kept apart from Direct's instance, so both styles can be initialized side by side.
        /// </summary>
        private static DeviceBindingInstance _deviceBinding;

        public static bool IsInitialized => _deviceBinding != null;

        public static bool IsRegistered => Internal.InternalHelpers.ReturnValueOrThrowIfNotInitialized(typeof(Invite), _deviceBinding, _deviceBinding?.IsRegistered ?? false);

        /// <summary>
        /// Task that initializes the DeviceBinding Component.
        /// </summary>
        /// <param name="targetEnvironment">Target Environment setting</param>
        /// <param name="appId">Application ID setting</param>
        /// <param name="privateKey">EC Private Key setting (optional)</param>
        /// <returns></returns>
        [PublicAPI]
        public static Task InitializeAsync(TargetEnvironment targetEnvironment, string appId, string privateKey)
        {
            // A second call is ignored with a warning even if its arguments differ, so the first
            // environment and keys stay.
            if (_deviceBinding != null)
            {
                Logging.Logging.InternalLog(Logging.LogLevel.Warning, $"{nameof(Invite)} has already been initialized, calling this method again will not do anything.");
                return Task.CompletedTask;
            }

            // Unlike Direct, the private key may be empty here. RegisterUserAsync and
            // DeregisterUserAsync then throw InvalidOperationException.
            if (string.IsNullOrEmpty(appId))
            {
                throw new System.ArgumentNullException(nameof(appId), "App ID is a required parameter");
            }

            // Assigned before the async initialization finishes, so a failed initialization is not
            // retried by calling again.
            _deviceBinding = new DeviceBindingInstance(DeviceBindingInstance.DeviceBindingStyle.Invite, targetEnvironment, appId, privateKey);
            return _deviceBinding.InitializeAsync();
        }

        /// <summary>
        /// Task that returns an Access Token to access the protected resource.
        /// </summary>
        /// <returns>The Access token</returns>
        [PublicAPI]
        public static Task<AccessTokenResult> GetAccessTokenAsync()
        {
            Internal.InternalHelpers.ThrowIfNotInitialized(typeof(Invite), _deviceBinding);
            return _deviceBinding.GetAccessTokenAsync();
        }

        /// <summary>
        /// Task that registers the user to the DBO API.
        /// </summary>
        /// <returns>The state of registration process</returns>
        /// <param name="emailAddress">Registration email address.</param>
        [PublicAPI]
        public static Task<State> RegisterUserAsync(string emailAddress)
        {
            Internal.InternalHelpers.ThrowIfNotInitialized(typeof(Invite), _deviceBinding);
            // The key is checked before the email, so a missing key is reported first.
            if (string.IsNullOrEmpty(_deviceBinding.SigningPrivateKey))
            {
                throw new InvalidOperationException("This function can only be called if the component has been initialized with a valid EC Private Key");
            }
            
            if (string.IsNullOrEmpty(emailAddress))
            {
                throw new ArgumentNullException(nameof(emailAddress), "Email is a required parameter");
            }
            return _deviceBinding.RegisterAsync(emailAddress);
        }

        /// <summary>
        /// Task that starts the enrollment process for the user to the DBO API.
        /// </summary>
        /// <returns>The state of the enrollment process</returns>
        /// <param name="emailAddress">Registration email address.</param>
        /// <param name="activationCode">Activation code.</param>
        /// <param name="apiVersion">DBO API version.</param>
        [PublicAPI]
        public static Task<State> ActivateUserAsync(string emailAddress, string activationCode, ApiVersion apiVersion = ApiVersion.V1)
        {
            // Activation needs no private key, only the email address and activation code.
            Internal.InternalHelpers.ThrowIfNotInitialized(typeof(Invite), _deviceBinding);
            if (string.IsNullOrEmpty(emailAddress))
            {
                throw new ArgumentNullException(nameof(emailAddress), "Email is a required parameter");
            }
            
            if (string.IsNullOrEmpty(activationCode))
            {
                throw new ArgumentNullException(nameof(activationCode), "Activation Code is a required parameter");
            }
            
            // apiVersion defaults to V1 when the caller gives none.
            return _deviceBinding.StartEnrollmentAsync(emailAddress, activationCode, apiVersion);
        }

        /// <summary>
        /// Task that deregisters the user from the DBO API.
        /// </summary>
        /// <returns>The state of the deregistration process</returns>
        [PublicAPI]
        public static Task<State> DeregisterUserAsync()
        {
            Internal.InternalHelpers.ThrowIfNotInitialized(typeof(Invite), _deviceBinding);
            // Deregistration also needs the private key given at initialization.
            if (string.IsNullOrEmpty(_deviceBinding.SigningPrivateKey))
            {
                throw new InvalidOperationException("This function can only be called if the component has been initialized with a valid EC Private Key");
            }
            return _deviceBinding.DeregisterAsync();
        }
        
        /// <summary>
        /// Task that requests an activation code, which will be send to the given email address
        /// </summary>
        /// <returns>The state of the activation code process</returns>
        /// <param name="emailAddress">Registration email address.</param>
        [PublicAPI]
        public static Task<State> RequestActivationCodeAsync(string emailAddress)
        {
            // Requesting a code needs no private key, only an email address.
            Internal.InternalHelpers.ThrowIfNotInitialized(typeof(Invite), _deviceBinding);
            if (string.IsNullOrEmpty(emailAddress))
            {
                throw new ArgumentNullException(nameof(emailAddress), "Email is a required parameter");
            }
            return _deviceBinding.RequestActivationCodeAsync(emailAddress);
        }
    }
}

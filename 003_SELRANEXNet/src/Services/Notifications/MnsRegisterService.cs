/*
 * Connects the signed-in user to the BraroNix notification service and removes the device again.
 * Registration only goes ahead once a device token is stored in Preferences under
 * "NotificationDeviceToken". It initializes the library if needed, registers the user key read
 * from the access token, and on success broadcasts "MnsRegistered" through MessagingCenter. Both
 * registration and deregistration report failure to Analytics through TrackException, with flags
 * describing the notification state, and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraroNix.Analytics;
using BraroNix.Notification;
using BraroNix.Notification.Shared.Enum;
using Xamarin.Essentials;
using Xamarin.Forms;
using Microsoft.Extensions.DependencyInjection;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Data.Models.Exceptions;
using SELRANEX.Net.Helpers;

namespace SELRANEX.Net.Services.Notifications
{
    public class MnsRegisterService
    {
        private static MnsRegisterService _instance;
        private readonly IAuthenticationService _authenticationService;

        public MnsRegisterService(IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;
        }

        /// <summary>
        /// The lazy instance is built with ActivatorUtilities from
        /// ServiceContainer.ServiceProvider, so IAuthenticationService comes from the container.
        /// The public constructor also lets the container create separate instances.
        /// </summary>
        public static MnsRegisterService Instance => _instance ?? (_instance = ActivatorUtilities.CreateInstance<MnsRegisterService>(ServiceContainer.ServiceProvider));

        public async Task<bool> RegisterAsync()
        {
            try
            {
                // When no device token is stored, the method returns false without touching the
                // notification library.
                if (string.IsNullOrEmpty(Preferences.Get("NotificationDeviceToken", null)))
                {
                    // MNS is not registered on the device, no further action
                    return false;
                }

                if (!BraroNix.Notification.Notification.IsInitialized)
                {
                    // Target environment and app id come from GlobalAppSettings; the last two
                    // arguments are passed as empty strings.
                    await BraroNix.Notification.Notification.InitializeAsync(GlobalAppSettings.Settings.TargetEnvironment, GlobalAppSettings.Settings.MnsAppId, "", "");
                }

                // If initialization did not succeed, or the library has no token yet, control
                // falls through to the final return false without registering.
                if (BraroNix.Notification.Notification.IsInitialized && !string.IsNullOrEmpty(BraroNix.Notification.Notification.NotificationToken))
                {
                    // The user key is taken from the JWT access token that IAuthenticationService
                    // returns; the second argument is null.
                    var result = await BraroNix.Notification.Notification.RegisterAsync(JwtTokenHelper.GetUserKeyFromToken(await _authenticationService.GetAccessToken()), null);

                    if(!result)
                    {
                        TrackException("Registration UserKey at MNS failed", nameof(RegisterAsync));
                    }

                    if (result)
                    {
                        MessagingCenter.Send(this, "MnsRegistered");
                    }
                    return result;
                }
            }
            catch (Exception e)
            {
                // Any exception from these steps is logged as handled, and the method then returns
                // false.
                Analytics.TrackHandledException(e);
            }
            return false;
        }

        public async Task<bool> DeregisterAsync()
        {
            // Unlike RegisterAsync, this call is not inside try/catch, so an exception from the
            // library reaches the caller.
            var unregisterAtMnsResult = await BraroNix.Notification.Notification.DeregisterAsync(DeregisterType.DeviceToken);

            if (!unregisterAtMnsResult)
            {
                TrackException("Unregister at MNS failed", nameof(DeregisterAsync));
            }

            return unregisterAtMnsResult;
        }

        private void TrackException(string message, string methodname)
        {
            var mnsNotificationException = new MnsNotificationException(message);
            // Only whether the stored device token is present is recorded, not its value.
            var notificationDeviceToken = !string.IsNullOrWhiteSpace(Preferences.Get("NotificationDeviceToken", null));

            // The property values show initialization, registration and user-key state at the
            // moment of failure, which helps tell a missing token apart from a failed server call.
            Analytics.TrackHandledException(mnsNotificationException, new Dictionary<string, string>
            {
                { "Method", methodname },
                { "ErrorMessage", mnsNotificationException.Message ?? "" },
                { "Notification.IsInitialized", $"{BraroNix.Notification.Notification.IsInitialized}" },
                { "Notification.IsRegistered", $"{BraroNix.Notification.Notification.IsRegistered}" },
                { "Notification.UserKey has Value", $"{!string.IsNullOrWhiteSpace(BraroNix.Notification.Notification.UserKey)}" },
                { "NotificationDeviceToken has Value", $"{notificationDeviceToken}" }
            });
        }
    }
}

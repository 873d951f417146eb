using System.Security.Cryptography;

namespace SELRANEX.Net.Resources
{
    /// <summary>
    /// Constants Class.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The backend token is used when calling the backend directly. This is temporarily until we use the proper tokens.
        /// </summary>
        public const string BackendToken = "Backend-Token";

        /// <summary>
        /// Stores the device token for push notifications.
        /// </summary>
        public const string NotificationDeviceTokenKey = "NotificationDeviceToken";

        /// <summary>
        /// Stores the status of the enrollment.
        /// </summary>
        public const string EnrollmentStatus = "EnrollmentStatus";

        /// <summary>
        /// Stores the app instance.
        /// </summary>
        public const string AppInstance = "AppInstance";

        /// <summary>
        /// Stores the <see cref="bool"/> that set if the user has given permission for tracking.
        /// </summary>
        public const string TrackingToegestaan = "TrackingToegestaan";

        /// <summary>
        /// Stores the <see cref="bool"/> that set if the tracking has been initialized.
        /// </summary>
        public const string TrackingInitialized = "TrackingInitialized";

        /// <summary>
        /// Stores the <see cref="bool"/> that set if the user has given permission for system notifications.
        /// </summary>
        public const string SystemNotificatiesEnabled = "SystemNotificatiesToegestaan";

        /// <summary>
        /// Stores the <see cref="bool"/> that set if the user wants to receive messages from Datalab about news, unused features, inconvenient bugs and the like.
        /// </summary>
        public const string MnsNotificationsWantedByUser = "MnsNotificatiesGewenstDoorGebruiker";

        /// <summary>
        /// Key voor een WasOnboardingAfgerond dus deze en de Utils.WasOnboardingAfgerond worden gebruikt
        /// </summary>
        public const string KeyOnboardingVoltooid = "KeyOnboardingVoltooid";

        /// <summary>
        /// Key wether the user has already been asked for permission to send new notifications.
        /// </summary>
        public const string HasRequestedNotifications = "HasRequestedNotifications";

        /// <summary>
        /// Key wether the user has already been shown the notification settings in the OS
        /// </summary>
        public const string HasOpenedOsNotificationSettings = "HasOpenedOsNotificationSettings";

        /// <summary>
        /// AppOpenedCounter
        /// </summary>
        public const string AppOpenedCounter = "AppOpenedCounter";

        /// <summary>
        /// ShowRotatePopupKey
        /// </summary>
        public const string ShowRotatePopupKey = "ShowRotatePopupKey";

        /// <summary>
        /// KlantbeeldAnalyticsRegistered
        /// </summary>
        public const string KlantbeeldAnalyticsRegistered = "KlantbeeldAnalyticsRegistered";

        /// <summary>
        /// NamedParametersVoorApp
        /// </summary>
        public const string NamedParametersVoorApp = "NamedParametersVoorApp";

        /// <summary>
        /// KeyGegevensVerzamelenNietAkkoord
        /// </summary>
        public const string KeyGegevensVerzamelenNietAkkoord = "GegevensVerzamelenNietAkkoord";

        /// <summary>
        /// KeyBiometricsUseWanted
        /// </summary>
        public const string KeyBiometricsUseWanted = "FingerprintUseWanted";

        /// <summary>
        /// KeyTouchIDSecuredDatabaseKey
        /// </summary>
        public const string KeyTouchIDSecuredDatabaseKey = "TouchIDSecuredDatabaseKey";

        /// <summary>
        /// KeyLastAuthenticatedAppActivity
        /// </summary>
        public const string KeyLastAuthenticatedAppActivity = "LastAuthenticatedAppActivity";

        /// <summary>
        /// KeyTouchIDSecuredLastAuthenticatedAppActivity
        /// </summary>
        public const string KeyTouchIDSecuredLastAuthenticatedAppActivity =
            "TouchIDSecuredLastAuthenticatedAppActivity";

        /// <summary>
        /// KeyInvalidPinAttemptsCounter
        /// </summary>
        public const string KeyInvalidPinAttemptsCounter = "InvalidPinAttemptsCounter";

        /// <summary>
        /// KeyPinserverRegistrationData
        /// </summary>
        public const string KeyPinserverRegistrationData = "PinserverRegistrationData";

        /// <summary>
        /// PinRegistered
        /// </summary>
        public const string PinRegistered = "PinRegistered";

        /// <summary>
        /// AppRegistrationSuccessful
        /// </summary>
        public const string AppRegistrationSuccessful = "AppRegistrationSuccessful";

        /// <summary>
        /// MacUserUnknown
        /// </summary>
        public const string MacUserUnknown = "MacUserUnknown";

        /// <summary>
        /// Each value is the stored key, and it sometimes differs from the member name, as here
        /// with Month. If a value changes, data saved under the old key is no longer found.
        /// </summary>
        public const string KeyLastReadKooMonths = "KeyLastReadKooMonth";

        /// <summary>
        /// This key and the ones below share names with ISettingsService properties.
        /// </summary>
        public const string KeyShownToeslagenViewCount = "KeyShownToeslagenViewCount";

        public const string KeyAskedPilotFeedbackCount = "KeyAskedPilotFeedbackCount";

        /// <summary>
        /// The member name marks this stored time as UTC.
        /// </summary>
        public const string KeyAskedPilotFeedbackUtcTime = "KeyAskedPilotFeedbackUtcTime";

        /* Keys en waardes voor feedback: */

        public const string KeyIsPilotFeedbackPageShown = "KeyIsPilotFeedbackPageShown";

        /// <summary>
        /// Like KeyIsPilotFeedbackPageShown, this keeps the Key prefix in both its name and its
        /// value.
        /// </summary>
        public const string KeyIsPilotFeedbackFinishPageShown = "KeyIsPilotFeedbackFinishPageShown";

        /// <summary>
        /// Unlike the keys around it, WhatsNewCompleted has no Key prefix in its name or its value.
        /// </summary>
        public const string WhatsNewCompleted = "WhatsNewCompleted";
    }
}

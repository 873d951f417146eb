/*
 * Holds the single, process-wide notification state and talks to the notification service to
 * register, deregister and send. InitializeAsync must run first: it opens four secure storages,
 * persists any token assigned earlier, loads the token, user key, topics and registration flag
 * into fields, and picks a configuration. RegisterAsync and DeregisterAsync share one semaphore.
 * On success they update the fields and then write the same values back to storage; on failure
 * they log and return false. SendNotificationAsync posts a request with the send credentials given
 * at initialization and throws on failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraroNix.Configuration;
using BraroNix.Exceptions;
using BraroNix.Internal;
using BraroNix.Logging;
using BraroNix.Network;
using BraroNix.Network.Shared;
using BraroNix.Notification.Shared.Enum;
using BraroNix.Notification.SendV2;
using BraroNix.Security;
using BraroNix.SystemInfo;
using System.Threading;

namespace BraroNix.Notification
{
    internal class NotificationInstance
    {
        private string _userKey;
        private List<string> _topics;
        private bool _isRegistered;
        private Configuration.Configuration _configuration;
        private string _appId;
        private string _mnsSendUser;
        private string _mnsSendPassword;
        private string _notificationToken;

        /// <summary>
        /// Persistent counterparts of the token, user key, registration flag and topics fields.
        /// They are created in InitializeAsync, so they are null until it has run.
        /// </summary>
        private SecureValueStorage<string> _secureValueStorageToken;
        private SecureValueStorage<string> _secureValueStorageUser;
        private SecureValueStorage<bool> _secureValueStorageIsRegistered;
        private SecureValueStorage<List<string>> _secureValueStorageTopics;
        /// <summary>
        /// Holds a token assigned before initialization; InitializeAsync writes it to token storage
        /// if it is not blank.
        /// </summary>
        private string _preinitializedNotificationToken;

        #region Singleton initialization

        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safety mode builds the instance once even under
        /// concurrent first access, and the private constructor prevents any other instance.
        /// </summary>
        private static readonly Lazy<NotificationInstance> _instance = new Lazy<NotificationInstance>(() => new NotificationInstance());

        internal static NotificationInstance Instance => _instance.Value;

        private NotificationInstance()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Set only inside InitializeAsync while its semaphore is held; the private setter keeps
        /// callers from changing it.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public string NotificationToken
        {
            get => InternalHelpers.ReturnValueOrThrowIfNotInitialized(typeof(Notification), IsInitialized, _notificationToken);
            set
            {
                // Before initialization the token storage does not exist yet, so the value is
                // parked for InitializeAsync to persist.
                if (IsInitialized)
                {
                    _notificationToken = value;
                    Logging.Logging.InternalLog(LogLevel.Info, $"NotificationToken set to {value}");
                    _secureValueStorageToken.SetValueAsync(value, true);
                }
                else
                {
                    _preinitializedNotificationToken = value;
                    Logging.Logging.InternalLog(LogLevel.Info, $"PreinitializedNotificationToken set to {value}");
                }
            }
        }

        /// <summary>
        /// These getters hand IsInitialized and the cached field to InternalHelpers; the values
        /// come from memory, not from storage.
        /// </summary>
        public bool IsRegistered => InternalHelpers.ReturnValueOrThrowIfNotInitialized(typeof(Notification), IsInitialized, _isRegistered);

        public string UserKey => InternalHelpers.ReturnValueOrThrowIfNotInitialized(typeof(Notification), IsInitialized, _userKey);

        public IReadOnlyList<string> Topics => InternalHelpers.ReturnValueOrThrowIfNotInitialized(typeof(Notification), IsInitialized, _topics);

        #endregion

        #region Public Functions

        public async Task InitializeAsync(TargetEnvironment targetEnvironment, string appId, string mnsSendUser = "", string mnsSendPassword = "")
        {
            // This check runs before the lock is taken. A whitespace-only appId such as " " is
            // also rejected with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(appId))
            {
                throw new ArgumentNullException(nameof(appId), "appId is a required parameter");
            }

            // Serializes concurrent calls: a second caller waits here, then sees IsInitialized and
            // returns without reopening storage.
            await _initializeSemaphoreSlim.WaitAsync();
            try
            {
                if (IsInitialized)
                {
                    Logging.Logging.InternalLog(LogLevel.Warning, "Notification has already been initialized, calling this method again will not do anything.");
                    return;
                }

                _secureValueStorageToken = SecureValueStorage<string>.Initialize("NotificationTokenKey");
                _secureValueStorageUser = SecureValueStorage<string>.Initialize("NotificationUserKey");
                _secureValueStorageIsRegistered = SecureValueStorage<bool>.Initialize("NotificationRegistered");
                _secureValueStorageTopics = SecureValueStorage<List<string>>.Initialize("NotificationTopics");

                // The token is persisted before the reads below, so the token loaded into
                // _notificationToken is read after this write.
                if (!string.IsNullOrWhiteSpace(_preinitializedNotificationToken))
                {
                    await _secureValueStorageToken.SetValueAsync(_preinitializedNotificationToken, true);
                }

                _notificationToken = await _secureValueStorageToken.GetValueAsync();
                _userKey = await _secureValueStorageUser.GetValueAsync();
                _topics = await _secureValueStorageTopics.GetValueAsync();
                _isRegistered = await _secureValueStorageIsRegistered.GetValueAsync();

                _appId = appId;
                _mnsSendUser = mnsSendUser;
                _mnsSendPassword = mnsSendPassword;
                // An unset (default) TargetEnvironment falls back to Tst.
                _configuration = Configuration.Configuration.GetConfiguration(targetEnvironment == default(TargetEnvironment) ? TargetEnvironment.Tst : targetEnvironment);
                // Set last. If any storage call above throws, finally still releases the semaphore
                // and IsInitialized stays false, so a later call can retry.
                IsInitialized = true;
            }
            finally
            {
                _initializeSemaphoreSlim.Release();
            }

        }

        /// <summary>
        /// Registers the current token with an optional user key and topics, and returns true only
        /// on a successful response.
        /// </summary>
        public async Task<bool> RegisterAsync(string userKey = default, List<string> topics = default)
        {
            InternalHelpers.ThrowIfNotInitialized(typeof(Notification), IsInitialized);

            // This check runs before the lock, and reading NotificationToken here also goes
            // through the initialization check.
            if (string.IsNullOrWhiteSpace(NotificationToken))
            {
                throw new InvalidOperationException("No Notificationtoken available.");
            }

            // The same semaphore guards DeregisterAsync, so a register and a deregister never
            // overlap.
            await _registerSemaphoreSlim.WaitAsync();
            try
            {
                // A blank key becomes null and any other key is trimmed; for example, "  u1 "
                // becomes "u1".
                var username = string.IsNullOrWhiteSpace(userKey) ? default : userKey.Trim();

                // The endpoint combines the register host, the V3 path and appId. Platform, OS
                // version and app version are read from SystemInfo at call time.
                var response = await Network.Network.PutAsync<System.Net.Http.HttpResponseMessage>(UrlBuilder.Combine(_configuration.MnsHostRegister, _configuration.MnsRegisterV3Path, _appId), new RegisterV3Request()
                {
                    DeviceToken = NotificationToken,
                    OperatingSystem = SystemInfo.SystemInfo.Platform.ToString(),
                    OperatingSystemVersion = SystemInfo.SystemInfo.OsVersion.ToString(),
                    AppVersion = SystemInfo.SystemInfo.AppVersion.ToString(),
                    Topics = topics,
                    Username = username
                }, _configuration.NotificationRegisterDataPower);

                if (response.IsSuccess)
                {
                    // Fields change only on success, and the same values are then persisted. A
                    // failed response leaves memory and storage as they were.
                    _isRegistered = true;
                    _userKey = username;
                    _topics = topics;

                    await _secureValueStorageIsRegistered.SetValueAsync(true, true);
                    await _secureValueStorageUser.SetValueAsync(username, true);
                    await _secureValueStorageTopics.SetValueAsync(topics, true);

                    Logging.Logging.InternalLog(LogLevel.Info, "Device has been registered");

                    return true;
                }

                // A failed response is logged and reported as false rather than thrown.
                Logging.Logging.InternalLog(LogLevel.Error, $"Failed registering device: Status ({response?.StatusCode}), Error ({response?.ErrorMessage}) Exception ({response?.Exception?.Message})");
                return false;
            }
            finally
            {
                _registerSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Deregisters either by device token, the default, or by user key.
        /// </summary>
        public async Task<bool> DeregisterAsync(DeregisterType deregisterType = DeregisterType.DeviceToken)
        {
            InternalHelpers.ThrowIfNotInitialized(typeof(Notification), IsInitialized);

            // Only the identifier the chosen type needs is checked. For example, a Username
            // deregister with a token present but a blank user key still throws.
            if (deregisterType == DeregisterType.DeviceToken && string.IsNullOrWhiteSpace(NotificationToken))
            {
                throw new InvalidOperationException("No Notificationtoken available.");
            }
            if (deregisterType == DeregisterType.Username && string.IsNullOrWhiteSpace(UserKey))
            {
                throw new InvalidOperationException("No UserKey available.");
            }

            await _registerSemaphoreSlim.WaitAsync();
            try
            {
                // Type is sent as the enum name. The value is the raw token for DeviceToken and
                // the trimmed user key for any other type.
                var response = await Network.Network.DeleteAsync<System.Net.Http.HttpResponseMessage>(UrlBuilder.Combine(_configuration.MnsHostRegister, _configuration.MnsRegisterV3Path, _appId), new DeregisterV3Request()
                {
                    Type = deregisterType.ToString(),
                    Value = deregisterType == DeregisterType.DeviceToken ? NotificationToken : UserKey.Trim()
                }, _configuration.NotificationRegisterDataPower);

                if (response.IsSuccess)
                {
                    _isRegistered = false;
                    _topics = default;
                    // The user key becomes an empty string, not null. IsNullOrWhiteSpace treats
                    // both as blank, so a following Username deregister throws "No UserKey
                    // available".
                    _userKey = string.Empty;

                    await _secureValueStorageIsRegistered.SetValueAsync(false, true);
                    await _secureValueStorageTopics.SetValueAsync(default, true);
                    await _secureValueStorageUser.SetValueAsync(string.Empty, true);

                    Logging.Logging.InternalLog(LogLevel.Info, "Device has been deregistered");

                    return true;
                }

                Logging.Logging.InternalLog(LogLevel.Error, $"Failed deregistering device: Status ({response?.StatusCode}), Error ({response?.ErrorMessage}) Exception ({response?.Exception?.Message})");
                return false;
            }
            finally
            {
                _registerSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Sends a notification for the given app. It does not take the register semaphore and
        /// needs no device token.
        /// </summary>
        public async Task<NotificationResponse> SendNotificationAsync(string app, NotificationRequest notificationRequest)
        {
            InternalHelpers.ThrowIfNotInitialized(typeof(Notification), IsInitialized);

            if (string.IsNullOrWhiteSpace(app))
            {
                throw new ArgumentNullException(nameof(app));
            }
            if (notificationRequest == null)
            {
                throw new ArgumentNullException(nameof(notificationRequest));
            }

            // No separator is added between MnsHostSend, "v2/" and app, so a host ending in "/"
            // with app "demo" gives "<host>/v2/demo". Credentials go as "user:password", which is
            // just ":" with the default empty arguments.
            var responseRequest = await Network.Network.PostAsync<NotificationResponse>($"{_configuration.MnsHostSend}v2/{app}", notificationRequest, _configuration.NotificationSendDataPower, $"{_mnsSendUser}:{_mnsSendPassword}");
            if (responseRequest.IsSuccess)
            {
                return responseRequest.Result;
            }

            Logging.Logging.InternalLog(LogLevel.Error, $"Failed sending message: Status ({responseRequest?.StatusCode}), Error ({responseRequest?.ErrorMessage}) Exception ({responseRequest?.Exception?.Message})");
            // The response's own exception is rethrown when there is one; otherwise a
            // NotificationSendException carries the error message.
            throw responseRequest.Exception ?? new NotificationSendException(responseRequest.ErrorMessage);
        }


        #endregion

        #region Private Variables

        /// <summary>
        /// An initial count of 1 makes each semaphore a single-holder async lock. Field
        /// initializers run at construction, before any method can use them.
        /// </summary>
        private readonly SemaphoreSlim _initializeSemaphoreSlim = new SemaphoreSlim(1);
        private readonly SemaphoreSlim _registerSemaphoreSlim = new SemaphoreSlim(1);

        #endregion
    }
}

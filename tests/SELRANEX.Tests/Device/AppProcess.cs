using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SELRANEX.Net.Business;
using SELRANEX.Net.Data;
using SELRANEX.Net.Services.Data;
using SELRANEX.Stubs.Device;
using Xamarin.Forms;

namespace SELRANEX.Tests.Device
{
    /// <summary>
    /// The tests' one way to start the app on the phone: each start is the app's new process (on a new device when
    /// the folder is new). One test process holds every phone, and the app and its libraries set up what they keep
    /// for their process at its first start, for the servers, settings and device of that moment; so before each
    /// start that is put back as a new process finds it.
    /// </summary>
    static class AppProcess
    {
        const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// A data folder no phone has used: a new device.
        /// </summary>
        public static string NewDevice() => Path.Combine(Path.GetTempPath(), "selranex-phone-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Switches the phone on with the device folder and starts the app in a new process, on the settings
        /// variant (SELRANEX_ENV); the phone starts servers of its own unless SELRANEX_SERVER names others.
        /// </summary>
        public static Task<Phone> StartAsync(string environment, string folder = null)
        {
            Environment.SetEnvironmentVariable("SELRANEX_ENV", environment);
            // The earlier app's main thread stops first, so nothing of it runs into the new process.
            StandIn.Device.PowerOff();
            Renew();
            return Phone.StartAsync(typeof(SELRANEX.Droid.MainActivity).Assembly, folder ?? NewDevice());
        }

        static void Renew()
        {
            // BraroNix: the pin server and analytics facades and the notification instance are set up once per
            // process (hosts, target environment, and the registration and token read from the device then).
            Set(typeof(global::BraroNix.PinServer.PinServer), "_pinServer", null);

            Set(typeof(global::BraroNix.Analytics.Analytics), "_analytics", null);
            Clear(typeof(global::BraroNix.Analytics.Analytics), "_bufferedExceptions");

            var notification = global::BraroNix.Notification.NotificationInstance.Instance;
            var fresh = Activator.CreateInstance(notification.GetType(), true);
            foreach (var field in notification.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                field.SetValue(notification, field.GetValue(fresh));
            }

            // The app: every service it keeps as a singleton (made on first use, with the settings, clients and
            // data of that moment) and its other statics.
            foreach (var type in typeof(SELRANEX.Net.App).Assembly.GetTypes())
            {
                foreach (var field in type.GetFields(Statics).Where(f => f.FieldType == type && !f.IsInitOnly && !f.IsLiteral))
                {
                    field.SetValue(null, null);
                }
            }
            BusinessLogic.OpeningFromAppLink = false;
            BerichtenService.NewPersonalMessage = null;
            LocalStorage.FileEncryptionKey = null;
            Clear(typeof(SELRANEX.Net.Helpers.ZoekInstellingHelper), "_cachedGevondenInstelling");
            Clear(typeof(SELRANEX.Net.View.Pages.Framework.Dialogs), "AlertHistory");

            // Forms and plugins: the subscriptions and popups of the earlier app's pages; Essentials: the device whose
            // versions it read.
            Clear(MessagingCenter.Instance.GetType(), "_subscriptions", MessagingCenter.Instance);
            Clear(typeof(PopupNavigation), "_popupStack", PopupNavigation.Instance);
            Set(typeof(Xamarin.Essentials.VersionTracking), "_trackedFolder", null);
        }

        static FieldInfo Field(Type type, string name, BindingFlags flags) =>
            type.GetField(name, flags | BindingFlags.NonPublic) ?? throw new MissingFieldException(type.FullName, name);

        static void Set(Type type, string name, object value) => Field(type, name, BindingFlags.Static).SetValue(null, value);

        static void Clear(Type type, string name, object instance = null)
        {
            var value = Field(type, name, instance == null ? BindingFlags.Static : BindingFlags.Instance).GetValue(instance);
            if (value is IDictionary dictionary)
            {
                dictionary.Clear();
                return;
            }
            ((IList)value).Clear();
        }
    }
}

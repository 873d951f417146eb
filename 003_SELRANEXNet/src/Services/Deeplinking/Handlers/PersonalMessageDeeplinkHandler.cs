/*
 * Handles deeplinks of the form "/personal-messages/{id}" by loading personal messages when needed
 * and navigating to the message with that id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SELRANEX.Net.Services.Data;
using SELRANEX.Net.Services.Navigation;


namespace SELRANEX.Net.Services.Deeplinking.Handlers
{
    public class PersonalMessageDeeplinkHandler : IDeeplinkHandler
    {
        private const string _personalMessagePath = "/personal-messages/";

        public bool CanHandle(string deeplink)
        {
            // An ordinal, case-sensitive prefix match, so "/Personal-messages/1" is not accepted.
            return deeplink.StartsWith(_personalMessagePath, StringComparison.Ordinal);
        }

        public async Task Handle(string deeplink)
        {
            // Removing the prefix leaves the id, so "/personal-messages/42" gives 42; an empty or
            // non-numeric remainder makes Convert.ToInt32 throw FormatException.
            var messageId = Convert.ToInt32(deeplink.Replace(_personalMessagePath, string.Empty));

            // Messages are loaded when nothing has been loaded yet or when the message is not in
            // the loaded list.
            if (BerichtenService.Instance.PersonalMessages is null
                || !BerichtenService.Instance.PersonalMessages.Any(x => x.Id == messageId))
            {
                await BerichtenService.Instance.GetOrRefreshMessages();
            }

            // SingleOrDefault throws if two loaded messages share the id.
            var message =
                BerichtenService.Instance.PersonalMessages.SingleOrDefault(x => x.Id == messageId);

            // A message still absent after the refresh raises ArgumentException with a Dutch
            // message text.
            if (message != null)
                await NavigationService.Instance.OpenPersonalMessage(message);
            else
                throw new ArgumentException("Bericht niet gevonden");
        }
    }
}

/*
 * Tests the inbox and single messages through AppSteps and a scripted phone, comparing the screen
 * with the messages the server holds for the family scenario. Unread items are recognised by the
 * bullet prefix that Item builds, and the server's ReadTimestamp is checked after opening a
 * message and after marking it unread. Phones started again on the same server check that read
 * state and notification links still work after a restart.
 */
using System.Linq;
using System.Threading.Tasks;
using SELRANEX.Net.Resources;
using SELRANEX.Stubs.Device;
using SELRANEX.Tests.BraroNix;
using Xunit;

namespace SELRANEX.Tests.View
{
    /// <summary>
    /// With the family scenario the DigiD stand-in logs in: the inbox, reading a message, acting on an
    /// action message and opening a message from a notification.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class MessageTests
    {
        /// <summary>
        /// Names the family scenario whose messages on the server are compared with what the screen
        /// shows.
        /// </summary>
        const string Scenario = "demo.user@example.example/554449201_KOOS_BASIS_01";

        /// <summary>
        /// An unread item's description has a bullet before the title, so this text no longer
        /// matches once the item is read.
        /// </summary>
        static string Item(string title) => $"\"● / {title} /";

        /// <summary>
        /// Single throws unless exactly one message has the title, so titles must be unique within
        /// the scenario.
        /// </summary>
        static Stubs.Servers.Bericht Message(AppSteps steps, string title) =>
            steps.Server.State.Scenario(Scenario).Berichten.Single(b => b.Title == title);

        static void OpenMessagesTab(Phone phone) => AppSteps.Tap(phone, phone.Screen.Find($"tab \"{Resources.LA003}\""));

        [Fact]
        public async Task The_inbox_marks_unread_messages_a_message_read_stays_read_after_a_restart_and_an_expired_one_offers_no_change()
        {
            await using var steps = await AppSteps.StartServerAsync();
            var phone = await steps.StartEnrolledPhoneAsync();
            var berichten = steps.Server.State.Scenario(Scenario).Berichten;
            // The tab label shows, in parentheses, how many messages have no read timestamp.
            var unread = berichten.Count(b => b.ReadTimestamp == null);
            Assert.NotEqual(0, phone.Screen.Find($"tab \"{Resources.LA003}\" ({unread})"));

            OpenMessagesTab(phone);
            Assert.All(berichten, b => Assert.NotEqual(0, phone.Screen.Find($"{b.Title} / ")));
            // Only unread items carry the bullet, so their count on the screen must equal the
            // server's unread count.
            Assert.Equal(unread, phone.Screen.Targets.Values.Count(t => t.Description.Contains("\"● /")));

            const string title = "Uw betaling van december";
            AppSteps.Tap(phone, phone.Screen.Find(Item(title)));
            // An opened message shows a back button labelled with the messages tab, above a web
            // page view.
            Assert.Contains($"== < {Resources.LA003} ==", phone.Screen.Text);
            Assert.Contains("[web page]", phone.Screen.Text);
            // Opening the message sets its read timestamp on the server.
            Assert.NotNull(Message(steps, title).ReadTimestamp);
            phone.Execute("back");
            Assert.Equal(0, phone.Screen.Find(Item(title)));

            // A newly started logged-in phone must still show the message as read.
            phone = await steps.StartLoggedInPhoneAsync();
            OpenMessagesTab(phone);
            Assert.Equal(0, phone.Screen.Find(Item(title)));
            AppSteps.Tap(phone, phone.Screen.Find($"{title} / "));
            // Marking the message unread clears the server timestamp, and going back shows the
            // bullet again.
            AppSteps.Tap(phone, phone.Screen.Find("toolbar \"Markeer als ongelezen\""));
            Assert.Null(Message(steps, title).ReadTimestamp);
            phone.Execute("back");
            Assert.NotEqual(0, phone.Screen.Find(Item(title)));

            // An action message past its date says so and offers no change.
            AppSteps.Tap(phone, phone.Screen.Find("Klopt uw inkomen over 2022? / "));
            Assert.Contains("Deze wijziging kunt u niet meer doorgeven in de app.", phone.Screen.Text);
            Assert.Contains($"button \"{Resources.KN014}\" (disabled)", phone.Screen.Text);
        }

        /// <summary>
        /// Each action leads from the message into its own flow, which starts with the message's values.
        /// </summary>
        [Theory]
        [InlineData("Uw opvanguren in maart 2023 wijken af", "U heeft 100 uur per maand opgegeven. Volgens de opvang is dit 118 uur per maand.")]
        [InlineData("Klopt uw inkomen over 2024?", "entry \"\": \"34.000\"")]
        [InlineData("Emma gaat naar een andere BSO", "Volgens de opvang is de opvang gestopt op 01-02-2025.")]
        [InlineData("De opvang van Daan is gestopt", "Volgens de opvang is de opvang gestopt op 01-06-2025.")]
        [InlineData("De opleiding van uw partner stopt", "30-06-2025")]
        public async Task An_action_message_leads_into_its_change(string title, string value)
        {
            await using var steps = await AppSteps.StartServerAsync();
            var phone = await steps.StartEnrolledPhoneAsync();
            OpenMessagesTab(phone);
            // The message text is kept so the test can check that the action button leaves this
            // page.
            AppSteps.Tap(phone, phone.Screen.Find($"{title} / "));
            var message = phone.Screen.Text;

            // Tapping Resources.KN014 must open a page that is neither the message nor its
            // back-labelled view, and that shows the value the flow starts with.
            AppSteps.Tap(phone, phone.Screen.Find($"button \"{Resources.KN014}\""));

            Assert.DoesNotContain($"== < {Resources.LA003} ==", phone.Screen.Text);
            Assert.NotEqual(message, phone.Screen.Text);
            Assert.Contains(value, phone.Screen.Text);
        }

        [Fact]
        public async Task A_notification_opens_its_message_also_when_it_is_tapped_before_the_pin_is_entered()
        {
            await using var steps = await AppSteps.StartServerAsync();
            var phone = await steps.StartEnrolledPhoneAsync();
            // The push adds a notification with a link, and tapping it opens the linked message
            // with the messages tab as the back target.
            phone.Execute("push /personal-messages/6");
            AppSteps.Tap(phone, phone.Screen.Find("/personal-messages/6"));
            Assert.Contains("De opleiding van uw partner stopt", phone.Screen.Text);
            Assert.Contains($"== < {Resources.LA003} ==", phone.Screen.Text);

            // A later push's notification opens its own link, not the earlier one's.
            phone.Execute("back");
            // A second push must open its own message, not the one from the first link.
            phone.Execute("push /personal-messages/3");
            AppSteps.Tap(phone, phone.Screen.Find("/personal-messages/3"));
            Assert.Contains("Emma gaat naar een andere BSO", phone.Screen.Text);

            // This phone still asks for the PIN, so the notification is tapped before the PIN is
            // entered, and the message must open once it is.
            phone = await steps.StartPhoneAsync();
            phone.Execute("push /personal-messages/3");
            AppSteps.Tap(phone, phone.Screen.Find("/personal-messages/3"));
            AppSteps.TypePin(phone, AppSteps.Pin);
            Assert.Contains("Emma gaat naar een andere BSO", phone.Screen.Text);
            Assert.Contains($"== < {Resources.LA003} ==", phone.Screen.Text);
        }
    }
}

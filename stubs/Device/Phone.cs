// The phone a person (or a test) holds: it starts the replacement servers (unless SELRANEX_SERVER names one),
// points the app at them, switches the stand-in device on with a data folder, installs the app, taps its icon and
// then takes commands (tap, type, back, link, sleep, resume, wait, push, alarm, reboot), each followed by a wait
// until the phone has settled. Screen gives what it shows.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using SELRANEX.Stubs.Servers;

namespace SELRANEX.Stubs.Device
{
    public sealed class Phone : IAsyncDisposable
    {
        // Quiet for longer than the app's own pauses (half a second after a PIN is entered) before the screen is read.
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(600);
        static readonly TimeSpan Limit = TimeSpan.FromSeconds(30);

        int _crashesSeen;

        Phone(Server server)
        {
            Server = server;
        }

        /// <summary>
        /// The servers this phone started; null when SELRANEX_SERVER named others.
        /// </summary>
        public Server Server { get; }

        public static StandIn.MainLoop Loop => StandIn.Device.Loop;

        /// <summary>
        /// Starts the servers and the phone (a data folder of its own for a fresh phone) and the app on it.
        /// </summary>
        public static async Task<Phone> StartAsync(Assembly app, string dataFolder = null)
        {
            Server server = null;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SELRANEX_SERVER")))
            {
                server = await Server.StartAsync();
                Environment.SetEnvironmentVariable("SELRANEX_SERVER", server.Url);
            }
            StandIn.Device.PowerOn(dataFolder);
            StandIn.Device.Install(app);
            var phone = new Phone(server);
            StandIn.Device.Launch();
            phone.Settle();
            return phone;
        }

        /// <summary>
        /// Waits until nothing runs on the phone for a moment; false when it is still busy after the limit.
        /// </summary>
        public bool Settle() => Loop.WaitIdle(Quiet, Limit);

        /// <summary>
        /// What the screen shows now.
        /// </summary>
        public Screen Screen => Loop.Send(Screen.Read);

        /// <summary>
        /// Runs one command line and returns what the screen then shows (or why the command was not done).
        /// </summary>
        public string Execute(string line)
        {
            var parts = (line ?? "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return Show();
            }
            try
            {
                var note = Run(parts[0].ToLowerInvariant(), parts.Skip(1).ToArray());
                var settled = Settle();
                return (note == null ? "" : note + "\n") + (settled ? "" : "(still busy)\n") + Show();
            }
            catch (CommandException e)
            {
                return e.Message + "\n";
            }
        }

        string Run(string command, string[] args)
        {
            switch (command)
            {
                case "tap":
                    Tap(Number(args));
                    return null;
                case "type":
                    if (args.Length < 2)
                    {
                        throw new CommandException("type N TEXT");
                    }
                    Type(Number(args), args[1] + (args.Length > 2 ? " " + args[2] : ""));
                    return null;
                case "back":
                    StandIn.Device.PressBack();
                    return null;
                case "link":
                    return args.Length == 0 ? throw new CommandException("link URL")
                        : StandIn.Device.OpenUrl(string.Join(" ", args)) ? null : "No app on the phone opens that.";
                case "sleep":
                    StandIn.Device.Home();
                    return null;
                case "resume":
                    StandIn.Device.Resume();
                    return null;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(args.Length == 0 ? 1 : double.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture)));
                    return null;
                case "push":
                    StandIn.Device.Push(StandIn.Device.AppName, string.Join(" ", args), string.Join(" ", args));
                    return null;
                case "alarm":
                    return $"{StandIn.Device.FireAlarms()} alarm(s) went off.";
                case "reboot":
                    StandIn.Device.Reboot();
                    return "The phone restarted.";
                default:
                    throw new CommandException("Commands: tap N, type N TEXT, back, link URL, sleep, resume, wait SECONDS, push DEEPLINK, alarm, reboot, quit");
            }
        }

        static int Number(string[] args) =>
            args.Length > 0 && int.TryParse(args[0], out var n) ? n : throw new CommandException("Which number?");

        /// <summary>
        /// A tap on what the screen numbers N.
        /// </summary>
        public void Tap(int n) => Loop.Send(() => AsTheApp(Target(n).Tap));

        /// <summary>
        /// Types the text into what the screen numbers N.
        /// </summary>
        public void Type(int n, string text) => Loop.Send(() =>
        {
            var target = Target(n);
            if (target.Type == null)
            {
                throw new CommandException($"Nothing to type in at {n}.");
            }
            AsTheApp(() => target.Type(text));
        });

        /// <summary>
        /// Runs what the touch or keyboard sets off; what the app's code throws is its crash.
        /// </summary>
        static void AsTheApp(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Loop.Crash(e);
            }
        }

        static Screen.Target Target(int n)
        {
            return Screen.Read().Targets.TryGetValue(n, out var target) ? target : throw new CommandException($"Nothing numbered {n} on the screen.");
        }

        /// <summary>
        /// The screen as text, after a line for each crash of the app since the last time.
        /// </summary>
        public string Show()
        {
            var crashes = Loop.Crashes.Skip(_crashesSeen).ToList();
            _crashesSeen += crashes.Count;
            return string.Concat(crashes.Select(c => $"!! The app crashed: {c.GetType().Name}: {c.Message}\n")) + Screen.Text;
        }

        public async ValueTask DisposeAsync()
        {
            StandIn.Device.PowerOff();
            if (Server != null)
            {
                await Server.DisposeAsync();
                Environment.SetEnvironmentVariable("SELRANEX_SERVER", null);
            }
        }

        sealed class CommandException : Exception
        {
            internal CommandException(string message) : base(message)
            {
            }
        }
    }
}

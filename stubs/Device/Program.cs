// The README's start command: the phone with the app on it, driven from stdin; the screen is printed after each
// command. The app is 002's package (SELRANEX.Droid): the phone starts its launcher activity (MainActivity).
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace SELRANEX.Stubs.Device
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            await using var phone = await Phone.StartAsync(Assembly.Load("SELRANEX.Droid"));
            if (phone.Server != null)
            {
                Console.WriteLine($"Servers at {phone.Server.Url}");
            }
            Console.Write(phone.Show());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine($"> {line}");
                Console.Write(phone.Execute(line));
            }
        }
    }
}

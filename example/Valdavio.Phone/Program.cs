// The phone's part: points the app at the club's server, registers the platform's services,
// starts Forms, loads the App and hands it the typed input.
using System;
using Valdavio.Helpers;
using Valdavio.Services;
using Xamarin.Forms;

namespace Valdavio.Phone
{
    public class PhoneEnvironment : IEnvironment
    {
        public void SetStatusBarColor(System.Drawing.Color color, bool darkStatusBarTint) =>
            Console.WriteLine($"[status bar] #{color.ToArgb():X8}, dark tint {darkStatusBarTint}");
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length > 0)
                ValdavioService.BaseUrl = args[0];
            DependencyService.Register<IEnvironment, PhoneEnvironment>();
            Forms.Init();
            ConsolePlatform.Run(new App(), Console.In);
        }
    }
}

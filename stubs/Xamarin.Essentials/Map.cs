// Stand-in for Xamarin.Essentials' Map: prints the place the phone's maps app would open.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude)
        {
            Console.Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "[map] {0}, {1}", latitude, longitude));
            return Task.CompletedTask;
        }
    }
}

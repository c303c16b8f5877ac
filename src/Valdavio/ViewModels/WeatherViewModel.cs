/*
 * Turns the weather station's latest observations into the lines of text shown as Weather. Refresh
 * fetches through the service, and when that throws it falls back to the cached copy of any age
 * and shows an alert; a second call while one runs returns at once. The last good result is kept
 * so that UpdateWeather2, which reads Settings.UseMetric each time it runs, can rebuild the text
 * without a fetch. The link properties are fixed web addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmHelpers.Commands;
using Valdavio.Helpers;
using Valdavio.Models;
using Valdavio.Services;
using Xamarin.Forms;

namespace Valdavio.ViewModels
{
    public class WeatherViewModel : ViewModelBase
    {
        WeatherFeedItem lastWeather;
        string weather;

        public AsyncCommand<bool> RefreshCommand { get; }
        public AsyncCommand ForceRefreshCommand { get; }

        public string WeatherForecast => "https://forecast.weather.gov/MapClick.php?lat=43.98&lon=-121.53";
        public string RoadCam => "https://roadcams.example/cascade-lakes-hwy-mp21.jpg";
        public string Bachelor => "https://mountain.example/webcams/nordic-center.jpg";
        public string DownhillConditions => "https://mountain.example/conditions-report/";
        public string NordicConditions => "https://mountain.example/nordic-conditions/";
        public string TwentyFourConditions => "https://weather.example/wanoga-butte/24-hour/";
        public string RoadConditions => "https://county.example/road-conditions/";
        public string TripCheckConditions => "https://www.tripcheck.com/";
        public string FacebookConditions => "https://social.example/ValdavioNordic/";

        /// <summary>
        /// Raises PropertyChanged on every set, even when the text is unchanged.
        /// </summary>
        public string Weather
        {
            get => weather;
            set
            {
                weather = value;
                OnPropertyChanged(nameof(Weather));
            }
        }

        /// <summary>
        /// Becomes true the first time text is built, even empty text, and never returns to false;
        /// it raises no change event.
        /// </summary>
        public bool LoadedData { get; private set; }

        public WeatherViewModel()
        {
            Title = "Weather";

            RefreshCommand = new AsyncCommand<bool>(Refresh);
            // Wraps Refresh(true) so a binding can force a download without passing a parameter.
            ForceRefreshCommand = new AsyncCommand(ForceRefresh);
        }

        Task ForceRefresh()
        {
            return Refresh(true);
        }

        async Task Refresh(bool forceRefresh)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                var r = await ValdavioService.GetWeather(forceRefresh);
                UpdateWeather(r);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
                var r = ValdavioService.GetWeatherCache();
                UpdateWeather(r);
                await Application.Current.MainPage.DisplayAlert("Error", "Unable to load new data, using cached data if available, check connection.", "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        void UpdateWeather(WeatherFeedItem w)
        {
            // Null, as from a missing cache, leaves the earlier weather and text in place.
            if (w == null)
                return;

            lastWeather = w;
            UpdateWeather2();
        }

        public void UpdateWeather2()
        {
            // Only the first station is read; no station or no observations leaves Weather
            // unchanged.
            var o = lastWeather?.STATION?.FirstOrDefault()?.OBSERVATIONS;
            if (o == null)
                return;

            var metric = Settings.UseMetric;
            var lines = new List<string>();

            // Each line is added only when its reading has a value.
            if (o.AirTempValue1?.Value != null)
                lines.Add($"Temperature: {Temperature(o.AirTempValue1.Value.Value, metric)}");

            if (o.WindChillValue1d?.Value != null)
                lines.Add($"Wind Chill: {Temperature(o.WindChillValue1d.Value.Value, metric)}");

            if (o.WindSpeedValue1?.Value != null)
            {
                // With metric off, 5 m/s from NW gusting 8 m/s reads "Wind: 11 mph NW, gusts 18
                // mph".
                var wind = $"Wind: {Speed(o.WindSpeedValue1.Value.Value, metric)}";
                if (!string.IsNullOrWhiteSpace(o.WindCardinalDirectionValue1d?.Value))
                    wind += " " + o.WindCardinalDirectionValue1d.Value;
                if (o.WindGustValue1?.Value != null)
                    wind += $", gusts {Speed(o.WindGustValue1.Value.Value, metric)}";
                lines.Add(wind);
            }

            if (o.RelativeHumidityValue1?.Value != null)
                lines.Add($"Humidity: {Round(o.RelativeHumidityValue1.Value.Value)}%");

            if (o.DewPointTemperatureValue1d?.Value != null)
                lines.Add($"Dew Point: {Temperature(o.DewPointTemperatureValue1d.Value.Value, metric)}");

            // The time comes from the air temperature reading, else from the wind speed reading.
            var time = o.AirTempValue1?.DateTime ?? o.WindSpeedValue1?.DateTime;
            if (time != null)
                lines.Add($"Updated: {time.Value.ToLocalTime().ToShortTimeString()}");

            Weather = string.Join(Environment.NewLine, lines);
            LoadedData = true;
        }

        // The station reports °C and m/s
        static string Temperature(double celsius, bool metric) =>
            metric ? $"{Round(celsius)}°C" : $"{Round(celsius * 9 / 5 + 32)}°F";

        /// <summary>
        /// 10 m/s shows as 36 km/h or 22 mph; Temperature likewise turns -3.5 °C into -4°C or 26°F.
        /// </summary>
        static string Speed(double metersPerSecond, bool metric) =>
            metric ? $"{Round(metersPerSecond * 3.6)} km/h" : $"{Round(metersPerSecond * 2.23694)} mph";

        /// <summary>
        /// Halves go away from zero: 2.5 gives 3 and -2.5 gives -3.
        /// </summary>
        static int Round(double value) => (int)Math.Round(value, MidpointRounding.AwayFromZero);
    }
}

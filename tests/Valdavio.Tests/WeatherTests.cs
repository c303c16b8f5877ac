/*
 * Tests that a weather screen renders station observations written to a phone fixture as JSON,
 * follows the unit setting, leaves out absent readings and keeps the last conditions when a
 * refresh fails. Each test writes weather.json from Weather, drives the phone with text commands
 * through Run, and checks the captured output, often only the final screen taken by Phone.Last.
 */
using System;
using Xunit;

namespace Valdavio.Tests
{
    public class WeatherTests
    {
        /// <summary>
        /// A null reading produces null instead of a value wrapper, which is how the tests simulate
        /// a missing observation.
        /// </summary>
        static object Value(double? value) => value == null ? null : new { value };

        /// <summary>
        /// The chill argument feeds both wind chill and dew point, so one null removes both lines.
        /// </summary>
        static object Weather(double? chill, double? gust) => new
        {
            STATION = new[]
            {
                new
                {
                    OBSERVATIONS = new
                    {
                        air_temp_value_1 = new { value = -5, date_time = DateTime.UtcNow },
                        wind_chill_value_1d = Value(chill),
                        wind_speed_value_1 = new { value = 4 },
                        wind_gust_value_1 = Value(gust),
                        wind_cardinal_direction_value_1d = new { value = "NW" },
                        relative_humidity_value_1 = new { value = 80 },
                        dew_point_temperature_value_1d = Value(chill),
                    }
                }
            }
        };

        [Fact]
        public void Weather_shows_the_conditions_in_the_chosen_units_and_opens_its_links()
        {
            using var phone = new Phone();
            phone.Write("weather.json", Weather(-10.5, 9));

            // The Weather tab is rendered in imperial units first, then again after Use Metric is
            // toggled, so the output holds both renderings.
            var output = phone.Run("tab Weather", "tap Valdavio Sno-Park Forecast", "tab Settings", "toggle Use Metric", "tab Weather");

            // The expected numbers imply metric input: -5 becomes 23°F, -10.5 becomes 13°F, wind 4
            // becomes 9 mph and gust 9 becomes 20 mph.
            Assert.Contains("Temperature: 23°F\nWind Chill: 13°F\nWind: 9 mph NW, gusts 20 mph\nHumidity: 80%\nDew Point: 13°F\nUpdated: ", output);
            Assert.Contains("[browser] https://forecast.weather.gov/", output);
            // In metric units, -10.5 rounds to -11°C, wind 4 shows as 14 km/h and gust 9 as 32
            // km/h.
            Assert.Contains("Temperature: -5°C\nWind Chill: -11°C\nWind: 14 km/h NW, gusts 32 km/h\nHumidity: 80%", Phone.Last(output));
        }

        [Fact]
        public void Missing_readings_are_left_out()
        {
            using var phone = new Phone();
            phone.Write("weather.json", Weather(null, null));

            var output = Phone.Last(phone.Run("tab Weather"));

            Assert.Contains("Temperature: 23°F\nWind: 9 mph NW\nHumidity: 80%\nUpdated: ", output);
            Assert.DoesNotContain("Chill", output);
            Assert.DoesNotContain("Dew", output);
        }

        [Fact]
        public void A_failed_refresh_shows_the_kept_conditions_and_the_alert()
        {
            using var phone = new Phone();
            phone.Write("weather.json", Weather(-10.5, 9));
            phone.Run("tab Weather");
            // The server is stopped only after a successful first load, so the later refresh fails
            // while the earlier conditions remain to be shown.
            phone.StopServer();

            var output = Phone.Last(phone.Run("tab Weather", "refresh"));

            Assert.Contains("[alert] Error: Unable to load new data", output);
            Assert.Contains("Temperature: 23°F", output);
        }
    }
}

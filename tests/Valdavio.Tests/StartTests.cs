/*
 * One run starts the app with the theme preference set to Dark and opens every tab in turn,
 * checking that the dark status bar is applied and that each page heading is followed by a line
 * holding a text that belongs to that page. The start page needs no tab command, so Updates is
 * checked first.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xunit;

namespace Valdavio.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_opens_updates_applies_the_saved_theme_and_every_tab_shows_its_page()
        {
            using var phone = new Phone();
            phone.Write("grooming.json", new { trails = new[] { GroomingTests.Trail("Meadow Loop", DateTime.UtcNow, 3150) }, reports = new[] { GroomingTests.Report(DateTime.UtcNow, "Groomed") } });
            phone.Write("events.json", new { data = new[] { new { name = "Clinic", description = "Free", start_time = DateTime.Now.AddDays(3) } } });
            // Set before Run, so the saved theme must be applied while the app starts and not only
            // on the Settings page.
            Preferences.Set("Theme", 2);

            var output = phone.Run("tab Trail List", "tab Trail Map", "tab News", "tab Events", "tab Weather", "tab Maps", "tab Location", "tab Descriptions", "tab Etiquette", "tab Settings");

            Assert.Contains("[status bar] #FF000000, dark tint True", output);
            // Each pair is a page heading and text expected on the first line after it, possibly
            // after other text on that line.
            var pages = new[]
            {
                ("Grooming > Updates", "In case of emergency call 911"),
                ("Grooming > Trail List", "Meadow Loop"),
                ("Grooming > Trail Map", "[web https://nordic-pulse.com/"),
                ("News > News", "[ ] Announcements Only"),
                ("News > Events", " at "),
                ("Weather", "Current Conditions"),
                ("Trails > Maps", "Ski Trail Map"),
                ("Trails > Location", "Trails Location"),
                ("Trails > Descriptions", "[web https://skiclub.example/trail-descriptions/]"),
                ("Trails > Etiquette", "Etiquette & Safety Recommendations"),
                ("Settings", "Theme"),
            };
            // Regex.Escape keeps characters such as the dots in web addresses literal; "[^\n]*"
            // limits the match to the heading's next line.
            foreach (var (heading, first) in pages)
                Assert.Matches("=== " + Regex.Escape(heading) + " ===\n[^\n]*" + Regex.Escape(first), output);
            Assert.Contains("( ) System ( ) Light (o) Dark", output);
        }
    }
}

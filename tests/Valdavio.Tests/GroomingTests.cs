/*
 * Each test builds a Phone, writes the server's grooming.json and runs typed commands through the
 * app, then checks the printed text of the Updates, Trail List, Trail Map and report feed pages.
 * Preferences set or read here land in the same preferences.json the app uses, because Phone
 * points VALDAVIO_HOME at its own folder. Several Run calls on one Phone share that folder, so
 * they act as restarts that keep the saved counters, flags and cached downloads.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Valdavio.Views;
using Xunit;

namespace Valdavio.Tests
{
    public class GroomingTests
    {
        /// <summary>
        /// Public so StartTests can reuse it; the anonymous object becomes one entry of
        /// grooming.json's reports array when Phone.Write serializes it.
        /// </summary>
        public static object Report(DateTime created, string content) =>
            new { reportContent = content, reportAuthor = "Groomer", createdAt = created };

        /// <summary>
        /// diffId is fixed at 3, and lastGroomedDistance is in metres: 3150 is expected to show as
        /// "3.15 km".
        /// </summary>
        public static object Trail(string name, DateTime groomed, double distance) =>
            new { name, diffId = 3, lastGroomed = groomed, lastGroomedDistance = distance };

        /// <summary>
        /// Wraps the given reports with an empty trails array, so only the Updates page has
        /// content.
        /// </summary>
        static object Reports(params object[] reports) => new { trails = new object[0], reports };

        [Fact]
        public void Updates_show_the_ten_newest_reports_cleaned_of_html_under_the_today_alert()
        {
            using var phone = new Phone();
            // Twelve reports dated 1 to 12 days back (i = 0 is yesterday), so none is from today;
            // each carries a p tag and HTML entities that the page is expected to decode and
            // strip.
            phone.Write("grooming.json", Reports(Enumerable.Range(0, 12).Select(i => Report(DateTime.UtcNow.AddDays(-1 - i), $"<p>Report {i}: -5&deg;C, it&rsquo;s firm&nbsp;</p>")).ToArray()));

            var output = phone.Run();

            // The alert card's lines are printed one per line, which is why the expected text is
            // joined with "\n".
            Assert.Contains("Alert\nToday\nNo grooming update yet today.", output);
            Assert.Contains("Report 0: -5°C, it's firm", output);
            // Newest first: Report 0 (yesterday) comes before Report 9, and the two oldest (10 and
            // 11) fall outside the ten shown.
            Assert.True(output.IndexOf("Report 0:") < output.IndexOf("Report 9:"));
            Assert.DoesNotContain("Report 10:", output);
            Assert.DoesNotContain("<p>", output);
            // The App Updates alert appears on the first run only; the second Run reuses the same
            // Home and so the same saved preferences.
            Assert.Contains("[alert] App Updates!", output);
            Assert.DoesNotContain("App Updates!", phone.Run());
        }

        [Fact]
        public void A_report_from_today_leaves_out_the_alert_card()
        {
            using var phone = new Phone();
            phone.Write("grooming.json", Reports(Report(DateTime.UtcNow, "Fresh corduroy")));

            var output = phone.Run();

            Assert.Contains("Fresh corduroy", output);
            Assert.DoesNotContain("No grooming update yet today", output);
        }

        [Fact]
        public void Reports_are_kept_ten_minutes_refresh_downloads_and_a_failed_refresh_shows_the_kept_copy()
        {
            using var phone = new Phone();
            phone.Write("grooming.json", Reports(Report(DateTime.UtcNow, "First report")));
            Assert.Contains("First report", phone.Run());

            phone.Write("grooming.json", Reports(Report(DateTime.UtcNow, "Second report")));
            var output = phone.Run("refresh");
            // The text before "> refresh" is the start page, which still shows the copy kept from
            // the first run even though the server now holds the second report.
            Assert.DoesNotContain("Second report", output.Substring(0, output.IndexOf("> refresh")));
            Assert.Contains("Second report", Phone.Last(output));

            // With the server stopped the refresh download fails, and the page is expected to
            // alert and still show the last report it kept.
            phone.StopServer();
            output = Phone.Last(phone.Run("refresh"));
            Assert.Contains("[alert] Error: Unable to load new data, using cached data if available, check connection. (OK)", output);
            Assert.Contains("Second report", output);
        }

        [Fact]
        public void The_eighth_use_asks_for_a_review_and_after_twenty_five_the_support_pop_up_shows_once()
        {
            using var phone = new Phone();
            phone.Write("grooming.json", Reports(Report(DateTime.UtcNow, "Groomed")));
            // Starting from 7, one run (both tab switches included) is expected to raise TimesUsed
            // to exactly 8 and ask for a review.
            Preferences.Set("TimesUsed", 7);

            Assert.Contains("[review] review requested", phone.Run("tab Trail List", "tab Updates"));
            Assert.Equal(8, Preferences.Get("TimesUsed", 0));

            // At 25 the next run (count 26) shows the support pop-up; the run after it (count 27)
            // must not show it again.
            Preferences.Set("TimesUsed", 25);
            Assert.Contains("[alert] Support App Development: Thank you for using the Valdavio Nordic App", phone.Run("tab Trail List", "tab Updates"));
            Assert.DoesNotContain("[alert] Support App Development", phone.Run("tab Trail List", "tab Updates"));
        }

        [Fact]
        public void The_support_card_shows_when_nothing_was_donated_and_its_tap_opens_settings()
        {
            using var phone = new Phone();
            phone.Write("grooming.json", Reports(Report(DateTime.UtcNow, "Groomed")));

            // The card shows now and then: start until it does.
            var opened = Enumerable.Range(0, 30).Any(_ => Phone.Last(phone.Run("tap Support App Development")).Contains("=== Settings ==="));

            Assert.True(opened);
            // Once HasTipped is saved, none of ten runs may show the card.
            Preferences.Set("HasTipped", true);
            Assert.All(Enumerable.Range(0, 10), _ => Assert.DoesNotContain("Support App Development", phone.Run()));
        }

        [Fact]
        public void Trail_list_shows_trails_groomed_since_last_year_most_recent_first()
        {
            using var phone = new Phone();
            // Ridge Run (an hour ago) must precede Meadow Loop (a day ago); Unnamed Trails,
            // groomed today, and Old Spur, two years old, are both expected to be left out.
            phone.Write("grooming.json", new
            {
                reports = new object[0],
                trails = new[]
                {
                    Trail("Meadow Loop", DateTime.UtcNow.AddDays(-1), 3150),
                    Trail("Unnamed Trails", DateTime.UtcNow, 1000),
                    Trail("Old Spur", DateTime.UtcNow.AddYears(-2), 1000),
                    Trail("Ridge Run", DateTime.UtcNow.AddHours(-1), 6750),
                }
            });

            var output = Phone.Last(phone.Run("tab Trail List"));

            Assert.Contains("Ridge Run Last groomed:", output);
            Assert.Contains("3.15 km", output);
            Assert.True(output.IndexOf("Ridge Run") < output.IndexOf("Meadow Loop"));
            Assert.DoesNotContain("Unnamed Trails", output);
            Assert.DoesNotContain("Old Spur", output);
        }

        [Fact]
        public void Trail_map_opens_in_the_browser()
        {
            using var phone = new Phone();

            var output = phone.Run("tab Trail Map", "tap Open in Browser");

            Assert.Contains("[browser] https://nordic-pulse.com/ski-areas/US/OR/Valdavio-Sno-Park/map?embed=true", output);
        }

        [Fact]
        public void The_report_feed_page_made_directly_lists_the_reports()
        {
            using var phone = new Phone();
            phone.Write("grooming.json", Reports(Report(DateTime.UtcNow, "Feed report")));
            // The route is registered here so that the "go GroomingReportFeedPage" command can
            // navigate to the page by its name.
            Routing.RegisterRoute(nameof(GroomingReportFeedPage), typeof(GroomingReportFeedPage));

            var output = Phone.Last(phone.Run("go GroomingReportFeedPage"));

            Assert.Contains("=== GroomingReportFeedPage ===", output);
            // Each feed entry prints its author line straight above its content.
            Assert.Contains("Groomer\nFeed report", output);
        }
    }
}

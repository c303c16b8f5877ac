/*
 * Fills feed.json and events.json on the Phone's server and drives the News and Events tabs,
 * checking which posts show, the buttons made from links in post text, pictures, event order, the
 * empty-events card and the alert when a refresh cannot download. The Announcements Only switch is
 * checked both on screen and as a saved preference that a later run still honours.
 */
using System;
using Xamarin.Essentials;
using Xunit;

namespace Valdavio.Tests
{
    public class NewsTests
    {
        /// <summary>
        /// Each post is dated an hour ago and gets a fresh id, so posts never share one;
        /// full_picture is left null unless a picture is given.
        /// </summary>
        static object Post(string message, string picture = null) =>
            new { message, created_time = DateTime.Now.AddHours(-1), id = Guid.NewGuid().ToString(), full_picture = picture };

        /// <summary>
        /// start_time is days from now, so the order of events follows inDays rather than the order
        /// they are written in.
        /// </summary>
        static object Event(string name, int inDays) =>
            new { name, description = name + " details", start_time = DateTime.Now.AddDays(inDays) };

        /// <summary>
        /// The caller disposes the returned Phone; the four posts cover an announcement tag, a
        /// grooming tag, a full link with a picture and a bare www link.
        /// </summary>
        static Phone WithNews()
        {
            var phone = new Phone();
            phone.Write("feed.json", new
            {
                data = new[]
                {
                    Post("#announcement Trails closed Saturday, see https://www.skiclub.example/closures"),
                    Post("#grooming Meadow Loop groomed"),
                    Post("Season opener photos at https://results.example/2026", "https://skiclub.example/opener.jpg"),
                    Post("Wax clinic sign-up at www.waxclinic.example/signup"),
                }
            });
            phone.Write("events.json", new { data = new[] { Event("Moonlight Tour", 9), Event("Holiday Clinic", 2) } });
            return phone;
        }

        [Fact]
        public void News_shows_posts_without_grooming_with_link_buttons_and_pictures_and_keeps_announcements_only()
        {
            using var phone = WithNews();

            var output = phone.Run("tab News", "tap Open skiclub.example", "tap Open waxclinic.example", "toggle Announcements Only");

            // Only the text from the News page heading on is checked, leaving out the start page
            // printed before the first command.
            var all = output.Substring(output.IndexOf("=== News > News ==="));
            Assert.Contains("\uf0a1 Announcement\n", all);
            Assert.Contains("Trails closed Saturday", all);
            // Posts tagged as grooming are kept off the News page.
            Assert.DoesNotContain("Meadow Loop groomed", all);
            Assert.Contains("[Open skiclub.example]", all);
            Assert.Contains("[Open results.example]", all);
            Assert.Contains("[image https://skiclub.example/opener.jpg]", all);
            Assert.Contains("[browser] https://www.skiclub.example/closures", output);
            Assert.Contains("[browser] http://www.waxclinic.example/signup", output);
            // After the toggle only the announcement post remains, and its badge line is no longer
            // printed.
            var only = Phone.Last(output);
            Assert.Contains("[x] Announcements Only", only);
            Assert.Contains("Trails closed Saturday", only);
            Assert.DoesNotContain("Season opener", only);
            Assert.DoesNotContain("\uf0a1 Announcement", only);
            Assert.True(Preferences.Get("AnnouncementsOnly", false));
            // A new run reads the saved switch and still hides the other posts.
            Assert.DoesNotContain("Season opener", Phone.Last(phone.Run("tab News")));
        }

        [Fact]
        public void Events_are_listed_by_start_time()
        {
            using var phone = WithNews();

            var output = Phone.Last(phone.Run("tab Events"));

            // Holiday Clinic (in 2 days) must come before Moonlight Tour (in 9), although it is
            // written second.
            Assert.Contains("Holiday Clinic\nHoliday Clinic details", output);
            Assert.True(output.IndexOf("Holiday Clinic") < output.IndexOf("Moonlight Tour"));
        }

        [Fact]
        public void No_events_shows_the_no_upcoming_events_card()
        {
            using var phone = new Phone();

            // Phone's constructor leaves events.json with an empty data array.
            Assert.Contains("No upcoming events, check back later.", Phone.Last(phone.Run("tab Events")));
        }

        [Fact]
        public void A_failed_refresh_of_news_and_events_shows_the_kept_copy_and_the_alert()
        {
            using var phone = WithNews();
            // This first run downloads both feeds so that copies are kept before the server stops.
            phone.Run("tab News", "tab Events");
            phone.StopServer();

            var output = phone.Run("tab News", "refresh", "tab Events", "refresh");

            // Starts at the first "> refresh", the News refresh; Last then gives the Events
            // refresh.
            var news = output.Substring(output.IndexOf("> refresh"));
            Assert.StartsWith("> refresh\n[alert] Error: Unable to load new data", news);
            Assert.Contains("Trails closed Saturday", news);
            Assert.StartsWith("> refresh\n[alert] Error: Unable to load new data", Phone.Last(output));
            Assert.Contains("Moonlight Tour", Phone.Last(output));
        }
    }
}

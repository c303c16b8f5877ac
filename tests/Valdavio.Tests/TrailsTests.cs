/*
 * Covers the Trails tabs and two helpers: map PDFs downloaded from the server into the cache
 * folder and opened, links opened in the browser, the trailhead opened in the maps app, and pinch
 * zoom on an image page. One test uses no Phone and only checks the bounds that a button's margins
 * and its layout's margins add up to.
 */
using System.IO;
using Valdavio.Helpers;
using Valdavio.Views;
using Xamarin.Forms;
using Xunit;

namespace Valdavio.Tests
{
    public class TrailsTests
    {
        [Fact]
        public void Maps_download_and_open_each_pdf_and_link_to_avenza_and_the_interactive_map()
        {
            using var phone = new Phone();
            // Only these two PDFs are served; any other map the app asks for fails to download.
            File.WriteAllText(Path.Combine(phone.Data, "maps", "skitrails.pdf"), "%PDF ski");
            File.WriteAllText(Path.Combine(phone.Data, "maps", "snoshoe.pdf"), "%PDF shoe");

            // Tapping the snowshoe image is expected to open its PDF as the button does, and
            // "back" leaves the interactive map.
            var output = phone.Run("tab Maps", "tap Open Ski Trail Map", "tap snoshoe.png", "tap Avenza Maps Info", "tap Open Interactive Map", "back");

            // The cache folder is Home/cache, as FileSystem.CacheDirectory puts it under
            // AppDataDirectory.
            var ski = Path.Combine(phone.Home, "cache", "skitrails.pdf");
            Assert.Contains("[open] " + ski + " (bounds 0,0,0x0)", output);
            // The opened file holds exactly the bytes the server gave.
            Assert.Equal("%PDF ski", File.ReadAllText(ski));
            Assert.Contains("[open] " + Path.Combine(phone.Home, "cache", "snoshoe.pdf"), output);
            Assert.Contains("[browser] https://www.avenzamaps.com/maps/how-it-works.html", output);
            Assert.Contains("=== Interactive Map ===\n[web https://skiclub.example/uploads/ski-trails-2021.html]", output);
            Assert.Contains("=== Trails > Maps ===", Phone.Last(output));
        }

        [Fact]
        public void A_map_opens_from_bounds_with_the_left_margins_in_x_and_the_top_margins_in_y()
        {
            var button = new Button { X = 1, Y = 2, Width = 30, Height = 10, Margin = new Thickness(10, 20, 0, 0) };
            var layout = new StackLayout { Margin = new Thickness(3, 5, 0, 0) };
            layout.Children.Add(button);

            // X is 1 + 10 (button's left margin) + 3 (layout's) = 14 and Y is 2 + 20 + 5 = 27; the
            // size stays 30 x 10.
            Assert.Equal(new System.Drawing.Rectangle(14, 27, 30, 10), button.GetAbsoluteBounds().ToSystemRectangle());
        }

        [Fact]
        public void A_map_that_fails_to_download_shows_an_alert()
        {
            using var phone = new Phone();

            // No GPS map file is on the server, so its download fails: an alert is shown and
            // nothing is opened.
            var output = Phone.Last(phone.Run("tab Maps", "tap Open GPS Map"));

            Assert.Contains("[alert] Error: Unable to download the map", output);
            Assert.DoesNotContain("[open]", output);
        }

        [Fact]
        public void Location_navigates_to_the_trailhead_and_links_the_permit_info()
        {
            using var phone = new Phone();

            var output = phone.Run("tab Location", "tap Navigate to Valdavio", "tap location.jpg", "tap Sno-Park Permit Info");

            // The Navigate button and the location image both open the same coordinates, so the
            // map line appears twice.
            Assert.Equal(2, output.Split("[map] 43.984949, -121.526921").Length - 1);
            Assert.Contains("[browser] https://www.oregon.gov/ODOT/DMV/pages/vehicle/sno_park_permits.aspx", output);
        }

        [Fact]
        public void Etiquette_links_the_special_use_guidelines()
        {
            using var phone = new Phone();

            var output = phone.Run("tab Etiquette", "tap View clarification");

            Assert.Contains("[browser] https://skitrails.example/wp-content/uploads/Special-use-guidelines.pdf", output);
        }

        [Fact]
        public void Image_zoom_pinches_never_below_its_own_size_and_closes()
        {
            using var phone = new Phone();
            // The page reads its image from this static field, so it is set before navigating
            // there.
            ImageZoomPage.Image = "https://skiclub.example/photo.jpg";

            // A scale of 2 prints "zoom 2"; 0.2 is expected to print no zoom part, so the image
            // never shows below its own size.
            var output = phone.Run("go ImageZoomPage", "pinch 2", "pinch 0.2", "tap Close");

            Assert.Contains("> pinch 2\n=== ImageZoomPage ===\n[image https://skiclub.example/photo.jpg zoom 2]", output);
            Assert.Contains("> pinch 0.2\n=== ImageZoomPage ===\n[image https://skiclub.example/photo.jpg]", output);
            // Close leaves the zoom page and returns to the start page, Updates.
            Assert.Contains("=== Grooming > Updates ===", Phone.Last(output));
        }
    }
}

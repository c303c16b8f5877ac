/*
 * Loads grooming data through ValdavioService and fills two bindable lists: recently groomed
 * trails and the latest reports. Refresh fetches, falls back to the cache on any exception, and
 * passes the result to UpdateGrooming. UpdateGrooming may also insert up to two synthetic entries
 * into Reports: a donation tip and a no-update-today alert.
 */
using System;
using System.Linq;
using MvvmHelpers.Commands;
using Valdavio.Models;
using Valdavio.Services;
using Xamarin.Forms;
using MvvmHelpers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valdavio.Helpers;

namespace Valdavio.ViewModels
{
    public class GroomingViewModel : ViewModelBase
    {
        public AsyncCommand<bool> RefreshCommand { get; }
        public AsyncCommand ForceRefreshCommand { get; }

        public ObservableRangeCollection<GroomedTrail> Trails { get; set; } = new ObservableRangeCollection<GroomedTrail>();
        public ObservableRangeCollection<GroomingReport> Reports { get; set; } = new ObservableRangeCollection<GroomingReport>();

        Random random = new Random();

        public GroomingViewModel()
        {
            Title = "Trail Grooming";


            RefreshCommand = new AsyncCommand<bool>(Refresh);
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
                var r = await ValdavioService.GetGrooming(forceRefresh);
                UpdateGrooming(r);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
                var r = ValdavioService.GetGroomingCache();
                UpdateGrooming(r);
                await Application.Current.MainPage.DisplayAlert("Error", "Unable to load new data, using cached data if available, check connection.", "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }


        void UpdateGrooming(GroomingRoot w)
        {
            if (w == null)
                return;

            // Keeps trails groomed this calendar year or last, drops the catch-all named entry,
            // and puts the newest groom first. For example, with current year N, a trail last
            // groomed in N-1 stays and one from N-2 is dropped.
            Trails.ReplaceRange(
                   w.Trails.Where(t => t.TheLastGroom.Year >= DateTime.Now.Year -1 && t.Name != "Unnamed Trails").OrderByDescending(t => t.TheLastGroom));
            // Only the ten newest reports by CreatedAt are kept, so with the synthetic entries
            // below the list holds at most twelve.
            Reports.ReplaceRange(w.Reports.OrderByDescending(r => r.CreatedAt).Take(10));

            // Evaluated on the fetched reports before any synthetic entry is added, comparing the
            // day, month and year of the local creation time with today.
            var grooms = Reports.Any(g => g.CreatedAtLocal.Day == DateTime.Today.Day && g.CreatedAtLocal.Year == DateTime.Today.Year && g.CreatedAtLocal.Month == DateTime.Today.Month);

            //show tip request
            if (!Settings.HasTippedAnything && Reports.Count > 0 && random.Next(0, 10) > 5)
            {
                // The tip is shown only to users who have not tipped and only when reports exist.
                // random.Next(0, 10) yields 0 to 9 and only 6 to 9 pass, so about four refreshes
                // in ten show it.
                var tip = new GroomingReport
                {
                    IsTipAlert = true,
                    CreatedAt = DateTime.UtcNow,
                    ReportContent = "The Valdavio Nordic app is built locally in Bend by independent app developer Sam of Refractored LLC and is not associated with the Valdavio Nordic Ski Club non-profit. You can support on going app development by making a one time donation or become a long term patron with a small monthly donation all done through the app on the Settings tab. Thank you so much for your support and happy Skiing!",
                };

                //add it second in list
                if (Reports.Count == 1)
                {
                    Reports.Add(tip);
                }
                else
                {
                    // With two or more reports the tip goes at index 1, below the newest report.
                    // With exactly one report, Add puts it in the same position.
                    Reports.Insert(1, tip);
                }
            }

            if (!grooms)
            {

                // Inserted at index 0 after the tip, so the alert tops the list and pushes the tip
                // to third place.
                Reports.Insert(0,
                    new GroomingReport
                    {
                        IsAlert = true,
                        CreatedAt = DateTime.UtcNow,
                        ReportContent = "No grooming update yet today. Updates are usually posted in the morning or early afternoon and refreshed every 10 minutes. Please check the live grooming report under 'Trail List' and 'Trail Map', or check back later for updates by pulling to refresh.",
                    });
            }

        }
    }
}

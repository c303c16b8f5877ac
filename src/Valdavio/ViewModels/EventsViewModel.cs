/*
 * Loads the event list through ValdavioService and exposes it as a sorted, bindable collection.
 * RefreshCommand takes a force flag, ForceRefreshCommand passes true, and both go through Refresh.
 * Refresh fetches, falls back to the service's cache on any exception, and hands the result to
 * UpdateEvents.
 */
using System;
using System.Linq;
using MvvmHelpers.Commands;
using Valdavio.Models;
using Valdavio.Services;
using Xamarin.Forms;
using MvvmHelpers;
using System.Threading.Tasks;

namespace Valdavio.ViewModels
{
    public class EventsViewModel : ViewModelBase
    {
        public AsyncCommand<bool> RefreshCommand { get; }
        public AsyncCommand ForceRefreshCommand { get; }

        public ObservableRangeCollection<EventItem> Events { get; set; } = new ObservableRangeCollection<EventItem>();

        public EventsViewModel()
        {
            Title = "Events";

            RefreshCommand = new AsyncCommand<bool>(Refresh);
            ForceRefreshCommand = new AsyncCommand(ForceRefresh);

        }


        Task ForceRefresh()
        {
            return Refresh(true);
        }
        async Task Refresh(bool forceRefresh)
        {
            // IsBusy guards against overlapping refreshes, so a second call while one is running
            // returns at once without waiting for it.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                var r = await ValdavioService.GetEvents(forceRefresh);
                UpdateEvents(r);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
                var r = ValdavioService.GetEventsCache();
                UpdateEvents(r);
                await Application.Current.MainPage.DisplayAlert("Error", "Unable to load new data, using cached data if available, check connection.", "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }


        void UpdateEvents(EventsRoot w)
        {
            if (w == null)
                return;

            // Replaces the whole list in one step, ordered by StartTime ascending so the soonest
            // event comes first.
            Events.ReplaceRange(w.Data.OrderBy(s => s.StartTime));

            // An empty result becomes a single alert item, so the list shows a message instead of
            // nothing.
            if (Events.Count == 0)
            {
                Events.Add(new EventItem { IsAlert = true, Description = "No upcoming events, check back later." });

            }
        }
    }
}

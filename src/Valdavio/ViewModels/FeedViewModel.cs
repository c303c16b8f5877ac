/*
 * Loads feed items through ValdavioService and shows a filtered subset in Announcements. The last
 * fetched root is kept in a field, so UpdateItems can filter it again when the AnnouncementsOnly
 * setting changes, without a new fetch. Refresh falls back to the service's cache on any exception
 * and then alerts the user.
 */
using System;
using MvvmHelpers.Commands;
using Valdavio.Models;
using System.Linq;
using Valdavio.Services;
using Xamarin.Forms;
using MvvmHelpers;
using Valdavio.Helpers;
using System.Threading.Tasks;

namespace Valdavio.ViewModels
{
    public class FeedViewModel : ViewModelBase
    {
        FeedItemsRoot root;
        public AsyncCommand<bool> RefreshCommand { get; }
        public AsyncCommand ForceRefreshCommand { get; }

        public bool AnnouncementsOnly
        {
            get => Settings.AnnouncementsOnly;
            // Saves the choice, then filters the stored items again. AllItems is derived from this
            // property, so its change is raised as well.
            set
            {
                Settings.AnnouncementsOnly = value;
                OnPropertyChanged(nameof(AnnouncementsOnly));
                UpdateItems();
                OnPropertyChanged(nameof(AllItems));
            }
        }

        public bool AllItems => !AnnouncementsOnly;

        Random random = new Random();

        public ObservableRangeCollection<FeedItem> Announcements { get; set; } = new ObservableRangeCollection<FeedItem>();

        public FeedViewModel()
        {
            Title = "Feed";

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
                root = await ValdavioService.GetFeedItems(forceRefresh);
                UpdateItems();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
                root = ValdavioService.GetFeedItemsCache();

                UpdateItems();

                await Application.Current.MainPage.DisplayAlert("Error", "Unable to load new data, using cached data if available, check connection.", "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        void UpdateItems()
        {
            // Until a fetch or cache load succeeds, root is null and the list keeps its current
            // contents.
            if (root == null)
                return;

            if (AnnouncementsOnly)
            {
                // Announcement mode keeps only messages containing the tag, matched without regard
                // to case through ToLower. A null Message yields null, which ?? turns into false,
                // so that item is dropped.
                Announcements.ReplaceRange(root.Data
                    .Where(s => s.Message?.ToLower().Contains("#announcement") ?? false));
                return;
            }
                
            
            // Otherwise every item except tagged grooming posts is shown. A null Message makes
            // null == false evaluate to false, so items without a message are excluded here too.
            Announcements.ReplaceRange(root.Data
                .Where(s => s.Message?.ToLower().Contains("#grooming") == false));


        }
    }
}

// Stand-in for Xamarin.Forms' pages and Shell navigation: tabs, sections, contents, routes and pushed pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Page : VisualElement
    {
        bool isBusy;

        public string Title { get; set; }
        public Thickness Padding { get; set; }

        public bool IsBusy
        {
            get => isBusy;
            set => Set(ref isBusy, value);
        }

        /// <summary>
        /// Only writes one line to the console and returns an already completed task, whereas
        /// Xamarin.Forms shows a dialog whose task completes when the user dismisses it.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            Console.WriteLine($"[alert] {title}: {message} ({cancel})");
            return Task.CompletedTask;
        }

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        internal void SendAppearing() => OnAppearing();

        internal void SendDisappearing() => OnDisappearing();
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View content;

        public View Content
        {
            get => content;
            set
            {
                if (content != null)
                    content.Parent = null;
                content = value;
                if (value != null)
                    value.Parent = this;
            }
        }
    }

    public class NavigationPage : Page
    {
        public Color BarBackgroundColor { get; set; }
        public Color BarTextColor { get; set; }
    }

    public class ShellContent : Element
    {
        public string Title { get; set; }
        public string Route { get; set; }
        public DataTemplate ContentTemplate { get; set; }
        public Page Page { get; private set; }

        internal Page GetOrCreatePage()
        {
            if (Page == null)
            {
                Page = (Page)ContentTemplate.CreateContent();
                Page.Parent = this;
            }
            return Page;
        }
    }

    [ContentProperty("Items")]
    public class ShellSection : Element
    {
        public ShellSection() => Items = new ElementCollection<ShellContent>(this);

        public string Title { get; set; }
        public string Route { get; set; }
        public ImageSource Icon { get; set; }
        public IList<ShellContent> Items { get; }
        public ShellContent CurrentItem { get; set; }
        internal readonly Stack<Page> Pushed = new Stack<Page>();
    }

    public class Tab : ShellSection
    {
    }

    public class ShellItem : Element
    {
    }

    public class TabBar : ShellItem
    {
    }

    public class FlyoutItem : ShellItem
    {
    }

    [ContentProperty("Items")]
    public class Shell : Page
    {
        public Shell() => Items = new ElementCollection<ShellSection>(this);

        public static Shell Current => Application.Current?.MainPage as Shell;

        public IList<ShellSection> Items { get; }
        public Color FlyoutBackgroundColor { get; set; }
        /// <summary>
        /// In Xamarin.Forms, Shell.CurrentItem and Shell.Items hold ShellItem objects and
        /// CurrentItem has a public setter; this stub holds sections directly and changes
        /// CurrentItem only through its own navigation.
        /// </summary>
        public ShellSection CurrentItem { get; private set; }

        public Page CurrentPage => CurrentItem == null ? null :
            CurrentItem.Pushed.Count > 0 ? CurrentItem.Pushed.Peek() : CurrentItem.CurrentItem?.Page;

        // The heading of the page on screen: the pushed page's title, or the tab and its section.
        public string CurrentTitle
        {
            get
            {
                if (CurrentItem.Pushed.Count > 0)
                    return CurrentPage.Title ?? CurrentPage.GetType().Name;
                var content = CurrentItem.CurrentItem.Title;
                return string.IsNullOrEmpty(content) ? CurrentItem.Title : CurrentItem.Title + " > " + content;
            }
        }

        internal void Start() => Show(Items[0], null);

        internal void Show(ShellSection section, ShellContent content)
        {
            var previous = CurrentPage;
            section.Pushed.Clear();
            CurrentItem = section;
            section.CurrentItem = content ?? section.CurrentItem ?? section.Items[0];
            var page = section.CurrentItem.GetOrCreatePage();
            if (previous == page)
                return;
            previous?.SendDisappearing();
            page.SendAppearing();
        }

        // Selects the tab or section with this title.
        public bool SelectTab(string title)
        {
            var section = Items.FirstOrDefault(s => s.Title == title);
            var content = Items.SelectMany(s => s.Items).FirstOrDefault(c => c.Title == title);
            if (section == null && content == null)
                return false;
            Show(section ?? (ShellSection)content.Parent, section == null ? content : null);
            return true;
        }

        public Task GoToAsync(string route)
        {
            if (route == "..")
            {
                if (CurrentItem.Pushed.Count > 0)
                {
                    var popped = CurrentItem.Pushed.Pop();
                    popped.SendDisappearing();
                    CurrentPage.SendAppearing();
                }
                return Task.CompletedTask;
            }

            var parts = route.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (!route.StartsWith("//") && Routing.Routes.TryGetValue(route, out var type))
            {
                var previous = CurrentPage;
                var page = (Page)Activator.CreateInstance(type);
                page.Parent = CurrentItem;
                CurrentItem.Pushed.Push(page);
                previous?.SendDisappearing();
                page.SendAppearing();
                return Task.CompletedTask;
            }

            var section = Items.FirstOrDefault(s => s.Route == parts[0] || s.Items.Any(c => c.Route == parts[0]));
            if (section == null)
                throw new ArgumentException("unable to figure out route for: " + route, nameof(route));
            var name = parts.Length > 1 ? parts[1] : parts[0];
            Show(section, section.Items.FirstOrDefault(c => c.Route == name));
            return Task.CompletedTask;
        }
    }
}

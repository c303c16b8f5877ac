// Stand-in for Xamarin.Forms' views, layouts, cells, templates and gestures: plain classes that keep their values; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class VisualElement : Element
    {
        bool isVisible = true;

        /// <summary>
        /// BackgroundColor and Opacity below are stored in plain properties that bypass these,
        /// unlike Xamarin.Forms, where the BindableProperty holds the value.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement));
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement));

        public bool IsVisible
        {
            get => isVisible;
            set => Set(ref isVisible, value);
        }

        /// <summary>
        /// Like most properties here these raise no PropertyChanged, so two-way bindings miss their
        /// changes; in Xamarin.Forms they are bindable and notify.
        /// </summary>
        public bool IsEnabled { get; set; } = true;
        public double Opacity { get; set; } = 1;
        public Color BackgroundColor { get; set; } = Color.Default;
        public double HeightRequest { get; set; } = -1;
        public double WidthRequest { get; set; } = -1;
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Scale { get; set; } = 1;
        public double TranslationX { get; set; }
        public double TranslationY { get; set; }
        public double AnchorX { get; set; } = 0.5;
        public double AnchorY { get; set; } = 0.5;
        public Style Style { get; set; }
        public ResourceDictionary Resources { get; set; }
    }

    public class View : VisualElement
    {
        public View() => GestureRecognizers = new ElementCollection<IGestureRecognizer>(this);

        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
        public IList<IGestureRecognizer> GestureRecognizers { get; }
    }

    public abstract class Layout : View
    {
        public Thickness Padding { get; set; }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout() => Children = new ElementCollection<T>(this);

        public IList<T> Children { get; }
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
    }

    /// <summary>
    /// Rows are kept as trimmed text split at commas, so "Auto, *" gives "Auto" and "*", not
    /// RowDefinition objects with a GridLength as in Xamarin.Forms.
    /// </summary>
    public class RowDefinitionCollection : List<string>
    {
        public static RowDefinitionCollection Parse(string value)
        {
            var rows = new RowDefinitionCollection();
            rows.AddRange(value.Split(',').Select(s => s.Trim()));
            return rows;
        }
    }

    public class Grid : Layout<View>
    {
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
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
                OnPropertyChanged();
            }
        }
    }

    public class ScrollView : ContentView
    {
    }

    public class RefreshView : ContentView
    {
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public bool IsRefreshing { get; set; }
        public Color RefreshColor { get; set; }
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame));

        public Color BorderColor { get; set; } = Color.Default;
        public float CornerRadius { get; set; } = -1;
        public bool HasShadow { get; set; } = true;
    }

    /// <summary>
    /// Has no Content and so shows nothing, where Xamarin.Forms' ContentPresenter displays the
    /// templated control's content.
    /// </summary>
    public class ContentPresenter : Layout
    {
    }

    public class ControlTemplate
    {
        readonly Func<object> create;

        public ControlTemplate(Func<object> createTemplate) => create = createTemplate;

        public ControlTemplate(Type type) => create = () => Activator.CreateInstance(type);

        public object CreateContent() => create();
    }

    public class DataTemplate
    {
        readonly Func<object> create;

        public DataTemplate(Func<object> loadTemplate) => create = loadTemplate;

        public DataTemplate(Type type) => create = () => Activator.CreateInstance(type);

        public object CreateContent() => create();
    }

    public class Span
    {
        public string Text { get; set; }
        public FontAttributes FontAttributes { get; set; }
    }

    [ContentProperty("Spans")]
    public class FormattedString
    {
        public IList<Span> Spans { get; } = new List<Span>();

        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
    }

    public class Label : View
    {
        string text;

        public string Text
        {
            get => text;
            set => Set(ref text, value);
        }

        public FormattedString FormattedText { get; set; }
        public string FontFamily { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public Color TextColor { get; set; }
        public LineBreakMode LineBreakMode { get; set; }
        public double LineHeight { get; set; }
    }

    public class Button : View
    {
        /// <summary>
        /// IsEnabled does not follow the command's CanExecute as in Xamarin.Forms; SendClicked asks
        /// CanExecute itself before executing.
        /// </summary>
        public string Text { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }

        public event EventHandler Clicked;

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) ?? false)
                Command.Execute(CommandParameter);
        }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) => Value = value;

        public bool Value { get; }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) => Value = value;

        public bool Value { get; }
    }

    public class CheckBox : View
    {
        bool isChecked;

        public Color Color { get; set; }

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                OnPropertyChanged();
                CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(value));
            }
        }
    }

    public class Switch : View
    {
        bool isToggled;

        public event EventHandler<ToggledEventArgs> Toggled;

        public bool IsToggled
        {
            get => isToggled;
            set
            {
                if (isToggled == value)
                    return;
                isToggled = value;
                OnPropertyChanged();
                Toggled?.Invoke(this, new ToggledEventArgs(value));
            }
        }
    }

    public class RadioButton : View
    {
        bool isChecked;

        public object Content { get; set; }
        public object Value { get; set; }
        public string GroupName { get; set; }
        public ControlTemplate ControlTemplate { get; set; }

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                // Only siblings under the same Parent with an equal GroupName are unchecked;
                // Xamarin.Forms also unchecks same-named buttons in other layouts of the page.
                if (value && Parent != null)
                {
                    foreach (var other in Parent.LogicalChildren.OfType<RadioButton>().Where(r => r != this && r.GroupName == GroupName).ToList())
                        other.IsChecked = false;
                }
                OnPropertyChanged();
                CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(value));
            }
        }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }
        public Color Color { get; set; }
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };

        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        public static ImageSource Parse(string value) =>
            Uri.TryCreate(value, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http") ? FromUri(uri) : FromFile(value);

        /// <summary>
        /// Goes through Parse, so an http or https address becomes a UriImageSource; Xamarin.Forms'
        /// conversion from a string always gives a FileImageSource.
        /// </summary>
        public static implicit operator ImageSource(string source) => source == null ? null : Parse(source);
    }

    public class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }

        public override string ToString() => Uri?.AbsoluteUri;
    }

    public class FileImageSource : ImageSource
    {
        public string File { get; set; }

        public override string ToString() => File;
    }

    public class FontImageSource : ImageSource
    {
        public string FontFamily { get; set; }
        public string Glyph { get; set; }
        public Color Color { get; set; }
        public double Size { get; set; }

        public override string ToString() => Glyph;
    }

    public class Image : View
    {
        ImageSource source;

        public ImageSource Source
        {
            get => source;
            set => Set(ref source, value);
        }

        public Aspect Aspect { get; set; }
    }

    public abstract class WebViewSource
    {
        public static WebViewSource Parse(string value) => new UrlWebViewSource { Url = value };

        public static implicit operator WebViewSource(string url) => url == null ? null : Parse(url);
    }

    public class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; }

        public override string ToString() => Url;
    }

    public class WebView : View
    {
        public WebViewSource Source { get; set; }
    }

    public abstract class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) => Color = color;

        public Color Color { get; set; }
    }

    public class Cell : Element
    {
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get => view;
            set
            {
                view = value;
                value.Parent = this;
            }
        }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex)
        {
            Group = group;
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class ListView : View
    {
        IEnumerable itemsSource;
        DataTemplate itemTemplate;
        object header;

        internal readonly List<Cell> Cells = new List<Cell>();

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public bool IsRefreshing { get; set; }
        public ICommand RefreshCommand { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        public Color RefreshControlColor { get; set; }
        public ListViewSelectionMode SelectionMode { get; set; }
        public ListViewCachingStrategy CachingStrategy { get; set; }

        public object Header
        {
            get => header;
            set
            {
                if (header is Element old)
                    old.Parent = null;
                header = value;
                if (value is Element element)
                    element.Parent = this;
            }
        }

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                if (itemsSource is INotifyCollectionChanged old)
                    old.CollectionChanged -= ItemsChanged;
                itemsSource = value;
                if (value is INotifyCollectionChanged changing)
                    changing.CollectionChanged += ItemsChanged;
                MakeCells();
            }
        }

        public DataTemplate ItemTemplate
        {
            get => itemTemplate;
            set
            {
                itemTemplate = value;
                MakeCells();
            }
        }

        /// <summary>
        /// Any change rebuilds every cell from the template, so rows become new objects;
        /// Xamarin.Forms updates only the changed rows.
        /// </summary>
        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => MakeCells();

        void MakeCells()
        {
            foreach (var cell in Cells)
                cell.Parent = null;
            Cells.Clear();
            if (itemsSource == null || itemTemplate == null)
                return;
            foreach (var item in itemsSource.Cast<object>().ToList())
            {
                var cell = (Cell)itemTemplate.CreateContent();
                cell.BindingContext = item;
                cell.Parent = this;
                Cells.Add(cell);
            }
        }

        /// <summary>
        /// Raises only ItemTapped, with no SelectedItem or ItemSelected as a tap sets in
        /// Xamarin.Forms; the index is that of the first equal item.
        /// </summary>
        public void SendItemTapped(object item) =>
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, itemsSource.Cast<object>().ToList().IndexOf(item)));
    }

    public static class BindableLayout
    {
        public static void SetItemsSource(BindableObject b, IEnumerable value)
        {
            if (b.GetAttached("BindableLayout.ItemsSource") is INotifyCollectionChanged old)
                old.CollectionChanged -= ((Layout<View>)b).ItemsChanged;
            b.SetAttached("BindableLayout.ItemsSource", value);
            if (value is INotifyCollectionChanged changing)
                changing.CollectionChanged += ((Layout<View>)b).ItemsChanged;
            MakeChildren((Layout<View>)b);
        }

        public static void SetItemTemplate(BindableObject b, DataTemplate value)
        {
            b.SetAttached("BindableLayout.ItemTemplate", value);
            MakeChildren((Layout<View>)b);
        }

        static void ItemsChanged(this Layout<View> layout, object sender, NotifyCollectionChangedEventArgs e) => MakeChildren(layout);

        /// <summary>
        /// Each change clears Children and builds every view again, where Xamarin.Forms adds or
        /// removes only the changed items.
        /// </summary>
        static void MakeChildren(Layout<View> layout)
        {
            var items = layout.GetAttached("BindableLayout.ItemsSource") as IEnumerable;
            var template = layout.GetAttached("BindableLayout.ItemTemplate") as DataTemplate;
            layout.Children.Clear();
            if (items == null || template == null)
                return;
            foreach (var item in items.Cast<object>().ToList())
            {
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                layout.Children.Add(view);
            }
        }
    }

    public interface IGestureRecognizer
    {
    }

    public class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) => Parameter = parameter;

        public object Parameter { get; }
    }

    public class TapGestureRecognizer : GestureRecognizer
    {
        int taps;

        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public int NumberOfTapsRequired { get; set; } = 1;

        public event EventHandler Tapped;

        public void SendTapped(View sender)
        {
            // Taps are counted with no time limit, so with two required every second call fires
            // however far apart; a device wants them in quick succession.
            if (++taps < NumberOfTapsRequired)
                return;
            taps = 0;
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
            if (Command?.CanExecute(CommandParameter) ?? false)
                Command.Execute(CommandParameter);
        }
    }

    public class PinchGestureUpdatedEventArgs : EventArgs
    {
        public PinchGestureUpdatedEventArgs(GestureStatus status, double scale = 1, Point origin = default)
        {
            Status = status;
            Scale = scale;
            ScaleOrigin = origin;
        }

        public GestureStatus Status { get; }
        public double Scale { get; }
        public Point ScaleOrigin { get; }
    }

    public class PinchGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<PinchGestureUpdatedEventArgs> PinchUpdated;

        /// <summary>
        /// One call sends Started, a single Running update carrying the whole scale about the
        /// centre, then Completed; on a device Running comes many times, each scale relative to the
        /// one before.
        /// </summary>
        public void SendPinch(View sender, double scale)
        {
            var origin = new Point(0.5, 0.5);
            PinchUpdated?.Invoke(sender, new PinchGestureUpdatedEventArgs(GestureStatus.Started, 1, origin));
            PinchUpdated?.Invoke(sender, new PinchGestureUpdatedEventArgs(GestureStatus.Running, scale, origin));
            PinchUpdated?.Invoke(sender, new PinchGestureUpdatedEventArgs(GestureStatus.Completed, 1, origin));
        }
    }
}

namespace Xamarin.Forms.Shapes
{
    public class Shape : View
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
    }

    public class Ellipse : Shape
    {
    }
}

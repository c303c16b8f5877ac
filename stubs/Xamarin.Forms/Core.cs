// Stand-in for Xamarin.Forms' core: bindable objects, the element tree, values, application, services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class BindableProperty
    {
        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }

        /// <summary>
        /// Records only a name, a return type and a declaring type, whereas Xamarin.Forms'
        /// BindableProperty.Create also requires a default value.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType) =>
            new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType };
    }

    public class BindableObject : INotifyPropertyChanged
    {
        object bindingContext;
        bool bindingContextSet;
        readonly Dictionary<string, object> attached = new Dictionary<string, object>();
        readonly List<BindingExpression> bindings = new List<BindingExpression>();

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => bindingContext;
            // Unlike Xamarin.Forms, setting this raises no PropertyChanged or
            // BindingContextChanged event, and it reapplies every binding even when the new value
            // equals the old one.
            set
            {
                bindingContextSet = true;
                bindingContext = value;
                RefreshBindings();
            }
        }

        internal void SetInheritedBindingContext(object value)
        {
            if (!bindingContextSet)
                bindingContext = value;
            RefreshBindings();
        }

        void RefreshBindings()
        {
            ApplyBindings();
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged()
        {
        }

        internal void ApplyBindings()
        {
            foreach (var binding in bindings.ToList())
                binding.Apply();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Writes through the CLR property of the same name by reflection, converting the value
        /// first, or else stores it as an attached value keyed "DeclaringTypeName.PropertyName";
        /// Xamarin.Forms instead keeps each bindable value in the object's own store, which the CLR
        /// property reads back through GetValue.
        /// </summary>
        public void SetValue(BindableProperty property, object value)
        {
            var clr = GetType().GetProperty(property.PropertyName);
            if (clr != null && clr.CanWrite && property.DeclaringType.IsInstanceOfType(this))
                clr.SetValue(this, Xaml.XamlLoader.ConvertTo(value, clr.PropertyType));
            else
                SetAttached(property.DeclaringType.Name + "." + property.PropertyName, value);
        }

        internal void SetAttached(string name, object value)
        {
            attached[name] = value;
            OnPropertyChanged(name);
        }

        internal object GetAttached(string name) => attached.TryGetValue(name, out var value) ? value : null;

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            var clr = GetType().GetProperty(targetProperty.PropertyName);
            if (clr != null && targetProperty.DeclaringType.IsInstanceOfType(this))
                AddBinding(new BindingExpression(this, (Binding)binding, clr.Name, clr.PropertyType, v => clr.SetValue(this, v), () => clr.GetValue(this)));
            else
                AddBinding(new BindingExpression(this, (Binding)binding, targetProperty.PropertyName, targetProperty.ReturnType, v => SetValue(targetProperty, v), null));
        }

        internal void AddBinding(BindingExpression expression)
        {
            bindings.Add(expression);
            expression.Apply();
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetOnAppTheme<T>(this BindableObject self, BindableProperty targetProperty, T light, T dark) =>
            self.SetValue(targetProperty, Application.Current?.RequestedTheme == OSAppTheme.Dark ? dark : light);
    }

    public class Element : BindableObject
    {
        Element parent;
        internal readonly List<Element> LogicalChildren = new List<Element>();

        public string StyleId { get; set; }

        public Element Parent
        {
            get => parent;
            set
            {
                if (parent == value)
                    return;
                parent?.LogicalChildren.Remove(this);
                parent = value;
                parent?.LogicalChildren.Add(this);
                SetInheritedBindingContext(parent?.BindingContext);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in LogicalChildren.ToList())
                child.SetInheritedBindingContext(BindingContext);
        }
    }

    // A collection whose items become children of its owner.
    public class ElementCollection<T> : Collection<T>
    {
        readonly Element owner;

        public ElementCollection(Element owner) => this.owner = owner;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is Element e)
                e.Parent = owner;
        }

        protected override void SetItem(int index, T item)
        {
            if (this[index] is Element old)
                old.Parent = null;
            base.SetItem(index, item);
            if (item is Element e)
                e.Parent = owner;
        }

        protected override void RemoveItem(int index)
        {
            if (this[index] is Element e)
                e.Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var e in this.OfType<Element>().ToList())
                e.Parent = null;
            base.ClearItems();
        }
    }

    public struct Color
    {
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public Color(double r, double g, double b, double a = 1)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static readonly Color Default = new Color(-1, -1, -1, -1);
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color White = new Color(1, 1, 1);

        public static Color FromHex(string hex)
        {
            var digits = hex.TrimStart('#');
            if (digits.Length == 3 || digits.Length == 4)
                digits = string.Concat(digits.Select(c => new string(c, 2)));
            var argb = uint.Parse(digits, NumberStyles.HexNumber);
            if (digits.Length == 6)
                argb |= 0xFF000000;
            return FromSystem(System.Drawing.Color.FromArgb((int)argb));
        }

        public static Color Parse(string value)
        {
            if (value.StartsWith("#"))
                return FromHex(value);
            var named = System.Drawing.Color.FromName(value.Trim());
            if (!named.IsKnownColor)
                throw new FormatException("Unknown color " + value);
            return FromSystem(named);
        }

        static Color FromSystem(System.Drawing.Color c) => new Color(c.R / 255.0, c.G / 255.0, c.B / 255.0, c.A / 255.0);

        public static implicit operator System.Drawing.Color(Color c) =>
            System.Drawing.Color.FromArgb((int)Math.Round(c.A * 255), (int)Math.Round(c.R * 255), (int)Math.Round(c.G * 255), (int)Math.Round(c.B * 255));

        /// <summary>
        /// Gives the colour as eight hex digits of ARGB here, whereas Xamarin.Forms' Color.ToString
        /// prints a bracketed list of the A, R, G and B components along with hue, saturation and
        /// luminosity.
        /// </summary>
        public override string ToString() => ((System.Drawing.Color)this).ToArgb().ToString("X8");
    }

    public struct Thickness
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform)
        {
        }

        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public static Thickness Parse(string value)
        {
            var p = value.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return p.Length == 1 ? new Thickness(p[0]) : p.Length == 2 ? new Thickness(p[0], p[1]) : new Thickness(p[0], p[1], p[2], p[3]);
        }
    }

    public struct Rectangle
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public Rectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public struct LayoutOptions
    {
        /// <summary>
        /// Holds the option's field name as a string, whereas Xamarin.Forms' LayoutOptions carries
        /// a LayoutAlignment value and a separate Expands flag.
        /// </summary>
        public string Alignment { get; private set; }

        public static readonly LayoutOptions Start = new LayoutOptions { Alignment = "Start" };
        public static readonly LayoutOptions Center = new LayoutOptions { Alignment = "Center" };
        public static readonly LayoutOptions End = new LayoutOptions { Alignment = "End" };
        public static readonly LayoutOptions Fill = new LayoutOptions { Alignment = "Fill" };
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions { Alignment = "StartAndExpand" };
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions { Alignment = "CenterAndExpand" };
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions { Alignment = "EndAndExpand" };
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions { Alignment = "FillAndExpand" };

        public static LayoutOptions Parse(string value) =>
            (LayoutOptions)typeof(LayoutOptions).GetField(value.Trim()).GetValue(null);
    }

    public enum OSAppTheme { Unspecified, Light, Dark }
    public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum StackOrientation { Vertical, Horizontal }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum ListViewSelectionMode { None, Single }
    public enum ListViewCachingStrategy { RetainElement, RecycleElement, RecycleElementAndDataTemplate }
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }
    public enum GestureStatus { Started, Running, Completed, Canceled }
    public enum PresentationMode { NotAnimated = 1, Animated = 2, Modal = 4, ModalAnimated = 6, ModalNotAnimated = 5 }

    public class Command : ICommand
    {
        readonly Action execute;

        public Command(Action execute) => this.execute = execute;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute();
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
        public void Add(Style style) => this[style.TargetType.FullName] = style;
    }

    [ContentProperty("Setters")]
    public class Style
    {
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public string Class { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    [ContentProperty("Value")]
    public class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }
    }

    [ContentProperty("Setters")]
    public class VisualState
    {
        public string Name { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    [ContentProperty("States")]
    public class VisualStateGroup
    {
        public string Name { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();
    }

    public class VisualStateGroupList : List<VisualStateGroup>
    {
    }

    public static class VisualStateManager
    {
        public static void SetVisualStateGroups(VisualElement visualElement, VisualStateGroupList value) =>
            visualElement.SetAttached("VisualStateManager.VisualStateGroups", value);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) => Name = name;

        public string Name { get; }
    }

    public static class Routing
    {
        internal static readonly Dictionary<string, Type> Routes = new Dictionary<string, Type>();

        public static void RegisterRoute(string route, Type type) => Routes[route] = type;
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class => Register<T, T>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            types[typeof(T)] = typeof(TImpl);
            instances.Remove(typeof(T));
        }

        public static T Get<T>() where T : class
        {
            if (instances.TryGetValue(typeof(T), out var instance))
                return (T)instance;
            if (!types.TryGetValue(typeof(T), out var type))
                return null;
            instance = Activator.CreateInstance(type);
            instances[typeof(T)] = instance;
            return (T)instance;
        }
    }

    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";

        /// <summary>
        /// Always reports Android in this stub, while Xamarin.Forms gives the platform the app is
        /// actually running on.
        /// </summary>
        public static string RuntimePlatform => Android;

        /// <summary>
        /// Runs the action at once on the calling thread, whereas Xamarin.Forms queues it to run
        /// later on the UI thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => action();
    }

    public class Application : Element
    {
        Page mainPage;

        public Application() => Current = this;

        public static Application Current { get; set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public Page MainPage
        {
            get => mainPage;
            set
            {
                mainPage = value;
                value.Parent = this;
            }
        }

        public OSAppTheme UserAppTheme { get; set; }

        // The console's own theme is light.
        public OSAppTheme RequestedTheme => UserAppTheme == OSAppTheme.Unspecified ? OSAppTheme.Light : UserAppTheme;
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) => XamlCompilationOptions = xamlCompilationOptions;

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message)
        {
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        object INameScope.FindByName(string name) => names.TryGetValue(name, out var value) ? value : null;

        void INameScope.RegisterName(string name, object scopedElement) => names[name] = scopedElement;

        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetAttached("NameScope", value);
    }
}

// Stand-in for Xamarin.Forms' bindings: a path on the binding context or a source, followed through INotifyPropertyChanged.
using System;
using System.ComponentModel;
using System.Linq;

namespace Xamarin.Forms
{
    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public class Binding : BindingBase
    {
        public Binding()
        {
        }

        public Binding(string path, BindingMode mode = BindingMode.Default, object source = null, string stringFormat = null)
        {
            Path = path;
            Mode = mode;
            Source = source;
            StringFormat = stringFormat;
        }

        public string Path { get; set; }
        public object Source { get; set; }
    }

    public enum RelativeBindingSourceMode { Self, FindAncestor, FindAncestorBindingContext, TemplatedParent }

    public class RelativeBindingSource
    {
        public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType = null)
        {
            Mode = mode;
            AncestorType = ancestorType;
        }

        public RelativeBindingSourceMode Mode { get; }
        public Type AncestorType { get; }

        /// <summary>
        /// Only Self is told apart: other modes, TemplatedParent too, walk up the parents, matching
        /// the ancestor when AncestorType is an Element type and otherwise an ancestor's
        /// BindingContext; Xamarin.Forms takes TemplatedParent from the control template instead.
        /// </summary>
        internal object Find(BindableObject target)
        {
            if (Mode == RelativeBindingSourceMode.Self)
                return target;
            var element = (target as Element)?.Parent;
            var isElementType = typeof(Element).IsAssignableFrom(AncestorType);
            for (; element != null; element = element.Parent)
            {
                if (isElementType && AncestorType.IsInstanceOfType(element))
                    return element;
                if (!isElementType && AncestorType.IsInstanceOfType(element.BindingContext))
                    return element.BindingContext;
            }
            return null;
        }
    }

    internal class BindingExpression
    {
        readonly BindableObject target;
        readonly Binding binding;
        readonly string targetName;
        readonly Type targetType;
        readonly Action<object> setter;
        readonly Func<object> getter;
        INotifyPropertyChanged observed;
        object owner;
        string member;

        public BindingExpression(BindableObject target, Binding binding, string targetName, Type targetType, Action<object> setter, Func<object> getter)
        {
            this.target = target;
            this.binding = binding;
            this.targetName = targetName;
            this.targetType = targetType;
            this.setter = setter;
            this.getter = getter;
            // Default means two-way only for IsChecked and IsToggled; in Xamarin.Forms each
            // bindable property sets its own default, which is two-way for others too, such as
            // Entry.Text.
            var twoWay = binding.Mode == BindingMode.TwoWay ||
                (binding.Mode == BindingMode.Default && (targetName == "IsChecked" || targetName == "IsToggled"));
            if (twoWay && getter != null)
                target.PropertyChanged += TargetChanged;
        }

        public void Apply()
        {
            if (observed != null)
                observed.PropertyChanged -= SourceChanged;
            observed = null;
            owner = null;

            var source = binding.Source is RelativeBindingSource relative ? relative.Find(target) : binding.Source ?? target.BindingContext;
            if (source == null)
                return;

            var parts = string.IsNullOrWhiteSpace(binding.Path) || binding.Path.Trim() == "."
                ? new string[0]
                : binding.Path.Split('.').Select(p => p.Trim()).ToArray();
            var value = source;
            for (var i = 0; i < parts.Length; i++)
            {
                if (value == null)
                    return;
                if (i == parts.Length - 1)
                {
                    owner = value;
                    member = parts[i];
                    observed = value as INotifyPropertyChanged;
                    if (observed != null)
                        observed.PropertyChanged += SourceChanged;
                }
                var property = value.GetType().GetProperty(parts[i]);
                if (property == null)
                {
                    Console.WriteLine($"[binding] '{parts[i]}' property not found on '{value.GetType().FullName}', target property: '{target.GetType().FullName}.{targetName}'");
                    return;
                }
                value = property.GetValue(value);
            }

            // Applied whatever the target type; Xamarin.Forms applies StringFormat only to string
            // targets.
            if (binding.StringFormat != null)
                value = string.Format(binding.StringFormat, value);
            setter(Xaml.XamlLoader.ConvertTo(value, targetType));
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == member)
                Apply();
        }

        void TargetChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != targetName || owner == null)
                return;
            var property = owner.GetType().GetProperty(member);
            if (property == null || !property.CanWrite)
                return;
            var value = getter();
            if (!Equals(property.GetValue(owner), value))
                property.SetValue(owner, Xaml.XamlLoader.ConvertTo(value, property.PropertyType));
        }
    }
}

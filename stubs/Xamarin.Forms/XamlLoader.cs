// Stand-in for Xamarin.Forms' XAML loader: reads the embedded XAML with reflection and fills the instance.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class XamlLoader
    {
        const string FormsNamespace = "http://xamarin.com/schemas/2014/forms";
        const string XamlNamespace = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Load(object view, Type type, string resource)
        {
            using (var stream = type.Assembly.GetManifestResourceStream(resource))
            {
                var root = XDocument.Load(stream).Root;
                var context = new Context { Root = view, Assembly = type.Assembly };
                context.Fill(view, root);
                foreach (var name in context.Names)
                    type.GetField(name.Key, Instance)?.SetValue(view, name.Value);
            }
        }

        // Converts a value as XAML converts attribute strings: primitives, enums, and types with a static Parse(string).
        public static object ConvertTo(object value, Type type)
        {
            // Converts only through enums, IConvertible and a public static Parse(string), and
            // never consults [TypeConverter] attributes as the Xamarin.Forms XAML loader does.
            // Values such as colors, thicknesses or grid lengths therefore load only if their
            // types expose such a Parse.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return value.ToString();
            if (value is string s)
            {
                if (type.IsEnum)
                    return Enum.Parse(type, s.Replace('|', ','), true);
                var parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
                if (parse != null && !type.IsPrimitive && type != typeof(decimal))
                    return parse.Invoke(null, new object[] { s.Trim() });
            }
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        class Markup
        {
            public string Name;
            public List<object> Positional = new List<object>();
            public Dictionary<string, object> Named = new Dictionary<string, object>();

            public object Get(string name, int position = -1) =>
                Named.TryGetValue(name, out var v) ? v : position >= 0 && position < Positional.Count ? Positional[position] : null;
        }

        class Context
        {
            public object Root;
            public Assembly Assembly;
            public Dictionary<string, object> Names = new Dictionary<string, object>();
            public List<object> Stack = new List<object>();

            Context ForTemplate() => new Context { Root = Root, Assembly = Assembly, Stack = Stack.ToList() };

            public object Create(XElement element)
            {
                var type = ResolveType(element.Name);
                if (type == typeof(DataTemplate))
                {
                    var template = ForTemplate();
                    var content = element.Elements().Single();
                    return new DataTemplate(() => template.Create(content));
                }
                if (!element.HasElements && !element.Attributes().Any(a => a.Name.Namespace != XamlNamespace && !a.IsNamespaceDeclaration) && element.Value.Trim().Length > 0)
                    return ConvertTo(element.Value.Trim(), type);
                var instance = Activator.CreateInstance(type);
                Fill(instance, element);
                return instance;
            }

            public void Fill(object instance, XElement element)
            {
                Stack.Add(instance);
                foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
                {
                    var name = attribute.Name.LocalName;
                    if (attribute.Name.Namespace == XamlNamespace)
                    {
                        if (name == "Name")
                            Names[attribute.Value] = instance;
                        continue;
                    }
                    var value = Evaluate(attribute.Value, element, instance);
                    var dot = name.IndexOf('.');
                    if (dot < 0)
                        SetMember(instance, name, Resolve(value, FindProperty(instance.GetType(), name)?.PropertyType, element));
                    else
                        SetAttached(instance, ResolvePrefixed(element, attribute.Name.Namespace, name.Substring(0, dot)), name.Substring(dot + 1), value);
                }

                foreach (var child in element.Elements())
                {
                    var name = child.Name.LocalName;
                    var dot = name.IndexOf('.');
                    if (dot > 0)
                    {
                        var owner = ResolveType(child.Name.Namespace + name.Substring(0, dot), false);
                        var member = name.Substring(dot + 1);
                        var property = owner != null && owner.IsInstanceOfType(instance) ? FindProperty(instance.GetType(), member) : null;
                        var existing = property?.GetValue(instance);
                        foreach (var item in child.Elements())
                        {
                            if (existing is IList list && !(existing is RowDefinitionCollection))
                                list.Add(Create(item));
                            else if (existing is ResourceDictionary && property.CanWrite == false)
                                AddContent(existing, item);
                            else if (property != null)
                                property.SetValue(instance, ConvertTo(Create(item), property.PropertyType));
                            else
                                SetAttached(instance, owner, member, Create(item));
                        }
                    }
                    else
                    {
                        AddContent(instance, child);
                    }
                }
                Stack.RemoveAt(Stack.Count - 1);
            }

            void AddContent(object instance, XElement child)
            {
                var value = Create(child);
                var key = (string)child.Attribute(XName.Get("Key", XamlNamespace));
                if (instance is ResourceDictionary resources)
                {
                    if (key != null)
                        resources[key] = value;
                    else
                        resources.Add((Style)value);
                    return;
                }
                var content = instance.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
                if (content != null)
                {
                    var property = FindProperty(instance.GetType(), content.Name);
                    if (property.GetValue(instance) is IList list && !property.CanWrite)
                        list.Add(value);
                    else
                        property.SetValue(instance, ConvertTo(value, property.PropertyType));
                }
                else
                {
                    ((IList)instance).Add(value);
                }
            }

            void SetMember(object instance, string name, object value)
            {
                var type = instance.GetType();
                var property = FindProperty(type, name);
                if (property == null)
                {
                    var ev = type.GetEvent(name);
                    if (ev == null)
                        throw new XamlParseException($"No property, bindable property, or event found for '{name}' on {type.Name}");
                    var handler = Root.GetType().GetMethod((string)value, Instance);
                    ev.AddEventHandler(instance, handler.CreateDelegate(ev.EventHandlerType, Root));
                    return;
                }
                if (value is Binding binding)
                {
                    var target = (BindableObject)instance;
                    target.AddBinding(new BindingExpression(target, binding, name, property.PropertyType, v => property.SetValue(instance, v), () => property.GetValue(instance)));
                    return;
                }
                if (instance is Setter setter && name == "Value")
                {
                    setter.Value = value;
                    return;
                }
                property.SetValue(instance, ConvertTo(value, property.PropertyType));
            }

            void SetAttached(object instance, Type owner, string name, object value)
            {
                if (owner != null && owner.IsInstanceOfType(instance) && FindProperty(owner, name) != null)
                {
                    SetMember(instance, name, value);
                    return;
                }
                var target = (BindableObject)instance;
                var setter = owner?.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
                var key = (owner?.Name ?? "?") + "." + name;
                Action<object> set = setter == null
                    ? (Action<object>)(v => target.SetAttached(key, v))
                    : v => setter.Invoke(null, new[] { instance, ConvertTo(v, setter.GetParameters()[1].ParameterType) });
                if (value is Binding binding)
                    target.AddBinding(new BindingExpression(target, binding, key, setter?.GetParameters()[1].ParameterType ?? typeof(object), set, null));
                else
                    set(value);
            }

            // Names of types and bindable properties in attribute values.
            object Resolve(object value, Type type, XElement element)
            {
                if (!(value is string name))
                    return value;
                if (type == typeof(Type))
                    return ResolvePrefixed(element, null, name);
                if (type != typeof(BindableProperty))
                    return value;
                var dot = name.LastIndexOf('.');
                var owner = dot > 0 ? ResolvePrefixed(element, null, name.Substring(0, dot)) : Stack.OfType<Style>().LastOrDefault()?.TargetType;
                var member = name.Substring(dot + 1);
                // When no static "<member>Property" field exists, a new BindableProperty is
                // created on the spot rather than reporting an unknown property.
                return owner?.GetField(member + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null)
                    ?? BindableProperty.Create(member, owner == null ? typeof(object) : FindProperty(owner, member)?.PropertyType ?? typeof(object), owner ?? typeof(object));
            }

            static PropertyInfo FindProperty(Type type, string name) =>
                type.GetProperties().Where(p => p.Name == name).OrderByDescending(p => Depth(p.DeclaringType)).FirstOrDefault();

            static int Depth(Type type) => type == null ? 0 : 1 + Depth(type.BaseType);

            object Evaluate(string text, XElement element, object target)
            {
                if (text.StartsWith("{}"))
                    return text.Substring(2);
                if (!text.StartsWith("{"))
                    return text;
                var position = 0;
                return Evaluate(ParseMarkup(text, ref position), element, target);
            }

            object Evaluate(object value, XElement element, object target)
            {
                if (!(value is Markup markup))
                    return value;
                object Arg(string name, int position = -1) => Evaluate(markup.Get(name, position), element, target);
                switch (markup.Name.Substring(markup.Name.IndexOf(':') + 1))
                {
                    case "Binding":
                        // Reads only Path, Mode, Source and StringFormat. Converter,
                        // ConverterParameter, FallbackValue and TargetNullValue, which
                        // Xamarin.Forms bindings accept, are parsed but dropped here.
                        return new Binding((string)Arg("Path", 0), (BindingMode)ConvertTo(Arg("Mode") ?? "Default", typeof(BindingMode)), Arg("Source"), (string)Arg("StringFormat"));
                    case "StaticResource":
                        return FindResource((string)Arg("Key", 0));
                    case "AppThemeBinding":
                        // Picks the Light or Dark value once, while the element loads. In
                        // Xamarin.Forms, AppThemeBinding yields a binding that updates when the
                        // app theme changes; this value stays fixed.
                        var dark = Application.Current?.RequestedTheme == OSAppTheme.Dark;
                        return Arg(dark ? "Dark" : "Light") ?? Arg("Default");
                    case "OnIdiom":
                        // Always takes the Phone value, falling back to Default, whatever the
                        // device is. Xamarin.Forms chooses by the current device idiom (Phone,
                        // Tablet, Desktop, TV or Watch).
                        return Arg("Phone") ?? Arg("Default");
                    case "RelativeSource":
                        var mode = (string)Arg("Mode", 0);
                        return mode == "Self"
                            ? new RelativeBindingSource(RelativeBindingSourceMode.Self)
                            : new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, (Type)Arg("AncestorType"));
                    case "Type":
                        return ResolvePrefixed(element, null, (string)Arg("TypeName", 0));
                    case "Reference":
                        var name = (string)Arg("Name", 0);
                        return Names.TryGetValue(name, out var referenced) ? referenced : throw new XamlParseException("Can not find the object referenced by " + name);
                    case "DataTemplate":
                        return new DataTemplate(ResolvePrefixed(element, null, (string)Arg("TypeName", 0)));
                    default:
                        // Only the extensions listed above are known. Xamarin.Forms also handles
                        // x:Static, DynamicResource, OnPlatform and custom IMarkupExtension types,
                        // all of which throw here.
                        throw new XamlParseException("Unknown markup extension " + markup.Name);
                }
            }

            object FindResource(string key)
            {
                for (var i = Stack.Count - 1; i >= 0; i--)
                {
                    var resources = Stack[i] as ResourceDictionary ?? (Stack[i] as VisualElement)?.Resources ?? (Stack[i] as Application)?.Resources;
                    if (resources != null && resources.TryGetValue(key, out var value))
                        return value;
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var found))
                    return found;
                throw new XamlParseException($"StaticResource not found for key {key}");
            }

            static Markup ParseMarkup(string text, ref int i)
            {
                var markup = new Markup();
                i++;
                var start = i;
                while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '}')
                    i++;
                markup.Name = text.Substring(start, i - start);
                while (i < text.Length && text[i] != '}')
                {
                    while (char.IsWhiteSpace(text[i]) || text[i] == ',')
                        i++;
                    if (text[i] == '}')
                        break;
                    string key = null;
                    var equals = text.IndexOf('=', i);
                    var stop = text.IndexOfAny(new[] { ',', '}', '{', '\'' }, i);
                    if (equals > 0 && (stop < 0 || equals < stop))
                    {
                        key = text.Substring(i, equals - i).Trim();
                        i = equals + 1;
                        while (char.IsWhiteSpace(text[i]))
                            i++;
                    }
                    object value;
                    if (text[i] == '{')
                    {
                        value = ParseMarkup(text, ref i);
                        i++;
                    }
                    else if (text[i] == '\'')
                    {
                        var end = text.IndexOf('\'', i + 1);
                        value = text.Substring(i + 1, end - i - 1);
                        i = end + 1;
                    }
                    else
                    {
                        var sb = new StringBuilder();
                        for (; text[i] != ',' && text[i] != '}'; i++)
                            sb.Append(text[i]);
                        value = sb.ToString().Trim();
                    }
                    if (key == null)
                        markup.Positional.Add(value);
                    else
                        markup.Named[key] = value;
                }
                return markup;
            }

            Type ResolvePrefixed(XElement element, XNamespace attributeNamespace, string name)
            {
                var colon = name.IndexOf(':');
                var ns = colon < 0 ? (attributeNamespace == null || attributeNamespace == XNamespace.None ? element.GetDefaultNamespace() : attributeNamespace)
                    : element.GetNamespaceOfPrefix(name.Substring(0, colon));
                return ResolveType(ns + name.Substring(colon + 1), false);
            }

            public Type ResolveType(XName name, bool required = true)
            {
                var ns = name.NamespaceName;
                Type type = null;
                if (ns == FormsNamespace)
                {
                    // Looks only in the Xamarin.Forms and Xamarin.Forms.Shapes namespaces of the
                    // assembly that declares Element. Xamarin.Forms maps the forms XML namespace
                    // through its XmlnsDefinition attributes instead.
                    type = typeof(Element).Assembly.GetType("Xamarin.Forms." + name.LocalName)
                        ?? typeof(Element).Assembly.GetType("Xamarin.Forms.Shapes." + name.LocalName);
                }
                else if (ns.StartsWith("clr-namespace:"))
                {
                    var parts = ns.Substring(14).Split(';');
                    var assembly = parts.Length > 1 ? Assembly.Load(parts[1].Substring(parts[1].IndexOf('=') + 1)) : Assembly;
                    type = assembly.GetType(parts[0] + "." + name.LocalName);
                }
                if (type == null && required)
                    throw new XamlParseException("Type " + name + " not found");
                return type;
            }
        }
    }
}

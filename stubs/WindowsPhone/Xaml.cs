// Stand-in for the phone platform: the XAML loader behind Application.LoadComponent. It builds the
// elements and their content, property elements and the attached context menu, registers x:Name,
// hooks event attributes to the page's (or App's) own methods, and resolves {StaticResource} and
// {Binding}. Attributes it does not model (margins, styles, fonts, grid rows) are skipped.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class Xaml
    {
        internal const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly string[] PresentationNamespaces =
            { "System.Windows.Controls", "System.Windows", "System.Windows.Documents", "Microsoft.Phone.Controls" };

        internal class Context
        {
            public object Root;
            public Dictionary<string, object> Names = new Dictionary<string, object>();
        }

        internal static XElement Read(Assembly assembly, string path)
        {
            using (IO.Stream stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                    throw new InvalidOperationException("No XAML resource " + path + " in " + assembly.GetName().Name);
                return XDocument.Load(stream).Root;
            }
        }

        internal static void LoadComponent(object component, Uri uri)
        {
            string locator = uri.OriginalString;
            const string marker = ";component/";
            XElement root = Read(component.GetType().Assembly, locator.Substring(locator.IndexOf(marker) + marker.Length));
            var context = new Context { Root = component };
            FrameworkElement element = component as FrameworkElement;
            if (element != null)
                element.NameScope = context.Names;
            Apply(component, root, context);
            if (element != null)
                element.RefreshBindings();
        }

        internal static FrameworkElement LoadTemplate(XElement content, Context outer)
        {
            var context = new Context { Root = outer.Root };
            var element = (FrameworkElement)Create(content, context);
            element.NameScope = context.Names;
            return element;
        }

        private static object Create(XElement e, Context context)
        {
            Type type = ResolveType(e.Name, context);
            if (type == null)
                throw new InvalidOperationException("Unknown XAML element " + e.Name);
            if (type == typeof(DataTemplate))
                return new DataTemplate(e.Elements().First(), context);
            object obj = Activator.CreateInstance(type);
            Apply(obj, e, context);
            return obj;
        }

        private static Type ResolveType(XName name, Context context)
        {
            string ns = name.NamespaceName;
            IEnumerable<string> namespaces = ns == PresentationNamespace
                ? PresentationNamespaces
                : new[] { ns.Replace("clr-namespace:", "").Split(';')[0] };
            // Presentation-namespace elements are looked up only in the four CLR namespaces listed
            // above, in this assembly and the root's, so an element from any other phone namespace
            // fails with Unknown XAML element, where the phone's loader knows its whole library.
            foreach (string candidate in namespaces)
                foreach (Assembly assembly in new[] { typeof(Xaml).Assembly, context.Root.GetType().Assembly })
                {
                    Type type = assembly.GetType(candidate + "." + name.LocalName);
                    if (type != null)
                        return type;
                }
            return null;
        }

        private static void Apply(object obj, XElement e, Context context)
        {
            foreach (XAttribute a in e.Attributes())
            {
                if (a.IsNamespaceDeclaration)
                    continue;
                if (a.Name.NamespaceName == XamlNamespace)
                {
                    if (a.Name.LocalName == "Name")
                    {
                        context.Names[a.Value] = obj;
                        if (obj is FrameworkElement named)
                            named.Name = a.Value;
                    }
                    continue;
                }
                // attached properties in other namespaces or with an owner (Grid.Row) are not modelled
                if (a.Name.NamespaceName == "" && !a.Name.LocalName.Contains("."))
                    SetMember(obj, a.Name.LocalName, a.Value, context);
            }

            foreach (XElement child in e.Elements())
            {
                string local = child.Name.LocalName;
                int dot = local.IndexOf('.');
                if (dot < 0)
                {
                    ((FrameworkElement)obj).AddChild(Create(child, context));
                    continue;
                }
                Type owner = ResolveType(XName.Get(local.Substring(0, dot), child.Name.NamespaceName), context);
                string name = local.Substring(dot + 1);
                if (owner == null)
                    continue;
                if (!owner.IsInstanceOfType(obj))
                {
                    MethodInfo setter = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
                    if (setter != null)
                        setter.Invoke(null, new[] { obj, Create(child.Elements().First(), context) });
                    continue;
                }
                PropertyInfo property = Property(obj.GetType(), name);
                if (property == null)
                    continue;
                object current = property.GetValue(obj);
                if (current is ResourceDictionary dictionary)
                    foreach (XElement item in child.Elements())
                        dictionary[item.Attribute(XName.Get("Key", XamlNamespace)).Value] = Create(item, context);
                else if (current is IList list && !property.CanWrite)
                    foreach (XElement item in child.Elements())
                        list.Add(Create(item, context));
                else
                    property.SetValue(obj, Create(child.Elements().First(), context));
            }
        }

        private static void SetMember(object obj, string name, string value, Context context)
        {
            EventInfo ev = obj.GetType().GetEvent(name);
            if (ev != null)
            {
                MethodInfo handler = context.Root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, context.Root, handler));
                return;
            }
            PropertyInfo property = Property(obj.GetType(), name);
            if (property == null || !property.CanWrite)
                return;
            if (value.StartsWith("{"))
            {
                string kind;
                string positional;
                Dictionary<string, string> args = ParseMarkup(value, out kind, out positional);
                // A StaticResource that is not found leaves the property unset without any error,
                // where the phone's loader throws a parse exception.
                object resource = kind == "StaticResource" ? FindResource(positional, context) : null;
                if (kind == "Binding")
                    ((FrameworkElement)obj).SetBinding(new DependencyProperty(name), MakeBinding(args, positional, context));
                else if (resource != null)
                    property.SetValue(obj, Coerce(resource, property.PropertyType));
                return;
            }
            try
            {
                property.SetValue(obj, Coerce(value, property.PropertyType));
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is ArgumentException)
            {
                // a value the stand-in has no converter for (a brush, a thickness) is skipped
            }
        }

        private static Binding MakeBinding(Dictionary<string, string> args, string positional, Context context)
        {
            var binding = new Binding();
            string value = positional;
            if (value != null || args.TryGetValue("Path", out value))
                binding.Path = new PropertyPath(value);
            if (args.TryGetValue("Mode", out value))
                binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), value);
            if (args.TryGetValue("Source", out value))
                binding.Source = Resource(value, context);
            if (args.TryGetValue("Converter", out value))
                binding.Converter = (IValueConverter)Resource(value, context);
            if (args.TryGetValue("ConverterParameter", out value))
                binding.ConverterParameter = value.Trim('\'');
            return binding;
        }

        private static object Resource(string markup, Context context)
        {
            string kind;
            string key;
            ParseMarkup(markup, out kind, out key);
            return FindResource(key, context);
        }

        /// <summary>
        /// Looks only in the root's own Resources and then the application's, not in the resources
        /// of elements in between, while the phone searches up the element tree from the element
        /// being set.
        /// </summary>
        private static object FindResource(string key, Context context)
        {
            FrameworkElement root = context.Root as FrameworkElement;
            if (root != null && root.Resources.ContainsKey(key))
                return root.Resources[key];
            Application app = context.Root as Application ?? Application.Current;
            return app != null && app.Resources.ContainsKey(key) ? app.Resources[key] : null;
        }

        private static Dictionary<string, string> ParseMarkup(string markup, out string kind, out string positional)
        {
            // Markup is split only on the first space, top-level commas and brace depth; quotes
            // are not honoured, so a quoted value containing a comma is cut in two, unlike on the
            // phone, and quotes are removed only from ConverterParameter in MakeBinding.
            string inner = markup.Trim().Substring(1, markup.Trim().Length - 2).Trim();
            int space = inner.IndexOf(' ');
            kind = space < 0 ? inner : inner.Substring(0, space);
            positional = null;
            var args = new Dictionary<string, string>();
            var parts = new List<string>();
            int depth = 0;
            int start = space < 0 ? inner.Length : space + 1;
            for (int i = start; i <= inner.Length; i++)
            {
                if (i == inner.Length || (inner[i] == ',' && depth == 0))
                {
                    parts.Add(inner.Substring(start, i - start).Trim());
                    start = i + 1;
                }
                else if (inner[i] == '{')
                    depth++;
                else if (inner[i] == '}')
                    depth--;
            }
            foreach (string part in parts.Where(p => p.Length > 0))
            {
                int eq = part.IndexOf('=');
                if (eq < 0 || part.IndexOf('{') >= 0 && part.IndexOf('{') < eq)
                    positional = part;
                else
                    args[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
            }
            return args;
        }

        internal static PropertyInfo Property(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (p != null)
                    return p;
            }
            return null;
        }

        /// <summary>
        /// Converts with the invariant culture and a few special cases (enums, Uri, string) instead
        /// of the type converters the phone's XAML uses, so a string aimed at a type with no
        /// IConvertible path, such as a brush, throws here.
        /// </summary>
        internal static object Coerce(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
                return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value))
                return value;
            if (target == typeof(string))
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            string text = value as string;
            if (text != null && target.IsEnum)
                return Enum.Parse(target, text);
            if (text != null && target == typeof(Uri))
                return new Uri(text, UriKind.RelativeOrAbsolute);
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}

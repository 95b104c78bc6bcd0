// Stand-in for the phone platform: the element tree of System.Windows (DependencyObject, UIElement,
// FrameworkElement with DataContext, names, resources, bindings, Loaded and routed taps), the
// Application, MessageBox and the text formatting values. Nothing is drawn or laid out.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace System.Windows
{
    /// <summary>What the device plugs in: where phone tasks print and who answers a message box.</summary>
    internal static class PhoneHost
    {
        internal static TextWriter Output = Console.Out;
        internal static Func<string, string, MessageBoxButton, MessageBoxResult> Ask =
            (caption, text, button) => MessageBoxResult.OK;
    }

    public class DependencyProperty
    {
        internal DependencyProperty(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum Visibility { Visible, Collapsed }

    public class DependencyObject
    {
        /// <summary>
        /// Every object answers with the one static UI dispatcher, whatever thread created it,
        /// while on the phone an object's Dispatcher is that of the thread it was created on.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return Dispatcher.UI; }
        }
    }

    public class UIElement : DependencyObject
    {
        public UIElement()
        {
            Opacity = 1;
        }

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; }

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        public void UpdateLayout()
        {
        }

        /// <summary>A disabled control lets a tap through to its parent.</summary>
        internal virtual bool TakesInput
        {
            get { return true; }
        }

        internal void RaiseGesture(bool doubleTap, GestureEventArgs e)
        {
            EventHandler<GestureEventArgs> handler = doubleTap ? DoubleTap : Tap;
            if (handler != null && TakesInput)
                handler(this, e);
        }

        internal void RaiseKey(Key key, bool down)
        {
            if (down && KeyDown != null)
                KeyDown(this, new KeyEventArgs { Key = key, OriginalSource = this });
            if (KeyUp != null)
                KeyUp(this, new KeyEventArgs { Key = key, OriginalSource = this });
        }

        internal void RaiseFocus(bool got)
        {
            RoutedEventHandler handler = got ? GotFocus : LostFocus;
            if (handler != null)
                handler(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        private bool hasDataContext;
        internal readonly List<BindingExpression> Bindings = new List<BindingExpression>();
        internal Dictionary<string, object> NameScope;
        private readonly ResourceDictionary resources = new ResourceDictionary();

        public string Name { get; set; }
        public FrameworkElement Parent { get; internal set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double ActualWidth { get; internal set; }
        public double ActualHeight { get; internal set; }

        public ResourceDictionary Resources
        {
            get { return resources; }
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event EventHandler LayoutUpdated;

        public object DataContext
        {
            get { return hasDataContext ? dataContext : Parent != null ? Parent.DataContext : null; }
            set
            {
                dataContext = value;
                hasDataContext = true;
                RefreshBindings();
            }
        }

        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent)
                if (e.NameScope != null && e.NameScope.ContainsKey(name))
                    return e.NameScope[name];
            return null;
        }

        public void SetBinding(DependencyProperty dp, Binding binding)
        {
            Bindings.RemoveAll(b => b.Property.Name == dp.Name);
            var expression = new BindingExpression(this, Xaml.Property(GetType(), dp.Name), binding);
            Bindings.Add(expression);
            expression.Refresh();
        }

        /// <summary>Controls call this when a value changes, so that a two-way binding writes it back.</summary>
        internal void Changed(string property)
        {
            foreach (BindingExpression b in Bindings.ToArray())
                if (b.Property.Name == property)
                    b.WriteBack();
        }

        internal void RefreshBindings()
        {
            foreach (BindingExpression b in Bindings.ToArray())
                b.Refresh();
            foreach (FrameworkElement child in LogicalChildren)
                child.RefreshBindings();
        }

        /// <summary>The elements below this one, as VisualTreeHelper walks them.</summary>
        internal virtual IList<FrameworkElement> VisualChildren
        {
            get { return new FrameworkElement[0]; }
        }

        internal Microsoft.Phone.Controls.ContextMenu AttachedContextMenu;

        internal IEnumerable<FrameworkElement> LogicalChildren
        {
            get
            {
                foreach (FrameworkElement child in VisualChildren)
                    yield return child;
                if (AttachedContextMenu != null)
                    yield return AttachedContextMenu;
            }
        }

        internal virtual void AddChild(object child)
        {
        }

        internal void Adopt(FrameworkElement child)
        {
            if (child != null)
                child.Parent = this;
        }

        internal void RaiseLoaded(bool loaded)
        {
            foreach (FrameworkElement child in VisualChildren)
                child.RaiseLoaded(loaded);
            RoutedEventHandler handler = loaded ? Loaded : Unloaded;
            if (handler != null)
                handler(this, new RoutedEventArgs { OriginalSource = this });
        }

        /// <summary>A tap or double tap bubbles up from here until a handler marks it handled.</summary>
        internal void RaiseTap(bool doubleTap)
        {
            var e = new GestureEventArgs { OriginalSource = this };
            for (FrameworkElement element = this; element != null && !e.Handled; element = element.Parent)
                element.RaiseGesture(doubleTap, e);
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class PropertyPath
    {
        public PropertyPath(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public class DataTemplate
    {
        private readonly Xml.Linq.XElement content;
        private readonly Xaml.Context context;

        internal DataTemplate(Xml.Linq.XElement content, Xaml.Context context)
        {
            this.content = content;
            this.context = context;
        }

        public DependencyObject LoadContent()
        {
            return Xaml.LoadTemplate(content, context);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; internal set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        private readonly ResourceDictionary resources = new ResourceDictionary();
        private readonly List<object> lifetimeObjects = new List<object>();
        private readonly SilverlightHost host = new SilverlightHost();

        public Application()
        {
            Current = this;
            NetworkSetting.Apply();
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources
        {
            get { return resources; }
        }

        public IList ApplicationLifetimeObjects
        {
            get { return lifetimeObjects; }
        }

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host
        {
            get { return host; }
        }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Xaml.LoadComponent(component, resourceLocator);
        }

        /// <summary>Gives the app its unhandled-exception event; true when a handler marked it handled.</summary>
        internal bool Report(Exception exception)
        {
            var e = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = exception };
            if (UnhandledException != null)
                UnhandledException(this, e);
            return e.Handled;
        }
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    public static class MessageBox
    {
        /// <summary>
        /// Shows no dialog and does not block for a user as the phone does: the answer comes from
        /// PhoneHost.Ask, which by default returns OK for any button set, so an OKCancel box reads
        /// as confirmed.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return PhoneHost.Ask(caption, messageBoxText, button);
        }
    }

    /// <summary>
    /// Carries only a bold flag, so a default value stands for normal weight; the phone's
    /// FontWeight has the full range of weights, and its FontWeights has more members than Bold.
    /// </summary>
    public struct FontWeight
    {
        internal bool Bold;
    }

    public static class FontWeights
    {
        public static FontWeight Bold
        {
            get { return new FontWeight { Bold = true }; }
        }
    }

    public struct FontStyle
    {
        internal bool Italic;
    }

    public static class FontStyles
    {
        public static FontStyle Italic
        {
            get { return new FontStyle { Italic = true }; }
        }
    }

    public sealed class TextDecorationCollection
    {
    }

    public static class TextDecorations
    {
        public static readonly TextDecorationCollection Underline = new TextDecorationCollection();
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        private readonly Settings settings = new Settings();

        public Settings Settings
        {
            get { return settings; }
        }
    }

    public class Settings
    {
        /// <summary>
        /// Only stores the flag; no frame rate counter appears, as it does on the phone when this
        /// is true.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        /// <summary>
        /// Counts only the FrameworkElement children that VisualChildren reports and gives 0 for
        /// any other object, where the phone's helper walks the real visual tree.
        /// </summary>
        public static int GetChildrenCount(DependencyObject reference)
        {
            FrameworkElement element = reference as FrameworkElement;
            return element == null ? 0 : element.VisualChildren.Count;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((FrameworkElement)reference).VisualChildren[childIndex];
        }
    }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public struct Color
    {
        internal string Name;

        /// <summary>
        /// Returns the colour's name, such as White, or null for a default Color, where the phone's
        /// Color.ToString gives a hex form like #FFFFFFFF.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Only White and Black exist here, built from names with no channel values, while the phone's
    /// Colors has many more and each Color carries A, R, G and B.
    /// </summary>
    public static class Colors
    {
        public static Color White
        {
            get { return new Color { Name = "White" }; }
        }

        public static Color Black
        {
            get { return new Color { Name = "Black" }; }
        }
    }
}

namespace System.Windows.Media.Animation
{
    /// <summary>Nothing in the app animates; the namespace is here because a page imports it.</summary>
    public class Storyboard
    {
    }
}

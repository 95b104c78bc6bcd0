// Stand-in for the phone platform: System.Windows.Controls as the app uses them. Controls keep their
// values and raise their events; ListBox follows its ItemsSource through collection changes and builds
// its ItemTemplate once per item. Nothing is drawn or laid out.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        private bool isEnabled = true;

        /// <summary>The element that has the focus on the phone's screen.</summary>
        internal static Control Focused;

        public double FontSize { get; set; }
        public Brush Background { get; set; }

        /// <summary>
        /// Here IsEnabled is only this control's own flag, so disabling an enclosing control leaves
        /// the controls inside it enabled. On the platform, a control inside a disabled control
        /// reports IsEnabled false.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (value == isEnabled)
                    return;
                isEnabled = value;
                if (IsEnabledChanged != null)
                    IsEnabledChanged(this, new DependencyPropertyChangedEventArgs { OldValue = !value, NewValue = value });
            }
        }

        public event DependencyPropertyChangedEventHandler IsEnabledChanged;

        internal override bool TakesInput
        {
            get { return IsEnabled; }
        }

        /// <summary>
        /// This Focus always moves the focus and returns true, even for a disabled control. The
        /// platform's Focus returns false and leaves the focus where it was when the control cannot
        /// take it, such as when it is disabled.
        /// </summary>
        public bool Focus()
        {
            if (Focused == this)
                return true;
            Control previous = Focused;
            Focused = this;
            if (previous != null)
                previous.RaiseFocus(false);
            RaiseFocus(true);
            return true;
        }
    }

    public class Panel : FrameworkElement
    {
        private readonly List<FrameworkElement> children = new List<FrameworkElement>();

        public IList<FrameworkElement> Children
        {
            get { return children; }
        }

        public Brush Background { get; set; }

        internal override IList<FrameworkElement> VisualChildren
        {
            get { return children; }
        }

        internal override void AddChild(object child)
        {
            Adopt((FrameworkElement)child);
            children.Add((FrameworkElement)child);
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = new DependencyProperty("Text");
        private string text = "";

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                Changed("Text");
            }
        }
    }

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : Control
    {
        private string text = "";

        public string Text
        {
            get { return text; }
            set
            {
                if ((value ?? "") == text)
                    return;
                text = value ?? "";
                Changed("Text");
                if (TextChanged != null)
                    TextChanged(this, new TextChangedEventArgs { OriginalSource = this });
            }
        }

        public int SelectionStart { get; set; }
        public bool AcceptsReturn { get; set; }

        public event TextChangedEventHandler TextChanged;
    }

    public class PasswordBox : Control
    {
        public string Password { get; set; }

        public PasswordBox()
        {
            Password = "";
        }
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                Adopt(value as FrameworkElement);
            }
        }

        internal override IList<FrameworkElement> VisualChildren
        {
            get { return content is FrameworkElement element ? new[] { element } : new FrameworkElement[0]; }
        }

        internal override void AddChild(object child)
        {
            Content = child;
        }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal virtual void PerformClick()
        {
            if (IsEnabled && Click != null)
                Click(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class CheckBox : Button
    {
        /// <summary>
        /// IsChecked is a plain property here: setting it raises no Checked or Unchecked event, and
        /// PerformClick does not flip it. The platform's CheckBox toggles IsChecked itself when it
        /// is clicked.
        /// </summary>
        public bool? IsChecked { get; set; }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ItemsControl : Control
    {
        private readonly ObservableCollection<object> items = new ObservableCollection<object>();
        private readonly List<FrameworkElement> containers = new List<FrameworkElement>();
        private IEnumerable itemsSource;
        private DataTemplate itemTemplate;

        public ItemsControl()
        {
            items.CollectionChanged += ItemsChanged;
        }

        public IList<object> Items
        {
            // With ItemsSource set, this gives a fresh copy of the source each time, so adding to
            // it or removing from it changes nothing. The platform's Items throws when it is
            // changed while ItemsSource is in use.
            get { return itemsSource == null ? (IList<object>)items : itemsSource.Cast<object>().ToList(); }
        }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (itemsSource is INotifyCollectionChanged old)
                    old.CollectionChanged -= ItemsChanged;
                itemsSource = value;
                if (itemsSource is INotifyCollectionChanged changing)
                    changing.CollectionChanged += ItemsChanged;
                Regenerate();
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set
            {
                itemTemplate = value;
                Regenerate();
            }
        }

        public string DisplayMemberPath { get; set; }

        internal override IList<FrameworkElement> VisualChildren
        {
            get { return containers; }
        }

        internal override void AddChild(object child)
        {
            items.Add(child);
        }

        private FrameworkElement Container(object item)
        {
            FrameworkElement container = item as FrameworkElement;
            if (container == null && itemTemplate != null)
                container = (FrameworkElement)itemTemplate.LoadContent();
            if (container == null)
            {
                object shown = DisplayMemberPath == null ? item : Xaml.Property(item.GetType(), DisplayMemberPath).GetValue(item);
                container = new TextBlock { Text = Convert.ToString(shown) };
            }
            Adopt(container);
            if (container != item)
                container.DataContext = item;
            return container;
        }

        private void Regenerate()
        {
            containers.Clear();
            foreach (object item in Items)
                containers.Add(Container(item));
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1)
                containers.Insert(e.NewStartingIndex, Container(e.NewItems[0]));
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.Count == 1)
                containers.RemoveAt(e.OldStartingIndex);
            else
                Regenerate();
        }
    }

    public class ListBox : ItemsControl
    {
        private object selectedItem;

        public int SelectedIndex
        {
            get { return selectedItem == null ? -1 : Items.IndexOf(selectedItem); }
            set { SelectedItem = value >= 0 && value < Items.Count ? Items[value] : null; }
        }

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (Equals(value, selectedItem))
                    return;
                selectedItem = value;
                Changed("SelectedItem");
                if (SelectionChanged != null)
                    SelectionChanged(this, new SelectionChangedEventArgs { OriginalSource = this });
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// The body is empty, so nothing scrolls. The platform's ListBox scrolls the list until the
        /// item is in view.
        /// </summary>
        public void ScrollIntoView(object item)
        {
        }
    }

    public class RichTextBox : Control
    {
        private readonly BlockCollection blocks = new BlockCollection();

        public BlockCollection Blocks
        {
            get { return blocks; }
        }

        public bool IsReadOnly { get; set; }
    }
}

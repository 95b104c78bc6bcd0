// Stand-in for the phone platform: System.Windows.Data (Binding, value converters, CollectionViewSource)
// and ICollectionView with its sort descriptions. A binding follows INotifyPropertyChanged sources
// along its path and, two-way, writes the control's value back.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay, OneTime, TwoWay }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public Binding()
        {
            Mode = BindingMode.OneWay;
        }

        public PropertyPath Path { get; set; }
        public object Source { get; set; }
        public BindingMode Mode { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    internal class BindingExpression
    {
        internal readonly FrameworkElement Target;
        internal readonly PropertyInfo Property;
        private readonly Binding binding;
        private readonly List<INotifyPropertyChanged> watched = new List<INotifyPropertyChanged>();
        private object leaf;
        private PropertyInfo leafProperty;
        private bool updating;

        internal BindingExpression(FrameworkElement target, PropertyInfo property, Binding binding)
        {
            Target = target;
            Property = property;
            this.binding = binding;
        }

        private string[] Parts
        {
            get
            {
                string path = binding.Path == null ? "" : binding.Path.Path;
                return path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        internal void Refresh()
        {
            if (!Dispatcher.UI.CheckAccess())
            {
                Dispatcher.UI.Post(Refresh);
                return;
            }
            foreach (INotifyPropertyChanged source in watched)
                source.PropertyChanged -= SourceChanged;
            watched.Clear();
            leaf = null;
            leafProperty = null;

            object value = binding.Source ?? Target.DataContext;
            bool resolved = value != null;
            foreach (string part in Parts)
            {
                if (value == null)
                {
                    resolved = false;
                    break;
                }
                if (value is INotifyPropertyChanged notifying)
                {
                    notifying.PropertyChanged += SourceChanged;
                    watched.Add(notifying);
                }
                leaf = value;
                leafProperty = Xaml.Property(value.GetType(), part);
                resolved = leafProperty != null;
                value = leafProperty == null ? null : leafProperty.GetValue(leafProperty.GetMethod.IsStatic ? null : value);
            }
            // a path that does not resolve gives the target its default, without the converter
            if (resolved && binding.Converter != null)
                value = binding.Converter.Convert(value, Property.PropertyType, binding.ConverterParameter, CultureInfo.CurrentCulture);
            Set(Property, Target, value);
        }

        private void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            // A watched source refreshes the whole binding when the changed name matches any
            // segment of the path, not only the segment read from that source. The platform
            // listens at each step for that step's own property.
            if (string.IsNullOrEmpty(e.PropertyName) || Parts.Contains(e.PropertyName))
                Refresh();
        }

        internal void WriteBack()
        {
            if (updating || binding.Mode != BindingMode.TwoWay || leafProperty == null || !leafProperty.CanWrite)
                return;
            object value = Property.GetValue(Target);
            if (binding.Converter != null)
                value = binding.Converter.ConvertBack(value, leafProperty.PropertyType, binding.ConverterParameter, CultureInfo.CurrentCulture);
            Set(leafProperty, leaf, value);
        }

        /// <summary>Sets one end of the binding; the change it raises is not passed back to the other end.</summary>
        private void Set(PropertyInfo property, object owner, object value)
        {
            updating = true;
            try
            {
                property.SetValue(owner, Xaml.Coerce(value, property.PropertyType));
            }
            finally
            {
                updating = false;
            }
        }
    }

    public class FilterEventArgs : EventArgs
    {
        internal FilterEventArgs(object item)
        {
            Item = item;
            Accepted = true;
        }

        public object Item { get; private set; }
        public bool Accepted { get; set; }
    }

    public delegate void FilterEventHandler(object sender, FilterEventArgs e);

    public class CollectionViewSource
    {
        private object source;
        private readonly SortDescriptionCollection sortDescriptions = new SortDescriptionCollection();

        public object Source
        {
            get { return source; }
            set
            {
                source = value;
                View = new CollectionView(this);
            }
        }

        public SortDescriptionCollection SortDescriptions
        {
            get { return sortDescriptions; }
        }

        public ICollectionView View { get; private set; }

        public event FilterEventHandler Filter;

        internal bool Accepts(object item)
        {
            var e = new FilterEventArgs(item);
            if (Filter != null)
                Filter(this, e);
            return e.Accepted;
        }

        /// <summary>The source filtered and sorted, as the view shows it.</summary>
        private class CollectionView : ICollectionView
        {
            private readonly CollectionViewSource owner;
            private List<object> items;

            public CollectionView(CollectionViewSource owner)
            {
                this.owner = owner;
                if (owner.source is INotifyCollectionChanged changing)
                    changing.CollectionChanged += (sender, e) => Refresh();
            }

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            public void Refresh()
            {
                items = null;
                if (CollectionChanged != null)
                    CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            public IEnumerator GetEnumerator()
            {
                if (items == null)
                {
                    IEnumerable<object> view = ((IEnumerable)owner.source).Cast<object>().Where(owner.Accepts);
                    IOrderedEnumerable<object> sorted = null;
                    foreach (SortDescription sort in owner.sortDescriptions)
                    {
                        Func<object, object> key = item => Xaml.Property(item.GetType(), sort.PropertyName).GetValue(item);
                        bool descending = sort.Direction == ListSortDirection.Descending;
                        sorted = sorted == null
                            ? (descending ? view.OrderByDescending(key) : view.OrderBy(key))
                            : (descending ? sorted.ThenByDescending(key) : sorted.ThenBy(key));
                    }
                    items = (sorted ?? view).ToList();
                }
                return items.GetEnumerator();
            }
        }
    }
}

namespace System.ComponentModel
{
    /// <summary>
    /// Only Refresh is declared here. The platform's ICollectionView also has current-item
    /// movement, Contains, Filter, SortDescriptions, GroupDescriptions and a culture.
    /// </summary>
    public interface ICollectionView : IEnumerable, INotifyCollectionChanged
    {
        void Refresh();
    }

    public struct SortDescription
    {
        public SortDescription(string propertyName, ListSortDirection direction)
        {
            PropertyName = propertyName;
            Direction = direction;
        }

        public string PropertyName { get; set; }
        public ListSortDirection Direction { get; set; }
    }

    /// <summary>
    /// Unlike the platform's collection, this one raises no change events. Adding or removing a
    /// sort description keeps the view's cached order until Refresh is called or the source raises
    /// CollectionChanged.
    /// </summary>
    public class SortDescriptionCollection : Collections.ObjectModel.Collection<SortDescription>
    {
    }
}

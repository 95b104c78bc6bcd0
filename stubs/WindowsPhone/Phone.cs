// Stand-in for the phone platform: Microsoft.Phone's pages, frame and navigation, the application bar,
// the application service's lifetime events, the toolkit's controls and the ad control. The frame
// navigates by URI to the page whose XAML has that path, keeps a back stack of page instances, and
// raises OnNavigatedFrom, OnNavigatedTo, Navigated, Unloaded and Loaded in the phone's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    /// <summary>
    /// The platform's NavigationMode also has Forward, Refresh and Reset. This one has only New and
    /// Back.
    /// </summary>
    public enum NavigationMode { New, Back }

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Uri uri, NavigationMode mode)
        {
            Uri = uri;
            NavigationMode = mode;
        }

        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> query)
        {
            QueryString = query;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack
        {
            get { return frame.CanGoBack; }
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// The platform's PageOrientation also has PortraitUp, PortraitDown, LandscapeLeft and
    /// LandscapeRight, which build on these flags. Only the general values exist here, so Rotate
    /// tests SupportedPageOrientation bit by bit with just 1 and 2.
    /// </summary>
    [Flags]
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2 }

    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }

    public class OrientationChangedEventArgs : EventArgs
    {
        internal OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; private set; }
    }

    public class PhoneApplicationPage : ContentControl
    {
        public PhoneApplicationPage()
        {
            SupportedOrientations = SupportedPageOrientation.Portrait;
            Orientation = PageOrientation.Portrait;
        }

        public IApplicationBar ApplicationBar { get; set; }
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public PageOrientation Orientation { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }

        /// <summary>The phone turns; a page follows only into the orientations it supports.</summary>
        internal void Rotate(PageOrientation orientation)
        {
            if (orientation == Orientation || ((int)SupportedOrientations & (int)orientation) == 0)
                return;
            Orientation = orientation;
            if (OrientationChanged != null)
                OrientationChanged(this, new OrientationChangedEventArgs(orientation));
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        internal class Entry
        {
            public Uri Source;
            public PhoneApplicationPage Page;
        }

        internal readonly List<Entry> BackStack = new List<Entry>();

        internal PhoneApplicationPage CurrentPage { get; private set; }
        internal Uri CurrentSource { get; private set; }

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool CanGoBack
        {
            get { return BackStack.Count > 0; }
        }

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Show(new Entry { Source = source }, NavigationMode.New));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
                throw new InvalidOperationException("No page to go back to");
            Entry entry = BackStack[BackStack.Count - 1];
            BackStack.RemoveAt(BackStack.Count - 1);
            Dispatcher.BeginInvoke(() => Show(entry, NavigationMode.Back));
        }

        internal void Show(Entry entry, NavigationMode mode)
        {
            string[] parts = entry.Source.OriginalString.Split(new[] { '?' }, 2);
            PhoneApplicationPage page = entry.Page;
            if (page == null)
            {
                try
                {
                    Type type = Application.Current.GetType().Assembly.GetType(
                        Xaml.Read(Application.Current.GetType().Assembly, parts[0].TrimStart('/'))
                            .Attribute(System.Xml.Linq.XName.Get("Class", Xaml.XamlNamespace)).Value);
                    page = (PhoneApplicationPage)Activator.CreateInstance(type);
                }
                catch (InvalidOperationException ex)
                {
                    var failed = new NavigationFailedEventArgs { Exception = ex };
                    if (NavigationFailed != null)
                        NavigationFailed(this, failed);
                    // The exception is rethrown even when a handler sets Handled, whereas the
                    // platform treats a handled failure as ended. Only InvalidOperationException
                    // is caught, so other failures while creating the page never raise
                    // NavigationFailed.
                    throw;
                }
            }
            var query = new Dictionary<string, string>();
            if (parts.Length > 1)
                foreach (string pair in parts[1].Split('&').Where(p => p.Length > 0))
                {
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    query[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
                }

            var e = new NavigationEventArgs(entry.Source, mode);
            PhoneApplicationPage old = CurrentPage;
            if (old != null)
            {
                old.NavigatedFrom(e);
                if (mode == NavigationMode.New)
                    BackStack.Add(new Entry { Source = CurrentSource, Page = old });
            }
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(query);
            CurrentPage = page;
            CurrentSource = entry.Source;
            Content = page;
            page.NavigatedTo(e);
            if (Navigated != null)
                Navigated(this, e);
            if (old != null)
                old.RaiseLoaded(false);
            page.RaiseLoaded(true);
        }
    }

    public class PhoneTextBox : TextBox
    {
        public event EventHandler ActionIconTapped;

        internal void TapActionIcon()
        {
            if (ActionIconTapped != null)
                ActionIconTapped(this, EventArgs.Empty);
        }
    }

    public class ContextMenu : ItemsControl
    {
        public event RoutedEventHandler Opened;
        public event RoutedEventHandler Closed;

        /// <summary>Opens the menu, chooses the item with that header and closes it again.</summary>
        internal bool Choose(string header)
        {
            MenuItem item = Items.OfType<MenuItem>().FirstOrDefault(i => Convert.ToString(i.Header) == header);
            if (item == null)
                return false;
            if (Opened != null)
                Opened(this, new RoutedEventArgs { OriginalSource = this });
            item.PerformClick();
            if (Closed != null)
                Closed(this, new RoutedEventArgs { OriginalSource = this });
            return true;
        }
    }

    public class MenuItem : Button
    {
        public object Header { get; set; }
    }

    public static class ContextMenuService
    {
        public static ContextMenu GetContextMenu(DependencyObject element)
        {
            return ((FrameworkElement)element).AttachedContextMenu;
        }

        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            ((FrameworkElement)element).AttachedContextMenu = value;
            ((FrameworkElement)element).Adopt(value);
        }
    }

    public class ToggleSwitch : ContentControl
    {
        private bool? isChecked = false;

        public object Header { get; set; }

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                Changed("IsChecked");
            }
        }
    }

    public class ListPicker : ListBox
    {
        public object Header { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBarMenuItem
    {
        string Text { get; set; }
        bool IsEnabled { get; set; }
        event EventHandler Click;
    }

    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }

    public interface IApplicationBar
    {
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    /// <summary>
    /// The platform's bar also has IsVisible, IsMenuEnabled, Mode, Opacity and colours. This one
    /// holds only the two lists.
    /// </summary>
    public class ApplicationBar : IApplicationBar
    {
        private readonly List<object> buttons = new List<object>();
        private readonly List<object> menuItems = new List<object>();

        public IList Buttons
        {
            get { return buttons; }
        }

        public IList MenuItems
        {
            get { return menuItems; }
        }
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public ApplicationBarMenuItem(string text)
        {
            Text = text;
            IsEnabled = true;
        }

        public string Text { get; set; }
        public bool IsEnabled { get; set; }

        public event EventHandler Click;

        internal void PerformClick()
        {
            if (IsEnabled && Click != null)
                Click(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public ApplicationBarIconButton(Uri iconUri) : base("")
        {
            IconUri = iconUri;
        }

        public Uri IconUri { get; set; }
    }

    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
        public bool IsApplicationInstancePreserved { get; internal set; }
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching()
        {
            if (Launching != null)
                Launching(this, new LaunchingEventArgs());
        }

        internal void RaiseActivated(bool preserved)
        {
            if (Activated != null)
                Activated(this, new ActivatedEventArgs { IsApplicationInstancePreserved = preserved });
        }

        internal void RaiseDeactivated()
        {
            if (Deactivated != null)
                Deactivated(this, new DeactivatedEventArgs());
        }

        internal void RaiseClosing()
        {
            if (Closing != null)
                Closing(this, new ClosingEventArgs());
        }
    }
}

namespace Microsoft.Advertising.Mobile.UI
{
    /// <summary>A plain stand-in of the ad control: it shows no ads.</summary>
    public class AdControl : Control
    {
        public string ApplicationId { get; set; }
        public string AdUnitId { get; set; }
    }
}

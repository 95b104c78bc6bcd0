// The device: a stand-in for the phone itself. It does the phone's part and no more: it starts the
// app as the phone does (Launching, then /MainPage.xaml), lets a person drive it with typed commands,
// one a line, and after each lets the due work run and prints the screen as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Phone
{
    public class Device
    {
        private static readonly TimeSpan NetworkBound = TimeSpan.FromSeconds(10);
        private readonly TextWriter output;
        private readonly TextReader input;
        private bool closed;

        public static int Main(string[] args)
        {
            TextWriter screen = Console.Out;
            // the app's own debug lines go to the error stream, as to a debugger's output
            Console.SetOut(Console.Error);
            if (args.Contains("--reset"))
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                    store.Remove();
            new Device(screen, Console.In).Run();
            return 0;
        }

        private Device(TextWriter output, TextReader input)
        {
            this.output = output;
            this.input = input;
        }

        private MetroNote.App App
        {
            get { return (MetroNote.App)Application.Current; }
        }

        private PhoneApplicationPage Page
        {
            get { return App.RootFrame.CurrentPage; }
        }

        private void Run()
        {
            Dispatcher.Start();
            PhoneHost.Output = output;
            PhoneHost.Ask = Ask;
            Guard(() =>
            {
                new MetroNote.App();
                PhoneApplicationService.Current.RaiseLaunching();
                App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            });
            while (!closed)
            {
                string line = NextLine();
                if (line == null)
                {
                    Guard(Close);
                    break;
                }
                output.WriteLine("> " + line);
                Guard(() => Execute(line));
            }
        }

        private string NextLine()
        {
            for (string line; (line = input.ReadLine()) != null; )
                if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                    return line.Trim();
            return null;
        }

        /// <summary>Runs a step and the work it leaves due, then prints the screen.</summary>
        private void Guard(Action step)
        {
            try
            {
                step();
                if (!closed)
                {
                    Dispatcher.UI.RunPending();
                    Print();
                }
            }
            catch (DeviceException e)
            {
                output.WriteLine("! " + e.Message);
            }
            catch (Exception e) when (!(e is DeviceException))
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                if (!Application.Current.Report(inner))
                {
                    output.WriteLine("the app stopped: " + inner);
                    closed = true;
                }
            }
        }

        private class DeviceException : Exception
        {
            public DeviceException(string message) : base(message)
            {
            }
        }

        private void Execute(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 3);
            string command = words[0];
            string name = words.Length > 1 ? words[1] : null;
            string rest = words.Length > 2 ? words[2] : "";
            switch (command)
            {
                case "show":
                    break;
                case "tap":
                    Tap(Find(name));
                    break;
                case "doubletap":
                    ((FrameworkElement)Find(name)).RaiseTap(true);
                    break;
                case "hold":
                    Hold((FrameworkElement)Find(name), rest);
                    break;
                case "type":
                    Type(Find(name), rest.Replace("\\n", "\n"));
                    break;
                case "key":
                    ((UIElement)Find(name)).RaiseKey((Key)Enum.Parse(typeof(Key), rest, true), true);
                    break;
                case "select":
                    ((ListBox)Find(name)).SelectedIndex = int.Parse(rest);
                    break;
                case "toggle":
                    Toggle(Find(name));
                    break;
                case "appbar":
                    AppBar(line.Substring("appbar ".Length));
                    break;
                case "back":
                    if (App.RootFrame.CanGoBack)
                        App.RootFrame.GoBack();
                    else
                        Close();
                    break;
                case "rotate":
                    Page.Rotate(name == "landscape" ? PageOrientation.Landscape : PageOrientation.Portrait);
                    break;
                case "wait":
                    Dispatcher.UI.WaitForOperations(NetworkBound);
                    Dispatcher.UI.Advance(TimeSpan.FromSeconds(double.Parse(name, System.Globalization.CultureInfo.InvariantCulture)));
                    Dispatcher.UI.WaitForOperations(NetworkBound);
                    break;
                case "deactivate":
                    Page.NavigatedFrom(new NavigationEventArgs(new Uri("app://external/"), NavigationMode.New));
                    PhoneApplicationService.Current.RaiseDeactivated();
                    break;
                case "activate":
                    PhoneApplicationService.Current.RaiseActivated(true);
                    Page.NavigatedTo(new NavigationEventArgs(App.RootFrame.CurrentSource, NavigationMode.Back));
                    break;
                case "activate-new":
                    ActivateNew();
                    break;
                case "quit":
                    Close();
                    break;
                default:
                    throw new DeviceException("unknown command " + command);
            }
        }

        private void Close()
        {
            Page.NavigatedFrom(new NavigationEventArgs(new Uri("app://external/"), NavigationMode.Back));
            PhoneApplicationService.Current.RaiseClosing();
            closed = true;
            output.WriteLine("(the app closed)");
        }

        /// <summary>
        /// The app's process was ended while it was away: its memory is gone, so the device starts a
        /// new App, raises Activated (instance not kept) and shows the page it was on again, with the
        /// same back stack of pages to be made anew.
        /// </summary>
        private void ActivateNew()
        {
            var back = App.RootFrame.BackStack.Select(entry => entry.Source).ToList();
            Uri current = App.RootFrame.CurrentSource;
            // On the phone, an app that was ended while away comes back in a new process. Here the
            // process goes on, so each static field of the app's types is set back to its default
            // and the type's static constructor runs again. Static readonly fields are not
            // cleared, and fields of generic type definitions are skipped. A static constructor
            // runs again only when its type has some other static field, so a type whose static
            // fields are all readonly keeps the values it had.
            foreach (Type type in typeof(MetroNote.App).Assembly.GetTypes())
            {
                var fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsLiteral && !f.IsInitOnly && !type.IsGenericTypeDefinition).ToList();
                foreach (FieldInfo field in fields)
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                if (fields.Count > 0 && type.TypeInitializer != null)
                    type.TypeInitializer.Invoke(null, null);
            }
            Dispatcher.Start();
            IsolatedStorageSettings.Forget();
            Control.Focused = null;

            new MetroNote.App();
            PhoneApplicationService.Current.RaiseActivated(false);
            foreach (Uri source in back)
                App.RootFrame.BackStack.Add(new PhoneApplicationFrame.Entry { Source = source });
            App.RootFrame.Show(new PhoneApplicationFrame.Entry { Source = current }, NavigationMode.Back);
        }

        private MessageBoxResult Ask(string caption, string text, MessageBoxButton button)
        {
            output.WriteLine("message box: " + caption);
            output.WriteLine("  " + text.Replace("\n", "\n  "));
            output.WriteLine(button == MessageBoxButton.OK ? "  [ok]" : "  [ok] [cancel]");
            string answer = NextLine();
            output.WriteLine("> " + answer);
            if (button == MessageBoxButton.OK)
                return MessageBoxResult.OK;
            return answer == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }

        /// <summary>NAME, LIST[i] (the root of a list's i-th item, or a rich text's i-th link) or LIST[i].NAME.</summary>
        private object Find(string name)
        {
            Match m = Regex.Match(name ?? "", @"^(\w+)(?:\[(\d+)\])?(?:\.(\w+))?$");
            object found = m.Success ? Page.FindName(m.Groups[1].Value) : null;
            if (found == null)
                throw new DeviceException("nothing named " + name + " on this page");
            if (m.Groups[2].Success)
            {
                int index = int.Parse(m.Groups[2].Value);
                if (found is RichTextBox rich)
                    return Links(rich).ElementAtOrDefault(index) ?? throw new DeviceException("no link " + index);
                IList<FrameworkElement> items = ((FrameworkElement)found).VisualChildren;
                if (index >= items.Count)
                    throw new DeviceException("no item " + index + " in " + m.Groups[1].Value);
                found = items[index];
            }
            if (m.Groups[3].Success && (found = ((FrameworkElement)found).FindName(m.Groups[3].Value)) == null)
                throw new DeviceException("nothing named " + name);
            return found;
        }

        private void Tap(object target)
        {
            if (target is Hyperlink link)
                link.Tap();
            else if (target is CheckBox check)
            {
                check.IsChecked = check.IsChecked != true;
                check.PerformClick();
            }
            else if (target is Button button)
                button.PerformClick();
            else if (target is PhoneTextBox box)
                box.TapActionIcon();
            else
            {
                if (target is Control control && control.IsEnabled && (target is TextBox || target is PasswordBox))
                    control.Focus();
                ((FrameworkElement)target).RaiseTap(false);
            }
        }

        private void Hold(FrameworkElement element, string header)
        {
            for (FrameworkElement e = element; e != null; e = e.Parent)
                if (e.AttachedContextMenu != null)
                {
                    if (!e.AttachedContextMenu.Choose(header))
                        throw new DeviceException("no menu item " + header);
                    return;
                }
            throw new DeviceException("no context menu");
        }

        private void Type(object target, string text)
        {
            if (target is PasswordBox password)
            {
                password.Focus();
                password.Password = text;
                return;
            }
            TextBox box = target as TextBox ?? throw new DeviceException("not a text box");
            if (!box.IsEnabled)
                throw new DeviceException("the text box is disabled");
            box.Focus();
            // The phone's keyboard changes the text one key at a time, with a key event and a text
            // change for each key. Here the whole text is set at once, which gives one
            // TextChanged, and then a single key event for Key.Unknown follows.
            box.Text = text;
            box.RaiseKey(Key.Unknown, false);
        }

        private void Toggle(object target)
        {
            if (target is ToggleSwitch toggle)
                toggle.IsChecked = toggle.IsChecked != true;
            else if (target is CheckBox)
                Tap(target);
            else
                throw new DeviceException("not a toggle");
        }

        private void AppBar(string label)
        {
            IApplicationBar bar = Page.ApplicationBar ?? throw new DeviceException("no application bar");
            var items = bar.Buttons.Cast<ApplicationBarMenuItem>().Select((b, i) => new { Key = "b" + i, Item = b })
                .Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>().Select((m, i) => new { Key = "m" + i, Item = m }));
            var found = items.FirstOrDefault(x => x.Key == label || x.Item.Text == label)
                ?? throw new DeviceException("no application bar item " + label);
            if (!found.Item.IsEnabled)
                throw new DeviceException(label + " is disabled");
            found.Item.PerformClick();
        }

        private void Print()
        {
            output.WriteLine("== " + Page.GetType().Name + " ==");
            foreach (string line in Describe((FrameworkElement)Page.Content, true))
                output.WriteLine(line);
            if (Page.ApplicationBar != null && Page.ApplicationBar.Buttons.Count > 0)
                output.WriteLine("appbar: " + string.Join(" ", Page.ApplicationBar.Buttons.Cast<ApplicationBarMenuItem>().Select((b, i) => Item("b" + i, b))));
            if (Page.ApplicationBar != null && Page.ApplicationBar.MenuItems.Count > 0)
                output.WriteLine("menu: " + string.Join(" ", Page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().Select((m, i) => Item("m" + i, m))));
            output.WriteLine();
        }

        private static string Item(string key, ApplicationBarMenuItem item)
        {
            string icon = item is ApplicationBarIconButton button ? " " + Path.GetFileName(button.IconUri.OriginalString) : "";
            return "[" + key + " " + item.Text + icon + (item.IsEnabled ? "" : " (disabled)") + "]";
        }

        /// <summary>The lines an element shows: each visible element that shows something, in tree order.</summary>
        private static IEnumerable<string> Describe(FrameworkElement e, bool named)
        {
            if (e == null || e.Visibility == Visibility.Collapsed || e.Opacity == 0)
                yield break;
            string label = (named && e.Name != null ? e.Name + ": " : "") + (e == Control.Focused ? "(focused) " : "");
            switch (e)
            {
                case TextBlock block:
                    if (block.Text.Length > 0)
                        yield return label + block.Text.Replace("\n", "\\n");
                    yield break;
                case PasswordBox password:
                    yield return label + "[" + new string('*', password.Password.Length) + "]";
                    yield break;
                case TextBox box:
                    yield return label + "[" + box.Text.Replace("\n", "\\n") + "]" + (box.IsEnabled ? "" : " (disabled)");
                    yield break;
                case CheckBox check:
                    yield return label + (check.IsChecked == true ? "[x]" : "[ ]");
                    yield break;
                case ToggleSwitch toggle:
                    yield return label + toggle.Header + ": " + toggle.Content + (toggle.IsChecked == true ? " (on)" : " (off)");
                    yield break;
                case ListPicker picker:
                    yield return label + picker.Header + ": " + Shown(picker, picker.SelectedItem) + "  {"
                        + string.Join(" | ", picker.Items.Select((item, i) => i + " " + Shown(picker, item))) + "}";
                    yield break;
                case Button button:
                    yield return label + "(" + button.Content + ")";
                    yield break;
                case AdControl ad:
                    yield return label + "[ad]";
                    yield break;
                case RichTextBox rich:
                    yield return label + "(font " + rich.FontSize + ", background " + ((rich.Background as System.Windows.Media.SolidColorBrush)?.Color.ToString() ?? "none") + ")";
                    foreach (Paragraph paragraph in rich.Blocks.OfType<Paragraph>())
                        yield return "  " + Render(paragraph.Inlines);
                    yield break;
                case ListBox list:
                    yield return label.Length > 0 ? label.TrimEnd() : "list:";
                    for (int i = 0; i < list.VisualChildren.Count; i++)
                        yield return "  [" + i + "] " + string.Join(" | ", Describe(list.VisualChildren[i], false));
                    yield break;
                case ScrollViewer scroller when scroller.Height > 0:
                    yield return label + "(height " + scroller.Height + ")";
                    break;
            }
            foreach (FrameworkElement child in e.VisualChildren)
                foreach (string line in Describe(child, named))
                    yield return line;
        }

        private static string Shown(ItemsControl list, object item)
        {
            if (item == null || list.DisplayMemberPath == null)
                return Convert.ToString(item);
            return Convert.ToString(item.GetType().GetProperty(list.DisplayMemberPath).GetValue(item));
        }

        private static IEnumerable<Hyperlink> Links(RichTextBox rich)
        {
            return rich.Blocks.OfType<Paragraph>().SelectMany(p => Inlines(p.Inlines)).OfType<Hyperlink>();
        }

        private static IEnumerable<Inline> Inlines(InlineCollection inlines)
        {
            foreach (Inline inline in inlines)
            {
                yield return inline;
                if (inline is Span span)
                    foreach (Inline inner in Inlines(span.Inlines))
                        yield return inner;
            }
        }

        /// <summary>Rich text with marks: **bold**, *italic*, _underlined_, [text](link).</summary>
        private static string Render(InlineCollection inlines)
        {
            var text = new StringBuilder();
            foreach (Inline inline in inlines)
            {
                if (inline is Run run)
                    text.Append(run.TextDecorations != null ? "_" + run.Text + "_" : run.Text);
                else if (inline is Hyperlink link)
                    text.Append("[" + Render(link.Inlines) + "](" + (link.NavigateUri != null ? link.NavigateUri.ToString() : "tap") + ")");
                else if (inline is Span span)
                {
                    string mark = span.FontWeight.Bold ? "**" : span.FontStyle.Italic ? "*" : "";
                    text.Append(mark + Render(span.Inlines) + mark);
                }
            }
            return text.ToString();
        }
    }
}

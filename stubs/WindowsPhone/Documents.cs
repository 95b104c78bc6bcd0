// Stand-in for the phone platform: the rich text of System.Windows.Documents (paragraphs of runs,
// spans and hyperlinks). A hyperlink with a command runs it when tapped.
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Phone.Tasks;

namespace System.Windows.Documents
{
    public abstract class TextElement : DependencyObject
    {
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
    }

    public abstract class Block : TextElement
    {
    }

    public class BlockCollection : Collection<Block>
    {
    }

    public class Paragraph : Block
    {
        private readonly InlineCollection inlines = new InlineCollection();

        public InlineCollection Inlines
        {
            get { return inlines; }
        }
    }

    public abstract class Inline : TextElement
    {
    }

    public class InlineCollection : Collection<Inline>
    {
        public void Add(string text)
        {
            Add(new Run { Text = text });
        }
    }

    public class Run : Inline
    {
        public string Text { get; set; }
        public TextDecorationCollection TextDecorations { get; set; }
    }

    public class Span : Inline
    {
        private readonly InlineCollection inlines = new InlineCollection();

        public InlineCollection Inlines
        {
            get { return inlines; }
        }
    }

    public class Hyperlink : Span
    {
        public Uri NavigateUri { get; set; }
        public string TargetName { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }

        /// <summary>A tap runs the link's command, or opens its address in the browser.</summary>
        internal void Tap()
        {
            if (Command != null)
            {
                if (Command.CanExecute(CommandParameter))
                    Command.Execute(CommandParameter);
            }
            else if (NavigateUri != null)
                new WebBrowserTask { Uri = NavigateUri }.Show();
        }
    }
}

namespace System.Windows.Input
{
    /// <summary>
    /// The platform's Key enum has many more values, such as the letters and digits. Only these few
    /// exist here.
    /// </summary>
    public enum Key { None, Back, Tab, Enter, Escape, Space, Unknown }

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; internal set; }
        public bool Handled { get; set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }
}

/*
 * Turns plain note text into flow-document paragraphs with light markup. Header lines that start
 * with # become underlined runs. Text between ** or __ becomes bold, and text between * or _
 * becomes italic. Words that look like web addresses, email addresses or phone numbers become
 * links. The public build splits the text into lines and sends each line after the first to the
 * private build overload, which recurses through matchSpan for emphasis, then scans the words and
 * calls addLink for each link. The two command classes open the phone's call or email task when
 * those links are tapped.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace MetroNote
{
    public class RichTextBuilder
    {
        #region private members
        /// <summary>
        /// A quick pre-check. A line with no colon, at sign, underscore, asterisk or digit cannot
        /// hold emphasis, an email, a phone number or an http link, so it is added as one run
        /// without further parsing.
        /// </summary>
        private Regex specialHandlingRegex = new Regex(@"[:@_*\d]", RegexOptions.Multiline|RegexOptions.IgnoreCase);
        private Regex wordRegex = new Regex(@"\W+", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        /// <summary>
        /// Captures the text after the run of # and one optional non-word character, e.g. "##
        /// Title" gives "Title". A line of just "#" gives an empty header.
        /// </summary>
        private Regex headerRegex = new Regex(@"^#+\W?(.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

        /// <summary>
        /// Each span regex splits a line into a prefix, a lazily matched inner text and the rest.
        /// For "a **b** c", group 1 is "a ", group 2 is "b" and group 3 is " c".
        /// </summary>
        private Regex boldStarRegex = new Regex(@"(^.*?)\*\*(.*?)\*\*(.*?)$");
        private Regex boldUnderscoreRegex = new Regex(@"(^.*?)__(.*?)__(.*?)$");
        private Regex emphStarRegex = new Regex(@"(^.*?)\*(.*?)\*(.*?)$");
        private Regex emphUnderscoreRegex = new Regex(@"(^.*?)_(.*?)_(.*?)$");

        private Regex httpRegex = new Regex(@"^http://", RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private Regex httpsRegex = new Regex(@"^https://", RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Matches only a whole word of ten digits, optionally with parentheses around the first
        /// three and a dash or dot between groups, e.g. (555)123-4567 or 555.123.4567. Words are
        /// split on spaces, so "(555) 123-4567" never matches.
        /// </summary>
        private Regex phoneRegex = new Regex(@"^\(?([0-9]{3})\)?[-.]?[0-9]{3}[-.]?[0-9]{4}$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        /// <summary>
        /// The pattern is unanchored and uses word boundaries, so a word that merely contains an
        /// address also matches, and the whole word becomes the link.
        /// </summary>
        private Regex emailRegex = new Regex(@"\b[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,6}\b", RegexOptions.Multiline | RegexOptions.IgnoreCase);

        private enum SpanType { Bold, Italic }
        private enum LinkType { Hyperlink, PhoneNumber, Email }
        #endregion

        #region build
        /// <summary>
        /// Parses note string and adds flow doc elements to the block collection
        /// </summary>
        /// <param name="content">String to parse</param>
        /// <param name="blocks">Collection to receive the parsed paragraphs</param>
        internal void build(string content, BlockCollection blocks)
        {
            // Existing blocks are removed first, so each call rebuilds the document from scratch.
            blocks.Clear();

            // Line endings are normalised to \n before splitting. StringSplitOptions.None keeps
            // empty lines, and each one becomes an empty paragraph.
            string[] lines = content.Replace("\r\n", "\n").Replace("\r", "\n").Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            for (int i = 1; i < lines.Length; i++)
            {
                // parse one paragraph of content
                Paragraph paragraph = new Paragraph();

                String line = lines[i];
                Match mHeader = headerRegex.Match(line);
                if (mHeader.Success)
                {
                    // headers are not parsed further
                    Run runHeader = new Run();
                    runHeader.Text = mHeader.Groups[1].Value;
                    runHeader.TextDecorations = System.Windows.TextDecorations.Underline;
                    paragraph.Inlines.Add(runHeader);
                }
                else if (!specialHandlingRegex.IsMatch(lines[i]))
                {
                    // lines with no special characters don't need parsing
                    Run runNoSpecialHandling = new Run();
                    runNoSpecialHandling.Text = line;
                    paragraph.Inlines.Add(runNoSpecialHandling);
                }
                else
                {
                    // Lines that may hold markup go to the inline overload, which fills this
                    // paragraph's inlines directly.
                    build(line, paragraph.Inlines);
                }

                blocks.Add(paragraph);
            }
        }

        /// <summary>
        /// An empty string ends the recursion. This happens whenever a span has no prefix, no inner
        /// text or no suffix.
        /// </summary>
        private void build(String line, InlineCollection inlines)
        {
            if (line.Equals(""))
            {
                return;
            }

            // The order matters. Double markers are tried before single ones; otherwise "**x**"
            // would match the single-star pattern with an empty italic span and a suffix of "x**".
            if (matchSpan(line, inlines, boldStarRegex, SpanType.Bold)) { return; }
            if (matchSpan(line, inlines, boldUnderscoreRegex, SpanType.Bold)) { return; }
            if (matchSpan(line, inlines, emphStarRegex, SpanType.Italic)) { return; }
            if (matchSpan(line, inlines, emphUnderscoreRegex, SpanType.Italic)) { return; }

            // Only text with no emphasis markers reaches this word scan. Plain words collect in
            // text, which is flushed as a run before each link and once at the end.
            String text = "";
            // Splitting on single spaces keeps the empty words that repeated spaces produce, and a
            // space is added back after every word but the last, so spacing is preserved. For
            // "call 5551234567 now" the output is the run "call ", a phone link, then the run "
            // now".
            String[] words = line.Split(' ');
            for (int i = 0; i < words.Length; i++)
            {
                String word = words[i];
                Uri link;
                // The scheme check runs first, and TryCreate admits only words that parse as
                // absolute URIs. So the new Uri call in addLink gets a parseable string.
                if ((httpRegex.IsMatch(word) || httpsRegex.IsMatch(word)) && Uri.TryCreate(word, UriKind.Absolute, out link))
                {
                    // hyperlinks not already catpured, assume the whole word is a link
                    addLink(text, word, word, LinkType.Hyperlink, inlines);
                    text = "";
                }
                else if (emailRegex.IsMatch(word))
                {
                    // emails, assume the whole word is the address

                    addLink(text, word, word, LinkType.Email, inlines);
                    text = "";
                }
                else if (phoneRegex.IsMatch(word))
                {
                    // phone numbers, assume the whole word is the number
                    addLink(text, word, word, LinkType.PhoneNumber, inlines);
                    text = "";
                }
                else
                {
                    text += word;
                }
                if (i < words.Length - 1)
                {
                    text += " ";
                }
            }
            Run run = new Run();
            run.Text = text;
            inlines.Add(run);
        }

        /// <summary>
        /// On a match the prefix and suffix go back through build, and the inner text is built into
        /// the span, so markers can nest. For example, "**a _b_**" gives a bold span that holds the
        /// run "a " followed by an italic "b". Returning true stops the caller from trying the
        /// remaining patterns.
        /// </summary>
        private bool matchSpan(String words, InlineCollection inlines, Regex regex, SpanType spanType)
        {
            Match match = regex.Match(words);
            if (match.Success)
            {
                string prefix = match.Groups[1].Value;
                string spanText = match.Groups[2].Value;
                string suffix = match.Groups[3].Value;

                // build a span with the match between untouched text
                build(prefix, inlines);

                Span span = new Span();
                if (spanType == SpanType.Bold)
                {
                    span.FontWeight = FontWeights.Bold;
                }
                else if (spanType == SpanType.Italic)
                {
                    span.FontStyle = FontStyles.Italic;
                }
                build(spanText, span.Inlines);
                inlines.Add(span);

                build(suffix, inlines);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Flushes the pending plain text as a run before the link, even when that text is empty.
        /// </summary>
        private void addLink(string runText, string uri, string linkText, LinkType linkType, InlineCollection inlines)
        {
            Run prefixRun = new Run();
            prefixRun.Text = runText;
            inlines.Add(prefixRun);

            switch (linkType)
            {
                case LinkType.Hyperlink:
                    Hyperlink hyperlink = new Hyperlink();
                    hyperlink.Inlines.Add(linkText);
                    // A hyperlink opens through NavigateUri with a _blank target. Email and phone
                    // links use commands instead, and the matched word is the command parameter.
                    hyperlink.NavigateUri = new Uri(uri);
                    hyperlink.TargetName = "_blank";

                    inlines.Add(hyperlink);
                    break;

                case LinkType.Email:
                    var emailLink = new Hyperlink {
                        CommandParameter = linkText,
                        Command = new ClickToEmailCommand()
                    };
                    emailLink.Inlines.Add(new Run { Text = linkText });

                    inlines.Add(emailLink);
                    break;

                case LinkType.PhoneNumber:
                    var phoneLink = new Hyperlink {
                        CommandParameter = linkText,
                        Command = new ClickToCallCommand()
                    };
                    phoneLink.Inlines.Add(new Run { Text = linkText });
                    inlines.Add(phoneLink);
                    break;
            }
        }
        #endregion
    }

#region command implementations
    public class ClickToCallCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            // Calls ToString on the parameter, so the parameter must not be null. The links built
            // above pass the matched word.
            return !String.IsNullOrWhiteSpace(parameter.ToString());
        }
        public void Execute(object parameter)
        {
            // Passes the word exactly as written, parentheses, dashes and dots included, to the
            // platform call task.
            var phoneCallTask = new Microsoft.Phone.Tasks.PhoneCallTask { PhoneNumber = parameter.ToString() };
            phoneCallTask.Show();
        }
        public event EventHandler CanExecuteChanged;
    }

    public class ClickToEmailCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return !String.IsNullOrWhiteSpace(parameter.ToString());
        }
        public void Execute(object parameter)
        {
            // The whole matched word becomes the recipient address.
            var emailComposeTask = new Microsoft.Phone.Tasks.EmailComposeTask { To = parameter.ToString() };
            emailComposeTask.Show();
        }
        public event EventHandler CanExecuteChanged;
    }
    #endregion
}

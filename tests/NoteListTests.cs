/*
 * Tests of the note list that run several launches on one Device and read its rows, printed as an
 * index in brackets followed by the text. The sorting and trash tests sleep between launches so
 * their notes get different modify times. The search test places its waits on either side of the
 * half-second delay. The feedback test edits the stored settings file between launches.
 */
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using Xunit;

namespace MetroNote.Tests
{
    /// <summary>The note list: order, filter, search, new and open, context menu, login and feedback prompts.</summary>
    public class NoteListTests
    {
        [Fact]
        public void PinnedNotesComeFirstThenNewestModified()
        {
            using (var device = new Device())
            {
                // modify dates count in seconds of the real clock
                device.Run(AppTests.Local);
                // 1100 ms is more than a second, so Older and Newer are bound to get different
                // modify seconds and therefore a fixed order.
                Thread.Sleep(1100);
                device.Run("appbar b0", "type ContentEditor Older", "back");
                Thread.Sleep(1100);
                // show prints the list before the pin. Holding row 2 and choosing pin must move
                // the welcome note ahead of both newer notes.
                string output = device.Run("appbar b0", "type ContentEditor Newer", "back", "show", "hold MainListBox[2] pin");
                Assert.Matches(new Regex(@"\[0\] Newer.*\n.*\[1\] Older.*\n.*\[2\] （アプリ"), output);
                Assert.Matches(new Regex(@"\[0\] （アプリ.*\n.*\[1\] Newer.*\n.*\[2\] Older"), Device.Screen(output));
            }
        }

        [Fact]
        public void TheVisibleNotesSettingFiltersTrashedNotes()
        {
            using (var device = new Device())
            {
                device.Run(AppTests.Local);
                Thread.Sleep(1100);
                string output = device.Run(AppTests.With(new string[0], "appbar b0", "type ContentEditor Trash me", "back",
                    "hold MainListBox[0] trash", "show", "appbar m1", "select VisibleNotesPicker 1", "back"));
                // The text before the settings command ends with the list printed after trashing,
                // where only the welcome note may be left.
                Assert.DoesNotContain("[1]", Device.Screen(output.Substring(0, output.IndexOf("> appbar m1"))));
                string deleted = Device.Screen(output);
                // Picker index 1 must list the trashed note alone.
                Assert.Contains("[0] Trash me", deleted);
                Assert.DoesNotContain("[1]", deleted);
                // With picker index 2 the list must hold a second row again.
                deleted = Device.Screen(device.Run("hold MainListBox[0] trash", "appbar m1", "select VisibleNotesPicker 2", "back"));
                Assert.Contains("[1]", deleted);
            }
        }

        [Fact]
        public void SearchFiltersOnContentAndTagsHalfASecondAfterTheLastKey()
        {
            using (var device = new Device())
            {
                // At 0.4 s the filter must not have run yet, so both notes still show.
                string output = device.Run(AppTests.With(AppTests.Local, "appbar b0", "type ContentEditor Groceries", "back",
                    "appbar b2", "type SearchTextBox grocer", "wait 0.4"));
                Assert.Contains("[1]", Device.Screen(output));
                // Half a second after the last key, only the matching note may be left.
                Assert.DoesNotContain("[1]", Device.Screen(device.Run("appbar b2", "type SearchTextBox grocer", "wait 0.5")));
                // horror appears in the welcome note's tag, so the search must keep it as row 0.
                Assert.Contains("[0] （アプリ", Device.Screen(device.Run("appbar b2", "type SearchTextBox horror", "wait 0.5")));
                // Tapping the box again and waiting must bring the second row back. Enter must
                // close the search box.
                output = device.Run("appbar b2", "type SearchTextBox grocer", "wait 0.5", "tap SearchTextBox", "wait 0.5");
                Assert.Contains("[1]", Device.Screen(output));
                Assert.DoesNotContain("SearchTextBox", Device.Screen(device.Run("appbar b2", "key SearchTextBox Enter")));
            }
        }

        [Fact]
        public void TheNewButtonOpensANewNoteAndSelectingANoteOpensIt()
        {
            using (var device = new Device())
            {
                string output = device.Run(AppTests.With(AppTests.Local, "appbar b0"));
                Assert.Contains("ContentEditor: (focused) []", Device.Screen(output));
                output = device.Run("select MainListBox 0");
                Assert.Contains("PageTitle: （アプリ情報をお読みください）", Device.Screen(output));
            }
        }

        [Fact]
        public void StoppingLoginPromptsKeepsTheLoginPageClosedOnLaterLaunches()
        {
            using (var device = new Device())
            {
                device.Run(AppTests.Local);
                Assert.StartsWith("== MainPage ==", Device.Screen(device.Run("show")));
            }
        }

        [Fact]
        public void TheFeedbackPromptAsksOnceOnALaterVisitAndOkOpensTheStoreReview()
        {
            using (var device = new Device())
            {
                device.Run(AppTests.Local);
                string settings = File.ReadAllText(device.SettingsFile);
                // Rewrites only the installDate value to five days ago, in round-trip format.
                // Group 1 keeps the key and type text in front of the value.
                settings = Regex.Replace(settings, "(\"Key\": \"installDate\",\\s*\"Type\": \"[^\"]*\",\\s*\"Value\": \")[^\"]*",
                    "${1}" + System.DateTime.Now.AddDays(-5).ToString("o"));
                File.WriteAllText(device.SettingsFile, settings);
                // The first back from Info must raise the prompt, answered with ok. The second
                // visit must not prompt again, so exactly one message box is printed.
                string output = device.Run("appbar m0", "back", "ok", "appbar m0", "back");
                Assert.Contains("message box: アップデート", output);
                Assert.Contains("task: store review", output);
                Assert.Single(Regex.Matches(output, "message box"));
            }
        }
    }
}

/*
 * Tests of the settings, tags and details pages. Each builds its notes through the list and menus,
 * then reads the printed pages in later launches on the same Device. On a tags page, each row
 * prints as index, tick, tag name and the number of notes using the tag.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace MetroNote.Tests
{
    /// <summary>The settings, tags and details pages.</summary>
    public class SettingsAndTagsTests
    {
        [Fact]
        public void SettingsAreKeptAcrossRestartsAndTakeEffect()
        {
            using (var device = new Device())
            {
                // Flips three switches, sets the sync period to manual, the font to large, and
                // toggles the viewer background, markdown and viewer-or-editor-first settings.
                device.Run(AppTests.With(AppTests.Local, "appbar m1", "toggle SyncOnStartSwitch", "select SyncPeriodPicker 4",
                    "select FontSizePicker 2", "toggle ViewerBackgroundSwitch", "toggle MarkdownSwitch", "toggle ViewerOrEditorFirstSwitch"));
                // A new launch opens settings again, and each label must show the chosen value, so
                // all six changes were stored.
                string settings = Device.Screen(device.Run("appbar m1"));
                Assert.Contains("起動時に同期: オフ (off)", settings);
                Assert.Contains("次回のバックアップと同期: マニュアル", settings);
                Assert.Contains("フォントサイズ: 大きな", settings);
                Assert.Contains("ビューアの色: 白 (on)", settings);
                Assert.Contains("markdown by default: No (off)", settings);
                Assert.Contains("エディターかビューアーがデフォルトを表示: 編集者はデフォルトで (off)", settings);
                // With viewer-or-editor-first switched, opening a note must show the editor line
                // rather than the viewer.
                string edit = Device.Screen(device.Run("select MainListBox 0"));
                Assert.Contains("ContentEditor: [", edit);
                edit = Device.Screen(device.Run("appbar b0", "type ContentEditor Plain", "tap LayoutRoot", "appbar b0", "appbar m0"));
                Assert.Contains("システムタグ\n最前面の表示", edit);
                // The viewer prints its font and background: 30 for the large font and white for
                // the switched viewer colour.
                Assert.Contains("(font 30, background White)", device.Run("select MainListBox 0", "appbar b0"));
            }
        }

        [Fact]
        public void ResetAsksFirstThenDeletesNotesCredentialsAndSettings()
        {
            using (var device = new Device())
            {
                // Cancel must leave the welcome note. Ok must empty the list, and the next launch
                // starts at the login page again.
                string output = device.Run(AppTests.With(AppTests.Local, "appbar m1", "tap ResetButton", "cancel", "back"));
                Assert.Contains("[0] （アプリ", Device.Screen(output));
                output = device.Run("appbar m1", "tap ResetButton", "ok", "back");
                Assert.DoesNotContain("[0]", Device.Screen(output));
                Assert.Contains("== LoginPage ==", device.Run("show"));
            }
        }

        [Fact]
        public void TestNotesAreTaggedWithTheOneExampleTag()
        {
            using (var device = new Device())
            {
                // The text before "> select" ends with the list after the test notes were added:
                // eight rows.
                string output = device.Run(AppTests.With(AppTests.Local, "appbar m1", "tap TestNotesButton", "back", "select MainListBox 1", "appbar b2", "ok"));
                Assert.Equal(8, Regex.Matches(Device.Screen(output.Substring(0, output.IndexOf("> select"))), @"\[\d\] ").Count);
                // Example must be ticked on the opened note and used by seven notes, and the page
                // must list three tags.
                Assert.Matches(@"\[\d\] \[x\] \| \[Example\] \(disabled\) \| 7", Device.Screen(output));
                Assert.Equal(3, Regex.Matches(Device.Screen(output), @"\[\d\] \[").Count);
            }
        }

        [Fact]
        public void TappingATagAddsItToOrRemovesItFromTheNote()
        {
            using (var device = new Device())
            {
                // Tapping row 0 removes Horror ストーリー from the welcome note, so its count drops to
                // 0 and the details show only the other tag. The following launch must show the
                // same.
                string output = device.Run(AppTests.With(AppTests.Local, "select MainListBox 0", "appbar b2", "ok", "tap TagsListBox[0]", "back", "appbar m0"));
                Assert.Contains("[0] [ ] | [Horror ストーリー] (disabled) | 0", output);
                Assert.Contains("\nタグ\n空っぽのライフボート\n", Device.Screen(output));
                Assert.Contains("\nタグ\n空っぽのライフボート\n", Device.Screen(device.Run("select MainListBox 0", "appbar m0")));
            }
        }

        [Fact]
        public void ANewTagDropsSpacesAndCommasAndAnEmptyOrDuplicateNameIsRefused()
        {
            using (var device = new Device())
            {
                // The new-tag button adds an edit row at the next index. The first name must lose
                // its space and comma, the empty second row must vanish, and renaming row 2 to a
                // tag the note already has must be refused with a message.
                string output = device.Run(AppTests.With(AppTests.Local, "select MainListBox 0", "appbar b2", "ok",
                    "appbar b0", "wait 0.1", "type TagsListBox[2].TagEdit to,do list", "key TagsListBox[2].TagEdit Enter",
                    "appbar b0", "wait 0.1", "key TagsListBox[3].TagEdit Enter",
                    "hold TagsListBox[2] 編集", "wait 0.1", "type TagsListBox[2].TagEdit 空っぽのライフボート", "key TagsListBox[2].TagEdit Enter",
                    "back", "appbar m0"));
                Assert.Contains("[2] [x] | [todolist] (disabled) | 1", output);
                Assert.DoesNotContain("\n  [3]", output.Substring(output.IndexOf("> key TagsListBox[3]")));
                Assert.Contains("複数の同じ名前のタグはノートに許可されません", output);
                Assert.Contains("\nHorror ストーリー, todolist, 空っぽのライフボート\n", Device.Screen(output));
            }
        }

        [Fact]
        public void RenamingATagRenamesItOnEveryNoteAndDeletingAskedWhenManyUseIt()
        {
            using (var device = new Device())
            {
                // The rename of Example to Sample must reach all seven test notes, as the search
                // for sample lists seven rows. The delete question for a tag used by several notes
                // is cancelled.
                string output = device.Run(AppTests.With(AppTests.Local, "appbar m1", "tap TestNotesButton", "back", "select MainListBox 0",
                    "appbar b2", "ok", "hold TagsListBox[0] 編集", "type TagsListBox[0].TagEdit Sample", "key TagsListBox[0].TagEdit Enter",
                    "hold TagsListBox[0] 削除", "cancel", "back", "back", "appbar b2", "type SearchTextBox sample", "wait 0.5"));
                Assert.Contains("message box: \n  Tag in use by more than one note.  Delete?", output);
                Assert.Equal(7, Regex.Matches(Device.Screen(output), @"\[\d\] ").Count);
                // An empty rename is answered with cancel, and the tag must stay Sample, still
                // used by seven notes.
                output = device.Run("select MainListBox 0", "appbar b2", "hold TagsListBox[1] 編集", "type TagsListBox[1].TagEdit ",
                    "key TagsListBox[1].TagEdit Enter", "cancel");
                Assert.Contains("] | [Sample] (disabled) | 7", Device.Screen(output));
            }
        }

        [Fact]
        public void TagsHelpIsShownOnTheFirstVisitOnlyAndFromTheMenu()
        {
            using (var device = new Device())
            {
                // The help box must show on the first visit and again from appbar m0, but not on
                // the second visit, so two boxes in all.
                string output = device.Run(AppTests.With(AppTests.Local, "select MainListBox 0", "appbar b2", "ok", "back", "appbar b2", "appbar m0", "ok"));
                Assert.Equal(2, Regex.Matches(output, "message box: Tags").Count);
            }
        }
    }
}

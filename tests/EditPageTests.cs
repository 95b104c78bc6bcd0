/*
 * Tests of the note page that check the printed edit page. Most of them go through Note, which
 * makes a new note and shows it in the viewer before the test's own commands run. Each Run is a
 * new launch on the device's kept storage, so several runs in one test add notes side by side. In
 * the typed texts, each backslash-n pair is a line break in the note, as the title and body lines
 * in the assertions show.
 */
using Xunit;

namespace MetroNote.Tests
{
    /// <summary>The edit page: viewer, editor, leaving, pin, trash, backup, tasks, details, tags, rotation.</summary>
    public class EditPageTests
    {
        /// <summary>
        /// Passes the first-launch prompts, taps the list's new button, types the text and taps
        /// appbar b0 again to switch to the viewer, then appends commands. With is applied twice
        /// because it takes only one start array.
        /// </summary>
        private static string[] Note(string text, params string[] commands)
        {
            return AppTests.With(AppTests.With(AppTests.Local, "appbar b0", "type ContentEditor " + text, "appbar b0"), commands);
        }

        [Fact]
        public void TheViewerRendersTheNoteFromItsSecondLineAndItsLinksOpenTasks()
        {
            using (var device = new Device())
            {
                // The first line becomes PageTitle and is left out of the viewer. The links are
                // indexed in order, so ContentViewer[1] and [2] are the e-mail address and the
                // phone number, and the web link at [0] is not tapped.
                string output = device.Run(Note("Title line\\n# Head\\n**bold** and _it_\\nsee https://x.example/a or me@mail.org or 555-123-4567",
                    "tap ContentViewer[1]", "tap ContentViewer[2]"));
                string screen = Device.Screen(output);
                Assert.Contains("PageTitle: Title line", screen);
                Assert.Contains("  _Head_\n  **bold** and *it*\n  see [https://x.example/a](https://x.example/a) or [me@mail.org](tap) or [555-123-4567](tap)", screen);
                Assert.Contains("task: e-mail to=me@mail.org", output);
                Assert.Contains("task: call number=555-123-4567", output);
            }
        }

        [Fact]
        public void EditingDisablesPinTagsAndTrashUntilATapOutsideAndViewRendersTheNewText()
        {
            using (var device = new Device())
            {
                // A double tap on the viewer opens the editor. After typing, the pin and tag
                // buttons must print as disabled.
                string output = device.Run(Note("First\\nold", "doubletap ContentViewer", "tap ContentEditor", "type ContentEditor First\\nnewer"));
                Assert.Contains("[b1 最前面に表示 appbar.pin.rotated.315.png (disabled)] [b2 タグ付け appbar.tag.label.png (disabled)]", Device.Screen(output));
                // This is a separate new note. Tapping LayoutRoot after focusing the editor must
                // bring the pin button back enabled.
                output = device.Run(Note("First", "appbar b0", "tap ContentEditor", "tap LayoutRoot"));
                Assert.Contains("[b0 表示 appbar.check.rest.png] [b1 最前面に表示 appbar.pin.rotated.315.png]", Device.Screen(output));
                Assert.Contains("\n  newer\n", Device.Screen(device.Run(Note("First\\nolder", "appbar b0", "type ContentEditor First\\nnewer", "appbar b0"))));
            }
        }

        [Fact]
        public void LeavingSavesAnEditedNoteRemovesAnEmptyNewOneAndTrashesOneEmptiedAfterABackup()
        {
            using (var device = new Device())
            {
                // Three notes are in play: one left empty at once, which must vanish; one backed
                // up with appbar m1 and then emptied, which must survive in the trash; and the
                // welcome note. With the picker at 2 the list must end at row 1.
                string all = Device.Screen(device.Run(AppTests.With(AppTests.Local, "appbar b0", "back", "appbar b0",
                    "type ContentEditor Backed\\nup", "appbar m1", "type ContentEditor ", "back", "appbar m1", "select VisibleNotesPicker 2", "back")));
                Assert.Contains("[1] ", all);
                Assert.DoesNotContain("[2]", all);
                // The Run ends right after typing, with no back, and the next launch must still
                // list the text.
                device.Run("appbar b0", "type ContentEditor Saved");
                Assert.Contains("] Saved", Device.Screen(device.Run("show")));
            }
        }

        [Fact]
        public void ANewNoteStaysThePagesNoteAfterItsTagsAndDetailsPages()
        {
            using (var device = new Device())
            {
                // The tags page, whose help ok dismisses, and the details page are visited in
                // turn. The last EditPage screen must still carry this note's title, and a missing
                // row 2 shows the note was not stored twice.
                string output = device.Run(AppTests.With(AppTests.Local, "appbar b0", "type ContentEditor Mine\\nbody", "tap LayoutRoot",
                    "appbar b2", "ok", "back", "appbar m0", "back", "back"));
                Assert.Contains("PageTitle: Mine", output.Substring(output.LastIndexOf("== EditPage ==")));
                Assert.DoesNotContain("[2]", Device.Screen(output));
            }
        }

        [Fact]
        public void AnEmptyNewNoteLastsThroughItsDetailsAndTagsPagesAndGoesWhenLeftEmpty()
        {
            using (var device = new Device())
            {
                // Only the welcome note may be left, and no warning or error may be printed along
                // the way.
                string output = device.Run(AppTests.With(AppTests.Local, "appbar b0", "tap LayoutRoot", "appbar b2", "ok", "back", "appbar m0", "back", "back"));
                Assert.Contains("== TagsPage ==", output);
                Assert.DoesNotContain("Warning", output);
                Assert.DoesNotContain("Error", output);
                Assert.DoesNotContain("[1]", Device.Screen(output));
            }
        }

        [Fact]
        public void PinIconFollowsAndTrashAsksFirstWhileUntrashIsAtOnce()
        {
            using (var device = new Device())
            {
                // Cancel on the trash question keeps the page open, with the pin icon already
                // swapped to the unpin image.
                string output = device.Run(Note("Pin me", "appbar b1", "appbar b3", "cancel"));
                Assert.Contains("[b1 最前面に表示 appbar.unpin.rotated.315.png]", Device.Screen(output));
                Assert.StartsWith("== EditPage ==", Device.Screen(output));
                // Two pin taps restore the pin icon, ok confirms the trash, and picker index 1
                // lists the trashed note. Its b3 reads as restore, and one tap turns it back to
                // deleted with no confirmation step in between.
                output = device.Run(Note("Pinned", "appbar b1", "appbar b1", "appbar b3", "ok", "appbar m1", "select VisibleNotesPicker 1", "back",
                    "select MainListBox 0", "appbar b3"));
                Assert.Contains("[b1 最前面に表示 appbar.pin.rotated.315.png]", output);
                Assert.Contains("[b3 復元 appbar.save.rest.png]", output);
                Assert.Contains("[b3 削除済 appbar.delete.png]", Device.Screen(output));
            }
        }

        [Fact]
        public void BackupAndRestore()
        {
            using (var device = new Device())
            {
                // appbar m2 before any backup prints the no-backup message. After m1 backs up, m2
                // undoes the edit and the title is Original again.
                string output = device.Run(Note("Original", "appbar m2", "appbar m1", "appbar b0", "type ContentEditor Changed", "appbar b0", "appbar m2"));
                Assert.Contains("バックアップが存在していません", output);
                Assert.Contains("PageTitle: Original", Device.Screen(output));
            }
        }

        [Fact]
        public void EmailAndSmsCarryTheNote()
        {
            using (var device = new Device())
            {
                // The e-mail task gets an empty recipient, the first line as its subject and the
                // whole text as its body. The SMS gets the whole text.
                string output = device.Run(Note("Subject\\nBody", "appbar m3", "appbar m4"));
                Assert.Contains("task: e-mail to=, subject=Subject, body=Subject\\nBody", output);
                Assert.Contains("task: sms body=Subject\\nBody", output);
            }
        }

        [Fact]
        public void TurningThePhoneResizesTheTextArea()
        {
            using (var device = new Device())
            {
                // Each orientation has its own scroller height: 310 in landscape and 530 after
                // turning back to portrait.
                string output = device.Run(Note("Turn", "rotate landscape"));
                Assert.Contains("ContentScroller: (height 310)", Device.Screen(output));
                Assert.Contains("ContentScroller: (height 530)", Device.Screen(device.Run(Note("Turn", "rotate landscape", "rotate portrait"))));
            }
        }
    }
}

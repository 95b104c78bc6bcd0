/*
 * Tests of app-wide behaviour, each starting a fresh Device, typing commands into it and checking
 * the printed text, mostly the last screen that Device.Screen cuts out. All tests but the first
 * pass the first-launch prompts by putting Local in front of their commands through With. A later
 * Run on the same device reuses its storage, so it can start on the list without repeating Local.
 */
using System;
using System.IO;
using Xunit;

namespace MetroNote.Tests
{
    /// <summary>App (launch, lifetime, licence) and that each page opens.</summary>
    public class AppTests
    {
        /// <summary>A first launch: the login help, then the login page; stop prompts goes back to the list.</summary>
        internal static readonly string[] Local = { "ok", "appbar m3" };

        /// <summary>
        /// Copies start and then commands into one new array and leaves both inputs unchanged, so
        /// With(Local, "appbar b0") gives ok, appbar m3, appbar b0 in that order.
        /// </summary>
        internal static string[] With(string[] start, params string[] commands)
        {
            var all = new string[start.Length + commands.Length];
            start.CopyTo(all, 0);
            commands.CopyTo(all, start.Length);
            return all;
        }

        [Fact]
        public void FirstLaunchListsTheWelcomeNoteWithItsTwoExampleTags()
        {
            using (var device = new Device())
            {
                // Here back leaves the login page instead of stopping the prompts. Selecting row 0
                // and taking the edit page's first menu item opens the details, where the two tags
                // print on one line, joined by a comma and a space.
                string output = device.Run("ok", "back", "select MainListBox 0", "appbar m0");
                Assert.Contains("== LoginPage ==", output);
                Assert.Contains("[0] （アプリ情報をお読みください）", output);
                Assert.Contains("\nHorror ストーリー, 空っぽのライフボート\n", Device.Screen(output));
            }
        }

        [Fact]
        public void StatusMessagesClearAfterFiveSeconds()
        {
            using (var device = new Device())
            {
                // The two waits add up to five seconds. The whole output must still hold the
                // message printed after appbar b1, but the last screen, printed after the second
                // wait, must have no StatusText line.
                string output = device.Run(With(Local, "appbar b1", "wait 4", "wait 1"));
                Assert.Contains("StatusText: アカウントや追加機能メニューのログイン操作を確認します", output);
                Assert.DoesNotContain("StatusText", Device.Screen(output));
            }
        }

        [Fact]
        public void DeactivationAndClosingSaveDirtyNotes()
        {
            using (var device = new Device())
            {
                // activate-new brings the app back as a new instance, so the typed text can only
                // reach the list through what was stored on deactivation.
                string output = device.Run(With(Local, "appbar b0", "type ContentEditor Kept over deactivation",
                    "deactivate", "activate-new", "back"));
                Assert.Contains("Kept over deactivation", Device.Screen(output));
                // quit ends the app while the note is still open, and the next launch's show must
                // list the changed text as row 0.
                device.Run("select MainListBox 0", "type ContentEditor Kept over closing", "quit");
                Assert.Contains("[0] Kept over closing", Device.Screen(device.Run("show")));
            }
        }

        [Fact]
        public void ActivationWithTheInstanceKeptShowsThePageAgain()
        {
            using (var device = new Device())
            {
                string output = device.Run(With(Local, "appbar b0", "type ContentEditor Still here", "deactivate", "activate", "back"));
                Assert.Contains("Still here", Device.Screen(output));
            }
        }

        [Fact]
        public void EachPageOpensAndGoesBack()
        {
            using (var device = new Device())
            {
                // Info and LoginPage open from the list's menu, with ok dismissing the login help,
                // and DetailPage opens from the edit page's menu. The final two backs must end on
                // the list.
                string output = device.Run(With(Local, "appbar m0", "back", "appbar m2", "ok", "back",
                    "select MainListBox 0", "appbar m0", "back", "back"));
                foreach (string page in new[] { "Info", "LoginPage", "EditPage", "DetailPage" })
                    Assert.Contains("== " + page + " ==", output);
                Assert.StartsWith("== MainPage ==", Device.Screen(output));
            }
        }

        [Fact]
        public void AboutSendsFeedbackToTheAddressShownAndRatesTheApp()
        {
            using (var device = new Device())
            {
                // The address printed beside EmailFeedback must be the one the e-mail task
                // receives, and the rate button must start a store review task.
                string output = device.Run(AppTests.With(Local, "appbar m0", "tap EmailFeedback", "tap RateAppButton"));
                Assert.Contains("EmailFeedback: feedback@metronote.example", output);
                Assert.Contains("task: e-mail to=feedback@metronote.example, subject=Feedback", output);
                Assert.Contains("task: store review", output);
            }
        }

        [Fact]
        public void TheStoreAnswersUnpaidAndTheFreeVersionExtrasStayHidden()
        {
            using (var device = new Device())
            {
                // Only the info page is opened, and neither an ad marker nor the purchase button
                // may appear anywhere in the output.
                string output = device.Run(With(Local, "appbar m0"));
                Assert.DoesNotContain("[ad]", output);
                Assert.DoesNotContain("PurchaseAppButton", output);
            }
        }
    }
}

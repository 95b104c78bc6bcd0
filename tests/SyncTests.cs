/*
 * Login and sync tests that point each Device at a Server, a ScriptedServer or an address with no
 * server, through the Network field that Run reads on every launch. Login takes the place of
 * AppTests.Local on a fresh device. Some tests also use an HttpClient logged in through
 * Server.Auth to change notes on the server between launches. Waits give a sync time to finish
 * before the next command. A launch that starts with login prompts stopped opens on the list.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace MetroNote.Tests
{
    /// <summary>Login and sync against the note server replacement.</summary>
    public class SyncTests
    {
        /// <summary>
        /// ok dismisses the login help, the two fields get the first account, and the three-second
        /// wait lets the login and its sync finish before the Run ends.
        /// </summary>
        private static readonly string[] Login =
            { "ok", "type loginTextBox " + Server.Email, "type passwordTextBox " + Server.Password, "tap loginButton", "wait 3" };

        [Fact]
        public void ALoginStoresTheCredentialsGoesBackAndSyncs()
        {
            using (var server = new Server())
            using (var device = new Device { Network = server.Address })
            {
                // After logging in, the app must return to the list with the sync-finished status
                // on screen.
                string output = device.Run(Login);
                Assert.Contains("StatusText: 同期終了", Device.Screen(output));
                Assert.StartsWith("== MainPage ==", Device.Screen(output));
                // The welcome note's details must report it as synced.
                Assert.Contains("\n同期状態\nSynced\n", Device.Screen(device.Run("select MainListBox 0", "appbar m0")));
            }
        }

        [Fact]
        public void ANewNoteTakesTheServersKeyAndLeavesNoFileUnderItsOldOneAndAChangeUpdatesIt()
        {
            using (var server = new Server())
            using (var device = new Device { Network = server.Address })
            {
                device.Run(AppTests.With(Login, "appbar b0", "type ContentEditor Mine", "back", "wait 1"));
                string first = device.Run("show");
                // Only the first listing of this launch is kept, which ends at the first blank
                // line. Two rows means the uploaded note was not listed again under its old key.
                first = first.Substring(0, first.IndexOf("\n\n"));
                Assert.Equal(2, Regex.Matches(first, @"\[\d\] ").Count);
                // After upload, the note's key must be 32 lowercase hex digits.
                Assert.Matches(@"キー\n[0-9a-f]{32}\n", Device.Screen(device.Run("appbar b2", "type SearchTextBox mine", "wait 1", "select MainListBox 0", "appbar m0")));
                // Editing the note and syncing again must raise its version to 2.
                string output = device.Run("wait 1", "appbar b2", "type SearchTextBox mine", "wait 1", "select MainListBox 0", "appbar b0",
                    "type ContentEditor Mine changed", "back", "wait 1", "select MainListBox 0", "appbar m0");
                Assert.Contains("\nバージョン\n2\n", Device.Screen(output));
            }
        }

        [Fact]
        public void AnEmailWithAPlusAndAPasswordWithAnAmpersandLogInAndSync()
        {
            using (var server = new Server())
            using (var device = new Device { Network = server.Address })
            {
                // The plus sign and the ampersand, equals and plus in the password must reach the
                // server intact for this login and the following sync to succeed.
                device.Run("ok", "type loginTextBox " + Server.PlusEmail, "type passwordTextBox " + Server.AmpersandPassword, "tap loginButton", "wait 3");
                Assert.Contains("\n同期状態\nSynced\n", Device.Screen(device.Run("select MainListBox 0", "appbar m0")));
            }
        }

        [Fact]
        public void AWrongPasswordSaysTheLoginFailedAndStoresNothing()
        {
            using (var server = new Server())
            using (var device = new Device { Network = server.Address })
            {
                // The status line names the account whose login failed.
                string output = device.Run("ok", "type loginTextBox " + Server.Email, "type passwordTextBox wrong", "tap loginButton", "wait 3");
                Assert.Contains("StatusText: Log in failed for " + Server.Email, Device.Screen(output));
                // The stored settings must not even contain the word password.
                Assert.DoesNotContain("password", System.IO.File.ReadAllText(device.SettingsFile));
            }
        }

        [Fact]
        public void RefreshTokenLogsInAgainAndSignOutDropsTheTokenAndPassword()
        {
            using (var server = new Server())
            using (var device = new Device { Network = server.Address })
            {
                // On the login page, m1 must log in again with the kept credentials and sync.
                string output = device.Run(AppTests.With(Login, "appbar m2", "appbar m1", "wait 1"));
                Assert.Contains("StatusText: 同期終了", Device.Screen(output));
                // The second m2 on the login page must drop the token, so the sync started by b1
                // asks for a login, and the settings file must hold no "password" key.
                output = device.Run("wait 1", "appbar m2", "appbar m2", "back", "appbar b1");
                Assert.Contains("StatusText: アカウントや追加機能メニューのログイン操作を確認します", Device.Screen(output));
                Assert.DoesNotContain("\"password\"", System.IO.File.ReadAllText(device.SettingsFile));
            }
        }

        [Fact]
        public void ShortCredentialsAskForTheEmailAndEnterMovesTheFocus()
        {
            using (var device = new Device())
            {
                // No server is set here. A one-letter e-mail must be refused with a message before
                // any request is made.
                string output = device.Run("ok", "type loginTextBox a", "tap loginButton");
                Assert.Contains("メールアドレスよりパスワードをご入力ください。=", Device.Screen(output));
                // Each launch reopens the login page with m2, and Enter must move the focus from
                // the e-mail to the password and from the password to the button.
                Assert.Contains("passwordTextBox: (focused)", Device.Screen(device.Run("appbar m2", "ok", "type loginTextBox me", "key loginTextBox Enter")));
                Assert.Contains("loginButton: (focused)", Device.Screen(device.Run("appbar m2", "ok", "type passwordTextBox pw", "key passwordTextBox Enter")));
                // The register button opens a browser task, and declining to register returns to
                // the list.
                output = device.Run("appbar m2", "ok", "tap registerButton", "tap doNotRegisterButton");
                Assert.Contains("task: browser uri=https://", output);
                Assert.StartsWith("== MainPage ==", Device.Screen(output));
            }
        }

        [Fact]
        public void ClosingDeletesTheTokenSoTheNextLaunchLogsInAgainAndSyncs()
        {
            using (var server = new Server())
            using (var device = new Device { Network = server.Address })
            {
                device.Run(Login);
                // The previous Run ended by closing the app. This launch must sync again without
                // reporting an invalid token.
                string output = device.Run("show", "wait 1");
                Assert.DoesNotContain("無効なトークンが見つかりました", output);
                Assert.Contains("StatusText: 同期終了", Device.Screen(output));
            }
        }

        [Fact]
        public void NotesMadeOnAnotherDeviceArriveAndAnIndexOfManyPagesIsReadWhole()
        {
            // A page length of 1 spreads the server's index over several pages, so the three rows
            // can arrive only if all pages are read.
            using (var server = new Server(pageLength: 1))
            using (var other = new Device { Network = server.Address })
            using (var device = new Device { Network = server.Address })
            {
                // The other phone logs in, then makes a note and syncs it before this device logs
                // in.
                other.Run(Login);
                other.Run("wait 1", "appbar b0", "type ContentEditor From the other phone", "back", "wait 1");
                string output = device.Run(Login);
                Assert.Equal(3, Regex.Matches(Device.Screen(output), @"\[\d\] ").Count);
                Assert.Contains("From the other phone", Device.Screen(output));
            }
        }

        [Fact]
        public void LeavingAnEditedNoteSyncsItAndASecondSyncWhileOneRunsIsRefused()
        {
            using (var server = new Server())
            using (var device = new Device { Network = server.Address })
            {
                // Leaving the edited note starts a sync, and b1 pressed at once must be refused
                // with the in-progress status.
                string output = device.Run(AppTests.With(Login, "appbar b0", "type ContentEditor Edited here", "back", "appbar b1", "wait 1"));
                Assert.Contains("StatusText: 同期が進行中", output);
                // Once the wait is over, the edited note must be synced.
                Assert.Contains("\n同期状態\nSynced\n", Device.Screen(device.Run("appbar b2", "type SearchTextBox edited", "wait 1", "select MainListBox 0", "appbar m0")));
            }
        }

        [Fact]
        public void ANoteChangedOnTheServerIsMergedWithItsTagsAndNotesTheServerNoLongerListsGo()
        {
            using (var server = new Server())
            using (var device = new Device { Network = server.Address })
            using (var http = new HttpClient { BaseAddress = new System.Uri(server.Address) })
            {
                device.Run(Login);
                string auth = server.Auth(http);
                // Takes the first key in the index, which belongs to one of this device's uploaded
                // notes.
                string key = Regex.Match(http.GetStringAsync("api2/index" + auth).Result, "\"key\":\"(\\w+)\"").Groups[1].Value;
                // Replaces that note's content and tags on the server with the remote tag.
                http.PostAsync("api2/data/" + key + auth, new StringContent(
                    "{\"content\":\"Changed on the server\\nyes\",\"tags\":[\"remote\"],\"systemtags\":[],\"modifydate\":1,\"createdate\":1}")).Wait();

                // The opened note must show the server's content, tick remote with one note and
                // leave Horror ストーリー unticked.
                string output = device.Run("wait 1", "appbar b2", "type SearchTextBox remote", "wait 1", "select MainListBox 0", "appbar b2", "ok", "back", "appbar m0");
                Assert.Contains("[0] Changed on the server\\nyes", output);
                Assert.Contains("] [x] | [remote] (disabled) | 1", output);
                Assert.Contains("] [ ] | [Horror ストーリー] (disabled)", output);
                Assert.Contains("\nタグ\nremote\n", Device.Screen(output));

                // Signing out and logging in as the other account must leave the list empty,
                // because the other account's index lists none of these notes.
                output = device.Run("wait 1", "appbar m2", "appbar m2", "type loginTextBox " + Server.OtherEmail, "type passwordTextBox " + Server.Password,
                    "tap loginButton", "wait 3");
                Assert.DoesNotContain("[0]", Device.Screen(output));
            }
        }

        [Fact]
        public void ANoteWithWindowsLineBreaksKeepsOneBreakALineWhenItArrivesAndWhenItIsMerged()
        {
            using (var server = new Server())
            using (var device = new Device { Network = server.Address })
            using (var http = new HttpClient { BaseAddress = new System.Uri(server.Address) })
            {
                device.Run(Login);
                string auth = server.Auth(http);
                // Creates a note on the server with CRLF line breaks and keeps the key from the
                // reply for the later update.
                string key = Regex.Match(http.PostAsync("api2/data" + auth, new StringContent(
                    "{\"content\":\"Shopping\\r\\nmilk\\r\\neggs\",\"modifydate\":1,\"createdate\":1}")).Result.Content.ReadAsStringAsync().Result,
                    "\"key\":\"(\\w+)\"").Groups[1].Value;
                // Each launch searches for milk and opens the first match.
                string[] open = { "wait 1", "appbar b2", "type SearchTextBox milk", "wait 1", "select MainListBox 0" };
                // Each CRLF must become one break, with no blank line between milk and eggs.
                Assert.Contains("\n  milk\n  eggs\n", Device.Screen(device.Run(open)));
                // The server copy gains a line and a later modify date, and the merged note must
                // still show one break per line.
                http.PostAsync("api2/data/" + key + auth, new StringContent(
                    "{\"content\":\"Shopping\\r\\nmilk\\r\\neggs\\r\\nbread\",\"modifydate\":2,\"createdate\":1}")).Wait();
                Assert.Contains("\n  milk\n  eggs\n  bread\n", Device.Screen(device.Run(open)));
            }
        }

        [Fact]
        public void ASyncKeepsANewNoteWhoseUploadFailedAndGetsPastANoteItCannotRead()
        {
            // Login succeeds, uploads fail with 500, and the index lists a single note whose data
            // is not JSON.
            var replies = new System.Collections.Generic.Dictionary<string, (int Status, string Body)>
            {
                ["POST /api/login"] = (200, "token"),
                ["POST /api2/data"] = (500, "server error"),
                ["GET /api2/index"] = (200, "{\"count\":1,\"data\":[{\"key\":\"unreadable\",\"syncnum\":1}]}"),
                ["GET /api2/data/unreadable"] = (200, "not a note"),
            };
            using (var server = new ScriptedServer(replies))
            using (var device = new Device { Network = server.Address })
            {
                // The sync must still end, and the welcome note must stay even though its upload
                // failed.
                string output = device.Run(Login);
                Assert.Contains("StatusText: 同期終了", Device.Screen(output));
                Assert.Contains("[0] （アプリ", Device.Screen(output));
            }
        }

        [Fact]
        public void SyncWithNoTokenSaysToLogInAndWithTheServerDownStillEnds()
        {
            // Port 9 on loopback is used as an address where the test expects no server to answer.
            using (var device = new Device { Network = "http://127.0.0.1:9/" })
            {
                // With no token, sync must ask for a login.
                string output = device.Run(AppTests.With(AppTests.Local, "appbar b1"));
                Assert.Contains("StatusText: アカウントや追加機能メニューのログイン操作を確認します", Device.Screen(output));
                // A login against the unreachable address must fail with the failure status.
                output = device.Run("appbar m2", "type loginTextBox " + Server.Email, "type passwordTextBox secret", "tap loginButton", "wait 1");
                Assert.Contains("Log in failed", Device.Screen(output));
            }
        }

        [Fact]
        public void WithTheServerDownASyncStillComesToItsEndSoALaterOneCanStart()
        {
            using (var server = new Server())
            using (var device = new Device { Network = server.Address })
            {
                device.Run(Login);
                // a token kept from a run that did not close, for a server that is gone now
                System.IO.File.WriteAllText(device.SettingsFile, Regex.Replace(System.IO.File.ReadAllText(device.SettingsFile),
                    "(\"Key\": \"token\",\\s*\"Type\": \"[^\"]*\",\\s*\"Value\": \")", "${1}stale"));
                // Run reads Network at every launch, so the next launch talks to the unreachable
                // address.
                device.Network = "http://127.0.0.1:9/";
                string output = device.Run("appbar b0", "type ContentEditor Not sent", "back", "wait 1", "appbar b1");
                // The earlier sync must have ended, because b1 has to start a new one.
                Assert.Contains("StatusText: 同期開始", Device.Screen(output));
                // The note made while offline must still be unsynced.
                output = device.Run("wait 1", "appbar b2", "type SearchTextBox not sent", "wait 1", "select MainListBox 0", "appbar m0");
                Assert.Contains("\n同期状態\nUnsynced\n", Device.Screen(output));
            }
        }

        [Fact]
        public void TheSyncTimerSyncsEverySyncPeriodUnlessManual()
        {
            using (var server = new Server())
            using (var device = new Device { Network = server.Address })
            {
                // Status lines clear after five seconds, so a status still on the last screen
                // after the long wait means a timer sync ran near its end.
                string output = device.Run(AppTests.With(Login, "wait 10", "wait 1200"));
                Assert.Contains("StatusText: 同期終了", Device.Screen(output));
                // Picker index 4 sets the manual period, and after an hour no sync status may be
                // on screen.
                output = device.Run("wait 10", "appbar m1", "select SyncPeriodPicker 4", "back", "wait 10", "wait 3600");
                Assert.DoesNotContain("StatusText", Device.Screen(output));
            }
        }
    }
}

/*
 * Keeps the account name, password and session token, loads them from the app's isolated storage
 * settings, and gets a new token by posting the credentials to the remote login endpoint.
 * Initialize reads the stored values. It then reports a stored token, starts a login with the
 * stored pair, or reports that nothing is stored. startLogin holds the attempted pair in
 * potentialUsername/potentialPassword until LoginCompleted runs. On success, LoginCompleted stores
 * the pair and the token and then hands control to App.ViewModel.StartNoteIndexRefresh. SignOut
 * drops the password and token, and Clear also drops the username.
 */
using System;
using System.ComponentModel;

using MetroNote;

using System.Net;
using System.Text;

using System.IO.IsolatedStorage;

using System.IO;
using Microsoft.Phone.Controls;

namespace MetroNote
{
    public class CredentialsViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Keys under which the values live in IsolatedStorageSettings. Initialize, saveToken,
        /// LoginCompleted, SignOut and Clear must all use these same strings, or values written in
        /// one session are not found in the next.
        /// </summary>
        public const string SETTING_USERNAME     = "username";
        public const string SETTING_PASSWORD     = "password";
        public const string SETTING_TOKEN        = "token";
        /// <summary>
        /// The token time is stored as DateTime.ToString text and read back in Initialize with
        /// DateTime.Parse.
        /// </summary>
        public const string SETTING_TOKEN_CREATE_DATE  = "token_date";

        private string _username;
        private string _password;

        /// <summary>
        /// The app-wide settings dictionary; writes are flushed by Save, and each method here that
        /// writes calls it.
        /// </summary>
        private IsolatedStorageSettings isoSettings = IsolatedStorageSettings.ApplicationSettings;

        private DateTime tokenCreateTime;

        /// <summary>
        /// Hold the pair of the login in progress. They are copied into Username/Password only when
        /// the server answers without error, so a failed attempt leaves the accepted pair
        /// untouched.
        /// </summary>
        private string potentialUsername;
        private string potentialPassword;

        public string Username
        {
            get
            {
                return this._username;
            }
            set
            {
                // PropertyChanged is raised only on a real change; Initialize, Clear and SignOut
                // write the backing fields directly and raise none.
                if (value != this._username)
                {
                    this._username = value;
                    this.NotifyPropertyChanged("Username");
                }
            }
        }

        public string Password
        {
            get
            {
                return this._password;
            }
            set
            {
                if (value != this._password)
                {
                    this._password = value;
                    this.NotifyPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// An empty string means no session; HasValidToken and the sync code in MainViewModel read
        /// it.
        /// </summary>
        public string token { get; private set; }

        // Constructor
        public CredentialsViewModel()
        {
            // Empty strings rather than null let Found and HasValidToken read Length before
            // Initialize has run.
            this._username      = "";
            this._password      = "";
            token           = "";
            tokenCreateTime = DateTime.Now;
        }

        /// <summary>
        /// Must run once at startup, before anything calls HasValidToken. The token is checked
        /// before the credentials, so a stored token avoids any network login.
        /// </summary>
        internal void Initialize()
        {
            // sets the credentials viewModel
            if (isoSettings.Contains(SETTING_USERNAME))
            {
                this._username = isoSettings[SETTING_USERNAME].ToString();
            }

            if (isoSettings.Contains(SETTING_PASSWORD))
            {
                this._password = isoSettings[SETTING_PASSWORD].ToString();
            }

            if (isoSettings.Contains(SETTING_TOKEN))
            {
                this.token = isoSettings[SETTING_TOKEN].ToString();
            }

            if (isoSettings.Contains(SETTING_TOKEN_CREATE_DATE))
            {
                // Replaces the constructor's DateTime.Now only when a stored date exists.
                this.tokenCreateTime = DateTime.Parse(isoSettings[SETTING_TOKEN_CREATE_DATE].ToString());
            }

            if (this.HasValidToken())
            {
                App.Status.Message = MetroNoteResources.CredentialsValidTokenFound+ " " + App.Credentials.Username;
            }
            else
            {
                if (this.Found())
                {
                    this.StartLoginWithStoredCredentials();
                }
                else
                {
                    App.Status.Message = MetroNoteResources.CredentialsUsernameAndPasswordNotFound;
                }
            }
        }

        /// <summary>
        /// Sets the token, stamps it with the current time, and persists both. Passing "" records
        /// an empty token, which DeleteToken relies on.
        /// </summary>
        private void saveToken(string _token)
        {
            this.token = _token;
            isoSettings[SETTING_TOKEN] = this.token;

            this.tokenCreateTime = DateTime.Now;
            isoSettings[SETTING_TOKEN_CREATE_DATE] = this.tokenCreateTime.ToString();


            isoSettings.Save();
        }

        internal void DeleteToken()
        {
            // Keeps username and password, so Found stays true while HasValidToken becomes false.
            this.saveToken("");
        }

        /// <summary>
        /// Both fields must be non-empty; for example, username "a" with password "" gives false.
        /// </summary>
        internal bool Found()
        {
            if ((this._username.Length > 0) && (this._password.Length > 0))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Any non-empty token counts; tokenCreateTime plays no part in the result.
        /// </summary>
        internal bool HasValidToken()
        {
            if (this.token.Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each call creates its own WebClient subscribed to LoginCompleted. The body
        /// "email=...&amp;password=..." is percent-escaped, UTF-8 encoded, then Base64 encoded
        /// before sending.
        /// </summary>
        internal void startLogin(string tUsername, string tPassword)
        {
            App.Status.Message = "Logging in " + App.Credentials.Username;
            this.potentialUsername = tUsername;
            this.potentialPassword = tPassword;

            WebClient client = new WebClient();
            client.Headers["User-Agent"] = App.Settings.UserAgent;
            client.UploadStringCompleted += LoginCompleted;
            Uri uri = new Uri("https://simple-note.appspot.com/api/login");
            // For example, username "a b" and password "p&q" give "email=a%20b&password=p%26q"
            // before the Base64 step.
            string postObj = "email=" + Uri.EscapeDataString(this.potentialUsername) + "&password=" + Uri.EscapeDataString(this.potentialPassword);
            byte[] byteUploadObj = Encoding.UTF8.GetBytes(postObj);
            string base64EncodedPostObj = System.Convert.ToBase64String(byteUploadObj);

            // Without an explicit method, UploadStringAsync sends a POST.
            client.UploadStringAsync(uri, base64EncodedPostObj);

        }

        /// <summary>
        /// The response body is taken as the token. Credentials go through the setters so bound
        /// views update, then to settings, then saveToken runs. The index refresh comes last
        /// because StartNoteIndexRefresh checks HasValidToken and puts the token into its request
        /// URLs.
        /// </summary>
        private void LoginCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {

                App.Status.Message = "Logged in " + this.potentialUsername;
                this.token = e.Result;

                this.Username = this.potentialUsername;
                this.Password = this.potentialPassword;

                isoSettings[SETTING_USERNAME] = this.potentialUsername;
                isoSettings[SETTING_PASSWORD] = this.potentialPassword;

                isoSettings.Save();

                this.saveToken(this.token);

                App.ViewModel.StartNoteIndexRefresh();
            }
            else
            {
                // On failure the previous token and credentials stay as they were.
                App.Status.Message = "Log in failed for " + this.potentialUsername;
            }

        }

        public void StartLoginWithStoredCredentials()
        {
            this.startLogin(this._username, this._password);
        }

        /// <summary>
        /// Sends the same Base64 body through HttpWebRequest callbacks. On success it sets the
        /// token and credentials and saves the token. Unlike LoginCompleted, it neither writes the
        /// pair to settings nor starts a refresh. WebExceptions are only written to the console.
        /// </summary>
        public void startLoginOldWay(string potentialUsername, string potentialPassword)
        {
            App.Status.Message = "Logging in " + App.Credentials.Username;
            string simpleUrl = "https://simple-note.appspot.com/";
            // POST https://simple-note.appspot.com/api/login
            try
            {
                // Create the web request object
                HttpWebRequest request = WebRequest.Create(simpleUrl + "api/login") as HttpWebRequest;
                request.UserAgent = "GingerNote/0.1";
                request.Method = "POST";
                request.ContentType = "text/plain";

                // The body must be written, and the stream closed by disposing the StreamWriter,
                // before BeginGetResponse is called inside this callback.
                request.BeginGetRequestStream(delegate(IAsyncResult ar)
                {
                    // Write your post data to a stream
                    Stream stream = request.EndGetRequestStream(ar);
                    using (StreamWriter postStream = new StreamWriter(stream))
                    {
                        string postObj = "email=" + Uri.EscapeDataString(potentialUsername) + "&password=" + Uri.EscapeDataString(potentialPassword);
                        byte[] byteUploadObj = Encoding.UTF8.GetBytes(postObj);
                        string base64EncodedPostObj = System.Convert.ToBase64String(byteUploadObj);

                        postStream.Write(base64EncodedPostObj);
                    }

                    request.BeginGetResponse(delegate(IAsyncResult a)
                        {
                            try
                            {
                                HttpWebResponse response = request.EndGetResponse(a) as HttpWebResponse;
                                Stream responseStream = response.GetResponseStream();
                                using (StreamReader streamReader = new StreamReader(responseStream))
                                {
                                    this.token = streamReader.ReadToEnd();

                                    this.Username = potentialUsername;
                                    this.Password = potentialPassword;

                                    this.saveToken(this.token);
                                    App.Status.Message = "Logged in " + App.Credentials.Username;
                                }
                            }
                            catch (WebException e) { System.Console.WriteLine(e.ToString()); }
                        }, 
                        null);
                }, null);
            }
            catch (WebException e) { System.Console.WriteLine(e.ToString()); }

        }


        #region handling NotifyPropertyChanged event

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Copying the event to a local means the null check and the call see the same delegate,
        /// even if a handler unsubscribes in between.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion





        /// <summary>
        /// SignOut runs first, so the password, token and date are removed and saved before the
        /// username goes too.
        /// </summary>
        internal void Clear()
        {
            this.SignOut();
            this._username = "";
            isoSettings.Remove(SETTING_USERNAME);
            isoSettings.Save();

        }


        /// <summary>
        /// The username stays in memory and settings, so a later login can reuse it.
        /// tokenCreateTime becomes DateTime.MinValue.
        /// </summary>
        internal void SignOut()
        {
            this.token = "";
            this._password = "";
            this.tokenCreateTime = DateTime.MinValue;

            isoSettings.Remove(SETTING_PASSWORD);
            isoSettings.Remove(SETTING_TOKEN);
            isoSettings.Remove(SETTING_TOKEN_CREATE_DATE);
            isoSettings.Save();

        }
    }
}

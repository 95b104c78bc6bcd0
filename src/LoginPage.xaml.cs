/*
 * Sign-in page bound to the shared credentials model. A login attempt starts the credentials login
 * together with a timer whose ticks go back to the previous page once a valid token exists, and
 * unloading the page stops the timer. The menu offers help, a token refresh from stored
 * credentials, sign-out and turning off login prompts, and the first visit shows the help
 * automatically.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace MetroNote
{
	public partial class LoginPage : PhoneApplicationPage
	{
		private DispatcherTimer timer;

		public LoginPage ()
		{
			InitializeComponent ();
			BuildApplicationBar ();
			LayoutRoot.DataContext = App.Credentials;
			App.BindStatus (StatusText);
			Loaded += new RoutedEventHandler (LoginPage_Loaded);

			// poll for a token after a login was started
			timer = new DispatcherTimer ();
			// The timer is only created here; considerLogin starts it and LoginPage_Unloaded stops
			// it.
			timer.Interval = new TimeSpan (0, 0, 3);
			timer.Tick += new EventHandler (timer_Tick);
		}

		private void BuildApplicationBar ()
		{
			ApplicationBar = new ApplicationBar ();
			App.AddApplicationBarMenuItem (ApplicationBar, MetroNoteResources.LoginMenuHelp, new EventHandler (Help_Click));
			App.AddApplicationBarMenuItem (ApplicationBar, MetroNoteResources.LoginMenuRefreshToken, new EventHandler (RefreshToken_Click));
			App.AddApplicationBarMenuItem (ApplicationBar, MetroNoteResources.LoginMenuSignOut, new EventHandler (SignOut_Click));
			App.AddApplicationBarMenuItem (ApplicationBar, MetroNoteResources.LoginMenuStopLoginPrompts, new EventHandler (SkipLogin_Click));
		}

		private void registerButton_Click (object sender, RoutedEventArgs e)
		{
			WebBrowserTask browserTask = new WebBrowserTask ();
			browserTask.Uri = new Uri ("https://simple-note.appspot.com/create/");
			browserTask.Show ();
		}

		private void doNotRegisterButton_Click (object sender, RoutedEventArgs e)
		{
			NavigationService.GoBack ();
		}

		private void LoginPage_Loaded (object sender, RoutedEventArgs e)
		{
			if (App.Settings.ShowAccountHelp) {
				Help_Click (sender, e);
				// Cleared after showing, so help opens automatically only once.
				App.Settings.ShowAccountHelp = false;
			}
		}

		private void loginButton_Click (object sender, RoutedEventArgs e)
		{
			considerLogin ();
		}

		private void considerLogin ()
		{
			// Both fields need at least two characters; for example, a one-character password
			// shows the enter-email message and starts neither the timer nor the login.
			if (passwordTextBox.Password.Length > 1 && loginTextBox.Text.Length > 1) {
				timer.Start ();
				App.Credentials.startLogin (loginTextBox.Text, passwordTextBox.Password);
				return;
			}
			App.Status.Message = MetroNoteResources.LoginEnterEmail;
		}

		private void timer_Tick (object sender, EventArgs e)
		{
			// Once a token is valid, GoBack leaves the page, and its Unloaded handler then stops
			// the timer.
			if (App.Credentials.HasValidToken ())
				NavigationService.GoBack ();
		}

		private void SignOut_Click (object sender, EventArgs e)
		{
			App.Credentials.SignOut ();
		}

		private void SkipLogin_Click (object sender, EventArgs e)
		{
			App.Settings.SkipLogin = true;
			NavigationService.GoBack ();
		}

		private void Help_Click (object sender, EventArgs e)
		{
			MessageBox.Show (MetroNoteResources.LoginHelpContent, MetroNoteResources.LoginHelpTitle, MessageBoxButton.OK);
		}

		private void RefreshToken_Click (object sender, EventArgs e)
		{
			App.Credentials.StartLoginWithStoredCredentials ();
		}

		private void LoginPage_Unloaded (object sender, RoutedEventArgs e)
		{
			timer.Stop ();
		}

		private void ApplicationBarMenuItem_Click (object sender, EventArgs e)
		{
		}

		private void loginTextBox_KeyDown (object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter) {
				// Enter in the email box moves to the password box when that is empty, otherwise
				// to the login button; Enter only moves focus and never starts the login itself.
				if (passwordTextBox.Password.Length == 0) {
					passwordTextBox.Focus ();
					return;
				}
				loginButton.Focus ();
			}
		}

		private void passwordTextBox_KeyDown (object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
				loginButton.Focus ();
		}
	}
}

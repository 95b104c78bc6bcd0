/*
 * Application object that links the phone frame and lifetime events to shared static view models.
 * Launch, and a return after the instance was not preserved, run Initialize, which creates the
 * settings, status and credentials models once and loads notes into the lazily created main view
 * model. Launch can also start a note-index refresh when a valid token exists and sync on start is
 * on. Deactivation and closing save dirty notes, and closing also deletes the token. Pages use the
 * static helpers to bind their status text and to build application bar items.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;

namespace MetroNote
{
	public partial class App : Application
	{
		/// <summary>
		/// Backing field for ViewModel, created on first access so any page or lifetime handler can
		/// reach it in any order.
		/// </summary>
		private static MainViewModel viewModel;
		private static RichTextBuilder richTextBuilder;
		private bool phoneApplicationInitialized;

		/// <summary>
		/// Set only by Initialize, so it stays null until launch or a non-preserved activation has
		/// run.
		/// </summary>
		public static CredentialsViewModel Credentials { get; private set; }

		public static StatusViewModel Status { get; private set; }

		public static SettingsViewModel Settings { get; private set; }

		public static MainViewModel ViewModel
		{
			get
			{
				if (viewModel == null)
					viewModel = new MainViewModel ();
				return viewModel;
			}
		}

		public static RichTextBuilder RichBuilder
		{
			get
			{
				if (richTextBuilder == null)
					richTextBuilder = new RichTextBuilder ();
				return richTextBuilder;
			}
		}

		public PhoneApplicationFrame RootFrame { get; private set; }

		public App ()
		{
			UnhandledException += new EventHandler<ApplicationUnhandledExceptionEventArgs> (Application_UnhandledException);

			InitializeComponent ();
			InitializePhoneApplication ();

			if (System.Diagnostics.Debugger.IsAttached) {
				Application.Current.Host.Settings.EnableFrameRateCounter = true;
				PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
			}
		}

		public static bool IsFreeVersion ()
		{
			return false;
		}

		public static bool IsTrial { get; private set; }

		/// <summary>
		/// Called on both launch and activation, so IsTrial is read again each time the app comes
		/// to the foreground.
		/// </summary>
		private void DetermineIsTrail ()
		{
			LicenseInformation license = new LicenseInformation ();
			IsTrial = license.IsTrial ();
		}

		/// <summary>
		/// The Status object present at this moment is captured as the binding source, so
		/// Initialize must have created it before a page calls this.
		/// </summary>
		public static void BindStatus (FrameworkElement control)
		{
			Binding binding = new Binding ();
			binding.Source = Status;
			binding.Path = new PropertyPath ("Message");
			control.SetBinding (TextBlock.TextProperty, binding);
		}

		internal static void AddApplicationBarButton (IApplicationBar bar, string icon, string text, EventHandler clickHandler)
		{
			// Buttons appear in the order they are added, and EditPage reads them back by index 0
			// to 3.
			ApplicationBarIconButton button = new ApplicationBarIconButton (new Uri (icon, UriKind.Relative));
			button.Text = text;
			button.Click += clickHandler;
			bar.Buttons.Add (button);
		}

		internal static void AddApplicationBarMenuItem (IApplicationBar ApplicationBar, string text, EventHandler clickHandler)
		{
			ApplicationBarMenuItem menuItem = new ApplicationBarMenuItem (text);
			menuItem.Click += clickHandler;
			ApplicationBar.MenuItems.Add (menuItem);
		}

		private void Application_Launching (object sender, LaunchingEventArgs e)
		{
			DetermineIsTrail ();
			Initialize ();
			if (Credentials.HasValidToken () && Settings.SyncOnStart)
				ViewModel.StartNoteIndexRefresh ();
		}

		private void Application_Activated (object sender, ActivatedEventArgs e)
		{
			DetermineIsTrail ();
			// A preserved instance still holds its static models in memory, so only a
			// non-preserved return needs Initialize to rebuild them.
			if (!e.IsApplicationInstancePreserved)
				Initialize ();
		}

		/// <summary>
		/// Each model is created only while null, so a repeated call keeps existing instances, but
		/// Credentials.Initialize runs on every call and notes load only while IsDataLoaded is
		/// false.
		/// </summary>
		private void Initialize ()
		{
			if (Settings == null)
				Settings = new SettingsViewModel ();
			if (Status == null)
				Status = new StatusViewModel ();
			if (Credentials == null)
				Credentials = new CredentialsViewModel ();

			Credentials.Initialize ();

			if (!ViewModel.IsDataLoaded)
				ViewModel.LoadNotes ();
		}

		private void Application_Deactivated (object sender, DeactivatedEventArgs e)
		{
			ViewModel.SaveDirtyNotes ();
		}

		private void Application_Closing (object sender, ClosingEventArgs e)
		{
			ViewModel.SaveDirtyNotes ();
			// Runs after saving and only on closing, never on deactivation.
			Credentials.DeleteToken ();
		}

		private void RootFrame_NavigationFailed (object sender, NavigationFailedEventArgs e)
		{
			if (System.Diagnostics.Debugger.IsAttached)
				System.Diagnostics.Debugger.Break ();
		}

		private void Application_UnhandledException (object sender, ApplicationUnhandledExceptionEventArgs e)
		{
			if (System.Diagnostics.Debugger.IsAttached)
				System.Diagnostics.Debugger.Break ();
		}

		private void InitializePhoneApplication ()
		{
			if (phoneApplicationInitialized)
				return;

			RootFrame = new PhoneApplicationFrame ();
			RootFrame.Navigated += new NavigatedEventHandler (CompleteInitializePhoneApplication);
			RootFrame.NavigationFailed += new NavigationFailedEventHandler (RootFrame_NavigationFailed);

			phoneApplicationInitialized = true;
		}

		private void CompleteInitializePhoneApplication (object sender, NavigationEventArgs e)
		{
			// The frame becomes the root visual after its first navigation, and the handler then
			// removes itself so later navigations skip this step.
			if (RootVisual != RootFrame)
				RootVisual = RootFrame;

			RootFrame.Navigated -= new NavigatedEventHandler (CompleteInitializePhoneApplication);
		}
	}
}

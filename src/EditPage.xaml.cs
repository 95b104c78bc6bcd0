/*
 * Shows one note either as read-only rich text built by the shared RichTextBuilder or as a bound
 * plain-text editor, moving between View, EditScroll (editor shown but not focused) and Edit
 * (editor focused). The note comes from the Key query value, or is newly created when the key is
 * absent or its note is missing, and becomes the DataContext so the title and editor text bind to
 * it. Handlers address application bar buttons by index 0 to 3, matching the order
 * BuildApplicationBar adds them. Leaving the page expunges, trashes or saves the note depending on
 * its content and backup.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace MetroNote
{
	public partial class EditPage : PhoneApplicationPage
	{
		private Note note;
		private PageState state;
		/// <summary>
		/// Editor text last rendered into the viewer; null forces the next NavigateToNote to
		/// rebuild the rich text.
		/// </summary>
		private string previousContent;

		public EditPage ()
		{
			InitializeComponent ();
			BuildApplicationBar ();
			Loaded += new RoutedEventHandler (EditPage_Loaded);
			App.BindStatus (StatusText);
			// Rendering waits for the viewer to load, after OnNavigatedTo has set the DataContext
			// that fills ContentEditor.Text.
			ContentViewer.Loaded += new RoutedEventHandler (ContentViewer_Loaded);
		}

		private void ContentViewer_Loaded (object sender, RoutedEventArgs e)
		{
			NavigateToNote ();
		}

		/// <summary>
		/// Order matters: index 0 is edit/view, 1 pin, 2 tags and 3 trash, and other handlers use
		/// those indices directly.
		/// </summary>
		private void BuildApplicationBar ()
		{
			ApplicationBar = new ApplicationBar ();
			App.AddApplicationBarButton (ApplicationBar, "/Images/appbar.edit.png", MetroNoteResources.EditMenuEdit, new EventHandler (EditOrView_Click));
			App.AddApplicationBarButton (ApplicationBar, "/Images/appbar.pin.rotated.315.png", MetroNoteResources.EditMenuPin, new EventHandler (Pin_Click));
			App.AddApplicationBarButton (ApplicationBar, "/Images/appbar.tag.label.png", MetroNoteResources.EditMenuTags, new EventHandler (Tags_Click));
			App.AddApplicationBarButton (ApplicationBar, "/Images/appbar.delete.png", MetroNoteResources.EditMenuTrash, new EventHandler (Trash_Click));
			App.AddApplicationBarMenuItem (ApplicationBar, MetroNoteResources.EditMenuDetails, new EventHandler (Details_Click));
			App.AddApplicationBarMenuItem (ApplicationBar, MetroNoteResources.EditMenuBackup, new EventHandler (Backup_Click));
			App.AddApplicationBarMenuItem (ApplicationBar, MetroNoteResources.EditMenuRestore, new EventHandler (Revert_Click));
			App.AddApplicationBarMenuItem (ApplicationBar, MetroNoteResources.EditMenuEmail, new EventHandler (Email_Click));
			App.AddApplicationBarMenuItem (ApplicationBar, MetroNoteResources.EditMenuSMS, new EventHandler (SMS_Click));
		}

		private void NavigateToNote ()
		{
			// rebuild the rich text view only when the content has changed
			if (previousContent == null || !previousContent.Equals (ContentEditor.Text)) {
				App.RichBuilder.build (ContentEditor.Text, ContentViewer.Blocks);
				previousContent = ContentEditor.Text;
			}
		}

		protected override void OnNavigatedTo (NavigationEventArgs e)
		{
			base.OnNavigatedTo (e);
			state = PageState.View;

			// With no Key a blank note is created, so opening the page without a key starts a new
			// note.
			string key = "";
			if (note != null)
				key = note.Key;
			else if (!NavigationContext.QueryString.TryGetValue ("Key", out key))
				key = App.ViewModel.CreateNote ();

			note = App.ViewModel.GetNote (key);
			// A key whose note no longer exists falls back to a fresh note plus a status warning,
			// so the page has a note to bind provided GetNote finds the new one.
			if (note == null) {
				App.Status.Message = "Warning: Creating new note because old one is missing";
				key = App.ViewModel.CreateNote ();
				note = App.ViewModel.GetNote (key);
			}

			MarkNoteRead (note);
			DataContext = note;
			ContentViewer.FontSize = ContentEditor.FontSize = App.Settings.FontSize;
			ContentViewer.Background = new SolidColorBrush (App.Settings.ViewerBackgroundColor ? Colors.White : Colors.Black);
			SetPinButtonIcon ();
			SetTrashIcon ();
		}

		private void MarkNoteRead (Note note)
		{
			note.Unread = false;
		}

		private void EditPage_Loaded (object sender, RoutedEventArgs e)
		{
			// An empty note opens straight in the focused editor; otherwise a false
			// ViewerOrEditorFirst setting also switches to the editor.
			if (note != null && note.Content == "") {
				EditOrView_Click (sender, e);
				ContentEditor.Focus ();
				return;
			}

			if (!App.Settings.ViewerOrEditorFirst)
				EditOrView_Click (sender, e);
		}

		private void EditOrView_Click (object sender, EventArgs e)
		{
			// From View this only reveals the editor in EditScroll; from EditScroll or Edit it
			// ends editing and returns to the rendered viewer.
			IApplicationBarIconButton button = ApplicationBar.Buttons [0] as IApplicationBarIconButton;

			if (state == PageState.View) {
				state = PageState.EditScroll;
				button.IconUri = new Uri ("/Images/appbar.check.rest.png", UriKind.Relative);
				button.Text = MetroNoteResources.EditMenuView;
				ContentEditor.Visibility = Visibility.Visible;
				ContentViewer.Visibility = Visibility.Collapsed;
				return;
			}

			EndEdit ();
			// Moving focus to the invisible zero-size button takes it off the editor, which
			// dismisses the on-screen keyboard.
			HiddenButton.Focus ();
			state = PageState.View;
			button.IconUri = new Uri ("/Images/appbar.edit.png", UriKind.Relative);
			button.Text = MetroNoteResources.EditMenuEdit;
			// Rebuilds the rich text only if the edited text differs from previousContent.
			NavigateToNote ();
			ContentViewer.Visibility = Visibility.Visible;
			ContentEditor.Visibility = Visibility.Collapsed;
		}

		private void ContentEditor_GotFocus (object sender, RoutedEventArgs e)
		{
			// While typing, button 0 reads Done and pin, tags and trash are disabled; EndEdit
			// re-enables them.
			state = PageState.Edit;
			IApplicationBarIconButton button = ApplicationBar.Buttons [0] as IApplicationBarIconButton;
			button.IconUri = new Uri ("/Images/appbar.check.rest.png", UriKind.Relative);
			button.Text = MetroNoteResources.EditMenuDone;
			(ApplicationBar.Buttons [1] as IApplicationBarIconButton).IsEnabled = false;
			(ApplicationBar.Buttons [2] as IApplicationBarIconButton).IsEnabled = false;
			(ApplicationBar.Buttons [3] as IApplicationBarIconButton).IsEnabled = false;
		}

		private void ContentViewer_DoubleTap (object sender, System.Windows.Input.GestureEventArgs e)
		{
			EditOrView_Click (sender, e);
		}

		private void LayoutRoot_Tap (object sender, System.Windows.Input.GestureEventArgs e)
		{
			// A tap elsewhere on the page ends typing but keeps the editor visible;
			// ContentEditor_Tap marks taps inside the editor handled so they never bubble up to
			// here.
			if (state == PageState.Edit)
				EndEdit ();
		}

		private void EndEdit ()
		{
			// Leaves the editor visible but unfocused; focus itself is not moved here.
			state = PageState.EditScroll;
			IApplicationBarIconButton button = ApplicationBar.Buttons [0] as IApplicationBarIconButton;
			button.IconUri = new Uri ("/Images/appbar.check.rest.png", UriKind.Relative);
			button.Text = MetroNoteResources.EditMenuView;
			(ApplicationBar.Buttons [1] as IApplicationBarIconButton).IsEnabled = true;
			(ApplicationBar.Buttons [2] as IApplicationBarIconButton).IsEnabled = true;
			(ApplicationBar.Buttons [3] as IApplicationBarIconButton).IsEnabled = true;
		}

		private void ContentViewer_Tap (object sender, System.Windows.Input.GestureEventArgs e)
		{
		}

		private void ContentEditor_Tap (object sender, System.Windows.Input.GestureEventArgs e)
		{
			if (state == PageState.Edit)
				e.Handled = true;
		}

		private void SetPinButtonIcon ()
		{
			// Fetched before the null check; with no note the icon stays as it was.
			IApplicationBarIconButton button = ApplicationBar.Buttons [1] as IApplicationBarIconButton;
			if (note == null)
				return;

			if (note.Pinned) {
				button.IconUri = new Uri ("/Images/appbar.unpin.rotated.315.png", UriKind.Relative);
				return;
			}
			button.IconUri = new Uri ("/Images/appbar.pin.rotated.315.png", UriKind.Relative);
		}

		private void SetTrashIcon ()
		{
			IApplicationBarIconButton button = ApplicationBar.Buttons [3] as IApplicationBarIconButton;
			if (note == null)
				return;

			if (note.Deleted) {
				button.IconUri = new Uri ("/Images/appbar.save.rest.png", UriKind.Relative);
				button.Text = MetroNoteResources.EditMenuUntrash;
				return;
			}
			button.IconUri = new Uri ("/Images/appbar.delete.png", UriKind.Relative);
			button.Text = MetroNoteResources.EditMenuTrash;
		}

		protected override void OnNavigatedFrom (NavigationEventArgs e)
		{
			base.OnNavigatedFrom (e);

			if (note == null) {
				App.Status.Message = "Error: null note in editpage onNavigatedFrom";
				return;
			}

			// Empty text with an empty backup removes the note entirely, empty text with a backup
			// only marks it deleted, and otherwise a dirty note is saved and, with automatic sync
			// on, a refresh starts. For example, clearing a note that was backed up leaves it in
			// the trash instead of expunging it. An empty note going on to its tags or details stays
			// as it is until the page is left by going back.
			if (note.Content == "" && e.NavigationMode != NavigationMode.Back)
				return;
			if (note.Content == "" && string.IsNullOrEmpty (note.BackupContent)) {
				App.ViewModel.ExpungeNote (note);
			} else if (note.Content == "") {
				note.Deleted = true;
			} else if (note.Dirty) {
				Console.WriteLine ("edit page: note is dirty");
				App.ViewModel.SaveNote (note);
				if (App.Settings.AutomaticSync)
					App.ViewModel.StartNoteIndexRefresh ();
			}
			// Going back leaves the note; going on to its tags or details keeps it for OnNavigatedTo.
			if (e.NavigationMode == NavigationMode.Back)
				note = null;
		}

		private void Details_Click (object sender, EventArgs e)
		{
			NavigationService.Navigate (new Uri ("/DetailPage.xaml?Key=" + note.Key, UriKind.Relative));
		}

		private void Backup_Click (object sender, EventArgs e)
		{
			App.ViewModel.BackupNote (note);
		}

		private void Revert_Click (object sender, EventArgs e)
		{
			App.ViewModel.RestoreNote (note);
			// Reset so the restored content is re-rendered even if it matches the text last shown;
			// in an edit state the viewer is rebuilt on the next switch to View.
			previousContent = null;
			if (state == PageState.View)
				NavigateToNote ();
		}

		private void Email_Click (object sender, EventArgs e)
		{
			EmailComposeTask emailTask = new EmailComposeTask ();
			emailTask.Subject = note.Title;
			emailTask.Body = note.Content;
			emailTask.Show ();
		}

		private void SMS_Click (object sender, EventArgs e)
		{
			SmsComposeTask smsTask = new SmsComposeTask ();
			smsTask.Body = note.Content;
			smsTask.Show ();
		}

		private void Pin_Click (object sender, EventArgs e)
		{
			App.ViewModel.PinNote (note);
			SetPinButtonIcon ();
		}

		private void Trash_Click (object sender, EventArgs e)
		{
			// Trashing asks for confirmation and leaves the page; untrashing happens at once,
			// stays on the page and only updates the button.
			if (!note.Deleted) {
				MessageBoxResult result = MessageBox.Show (MetroNoteResources.EditDeletePrompt, MetroNoteResources.AppPleaseConfirm, MessageBoxButton.OKCancel);
				if (result == MessageBoxResult.OK) {
					App.ViewModel.TrashNote (note);
					NavigationService.GoBack ();
					return;
				}
			} else {
				App.ViewModel.UntrashNote (note);
				SetTrashIcon ();
			}
		}

		private void Tags_Click (object sender, EventArgs e)
		{
			// Tags are re-sorted only when their descriptions changed since the last sort, before
			// the tags page opens for this note.
			if (App.ViewModel.TagDescriptionChanged) {
				App.ViewModel.SortTags ();
				App.ViewModel.TagDescriptionChanged = false;
			}
			NavigationService.Navigate (new Uri ("/TagsPage.xaml?Key=" + note.Key, UriKind.Relative));
		}

		private void PhoneApplicationPage_OrientationChanged (object sender, OrientationChangedEventArgs e)
		{
			// Landscape has less vertical room, so the scroller shrinks from 530 to 310 and grows
			// back to 530 in portrait.
			if ((e.Orientation & PageOrientation.Landscape) == PageOrientation.Landscape) {
				ContentScroller.Height = 310d;
				return;
			}
			if ((e.Orientation & PageOrientation.Portrait) == PageOrientation.Portrait)
				ContentScroller.Height = 530d;
		}

		private enum PageState
		{
			View = 0,
			EditScroll = 1,
			Edit = 2,
		}
	}
}

/*
 * Lets the user switch tags on or off for one note, and create, rename and delete tags inline in a
 * list. The note key arrives in the navigation query. OnNavigatedTo activates that note's tags in
 * the shared view model, and OnNavigatedFrom deactivates them, saves dirty notes and ends any open
 * edit. Only one tag is edited at a time, tracked by editingTag along with its original and
 * current text. ClearEditingTag closes the edit and deletes the tag if its text ended up empty.
 * Text boxes get focus through a short DispatcherTimer rather than directly.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Input;
using System.Windows.Media;

namespace MetroNote
{
    public partial class TagsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set while the page shows a note that was found; null otherwise.
        /// </summary>
        private Note note;
        private Tag editingTag;
        /// <summary>
        /// Set and cleared by the context menu events. Tag_Tap ignores taps while it is true.
        /// </summary>
        private bool isContextMenuOpen;
        private TextBox focusTextBox;
        private System.Windows.Threading.DispatcherTimer focusTimer;
        /// <summary>
        /// Text of the tag being edited, as of the last key release. If it is empty when the edit
        /// closes, ClearEditingTag deletes the tag.
        /// </summary>
        private string currentEditingText;
        /// <summary>
        /// The description when editing began. It is restored when the user keeps a tag they
        /// emptied.
        /// </summary>
        private string originalEditingText;
        
        public TagsPage()
        {
            InitializeComponent();
            BuildApplicationBar();

            this.Loaded += new RoutedEventHandler(TagsPage_Loaded);

            this.TagsListBox.DataContext = App.ViewModel;

            App.BindStatus(this.StatusText);
        }

        private void BuildApplicationBar()
        {
            this.ApplicationBar = new ApplicationBar();
            App.AddApplicationBarButton(this.ApplicationBar, "/Images/appbar.new.rest.png", MetroNoteResources.TagsMenuCreate, Create_Click);
            App.AddApplicationBarMenuItem(this.ApplicationBar, MetroNoteResources.TagsMenuHelp, Help_Click);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            string key = "";
            // Without a Key value in the query, the page keeps no note and activates no tags.
            if (NavigationContext.QueryString.TryGetValue("Key", out key))
            {
                this.note = App.ViewModel.GetNote(key);
                if (note != null)
                {
                    App.ViewModel.ActivateTags(note);
                    this.PageTitle.DataContext = note;
                }
                else
                {
                    App.Status.Message = "Error: could not find note " + key;
                }
            }
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // This also runs when note is null, which happens when the key was missing or not
            // found.
            App.ViewModel.DeactivateTags(note);
            this.note = null;
            App.ViewModel.SaveDirtyNotes();

            // The edit closes after SaveDirtyNotes, so a tag emptied during the edit is deleted
            // after the save.
            ClearEditingTag();
        }

        private void TagsPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.Settings.ShowTagsHelp)
            {
                Help_Click(sender, e);
                // The flag is cleared after the help is shown, so the help appears automatically
                // only once.
                App.Settings.ShowTagsHelp = false;
            }
        }

        #region button event handlers
        private void Create_Click(object sender, EventArgs e)
        {
            // Any open edit is closed first, which may delete a tag that was emptied during that
            // edit.
            ClearEditingTag();

            Tag tag = Tag.GetNewTag(note);
            tag.Editing = true;
            editingTag = tag;
            // Both texts start empty, so closing the edit without typing deletes the new tag.
            currentEditingText = "";
            originalEditingText = "";

            // force TextBox to render now, so that we can give it focus later
            this.TagsListBox.UpdateLayout();

            // scroll new tag into view
            this.Dispatcher.BeginInvoke(delegate() {
                this.TagsListBox.ScrollIntoView(this.TagsListBox.Items.Last());
            });

            // Focus goes to the first TextBox that FindTextBox returns, and only if one exists.
            DependencyObject dp = FindTextBox(TagsListBox);
            if (dp != null && dp is TextBox)
            {
                StartFocusTimer((TextBox)dp);
            }
        }

        /// <summary>
        /// Depth-first search that visits children from last to first and returns the first TextBox
        /// it reaches, or null when there is none.
        /// </summary>
        private DependencyObject FindTextBox(DependencyObject control)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(control);
            if (childCount == 0)
            {
                return null;
            }

            DependencyObject dpFound = null;
            for (int i = childCount - 1; i >= 0 && dpFound == null; i--)
            {
                DependencyObject dpChild = VisualTreeHelper.GetChild(control, i);

                if (dpChild is TextBox)
                {
                    dpFound = dpChild;
                }
                else if (dpChild != null && dpFound == null)
                {
                    dpFound = FindTextBox(dpChild);
                }
            }

            return dpFound;
        }
        #endregion

        #region tag tap event handlers
        private void Tag_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (isContextMenuOpen)
            {
                return;
            }

            // A tap while editing only ends the edit. It does not toggle the tapped tag.
            if (editingTag != null)
            {
                // clear editing tag if user taps another tag
                ClearEditingTag();
                return;
            }
            else
            {
                // The tag comes from the tapped element's DataContext. Elements not bound to a Tag
                // are ignored.
                Tag tag = (sender as FrameworkElement).DataContext as Tag;
                if (tag != null)
                {
                    if (tag.Active)
                    {
                        // turn off tag
                        tag.Active = false;
                    }
                    else
                    {
                        // turn on tag
                        tag.Active = true;
                    }
                }
            }
        }

        private void ContextMenuEdit_Click(object sender, RoutedEventArgs e)
        {
            ClearEditingTag();

            Tag tag = (sender as FrameworkElement).DataContext as Tag;
            if (tag != null)
            {
                tag.Editing = true;
                editingTag = tag;
                originalEditingText = tag.Description;
                currentEditingText = tag.Description;
            }
        }

        private void ContextMenuDelete_Click(object sender, RoutedEventArgs e)
        {
            ClearEditingTag();

            Tag tag = (sender as FrameworkElement).DataContext as Tag;
            if (tag != null)
            {
                PromptDeleteTag(tag);
            }
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            isContextMenuOpen = true;
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            isContextMenuOpen = false;
        }
        #endregion

        #region edit text box event handlers
        private void TagEdit_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // focus the text box, if it's in edit mode
            TextBox tbEdit = (TextBox)sender;
            Tag tag = tbEdit.DataContext as Tag;
            // Runs whenever the box's IsEnabled changes. Only a box whose tag is in Editing mode
            // is given focus.
            if (tag != null && tag.Editing)
            {
                StartFocusTimer(tbEdit);
            }
        }

        private void StartFocusTimer(TextBox textBox)
        {
            // The timer is created once and reused. A later call replaces the pending target, so
            // only the newest box receives focus.
            if (focusTimer == null)
            {
                focusTimer = new System.Windows.Threading.DispatcherTimer();
                focusTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
                focusTimer.Tick += focusTimer_Tick;
            }

            focusTextBox = textBox;
            focusTimer.Start();
        }

        private void focusTimer_Tick(object sender, EventArgs e)
        {
            // The tick stops the timer, so each start makes one focus attempt about 10 ms later.
            focusTimer.Stop();

            if (focusTextBox != null)
            {
                focusTextBox.Focus();
            }
            focusTextBox = null;
        }

        /// <summary>
        /// Allow key presses to exit the edit control
        /// </summary>
        private void TagEdit_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tbEdit = (TextBox)sender;
            
            if (e.Key == Key.Enter)
            {
                // Enter on an empty box offers to delete the tag. If the user cancels, the
                // original name is restored in both the box and currentEditingText, so
                // ClearEditingTag keeps the tag. A newly created tag has an empty original, so it
                // is still deleted.
                if (tbEdit.Text == "")
                {
                    Tag tag = tbEdit.DataContext as Tag;
                    if (!PromptDeleteTag(tag))
                    {
                        // kept: the tag gets its name back
                        tbEdit.Text = currentEditingText = originalEditingText;
                    }
                }

                ClearEditingTag();
                this.TagsListBox.Focus();
            }
        }

        private void TagEdit_KeyUp(object sender, KeyEventArgs e)
        {
            MaskAllowedInput((TextBox)sender);
        }

        private void MaskAllowedInput(TextBox textBox)
        {
            // filter invalid input and keep the caret in the right place
            string beforeCaret = textBox.Text.Substring(0, textBox.SelectionStart);
            string[] disallowed = new string[] { " ", "," };
            for (int i=0; i< disallowed.Length; i++)
            {
                textBox.Text = textBox.Text.Replace(disallowed[i], "");
                beforeCaret = beforeCaret.Replace(disallowed[i], "");
            }
            textBox.SelectionStart = beforeCaret.Length;

            currentEditingText = textBox.Text;
        }
        #endregion

        #region tag manipulation
        private bool PromptDeleteTag(Tag tag)
        {
            MessageBoxResult result = MessageBoxResult.OK;
            // Only a tag used by more than one note asks for confirmation. Any other tag is
            // deleted at once.
            if (tag.Count > 1)
            {
                result = MessageBox.Show("Tag in use by more than one note.  Delete?", "", MessageBoxButton.OKCancel);
            }

            if ( result == MessageBoxResult.OK)
            {
                DeleteTag(tag);
                return true;
            }

            return false;
        }

        private void DeleteTag(Tag tag)
        {
            // Clearing editingTag here keeps ClearEditingTag from acting on a tag that has been
            // deleted.
            if (editingTag == tag)
            {
                editingTag = null;
            }

            App.ViewModel.DeleteTag(tag);
        }
        #endregion

        #region handling editTextBlock state transitions
        private void TagEdit_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Marking the tap as handled stops it from bubbling to LayoutRoot_Tap, which would end
            // the edit.
            e.Handled = true;
        }

        private void LayoutRoot_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // clear editing tag if user taps off the tags
            ClearEditingTag();
        }

        private void ClearEditingTag()
        {
            if (editingTag != null)
            {
                editingTag.Editing = false;
                // An edit that ends with empty text removes the tag without asking, even if other
                // notes use it.
                if (currentEditingText == "")
                {
                    // editing text gone .... remove
                    DeleteTag(editingTag);
                }
                editingTag = null;
            }
        }
        #endregion

        private void Help_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Tap on a tag to link a note with that tag. Create new tags with the plus button at the bottom.  To edit or delete a tag, long-click on it.", "Tags", MessageBoxButton.OK);
        }
    }
}

/*
 * Shows the note list as a sorted, filtered view over the shared note collection and routes the
 * user to the edit, login, settings, about and account pages. The constructor wraps
 * App.ViewModel.Notes in a CollectionViewSource whose Filter event runs NoteFilter for every item;
 * that filter combines the visible-note setting with the search box text. Each change that can
 * alter membership or order (filter setting, NoteChanged flag, search text after a 500 ms pause,
 * pin or trash from the context menu) ends in cvs.View.Refresh(). Leaving the page saves dirty
 * notes through the view model. The isContextMenuOpen flag makes list selection changes raised
 * during a context-menu action do nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.ComponentModel;
using Microsoft.Advertising.Mobile.UI;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace MetroNote
{
    public partial class MainPage : PhoneApplicationPage
    {
        //データの生成  
        private CollectionViewSource cvs;
        /// <summary>
        /// Created lazily on the first keystroke and reused afterwards, so only one Tick handler is
        /// ever attached.
        /// </summary>
        private DispatcherTimer searchDelayTimer;
        
        /// <summary>
        /// The filter item that was last applied to the view; OnNavigatedTo compares it with the
        /// current setting to decide whether a refresh is needed.
        /// </summary>
        private VisibleNoteFilterItem currentNoteFilterItem;
        /// <summary>
        /// Set by ContextMenu_Opened and cleared by ContextMenu_Closed; while true,
        /// MainListBox_SelectionChanged only clears the selection.
        /// </summary>
        private bool isContextMenuOpen = false;

        // Constructor
        public MainPage()
        {
            InitializeComponent();
            BuildApplicationBar();
            
            // Data context and ordering
            cvs = new CollectionViewSource();
            // The view model's Notes collection is the only source, so notes added or removed
            // there show up in the list through this view.
            cvs.Source = App.ViewModel.Notes;
            // Gives the view model the same CollectionViewSource instance the list uses.
            App.ViewModel.SetCollectionViewSource(cvs);
            
            // Sorts descending by Pinned first, so with a true/false flag pinned notes come before
            // unpinned ones.
            cvs.SortDescriptions.Add(new SortDescription("Pinned", ListSortDirection.Descending));
            // Among notes with the same Pinned value, the most recently modified note comes first.
            cvs.SortDescriptions.Add(new SortDescription("ModifyDate", ListSortDirection.Descending));
            // NoteFilter decides membership each time the view is built or refreshed.
            cvs.Filter += NoteFilter;
            MainListBox.DataContext = cvs;
            MainListBox.ItemsSource = cvs.View;
            
            // Seeded here so the first OnNavigatedTo refreshes only if the setting has changed
            // since construction.
            this.currentNoteFilterItem = App.Settings.SelectedVisibleNoteFilterItem;
            
            // ローディング時にのみ表示したい操作
            this.Loaded += MainPage_Loaded;
            
            // Passes StatusText to the application object.
            App.BindStatus(StatusText);
        }
        
        // アプリケーションバーの構築
        private void BuildApplicationBar()
        {
            // Set the page's ApplicationBar to a new instance of ApplicationBar.
            ApplicationBar = new ApplicationBar();
       
            // Buttons appear in the order they are added: create, sync, search.
            App.AddApplicationBarButton(ApplicationBar, "/Images/appbar.new.rest.png", MetroNoteResources.MainMenuCreate, Create_Click);
            App.AddApplicationBarButton(ApplicationBar, "/Images/appbar.sync.rest.png", MetroNoteResources.MainMenuSync, Sync_Click);
            App.AddApplicationBarButton(ApplicationBar, "/Images/appbar.feature.search.rest.png", MetroNoteResources.MainMenuSearch, Search_Click);
            
            // Menu items likewise appear in the order added: about, settings, account.
            App.AddApplicationBarMenuItem(ApplicationBar, MetroNoteResources.MainMenuAbout, About_Click);
            App.AddApplicationBarMenuItem(ApplicationBar, MetroNoteResources.MainMenuSettings, Settings_Click);
            App.AddApplicationBarMenuItem(ApplicationBar, MetroNoteResources.MainMenuAccount, Login_Click);
        }
        
        // アプリケーションナビゲーションと操作の処理
        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The ad control is made visible only in the free version.
            if (App.IsFreeVersion())
            {
                // Enable ads now
                IndexAdControl.Visibility = System.Windows.Visibility.Visible;
            }
            
            // 初めてこのページにアクセスした際に、ユーザーにログインを求める
            if (!App.ViewModel.HaveVisitedMain)
            {
                // Set before the credential check, so the login redirect is attempted at most once
                // for this view model.
                App.ViewModel.HaveVisitedMain = true;
                // Redirects only when no stored credentials exist and the user has not chosen to
                // skip login.
                if (!App.Credentials.Found() && !App.Settings.SkipLogin)
                    NavigationService.Navigate(new Uri("/LoginPage.xaml", UriKind.Relative));
            }
            else
            {
#region 購入プロンプト
                // The first time this branch runs the prompts are skipped and the flag is set;
                // from then on each Loaded may show a prompt.
                if (App.Settings.SkippedFirstPurchasePrompt)
                {
                    if (App.Settings.ShowPurchasePrompt())
                    {
                        // At most one prompt per load: the purchase prompt takes priority over the
                        // feedback prompt.
                        PurchasePrompt(sender, e);
                        return;
                    }
                    else if (App.Settings.ShowFeedbackRequest())
                    {
                        FeedbackPrompt(sender, e);
                        return;
                    }
                }
                else
                {
                    App.Settings.SkippedFirstPurchasePrompt = true;
                }
#endregion
            }
        }
        
        //このページに移動した際に、表示するノートのフィルタ設定を確認
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Collects the reasons for a refresh so the view is rebuilt at most once per
            // navigation.
            bool refresh = false;
            
            //リストボックスの表示フィルタを更新
            if (this.currentNoteFilterItem == null || this.currentNoteFilterItem != App.Settings.SelectedVisibleNoteFilterItem)
            {
                // Remember the newly applied setting; NoteFilter itself reads the setting
                // directly.
                this.currentNoteFilterItem = App.Settings.SelectedVisibleNoteFilterItem;
                refresh = true;
            }

            //検索テキストが空の場合は検索ボックスを閉じる
            if (SearchTextBox.Visibility == System.Windows.Visibility.Visible && SearchTextBox.Text == "")
            {
                // A search box left open with no text is hidden when the page is shown again.
                SearchTextBox.Visibility = System.Windows.Visibility.Collapsed;
            }
            
            if (App.ViewModel.NoteChanged)
            {
                refresh = true;
                // The flag is cleared right after it is read, so a later return to this page does
                // not refresh again for the same change.
                App.ViewModel.NoteChanged = false;
            }
                
            //ノート表示を更新
            if (refresh)
            {
                cvs.View.Refresh();
            }
        }
        
        //このページから移動する際に、まだ保存されていないノートを保存
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Unsaved edits are written whenever the user navigates away from the list.
            App.ViewModel.SaveDirtyNotes();
        }
        
        //リストボックスのアイテムが選択された際に、関連するノートに移動
        private void MainListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            //コンテキストメニューが開いている場合は、コンテキストメニューの操作のみを実行
            //(コンテキストメニューの操作でも、リストボックスが変更されたことを知らせる信号が送られる)
            //(それは問題があります!)
            if (isContextMenuOpen)
            {
                (sender as ListBox).SelectedIndex = -1;
                // Setting SelectedIndex to -1 raises SelectionChanged again, which also ends here
                // while the menu stays open.
                return;
            }
            
            //選択が解除された場合は何もしない
            if (MainListBox.SelectedIndex == -1)
                return;
            // SelectedIndex is not -1 at this point, so a selected item exists.
            Note note = (Note)MainListBox.SelectedItem;
            
            //次に、その画面に適切なノートに移動
            if (note != null && NavigationService != null)
                NavigationService.Navigate(new Uri("/EditPage.xaml?Key=" + note.Key, UriKind.Relative));

            //変更後、選択を削除
            MainListBox.SelectedIndex=-1;
        }
        
        //検索ボックスのテキストが変更された際のイベント
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            //キー入力ごとにフィルタを更新しないよう遅延を設定
            if (searchDelayTimer == null)
            {
                searchDelayTimer = new DispatcherTimer();
                // 500 ms debounce: typing three characters 200 ms apart gives one refresh, 500 ms
                // after the last key.
                searchDelayTimer.Interval = new TimeSpan(0,0,0,0, 500);
                searchDelayTimer.Tick += new EventHandler(searchDelayTimer_Tick);
            }
            // Stopping and restarting pushes the Tick back to a full 500 ms after the latest
            // change.
            if (searchDelayTimer.IsEnabled)
                searchDelayTimer.Stop();
            searchDelayTimer.Start();
        }
        
        //遅延タイマーの経過時のイベント
        void searchDelayTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the timer fires only once per pause in typing.
            searchDelayTimer.Stop();
            //ノート表示を更新
            cvs.View.Refresh();
        }
        
        //Enterキーが押された時に検索ボックスを閉じます
        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter with an empty box hides it; with text, the box stays visible and the
                // filter stays active.
                if (SearchTextBox.Text == "")
                    SearchTextBox.Visibility = System.Windows.Visibility.Collapsed;
                // Moves focus from the text box to the list.
                MainListBox.Focus();
            }
        }
        
        private void SearchTextBox_ActionItemTapped(object sender, EventArgs e)
        {
            // Clearing the text raises TextChanged, so the list goes back to unfiltered after the
            // debounce delay.
            SearchTextBox.Text = "";
        }
        
        //文字列に検索語が含まれているかを確認
        public static bool ContainsIgnoreCase(string source, string toCheck, StringComparison comp)
        {
            // IndexOf with an empty toCheck returns 0, so an empty search string matches every
            // note.
            int res = source.IndexOf(toCheck, comp);
            if (res >= 0)
                return true;
            
            return false;
        }
        
        //ノートの本文またはタグに検索テキストが含まれているかを確認
        private bool SearchFilter(Note note)
        {
            if (note == null)
                return false;
            // Read live on each call, so the filter always uses the current box text, even when
            // the box is hidden.
            string str = SearchTextBox.Text;
            // A note matches when either its content or its tag string contains the text, ignoring
            // case in ordinal comparison.
            if (ContainsIgnoreCase(note.Content, str, StringComparison.OrdinalIgnoreCase) ||
                ContainsIgnoreCase(note.TagsString, str, StringComparison.OrdinalIgnoreCase))
                return true;
            else
                return false;
        }
        
        //ノートをフィルタに渡します
        private void NoteFilter(object sender, FilterEventArgs e)
        {
            // Items that are not Note instances are rejected.
            Note note = e.Item as Note;
            if (note == null)
            {
                e.Accepted = false;
                return;
            }
            
            VisibleNoteFilterItem noteFilterItem = App.Settings.SelectedVisibleNoteFilterItem;
            // Example: with state Active, a note with Deleted true is rejected before the search
            // text is checked; with state All, only the search decides.
            if (noteFilterItem.State == VisibleNoteState.All ||
                (noteFilterItem.State == VisibleNoteState.Active && note.Deleted == false) ||
                (noteFilterItem.State == VisibleNoteState.Deleted && note.Deleted == true))
            {
                if (SearchFilter(note))
                    e.Accepted = true;
                else
                    e.Accepted = false;
            }
            else
            {
                e.Accepted = false;
            }
        }
        
#region アプリケーションバーのコールバック
        
        private void Create_Click(object sender, EventArgs e)
        {
            MainListBox.SelectedIndex = -1;
            // Opens the edit page with no Key query value; the selection is cleared first so no
            // stale selection remains.
            NavigationService.Navigate(new Uri("/EditPage.xaml", UriKind.Relative));
        }
        
        private void PurchasePrompt(object sender, EventArgs e)
        {
            MessageBoxResult messageBoxResult = MessageBox.Show(MetroNoteResources.MainPurchasePrompt,
                                                                MetroNoteResources.MainPurchaseTitle, MessageBoxButton.OKCancel);
            // The Marketplace detail page is opened only when the user presses OK.
            if (messageBoxResult == MessageBoxResult.OK)
            {
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                marketplaceDetailTask.ContentIdentifier = "YOUR-MARKETPLACE-APP-ID";
                marketplaceDetailTask.Show();
            }
        }
        
        private void FeedbackPrompt(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = MessageBox.Show(MetroNoteResources.MainFeedbackPrompt,
                                                                MetroNoteResources.MainFeedbackTitle, MessageBoxButton.OKCancel);
            if (messageBoxResult == MessageBoxResult.OK)
            {
                MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();
                marketplaceReviewTask.Show();
                // The feedback is recorded only when the user presses OK; Cancel leaves the
                // setting unchanged.
                App.Settings.FeedbackGiven();
            }
        }
        
        private void Sync_Click(object sender, EventArgs e)
        {
            // Starts the refresh in the view model.
            App.ViewModel.StartNoteIndexRefresh();
        }
        
        private void Search_Click(object sender, EventArgs e)
        {
            // Clearing the text resets any previous search, with the usual debounce before the
            // list refreshes.
            SearchTextBox.Text = "";
            SearchTextBox.Visibility = System.Windows.Visibility.Visible;
            SearchTextBox.Focus();
        }
        
        private void Settings_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/SettingsPage.xaml", UriKind.Relative));
        }

        private void About_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/AboutPage.xaml", UriKind.Relative));
        }
        
        private void Login_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/LoginPage.xaml", UriKind.Relative));
        }
#endregion
        
#region コンテキストメニューのコールバック
        
        private void ContextMenuPin_Click(object sender, RoutedEventArgs e)
        {
            Note note = (sender as FrameworkElement).DataContext as Note;
            if (note != null)
            {
                // Refreshed afterwards so the Pinned sort key is applied to the changed note.
                App.ViewModel.PinNote(note);
                cvs.View.Refresh();
            }
        }

        private void ContextMenuTrash_Click(object sender, RoutedEventArgs e)
        {
            Note note = (sender as FrameworkElement).DataContext as Note;
            if (note != null)
            {
                // Trash toggles: a note not yet deleted is trashed, and a deleted note is
                // restored.
                if (!note.Deleted)
                    App.ViewModel.TrashNote(note);
                else
                    App.ViewModel.UntrashNote(note);
                
                //ノートを削除して(ノートが表示から除外)、リストを更新
                cvs.View.Refresh();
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

#region ページのレイアウト調整のデバッグ
        
        private void LayoutRoot_LayoutUpdated(object sender, EventArgs e)
        {
            var w = LayoutRoot.ActualWidth;
            var w2 = ContentPanel.ActualWidth;
        }
        
        private void ContentPanel_LayoutUpdated(object sender, EventArgs e)
        {
            var w = LayoutRoot.ActualWidth;
            var w2 = ContentPanel.ActualWidth;
        }
        
        private void MainListBox_LayoutUpdated(object sender, EventArgs e)
        {
            var w = LayoutRoot.ActualWidth;
            var w2 = ContentPanel.ActualWidth;
            var w3 = MainListBox.ActualWidth;
        }
        
#endregion
    }
}

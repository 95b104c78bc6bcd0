/*
 * Loads the app's user preferences from the isolated-storage application settings into fields and
 * exposes them as bindable properties. Each setter writes a change straight back to storage. The
 * constructor builds the fixed option lists and records a first-run install date. It then reads
 * each stored value or falls back to a default, and last of all starts the periodic sync timer.
 * Changing SyncPeriod, either directly or by picking a SyncPeriodItem, saves the minutes and
 * restarts that timer, whose ticks ask App.ViewModel to refresh the note index. The stored install
 * date also drives the day-based purchase and feedback prompts.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Threading;

namespace MetroNote
{
    public enum VisibleNoteState { Active, Deleted, All };
    public enum FontSize { Small, Medium, Large }
    public class SettingsViewModel : INotifyPropertyChanged
    {
        public const string SETTING_SYNC_ON_START = "syncOnStart";
        public const string SETTING_SYNC_PERIOD = "syncPeriod";
        public const string SETTING_VIEWER_BACKGROUND_COLOR = "viewerBackgroundColor";
        public const string SETTING_CREATED_WELCOME_NOTE = "createdWelcomeNote";
        public const string SETTING_FONT_SIZE = "fontSize";
        public const string SETTING_MARKDOWN_BY_DEFAULT = "markdownByDefault";
        public const string SETTING_STRICT_MARKDOWN = "strictMarkdown";
        public const string SETTING_VIEWER_OR_EDITOR_FIRST = "viewerOrEditorFirst";
        /// <summary>
        /// Minutes. This is also the value that marks the Automatic choice, so AutomaticSync is
        /// true whenever syncPeriod equals it.
        /// </summary>
        public const int AUTOMATIC_SYNC_PERIOD = 20;//minutes
        public const string SETTING_INSTALL_DATE = "installDate";
        /// <summary>
        /// Under this key the store holds the position of the chosen entry in
        /// VisibleNoteFilterList, not the VisibleNoteState itself.
        /// </summary>
        public const string SETTING_VISIBLE_NOTES = "visibleNotes";

        /// <summary>
        /// One cached reference to the store, shared by every property and prompt method below.
        /// </summary>
        private IsolatedStorageSettings isoSettings = IsolatedStorageSettings.ApplicationSettings;
        private bool syncOnStart;
        private int syncPeriod;
        private bool viewerBackgroundColor;
        private FontSize fontSize;
        private SyncPeriodItem selectedSyncPeriodItem;
        private bool markdownByDefault;
        private bool strictMarkdown;
        private bool viewerOrEditorFirst;
        // Used so that if user deletes default welcome note, it doesn't 
        // get recreated.
        private bool createdWelcomeNote;
        /// <summary>
        /// Created lazily by restartSyncTimer. As a DispatcherTimer it ticks on the dispatcher
        /// thread, so the tick handler can touch UI-bound view models.
        /// </summary>
        private DispatcherTimer syncTimer;

        public string UserAgent { get; private set; }
        public ObservableCollection<SyncPeriodItem> SyncPeriodList { get; private set; }
        public ObservableCollection<VisibleNoteFilterItem> VisibleNoteFilterList { get; private set; }
        public VisibleNoteFilterItem SelectedVisibleNoteFilterItem
        {
            // Reads the stored position and uses 0 (Active) when none is stored. Because the index
            // is what gets saved, reordering VisibleNoteFilterList changes what existing stored
            // values mean.
            get { return this.VisibleNoteFilterList[isoSettings.Contains(SETTING_VISIBLE_NOTES) ? (int)isoSettings[SETTING_VISIBLE_NOTES] : 0]; }
            set
            {
                // Persists the item's position, e.g. choosing the All entry saves 2. No change
                // notification is raised for this property.
                isoSettings[SETTING_VISIBLE_NOTES] = this.VisibleNoteFilterList.IndexOf(value);
                isoSettings.Save();
            }
        }
        public ObservableCollection<FontSizeItem> FontSizeList { get; private set; }
        public string InfoCreatedBy { get; private set; }
        public string InfoVersion { get; private set; }
        public DateTime InfoReleaseDate { get; private set; }
        public string InfoFeedbackEmail { get; private set; }

        public SettingsViewModel()
        {
            InfoVersion = "0.9.1";
            // Built from InfoVersion so the agent string and the shown version stay in step.
            UserAgent = "MetroNote/" + InfoVersion;
            InfoReleaseDate = new DateTime(2013, 10, 15);
            InfoCreatedBy = "Alex Sample";
            this.InfoFeedbackEmail = "feedback@notes.example";

            this.SyncPeriodList = new ObservableCollection<SyncPeriodItem>();
            // Automatic comes first, which makes it both the constructor default and the getter's
            // fallback for SelectedSyncPeriodItem. The last entry's Period of 0 means manual,
            // which restartSyncTimer treats as stop.
            this.SyncPeriodList.Add(new SyncPeriodItem { Description = MetroNoteResources.SettingsSyncPeriodAutomatic, Period = AUTOMATIC_SYNC_PERIOD });
            this.SyncPeriodList.Add(new SyncPeriodItem { Description = MetroNoteResources.SettingsSyncPeriod15, Period = 15 });
            this.SyncPeriodList.Add(new SyncPeriodItem { Description = MetroNoteResources.SettingsSyncPeriod30, Period = 30 });
            this.SyncPeriodList.Add(new SyncPeriodItem { Description = MetroNoteResources.SettingsSyncPeriodHourly, Period = 60 });
            this.SyncPeriodList.Add(new SyncPeriodItem { Description = MetroNoteResources.SettingsSyncPeriodManual, Period = 0 });
            // won't be replaced unless the loop below finds one that should
            this.selectedSyncPeriodItem = this.SyncPeriodList[0];

            this.VisibleNoteFilterList = new ObservableCollection<VisibleNoteFilterItem>();
            this.VisibleNoteFilterList.Add(new VisibleNoteFilterItem { Description = MetroNoteResources.SettingsVisibleNotesActive, State =VisibleNoteState.Active });
            this.VisibleNoteFilterList.Add(new VisibleNoteFilterItem { Description = MetroNoteResources.SettingsVisibleNotesDeleted, State = VisibleNoteState.Deleted });
            this.VisibleNoteFilterList.Add(new VisibleNoteFilterItem { Description = MetroNoteResources.SettingsVisibleNotesAll, State =VisibleNoteState.All });

            // Written only when the key is absent, so daysSinceInstall counts from the first
            // construction. After Clear removes it, the next construction records a new date.
            if (!IsolatedStorageSettings.ApplicationSettings.Contains(SETTING_INSTALL_DATE))
            {
                IsolatedStorageSettings.ApplicationSettings[SETTING_INSTALL_DATE] = DateTime.Now;
                IsolatedStorageSettings.ApplicationSettings.Save();
            }

            if (isoSettings.Contains(SETTING_SYNC_ON_START))
            {
                this.syncOnStart = (bool)isoSettings[SETTING_SYNC_ON_START];
            }
            else
            {
                // When no value is stored, sync on start defaults to on.
                this.syncOnStart = true; // we default to true
                isoSettings.Save();
            }
            if (isoSettings.Contains(SETTING_SYNC_PERIOD))
            {
                this.syncPeriod = (int)isoSettings[SETTING_SYNC_PERIOD];
            }
            else
            {
                this.syncPeriod = SettingsViewModel.AUTOMATIC_SYNC_PERIOD;
                isoSettings.Save();
            }
            // Matches the stored minutes to a list entry, e.g. 60 selects the Hourly item.
            // Assigning through the property calls the SyncPeriod setter, but that setter sees an
            // equal value and does nothing, so no save or timer restart happens here. A stored
            // value with no matching entry leaves the Automatic item selected while syncPeriod
            // keeps the stored number.
            foreach (SyncPeriodItem spi in this.SyncPeriodList)
            {
                if (spi.Period == this.syncPeriod)
                {
                    this.SelectedSyncPeriodItem = spi;
                }
            }

            this.FontSizeList = new ObservableCollection<FontSizeItem>();
            this.FontSizeList.Add(new FontSizeItem { Description = MetroNoteResources.SettingsFontSizeSmall, Size = MetroNote.FontSize.Small});
            this.FontSizeList.Add(new FontSizeItem { Description = MetroNoteResources.SettingsFontSizeMedium, Size = MetroNote.FontSize.Medium });
            this.FontSizeList.Add(new FontSizeItem { Description = MetroNoteResources.SettingsFontSizeLarge, Size = MetroNote.FontSize.Large });
            // Medium is used until the user picks a size. Only SelectedFontSizeItem's setter
            // writes this key.
            if (isoSettings.Contains(SETTING_FONT_SIZE))
            {
                this.fontSize = (FontSize)isoSettings[SETTING_FONT_SIZE];
            }
            else
            {
                this.fontSize = MetroNote.FontSize.Medium;
            }

            if (isoSettings.Contains(SETTING_VIEWER_BACKGROUND_COLOR))
            {
                this.viewerBackgroundColor = (bool)isoSettings[SETTING_VIEWER_BACKGROUND_COLOR];
            }
            else
            {
                this.viewerBackgroundColor = false;
                isoSettings.Save();
            }

            // The welcome note counts as not yet created unless the store says otherwise.
            this.createdWelcomeNote = false;
            if (isoSettings.Contains(SETTING_CREATED_WELCOME_NOTE))
            {
                this.createdWelcomeNote = (bool)isoSettings[SETTING_CREATED_WELCOME_NOTE];
            }

            // Defaults for the markdown and viewer/editor choices are true, false and true. Each
            // is replaced only if the store holds a value.
            this.markdownByDefault = true;
            if (isoSettings.Contains(SETTING_MARKDOWN_BY_DEFAULT))
            {
                this.markdownByDefault = (bool)isoSettings[SETTING_MARKDOWN_BY_DEFAULT];
            }
            this.strictMarkdown = false;
            if (isoSettings.Contains(SETTING_STRICT_MARKDOWN))
            {
                this.strictMarkdown = (bool)isoSettings[SETTING_STRICT_MARKDOWN];
            }
            this.viewerOrEditorFirst = true;
            if (isoSettings.Contains(SETTING_VIEWER_OR_EDITOR_FIRST))
            {
                this.viewerOrEditorFirst = (bool)isoSettings[SETTING_VIEWER_OR_EDITOR_FIRST];
            }
            // Runs last, after syncPeriod has its final value. With 0 the timer is still created
            // but stays stopped.
            restartSyncTimer();
        }
        /// <summary>
        /// Creates the timer and attaches the Tick handler only on the first call, so repeated
        /// restarts never add a second handler. The interval is whole minutes: 15 gives a 15-minute
        /// TimeSpan, 60 gives one hour.
        /// </summary>
        private void restartSyncTimer()
        {
            if (null == this.syncTimer)
            {
                this.syncTimer = new DispatcherTimer();
                this.syncTimer.Tick += new EventHandler(syncTimer_Tick);
            }
            if (this.syncPeriod == 0)
            {
                this.syncTimer.Stop();
                return;
            }
            this.syncTimer.Interval = new TimeSpan(0, this.syncPeriod, 0);
            this.syncTimer.Start();
        }
        private void syncTimer_Tick(object sender, EventArgs e)
        {
            // Each tick asks the main view model to refresh the note index. The timer is not
            // stopped here, so this repeats every interval until the period is set to 0.
            App.ViewModel.StartNoteIndexRefresh();
        }
        public SyncPeriodItem SelectedSyncPeriodItem
        {
            get
            {
                // Falls back to the first (Automatic) entry if nothing has been selected.
                if (null == this.selectedSyncPeriodItem)
                {
                    this.selectedSyncPeriodItem = this.SyncPeriodList[0];
                }
                return selectedSyncPeriodItem;
            }
            set
            {
                // Compares by reference. A new selection routes its Period through SyncPeriod so
                // the minutes are saved and the timer restarted, but no change notification is
                // raised for this property itself.
                if (value != this.selectedSyncPeriodItem)
                {
                    this.selectedSyncPeriodItem = value;
                    this.SyncPeriod = this.selectedSyncPeriodItem.Period;
                }
            }
        }
        public FontSizeItem SelectedFontSizeItem
        {
            get
            {
                // Finds the list entry for the stored enum value. The fallback index works because
                // FontSizeList is built in enum order, so (int)Medium is 1, the Medium item.
                foreach (FontSizeItem fsi in this.FontSizeList)
                {
                    if (fsi.Size == this.fontSize)
                    {
                        return fsi;
                    }
                }
                return this.FontSizeList[(int)MetroNote.FontSize.Medium];
            }
            set
            {
                if (value.Size != fontSize) 
                {
                    this.fontSize = value.Size;
                    isoSettings[SETTING_FONT_SIZE] = this.fontSize;
                    isoSettings.Save();
                    // Raises FontSize rather than SelectedFontSizeItem so that views bound to the
                    // point size below pick up the change.
                    NotifyPropertyChanged("FontSize");
                }
            }
        }
        public double FontSize
        {
            get
            {
                // Maps the choice to a point size: Small 18, Medium 24, Large 30. Any other value
                // cast from storage falls back to 24.
                switch (this.fontSize)
                {
                    case MetroNote.FontSize.Small: return 18d;
                    case MetroNote.FontSize.Medium: return 24d;
                    case MetroNote.FontSize.Large: return 30d;
                    default: return 24d;
                }
            }
        }
        public bool AutomaticSync
        {
            // With the default 20, or after choosing the Automatic item, this is true. With 15,
            // 30, 60 or 0 it is false.
            get { return this.syncPeriod == SettingsViewModel.AUTOMATIC_SYNC_PERIOD ? true : false; }
        }
        public int SyncPeriod
        {
            get { return this.syncPeriod; }
            set
            {
                if (value != this.syncPeriod)
                {
                    this.syncPeriod = value;
                    isoSettings[SETTING_SYNC_PERIOD] = this.syncPeriod;
                    isoSettings.Save();
                    NotifyPropertyChanged("SyncPeriod");
                    // The timer is restarted after saving so the new interval takes effect at
                    // once. A value of 0 stops periodic sync.
                    restartSyncTimer();
                }
            }
        }
        public bool SyncOnStart
        {
            get
            {
                return syncOnStart;
            }
            set
            {
                if (value != this.syncOnStart)
                {
                    this.syncOnStart = value;
                    isoSettings[SETTING_SYNC_ON_START] = this.syncOnStart;
                    isoSettings.Save();
                    NotifyPropertyChanged("SyncOnStart");
                    // Also raises the dependent text property so controls showing the On/Off label
                    // refresh along with the toggle.
                    NotifyPropertyChanged("SyncOnStartContent");  
                }
            }
        }
        public string SyncOnStartContent
        {
            // Localized On/Off text chosen from the current SyncOnStart value.
            get { return SyncOnStart ? MetroNoteResources.SettingsSyncOnStartOn : MetroNoteResources.SettingsSyncOnStartOff; }
        }
        public bool ViewerBackgroundColor
        {
            get { return this.viewerBackgroundColor; }
            set
            {
                if (value != this.viewerBackgroundColor)
                {
                    this.viewerBackgroundColor = value;
                    isoSettings[SETTING_VIEWER_BACKGROUND_COLOR] = this.viewerBackgroundColor;
                    isoSettings.Save();
                    NotifyPropertyChanged("ViewerBackgroundColor");
                    // The text property is notified too because its wording depends on this flag.
                    NotifyPropertyChanged("ViewerBackgroundColorContent");
                }
            }
        }
        public string ViewerBackgroundColorContent
        {
            // True gives the white-background text and false the black one.
            get { return this.ViewerBackgroundColor ? MetroNoteResources.SettingsViewerBackgroundColorWhite : MetroNoteResources.SettingsViewerBackgroundColorBlack; }
        }
        public bool MarkdownByDefault
        {
            get { return this.markdownByDefault; }
            set
            {
                if (value != this.markdownByDefault)
                {
                    this.markdownByDefault = value;
                    isoSettings[SETTING_MARKDOWN_BY_DEFAULT] = this.markdownByDefault;
                    isoSettings.Save();
                    NotifyPropertyChanged("MarkdownByDefault");
                    NotifyPropertyChanged("MarkdownByDefaultContent");
                }
            }
        }
        public string MarkdownByDefaultContent
        {
            // Fixed English text rather than a resource string, unlike the other content
            // properties.
            get { return this.MarkdownByDefault ? "Yes" : "No"; }
        }
        public string StrictMarkdownContent
        {
            // There is no setter for strictMarkdown in this class, so nothing here raises a change
            // for this text.
            get { return this.strictMarkdown ? "Strict" : "Not strict"; }
        }
        public bool ViewerOrEditorFirst
        {
            get { return this.viewerOrEditorFirst; }
            set
            {
                if (this.viewerOrEditorFirst != value)
                {
                    this.viewerOrEditorFirst = value;
                    isoSettings[SETTING_VIEWER_OR_EDITOR_FIRST] = this.viewerOrEditorFirst;
                    isoSettings.Save();
                    NotifyPropertyChanged("ViewerOrEditorFirst");
                    NotifyPropertyChanged("ViewerOrEditorFirstContent");
                }
            }
        }
        public string ViewerOrEditorFirstContent
        {
            // True shows the viewer label and false the editor label.
            get { return this.viewerOrEditorFirst ? MetroNoteResources.SettingsViewerOrEditorFirstViewer : MetroNoteResources.SettingsViewerOrEditorFirstEditor; }
        }
        public bool CreatedWelcomeNote
        {
            get { return this.createdWelcomeNote; }
            // Unlike the other setters, this one writes the key but does not call Save itself.
            set 
            {
                if (this.createdWelcomeNote != value)
                {
                    this.createdWelcomeNote = value;
                    isoSettings[SETTING_CREATED_WELCOME_NOTE] = value;
                }
            }
        }
        public bool SkipLogin
        {
            get
            {
                // Read straight from the store on every access, with no cached field and no change
                // notification. A missing key means false.
                return isoSettings.Contains("SkipLogin") && (bool)isoSettings["SkipLogin"];
            }
            set
            {
                isoSettings["SkipLogin"] = value;
                isoSettings.Save();
            }
        }
        public bool ShowAccountHelp
        {
            get
            {
                // A missing key means true, so the help shows until a setter stores false.
                return isoSettings.Contains("ShowAccountHelp") ? (bool)isoSettings["ShowAccountHelp"] : true;
            }
            set
            {
                isoSettings["ShowAccountHelp"] = value;
                isoSettings.Save();
            }
        }
        public bool ShowTagsHelp
        {
            get
            {
                return isoSettings.Contains("ShowTagsHelp") ? (bool)isoSettings["ShowTagsHelp"] : true;
            }
            set
            {
                isoSettings["ShowTagsHelp"] = value;
                isoSettings.Save();
            }
        }

        public bool SkippedFirstPurchasePrompt
        {
            get
            {
                // A missing key means the first purchase prompt has not been skipped.
                return isoSettings.Contains("SkippedFirstPurchasePrompt") && (bool)isoSettings["SkippedFirstPurchasePrompt"];
            }
            set
            {
                isoSettings["SkippedFirstPurchasePrompt"] = value;
                isoSettings.Save();
            }
        }

        // By default, the app should nag users to upgrade once in a while
        public bool ShowPurchasePrompt()
        {
            // Only free builds ever prompt for a purchase.
            if (!App.IsFreeVersion())
            {
                return false;
            }
            // Prompts on install days divisible by 10, at most once per day. On day 20 with 10
            // stored it returns true and stores 20; a second call on day 20 returns false. Day 0
            // also qualifies, and the starting value -1 means no stored day can block it.
            int now = this.daysSinceInstall();
            int lastRequest = -1;
            if (isoSettings.Contains("LastPurchaseRequestDay"))
            {
                lastRequest = (int)isoSettings["LastPurchaseRequestDay"];
            }
            if (lastRequest == now)
            {
                return false;
            }
            if (now % 10 == 0)
            {
                isoSettings["LastPurchaseRequestDay"] = now;
                isoSettings.Save();
                return true;
            }
            return false;
        }
        public bool ShowFeedbackRequest()
        {
            // Once FeedbackGiven has stored this key, the request never appears again. Only the
            // key's presence is checked, not its value.
            if (isoSettings.Contains("UserGaveFeedback"))
            {
                return false;
            }

            int lastRequest = -1;
            if (isoSettings.Contains("LastFeedbackRequestDay"))
            {
                lastRequest = (int)isoSettings["LastFeedbackRequestDay"];
            }
            int now = this.daysSinceInstall();
            if (lastRequest == now)
            {
                return false;
            }
            // Asks only on exactly days 1, 5, 12 and 30, once each. If the app is not opened on
            // one of those days, that request is skipped for good.
            switch (now)
            {
                case 1:
                case 5:
                case 12:
                case 30:
                    isoSettings["LastFeedbackRequestDay"] = now;
                    isoSettings.Save();
                    return true;
                default:
                    return false;
            }
        }
        public void FeedbackGiven()
        {
            // Permanently silences ShowFeedbackRequest, since that method checks only that this
            // key exists.
            isoSettings["UserGaveFeedback"] = true;
            isoSettings.Save();
        }
        /// <summary>
        /// Returns whole days elapsed, truncated toward zero, so 1.9 days gives 1. Returns 0 when
        /// no install date is stored, e.g. after Clear.
        /// </summary>
        private int daysSinceInstall()
        {
            if (!isoSettings.Contains(SETTING_INSTALL_DATE))
            {
                return 0;
            }
            DateTime start = (DateTime)isoSettings[SETTING_INSTALL_DATE];
            DateTime now = DateTime.Now;

            return (int)(now - start).TotalDays;

        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        // Used to notify the page that a data context property changed
        private void NotifyPropertyChanged(string propertyName)
        {
            // Raises nothing while no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Empties every stored setting, including the install date and the prompt history. The
        /// fields of this instance keep their current values.
        /// </summary>
        internal void Clear()
        {
            this.isoSettings.Clear();
            this.isoSettings.Save();
        }
    }
}

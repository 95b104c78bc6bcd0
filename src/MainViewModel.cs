/*
 * Holds the notes in memory and as JSON files in isolated storage, keeps a shared list of tags
 * linked to those notes, and syncs with a remote note service. Sync runs as a chain on one
 * WebClient: StartNoteIndexRefresh queues unsynced keys in inFlightKeys, and
 * startRemoteSave/finishRemoteSave upload them one by one.
 * startFetchIndex/FinishedNoteIndexRefresh then read the server index page by page and queue keys
 * that need downloading. startNoteFetch/finishRemoteFetch download those keys and merge them,
 * ending by clearing refreshInProcess. inFlightKeys, index, refreshInProcess and the counters are
 * shared across every step of that chain.
 */
namespace MetroNote
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Net;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;

    using System.Windows.Data;
    using System.Runtime.Serialization;

    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each note file sits directly in this folder, named by its key, as GetNotePath builds it
        /// ("notes/&lt;key&gt;").
        /// </summary>
        private const string notesDir = "notes";

        /// <summary>
        /// True from StartNoteIndexRefresh until startNoteFetch finds the queue empty; while it is
        /// true, a new refresh only posts a status message.
        /// </summary>
        private Boolean refreshInProcess = false;

        /// <summary>
        /// Reused serializers: Note for local files and received JSON, NoteSimpleSend for uploads,
        /// NoteIndex for index pages.
        /// </summary>
        private DataContractJsonSerializer noteSerializer            = new DataContractJsonSerializer(typeof(Note));
        private DataContractJsonSerializer noteSimpleReceiveSerializer = new DataContractJsonSerializer(typeof(NoteSimpleReceive));
        private DataContractJsonSerializer noteSimpleSendSerializer    = new DataContractJsonSerializer(typeof(NoteSimpleSend));
        private DataContractJsonSerializer noteIndexSerializer       = new DataContractJsonSerializer(typeof(NoteIndex));

        /// <summary>
        /// Used as a set; the stored value 1 is never read.
        /// </summary>
        Dictionary<String, int> dirtyNoteKeys; // should only contain keys that are in Notes

        /// <summary>
        /// FIFO of keys shared by the upload phase and then the download phase.
        /// getNextKeyForRemoteOp reads the head, and the matching completion handler removes it.
        /// </summary>
        List<String> inFlightKeys;
        public Boolean TagDescriptionChanged = false; // To trigger refresh of AllTagsPage

        /// <summary>
        /// The one client for all sync requests. A WebClient allows only one pending operation, so
        /// each request is started from the previous request's completion handler.
        /// </summary>
        WebClient client = null;

        public MainViewModel()
        {
            this.refreshInProcess = false;

            this.Notes = new ObservableCollection<Note>();
            this.Tags = new ObservableCollection<Tag>();

            this.dirtyNoteKeys = new Dictionary<String, int>();
            this.inFlightKeys = new List<String>();

            this.store = IsolatedStorageFile.GetUserStoreForApplication();

            // Handlers are attached once. UploadStringAsync completes in finishRemoteSave,
            // DownloadStringAsync in finishRemoteFetch, and OpenReadAsync in
            // FinishedNoteIndexRefresh.
            client = getWebClient();
            client.UploadStringCompleted += finishRemoteSave;
            client.DownloadStringCompleted += finishRemoteFetch;

            client.OpenReadCompleted += FinishedNoteIndexRefresh;
            this.NoteChanged = false;

            // Create notes directory, if necessary
            if (!this.store.DirectoryExists(notesDir))
            {
                this.store.CreateDirectory(notesDir);
            }

            this.TagDescriptionChanged = false;

        }

        public ObservableCollection<Note> Notes { get; private set; }

        public ObservableCollection<Tag> Tags { get; private set; }

        public IsolatedStorageFile store { get; private set; }

        public bool IsDataLoaded { get; private set; }

        public bool HaveVisitedMain { get; set; }

        /// <summary>
        /// Deserializes every file in notesDir into Notes and links its tags. Files that yield no
        /// note or empty content are deleted.
        /// </summary>
        public void LoadNotes()
        {
            string[] filenames = store.GetFileNames(notesDir + "/*");
            int count = 0;
            foreach (string fileName in filenames)
            {
                string path = notesDir + "/" + fileName;
                try
                {
                    bool noteIsValid = true;
                    using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(path, FileMode.Open, store))
                    {
                        Note note = this.noteSerializer.ReadObject(fileStream) as Note;
                        if (note == null || note.content == null || note.content == "")
                        {
                            // Note is corrupted, delete it once the file is closed.
                            noteIsValid = false;
                        }
                        else
                        {
                            this.Notes.Add(note);
                            AddTagsFromNote(note);
                            count++;
                        }
                    }

                    if (!noteIsValid)
                    {
                        this.store.DeleteFile(path);
                    }

                }

                catch (IOException) { }
                // Needed in case deserialization fails
                catch (System.InvalidCastException) { store.DeleteFile(path); }
                catch (System.Runtime.Serialization.SerializationException) { store.DeleteFile(path); };
            }

            // The welcome note is created only while the flag is false, so it does not reappear
            // for as long as App.Settings keeps the flag.
            if (!App.Settings.CreatedWelcomeNote)
            {
                this.createWelcomeNote();
                App.Settings.CreatedWelcomeNote = true;
            }

            this.IsDataLoaded = true;

        }

        /// <summary>
        /// Adds seven sample notes, each tagged "Example" through createWelcomeNote(string); none
        /// is written to storage here.
        /// </summary>
        public void CreateExtraNotes()
        {
            this.createWelcomeNote(
"Groceries\nBrocolli\nTomatoes\nPeas\nTomatoes");
            this.createWelcomeNote(
"Beach trip with Julie\nUmbrella\nCharge phone\nSandals");
            this.createWelcomeNote(
"August Vacation\nLeave laptop at home -- do it!\nEat only from bbq for a week\n");

            this.createWelcomeNote(
"Thursday Meeting\nRemind Julie and Jean about birthday paradox\nDiscuss Turing Award for 2013\nDiscuss very very very very very very very very very very very very very very long powerpoint session.");

            this.createWelcomeNote(
"Hardware Store\nHammer\n2in nails\n3/4in plywood\nundersized router bits");

            this.createWelcomeNote(
"Books\nHunger Games\nRest of the same series!");

            this.createWelcomeNote(
"Holiday Gifts\nJulie - airplane lego (red set)\nJean - weekly flower delivery");
        }



        #region handling NotifyPropertyChanged event

        public event PropertyChangedEventHandler PropertyChanged;


        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion


        // create a new note and return its key
        internal string CreateNote()
        {
            // The note is only added to Notes; nothing is written to storage until SaveNote runs.
            Note note = new Note();
            this.Notes.Add(note);

            return note.Key;

        }

        private void createWelcomeNote()
        {

            // Builds the welcome text from the resource strings in a fixed order.
            String key = CreateNote();

            Note note = GetNote(key);

            string text = MetroNoteResources.IntroAbout;
            text += MetroNoteResources.IntroOverview;
            text += MetroNoteResources.IntroFeedback;
            text += MetroNoteResources.IntroSyncing;
            text += MetroNoteResources.IntroTipsAccount;
            text += MetroNoteResources.IntroTipsIndex;
            text += MetroNoteResources.IntroTipsViewer;
            text += MetroNoteResources.IntroTipsViewerMarkdown;
            text += MetroNoteResources.IntroTipsViewerEmail;
            text += MetroNoteResources.IntroTipsViewerBackup;
            text += MetroNoteResources.IntroTipsTags;

            // Replace \r\n with \n, just for display
            text = text.Replace("\r\n", "\n");

            note.Content = text;

            // The two example tags are linked to the shared tag list through createWelcomeTag.
            this.createWelcomeTag(note, MetroNoteResources.TagExampleOne);
            this.createWelcomeTag(note, MetroNoteResources.TagExampleTwo);
        }


        private void createWelcomeNote(string description)
        {
            String key = CreateNote();

            Note note = GetNote(key);

            note.Content = description;

            this.createWelcomeTag(note, "Example");
        }

        private void createWelcomeTag(Note note, string description)
        {
            // The string must be in note.tags first, because AddTagsFromNote links from that list.
            note.tags.Add(description);
            this.AddTagsFromNote(note);
        }

        /// <summary>
        /// Clears only local state, memory and every file in notesDir; nothing is sent to the
        /// server.
        /// </summary>
        internal void Clear()
        {
            Notes.Clear();
            Tags.Clear();
            string[] filenames = store.GetFileNames(notesDir + "/*");
            foreach (string fileName in filenames)
            {
                string path = notesDir + "/" + fileName;
                store.DeleteFile(path);
            }
        }

        /// <summary>
        /// Refuses to start while a sync runs or without a token. Otherwise it marks the sync
        /// running, resets the counters, and queues every note with Synced false.
        /// </summary>
        internal void StartNoteIndexRefresh()
        {
            App.Status.Message = MetroNoteResources.IndexSyncStarting;
            if (this.refreshInProcess)
            {
                App.Status.Message = MetroNoteResources.IndexSyncInProgress;
            }
            else if (!App.Credentials.HasValidToken())
            {
                App.Status.Message = MetroNoteResources.IndexNotLoggedIn;
            }
            else
            {
                this.refreshInProcess = true;

                this.remoteNoteCountExpected = 0;
                this.remoteNoteCountReceived = 0;
                this.indexFetchCount = 0;

                // Grab the dirty notes

                foreach (Note note in this.Notes)
                {
                    // Use the fact that deleted notes are always "dirty" to show them here

                    if (!note.Synced)
                    {
                        this.inFlightKeys.Add(note.Key);
                    }
                }

                // Uploads come first, so the index fetched afterwards already reflects local
                // edits.
                this.startRemoteSave();
            }

        }

        /// <summary>
        /// Peeks without removing; the completion handlers do the removal.
        /// </summary>
        private String getNextKeyForRemoteOp()
        {
            if (this.inFlightKeys.Count > 0)
            {
                return this.inFlightKeys[0];
            }

            return null;

        }

        /// <summary>
        /// An empty queue moves the chain to fetching the index from its first page (mark null).
        /// </summary>
        private void startRemoteSave()
        {
            String key = this.getNextKeyForRemoteOp();
            if (key == null)
            {
                this.startFetchIndex(null);
            }
            else
            {
                Note note = this.GetNote(key);

                string uri;

                // A null localKey means the server already knows this note, so the request
                // addresses its key. Otherwise the request goes to the bare data path, without a
                // key.
                if (note.localKey == null)
                {
                    uri = this.getDataUri(key);
                }
                else
                {
                    uri = this.getDataUri(null);
                }
                string json = this.convertNoteToJson(note, typeof(NoteSimpleSend));
                if (json != null)
                {
                    try
                    {
                        // note.Key travels as user state, so finishRemoteSave knows which note the
                        // reply belongs to.
                        client.UploadStringAsync(new Uri(uri), "POST", json, note.Key);
                    }
                    catch (WebException) { } // Added to handle lack of Internet
                }
            }
        }

        private void finishRemoteSave(object sender, UploadStringCompletedEventArgs e)
        {
            String key = (String)e.UserState;
            try
            {
                if (e.Error == null)
                {
                    Note note = GetNote(key);

                    if (note != null)
                    {
                        if (note.localKey != null)
                        {
                            // The note file stored under localKey is removed once the server has
                            // accepted the note.
                            DeleteNoteFile(note.localKey);
                        }
                    }

                    mergeRemoteNote(e.Result, key);
                }
                else
                {
                    App.Status.Message = MetroNoteResources.IndexSyncFailed;
                }
            }
            catch (WebException) { } // Added to handle lack of Internet

            // The key is always dropped, even on error, so a failed upload is not retried in this
            // pass. The recursion then continues with the next key, or moves to the index.
            this.inFlightKeys.Remove(key);
            this.startRemoteSave();
        }

        private int indexFetchCount;
        /// <summary>
        /// indexFetchCount counts the pages requested in this sync. The token and escaped username
        /// are sent as query parameters.
        /// </summary>
        private void startFetchIndex(string mark)
        {
            this.indexFetchCount++;

            string uri = "https://simple-note.appspot.com/api2/index?"
                            + "auth=" + App.Credentials.token
                            + "&" + "email=" + Uri.EscapeDataString(App.Credentials.Username);

            if (mark != null)
            {
                // mark is appended exactly as the previous page returned it.
                uri = uri + "&mark=" + mark;
            }

            var indexUri = new Uri(uri);
            client.OpenReadAsync(indexUri);
        }

        // Stores the full index, concatenated across return packets
        private NoteIndex index = null;

        /// <summary>
        /// Expected is summed over index entries; received is incremented for each merge attempt.
        /// </summary>
        private int remoteNoteCountExpected;
        private int remoteNoteCountReceived;

        /// <summary>
        /// Pages arrive one per call. For example, a first page of 100 entries with a mark, then 20
        /// entries without one, gives expected 120, index.data of 120 and indexFetchCount 2. After
        /// the last page, entries with a higher syncnum or no local copy are queued, and
        /// server-known notes absent from the index are expunged. The note fetch starts even after
        /// an error or parse failure.
        /// </summary>
        private void FinishedNoteIndexRefresh(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                try
                {
                    NoteIndex newIndex = (NoteIndex)this.noteIndexSerializer.ReadObject(e.Result);

                    if (this.index == null)
                    {
                        this.index = newIndex;
                    }

                    this.remoteNoteCountExpected += newIndex.data.Count;

                    // A reference check: on the first page index and newIndex are the same object,
                    // and appending would double its entries.
                    if (this.index != newIndex)
                    {
                        this.index.data.AddRange(newIndex.data);
                    }

                    // A mark means more pages follow, so the download phase waits until the last
                    // page.
                    if (newIndex.mark != null)
                    {

                        startFetchIndex(newIndex.mark);
                        return;

                    }

                    // Get all the notes we have locally that the server has given a key;
                    // one not uploaded yet is no note the server could have deleted

                    List<string> localKeys = new List<string>();

                    // Only notes with a null localKey can be missing on the server, so only they
                    // are candidates for expunging.
                    foreach (Note note in this.Notes)
                    {
                        if (note.localKey == null)
                        {
                            localKeys.Add(note.Key);
                        }
                    }


                    foreach (NoteSimpleReceive n in this.index.data)
                    {
                        Note remoteNote = new Note(n);
                        Note localNote = this.GetNote(remoteNote.Key);

                        // For example, a local syncnum of 3 with a remote one of 4 queues a
                        // download, while equal numbers do not.
                        if ((localNote == null) || (remoteNote.syncnum > localNote.syncnum))
                        {
                            this.inFlightKeys.Add(remoteNote.Key);
                        }

                        // Every key seen in the index is struck from the expunge candidates.
                        localKeys.Remove(remoteNote.Key);
                    }

                    // Whatever is left in localKeys, we didn't see in the server response
                    // so we should locally remove it since it may have been "permanently"
                    // deleted on the server 

                    foreach (String key in localKeys)
                    {
                        // Locally remove notes we didn't get a remote copy of
                        this.ExpungeNote(this.GetNote(key));
                    }

                }

                catch (SerializationException) { }
                catch (System.InvalidCastException) { }
            }

            // start to retrieve notes
            this.startNoteFetch();
        }

        /// <summary>
        /// With key "abc", gives the data path plus "/abc", then the auth and email parameters; a
        /// null key leaves off the key segment.
        /// </summary>
        private String getDataUri(string key)
        {
            string uri = "https://simple-note.appspot.com/api2/data";
            if (key != null)
            {
                uri = uri + "/" + key;
            }

            uri = uri + "?"
                     + "auth=" + App.Credentials.token
                     + "&" + "email=" + Uri.EscapeDataString(App.Credentials.Username);

            return uri;
        }

        private WebClient getWebClient()
        {
            WebClient client = new WebClient();
            client.Headers["User-Agent"] = App.Settings.UserAgent;

            return client;

        }

        /// <summary>
        /// An empty queue ends the sync, and index is dropped so the next sync rebuilds it from
        /// page one.
        /// </summary>
        private void startNoteFetch()
        {
            String nextKey = this.getNextKeyForRemoteOp();
            if (nextKey == null)
            {
                this.index = null;
                this.refreshInProcess = false;
                App.Status.Message = MetroNoteResources.IndexSyncFinished;           
}
            else
            {

                try
                {
                    string uri = this.getDataUri(nextKey);

                    client.DownloadStringAsync(new Uri(uri), nextKey);
                }
                catch (WebException) { } // Added to handle lack of Internet
            }
        }

        /// <summary>
        /// The key is removed before merging, and the next fetch follows whether or not this one
        /// succeeded.
        /// </summary>
        void finishRemoteFetch(object sender, DownloadStringCompletedEventArgs e)
        {
            string key = (string)e.UserState;

            this.inFlightKeys.Remove(key);

            try
            {
                if (e.Error == null)
                {
                    mergeRemoteNote(e.Result, key);
                }
                else
                {
                    App.Status.Message = MetroNoteResources.IndexSyncFailed;
                }
            }
            catch (WebException) { } // Added to handle lack of Internet

            this.startNoteFetch();
        }

        void mergeRemoteNote(String json, String localKey)
        {
            // Counted before parsing, so a reply that fails to parse still counts as received.
            this.remoteNoteCountReceived++;
            App.Status.Message = MetroNoteResources.IndexSyncOK;

            Note remoteNote = this.convertJsonToNote(json);
            if (remoteNote == null)
            {
                return;
            }
            Note localNote  = this.GetNote(localKey);

            // Tag links are undone before Merge and rebuilt after, since the merge can change the
            // note's tag list.
            if (localNote != null)
            {
                // Handle this note as a merge with a locally existing note
                DeleteTagsFromNote(localNote);
                localNote.Merge(remoteNote);
                AddTagsFromNote(localNote);
            }
            else
            {
                // Handle this note as a new note from the server
                AddTagsFromNote(remoteNote);

                InsertRemoteNote(remoteNote);
            }
            this.NoteChanged = true;
        }

        /// <summary>
        /// Marks the note as synced, not new and not dirty, writes its file, then adds it to Notes.
        /// </summary>
        void InsertRemoteNote(Note note)
        {

             // Boilerplate copied from SimpleNote WP
            note.Synced = true;
            note.IsNew = false;
            note.Dirty = false;

            this.SaveNote(note);
            this.Notes.Add(note);

        }

        /// <summary>
        /// A linear scan returning the first note with that key, or null for a null or unknown key.
        /// </summary>
        public Note GetNote(String _key)
        {
            if (_key == null)
            {
                return null;
            }

            foreach (Note note in Notes)
            {
                if (note.Key == _key)
                {
                    return note;
                }
            }

            return null;
        }

        internal void PinNote(Note note)
        {
            if (note.Pinned)
            {
                note.Pinned = false;
            }
            else
            {
                note.Pinned = true;
            }

        }

        /// <summary>
        /// Throws IsolatedStorageException for a key that isNoteFileName rejects.
        /// </summary>
        public string GetNotePath(string key)
        {
            if (!isNoteFileName(key))
            {
                throw new IsolatedStorageException("Invalid note key " + key);
            }
            return notesDir + "/" + key;
        }

        /// <summary>
        /// Rejects keys containing '/' or '\' and the names "." and "..". For example, "a/b" fails
        /// and "abc" passes; null passes.
        /// </summary>
        private static bool isNoteFileName(string key)
        {
            return key == null
                || (key.IndexOfAny(new char[] { '/', '\\' }) < 0 && key != "." && key != "..");
        }

        /// <summary>
        /// Writes the note's full JSON to its file. On any caught failure it sets Dirty back to
        /// true, posts a status and removes the file.
        /// </summary>
        internal void SaveNote(Note note)
        {
            if (!isNoteFileName(note.Key))
            {
                App.Status.Message = "Failed to save note " + note.Key;
                return;
            }

            string path = GetNotePath(note.Key);

            // Handle initial note creation
            FileMode fileMode = FileMode.Truncate;
            // Truncate fails on a missing file, so a new note needs OpenOrCreate.
            if (!store.FileExists(path))
            {
                fileMode = FileMode.OpenOrCreate;
            }

            bool noteSaveSucceeded = false;
            try
            {
                // Cleared before writing and restored below if the write fails, so SaveDirtyNotes
                // and later edits see the true state.
                note.Dirty = false;

                using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(path, fileMode, store))
                {
                    noteSerializer.WriteObject(fileStream, note);
                }
                noteSaveSucceeded = true;
            }
            catch (IsolatedStorageException) { }

            // Needed in case deserialization fails
            catch (IOException) { }
            catch (System.InvalidCastException) { }
            catch (System.Runtime.Serialization.SerializationException) { }

            if (noteSaveSucceeded == false)
            {
                // not saved after all, so a later save tries again
                note.Dirty = true;

                if (note == null || note.Key == null)
                {
                    App.Status.Message = "Failed to save note";
                }
                else
                {
                    App.Status.Message = "Failed to save note " + note.Key;
                }

                try
                {
                    // In error cases where we can't serialize, let's delete the file we got
                    if (store != null && store.FileExists(path))
                        store.DeleteFile(path);
                }
                catch (Exception) { }

            }
        }

        /// <summary>
        /// Round-trips the note through the full Note serializer and discards the result; only a
        /// SerializationException is caught inside.
        /// </summary>
        public void TestJsonSerialization(Note note)
        {
            string responseJson = this.convertNoteToJson(note, typeof(Note));

            this.convertJsonToNote(responseJson);

        }


        internal void BackupNote(Note note)
        {
            // A single backup slot; each call overwrites the previous copy.
            note.BackupContent = note.Content;
            App.Status.Message = MetroNoteResources.IndexBackedUp;
        }

        internal void RestoreNote(Note note)
        {
            // Restores only a non-empty backup; otherwise the content is left unchanged.
            if ((note.BackupContent != null) && (note.BackupContent != ""))
            {
                note.Content = note.BackupContent;
                App.Status.Message = MetroNoteResources.IndexRestored;
            }
            else
            {
                App.Status.Message = MetroNoteResources.IndexNoBackupExists;
            }
        }

        internal void TrashNote(Note note)
        {
            // Only sets the flag; the file and list entry remain, and ActiveNoteCount leaves the
            // note out.
            note.Deleted = true;
        }

        internal void UntrashNote(Note note)
        {
            note.Deleted = false;
        }

        /// <summary>
        /// Removes the file, then the in-memory note and its tag links; a null note is ignored.
        /// </summary>
        internal void ExpungeNote(Note note)
        {
            if (note != null)
            {
                this.DeleteNoteFile(note.Key);
                this.DeleteNote(note);
            }
        }

        /// <summary>
        /// An invalid key makes GetNotePath throw IsolatedStorageException, which is caught here
        /// like a failed delete.
        /// </summary>
        internal void DeleteNoteFile(string key)
        {
            try
            {
                store.DeleteFile(GetNotePath(key));
            }
            catch (IsolatedStorageException)
            {
                App.Status.Message = "Error: problem deleting " + key;
            }
        }

        /// <summary>
        /// Unlinks tags before removing the note from Notes; the file is left in place.
        /// </summary>
        internal void DeleteNote(Note note)
        {
            if (note != null)
            {
                this.DeleteTagsFromNote(note);
                this.Notes.Remove(note);
            }
        }

        /// <summary>
        /// Set by mergeRemoteNote and AddDirtyNote; this class clears it only in the constructor.
        /// </summary>
        public bool NoteChanged;

        /// <summary>
        /// The type argument picks the serializer, and any type other than the two simple ones uses
        /// the full Note serializer. Returns the UTF-8 text, or null after a
        /// SerializationException.
        /// </summary>
        private string convertNoteToJson(Note note, Type type)
        {

            try
            {
                using (MemoryStream stream = new MemoryStream())
                {

                    if (type == typeof(NoteSimpleReceive))
                    {
                        NoteSimpleReceive postObj = new NoteSimpleReceive(note);
                        this.noteSimpleReceiveSerializer.WriteObject(stream, postObj);
                    }


                    else if (type == typeof(NoteSimpleSend))
                    {
                        NoteSimpleSend postObj = new NoteSimpleSend(note);
                        this.noteSimpleSendSerializer.WriteObject(stream, postObj);
                    }

                    else
                    {
                        this.noteSerializer.WriteObject(stream, note);
                    }

                    byte[] arr = stream.ToArray();
                    string jsonString = Encoding.UTF8.GetString(arr, 0, arr.Length);
                    stream.Close();
                    return jsonString;
                }
            }
            catch (SerializationException)
            {
                App.Status.Message = "Error: converting note to json";
                return null;
            }
        }

        /// <summary>
        /// Parses with the full Note serializer; returns null on a SerializationException, or when
        /// the result is not a Note.
        /// </summary>
        private Note convertJsonToNote(string json)
        {
            try
            {
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json));
                Note note = this.noteSerializer.ReadObject(stream) as Note;
                stream.Close();
                return note;
            }
            catch (SerializationException)
            {
                App.Status.Message = "Error: converting json to note";
                return null;
            }
        }

        /// <summary>
        /// Adding a key twice keeps one entry, but NoteChanged is set on every call.
        /// </summary>
        internal void AddDirtyNote(string key)
        {
            this.NoteChanged = true;

            if (!this.dirtyNoteKeys.ContainsKey(key))
            {
                dirtyNoteKeys.Add(key, 1);
            }
        }

        internal void RemoveDirtyNote(string key)
        {
            if (this.dirtyNoteKeys.ContainsKey(key))
            {
                dirtyNoteKeys.Remove(key);
            }
        }

        /// <summary>
        /// Saves only notes still in Notes and still Dirty, then clears the whole set, including
        /// keys it skipped.
        /// </summary>
        internal void SaveDirtyNotes()
        {
            foreach (string key in this.dirtyNoteKeys.Keys)
            {
                Note note = GetNote(key);
                if ( note != null && note.Dirty )
                {
                    this.SaveNote(note);
                }
            }
            this.dirtyNoteKeys.Clear();
        }

        internal int ActiveNoteCount()
        {
            int count = 0;
            foreach (Note note in Notes)
            {
                if (!note.Deleted)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Sets each tag's Active according to whether the note contains it, and points every tag's
        /// ActiveNote at the note. Null tags are only reported.
        /// </summary>
        internal void ActivateTags(Note note)
        {
            if (note == null)
            {
                App.Status.Message = "Error: null note when activating tags";
                return;
            }

            foreach (Tag tag in Tags)
            {
                if (tag != null)
                {
                    if (note.Contains(tag))
                    {
                        tag.Active = true;
                    }
                    else
                    {
                        tag.Active = false;
                    }
                    tag.ActiveNote = note;
                }
                else
                {
                    App.Status.Message = "Error: null tag when activating tags";
                }
            }
        }

        /// <summary>
        /// Clears ActiveNote on every tag but leaves Active as it was.
        /// </summary>
        internal void DeactivateTags(Note note)
        {
            if (note == null)
            {
                App.Status.Message = "Error: null note when deactivating tags";
                return;
            }

            foreach (Tag tag in Tags)
            {
                if ( tag == null )
                {
                    App.Status.Message = "Error: null tag when deactivating tags";
                }
                else
                {
                    tag.ActiveNote = null;
                }
            }
        }

        /// <summary>
        /// The tag is unlinked from its notes before it leaves Tags, and "Tags" is announced
        /// afterwards.
        /// </summary>
        internal void DeleteTag(Tag tag)
        {
            if (tag != null)
            {
                tag.DeleteTagFromNotes();
                Tags.Remove(tag);
                this.NotifyPropertyChanged("Tags");
            }
        }

        /// <summary>
        /// Links each tag string of the note to the shared tag of the same description, ignoring
        /// case. A string with no match is handed to Tag.GetNewTag, and the note's tag string is
        /// rebuilt at the end.
        /// </summary>
        private void AddTagsFromNote(Note note)
        {
            note.InitializeTagList();

            // Go through each tag from the note and add it if the shared
            // single tag static instance isn't there yet

            // This optimization still takes O(n^2) time because we walk the tags
            // from the note and then walk through the master tags list to see if
            // the tag description is already there

            foreach (String tagString in note.tags)
            {
                // Null, empty or whitespace tag strings are skipped with a status message.
                if (String.IsNullOrWhiteSpace(tagString))
                {
                    App.Status.Message = "Error: skipped empty tag";
                    continue;
                }

                Boolean foundIt = false;

                // Every match found is linked, not only the first one.
                foreach (Tag masterTag in this.Tags)
                {
                    // If the tag already exists and the note doesn't 
                    // have it (this should be pretty common) then
                    // add both pointers if there is a match on the description

                    if (masterTag == null)
                    {
                        App.Status.Message = "Error: skipped null tag";
                    }
                    else if (masterTag.Description.Equals(tagString, StringComparison.InvariantCultureIgnoreCase))
                    {
                        masterTag.AddNote(note);
                        note.AddTagNoRefresh(masterTag);
                        foundIt = true;
                    }
                }

                if (foundIt == false)
                {
                    // note was constructed with this tag list, so the master tag doesn't exist 
                    Tag.GetNewTag( note, tagString);
                }
            }

            note.AssignTagString();

        }

        /// <summary>
        /// Matches descriptions with an exact, case-sensitive comparison and unlinks the note and
        /// tag in both directions.
        /// </summary>
        private void DeleteTagsFromNote(Note note)
        {
            foreach (String tagString in note.tags)
            {
                // Find the tag that matches the string
                foreach (Tag tag in Tags)
                {
                    if (tag.Description == tagString)
                    {
                        tag.RemoveNote(note);
                        note.RemoveTagNoRefresh(tag);
                    }
                }
            }
        }

        // called by AddTag class to determine whether to create a new tag with given string 
        internal bool IsUniqueTagDescription(string tagString)
        {
            // Ignores case; for example, "Work" is not unique when "work" exists.
            foreach (Tag tag in this.Tags)
            {
                if (tagString.Equals(tag.Description, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        internal void SortTags()
        {
            this.Tags.BubbleSort();
        }

        private CollectionViewSource cvs;

        internal void SetCollectionViewSource(CollectionViewSource cvs)
        {
            this.cvs = cvs;
        }

    }

    public static class ListExtension
    {
        /// <summary>
        /// Sorts in place by IComparable with early exit. For example, [c,a,b] becomes [a,c,b] and
        /// then [a,b,c] in the first pass, and the second pass finds no swap and stops. Every
        /// element must implement IComparable.
        /// </summary>
        public static void BubbleSort(this IList list)
        {
            bool done = false;

            for (int i = list.Count - 1; i >= 0 && !done; i--)
            {
                done = true;
                for (int j = 1; j <= i; j++)
                {
                    object previous = list[j - 1];
                    object current = list[j];
                    if (((IComparable)previous).CompareTo(current) > 0)
                    {
                        // The swap is done with Remove and Insert rather than index assignment; on
                        // an ObservableCollection each swap raises remove and add notifications.
                        list.Remove(previous);
                        list.Insert(j, previous);
                        done = false;
                    }
                }
            }
        }
    }

}

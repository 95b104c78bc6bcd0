/*
 * Models a note that is kept locally and exchanged with a remote copy: NoteSimpleSend holds the
 * fields sent out, NoteSimpleReceive adds server identity and version fields, and Note adds local
 * bookkeeping, change notification and derived display text. Setters that change note data set
 * Dirty, which stamps modifydate with the current Unix seconds, clears Synced and registers Key
 * with App.ViewModel.AddDirtyNote. Title and subtitle come from the content's first line and the
 * remainder. User tags are kept as Tag objects in tagList and copied into the string list tags;
 * pinned, markdown and unread are flags stored in systemtags. Merge folds a remote copy into the
 * local note.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace MetroNote
{
    [DataContract]
    public class NoteSimpleSend
    {
        [DataMember]
        public int deleted { get; set; }
        [DataMember]
        public double modifydate { get; set; }
        [DataMember]
        public double createdate { get; set; }
        [DataMember]
        public List<string> tags { get; set; }
        [DataMember]
        public List<string> systemtags { get; set; }
        [DataMember]
        public string content { get; set; }

        /// <summary>
        /// Copies list references rather than the lists, so the send object shares tags and
        /// systemtags with the note.
        /// </summary>
        public NoteSimpleSend(Note s)
        {
            deleted = s.deleted;
            modifydate = s.modifydate;
            createdate = s.createdate;
            tags = s.tags;
            systemtags = s.systemtags;
            content = s.content;
        }

        public NoteSimpleSend()
        {
        }
    }

    [DataContract]
    public class NoteSimpleReceive : NoteSimpleSend
    {
        [DataMember]
        public string key {get;set;}
        [DataMember]
        public int syncnum {get;set;}
        [DataMember]
        public int version {get;set;}
        [DataMember]
        public int minversion {get;set;}
        [DataMember]
        public string sharekey {get;set;}
        [DataMember]
        public string publishkey {get;set;}
        /// <summary>
        /// Copies every receive field from the note; the lists are shared by reference, not cloned.
        /// </summary>
        public NoteSimpleReceive(Note s)
        {
            key = s.key;
            deleted = s.deleted;
            modifydate = s.modifydate;
            createdate = s.createdate;
            syncnum = s.syncnum;
            version = s.version;
            minversion = s.minversion;
            sharekey = s.sharekey;
            publishkey = s.publishkey;
            tags = s.tags;
            systemtags = s.systemtags;
            content = s.content;
        }

        public NoteSimpleReceive()
        {
        }
    }

    [DataContract]
    public class Note : NoteSimpleReceive, INotifyPropertyChanged
    {
        /// <summary>
        /// localKey is a GUID that identifies a note before key is assigned; it is cleared once key
        /// is set.
        /// </summary>
        [DataMember]
        public string localKey;
        [DataMember]
        public bool dirty = false;
        [DataMember]
        public string backupcontent;

        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        public string title;
        /// <summary>
        /// subtitle, tagList and tagString carry no DataMember, so after deserialization they can
        /// be null; Subtitle and InitializeTagList rebuild the first two on demand.
        /// </summary>
        public string subtitle;
        List<Tag> tagList;
        string tagString;

        /// <summary>
        /// Order matters: localKey must exist before any Dirty assignment, because Dirty passes Key
        /// to AddDirtyNote, and systemtags must exist before Markdown is set, because
        /// addToListIfNotPresent adds to a fresh local list when given null, leaving the note's
        /// list unchanged.
        /// </summary>
        public Note()
        {
            localKey = Guid.NewGuid().ToString();
            deleted = 0;
            int now = getSecondsSinceEpoch();
            createdate = now;
            modifydate = now;
            tags = new List<string>();
            systemtags = new List<string>();
            if (App.Settings.MarkdownByDefault)
            {
                Markdown = true;
            }

            tagString = "";
            tagList = new List<Tag>();
            content = "";
            Synced = false;
            IsNew = true;
            // Setting Dirty last re-stamps modifydate and registers the new note under its
            // localKey.
            Dirty = true;
        }

        /// <summary>
        /// Builds a local note from a received copy; missing tag lists become empty lists, and the
        /// note starts clean and synced. Dirty = false leaves modifydate as received. tagList and
        /// tagString are not filled here.
        /// </summary>
        public Note(NoteSimpleReceive s)
        {
            key = s.key;
            deleted = s.deleted;
            modifydate = s.modifydate;
            createdate = s.createdate;
            syncnum = s.syncnum;
            version = s.version;
            minversion = s.minversion;
            sharekey = s.sharekey;
            publishkey = s.publishkey;
            tags = s.tags;
            systemtags = s.systemtags;
            content = s.content;

            if (tags == null)
            {
                tags = new List<string>();
            }
            if (systemtags == null)
            {
                systemtags = new List<string>();
            }

            Synced = true;
            IsNew = false;
            Dirty = false;
        }

        public string Key
        {
            // Returns the assigned key once present, otherwise the locally generated GUID.
            get { if (key == null) { return localKey; } else { return key; } }
            set
            {
                if ((value != key))
                {
                    key = value;
                    localKey = null; // no need to track it separately any more
                    // Dirty runs after key is assigned, so AddDirtyNote receives the new key.
                    Dirty = true;
                    NotifyPropertyChanged("Key");
                }
            }
        }

        /// <summary>
        /// Counts whole seconds from the Unix epoch to now in UTC; the int cast drops the fraction,
        /// so 12.9 elapsed seconds becomes 12.
        /// </summary>
        int getSecondsSinceEpoch()
        {
            TimeSpan span = DateTime.UtcNow - new DateTime(1970, 1, 1);
            return (int)span.TotalSeconds;
        }

        [DataMember]
        public bool IsNew { get; set; }

        [DataMember]
        public bool Synced { get; set; }

        public string SyncStateString
        {
            get
            {
                if (Synced)
                {
                    return "Synced";
                }
                else
                {
                    return "Unsynced";
                }
            }
        }

        /// <summary>
        /// Each true assignment, even on an already dirty note, re-stamps modifydate, clears Synced
        /// and calls AddDirtyNote again; false only clears the flag and leaves modifydate alone.
        /// </summary>
        public bool Dirty
        {
            get { return dirty; }
            set
            {
                if (value == true)
                {
                    // update the modified date when marking a note as dirty
                    modifydate = getSecondsSinceEpoch();
                    dirty = true;
                    Synced = false;
                    App.ViewModel.AddDirtyNote(Key);
                    NotifyPropertyChanged("ModifyDate");
                }
                else
                {
                    dirty = false;
                }
            }
        }

        public string BackupContent
        {
            get { return backupcontent; }
            set
            {
                if (backupcontent != value)
                {
                    backupcontent = value;
                    Dirty = true;
                }
            }
        }

        /// <summary>
        /// The getter treats any nonzero deleted value as deleted; the setter stores only 0 or 1
        /// and marks the note dirty only when the state changes.
        /// </summary>
        public bool Deleted
        {
            get
            { 
                if (deleted != 0) 
                    return true; 
                else 
                    return false; 
            }
            set
            {
                int del = 0;
                if (deleted == 1)
                {
                    del = 1;
                }
                if (value != (del > 0))
                {
                    if ((value))
                    {
                        this.deleted = 1;
                    }
                    else
                    {
                        this.deleted = 0;
                    }
                    Dirty = true;
                    NotifyPropertyChanged("Deleted");
                }
            }
        }

        private void NotifyPropertyChanged(String propertyName)
        {
            // PropertyChanged is null while nothing is subscribed.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Recomputed lazily from content whenever title is null or empty, so a note whose derived
        /// title is empty runs assignTitle on every read.
        /// </summary>
        public string Title
        {
            get
            {
                if (title == null || title == "")
                {
                    assignTitle();
                }
                return title;
            }
        }

        /// <summary>
        /// Only a null subtitle triggers recomputation; an empty subtitle is kept.
        /// </summary>
        public string Subtitle
        {
            get
            {
                if (subtitle == null)
                {
                    assignTitle();
                }
                return subtitle;
            }
        }

        public string Content
        {
            get { return content; }
            set
            {
                if (value != content)
                {
                    // Normalizing \r\n and lone \r to \n lets assignTitle split on \n alone; for
                    // example "a\r\nb" is stored as "a\nb". A null value that differs from content
                    // throws here.
                    content = value.Replace("\r\n", "\n").Replace("\r", "\n");
                    Dirty = true;
                    assignTitle();
                    NotifyPropertyChanged("Content");
                }
            }
        }

        /// <summary>
        /// No setter: modifydate changes only through Dirty or Merge; the cast truncates fractional
        /// seconds.
        /// </summary>
        public long ModifyDate
        {
            get { return (long)modifydate; }
        }

        public long CreateDate
        {
            get { return (long)createdate; }
            set
            {
                if (value != createdate)
                {
                    createdate = value;
                    Dirty = true;
                    NotifyPropertyChanged("CreateDate");
                }
            }
        }

        public int SyncNum
        {
            get { return syncnum; }
            set
            {
                if (value != syncnum)
                {
                    syncnum = value;
                    Dirty = true;
                    NotifyPropertyChanged("SyncNum");
                }
            }
        }

        public string SystemTagsString
        {
            get
            {
                return stringListToString(systemtags);
            }
        }

        /// <summary>
        /// Joins with ", " between items: ["a", "b", "c"] gives "a, b, c" and an empty list gives
        /// an empty string; a null list throws.
        /// </summary>
        string stringListToString(List<string> ts)
        {
            string tagString = "";
            for (int i = 0; i < ts.Count; i++)
            {
                tagString += ts[i];
                if (i < ts.Count - 1)
                {
                    tagString += ", ";
                }
            }
            return tagString;
        }

        /// <summary>
        /// Splits content at the first \n: the first line becomes title and the rest, with newlines
        /// turned into spaces, becomes subtitle, so "Shop\nmilk\neggs" gives "Shop" and "milk
        /// eggs". Without a newline, title is at most the first 100 characters and subtitle is
        /// empty. Null content empties title but keeps subtitle. Change events fire only for values
        /// that actually changed.
        /// </summary>
        void assignTitle()
        {
            string oldTitle = title;
            string oldSubtitle = subtitle;
            if (content != null)
            {
                int index = content.IndexOf("\n");
                if (index >= 0)
                {
                    title = content.Substring(0, index);

                    // Replace("  ", " ") makes a single pass, so a run of three spaces shrinks to
                    // two, not one.
                    subtitle = content.Substring(index + 1).Replace("\n", " ").Replace("  ", " ").Trim();
                }
                else
                {
                    int toChar = 100;
                    if (content.Length < 100)
                    {
                        toChar = content.Length;
                    }
                    title = content.Substring(0, toChar);
                    subtitle = "";
                }
            }
            else
            {
                title = "";
            }

            if (oldTitle != title)
            {
                NotifyPropertyChanged("Title");
            }

            if (oldSubtitle != subtitle)
            {
                NotifyPropertyChanged("Subtitle");
            }
        }

        /// <summary>
        /// tagList may be null after deserialization; the add, remove and Contains methods call
        /// this first.
        /// </summary>
        public void InitializeTagList()
        {
            if (tagList == null)
            {
                tagList = new List<Tag>();
            }
        }

        /// <summary>
        /// Updates tagList and, only when it changed, rebuilds tags and TagsString and marks the
        /// note dirty.
        /// </summary>
        public void AddTag(Tag tag)
        {
            InitializeTagList();
            if (!tagList.Contains(tag))
            {
                tagList.Add(tag);
                AssignTagsFromTagList();
            }
        }

        public void RemoveTag(Tag tag)
        {
            InitializeTagList();
            if (tagList.Contains(tag))
            {
                tagList.Remove(tag);
                AssignTagsFromTagList();
            }
        }

        /// <summary>
        /// Changes only tagList, leaving tags, TagsString and Dirty untouched until
        /// AssignTagsFromTagList is called, so several edits can share one refresh.
        /// </summary>
        public void AddTagNoRefresh(Tag tag)
        {
            InitializeTagList();
            if (!tagList.Contains(tag))
            {
                tagList.Add(tag);
            }
        }

        public void RemoveTagNoRefresh(Tag tag)
        {
            InitializeTagList();
            if (tagList.Contains(tag))
            {
                tagList.Remove(tag);
            }
        }

        /// <summary>
        /// Rebuilds tags from each Tag's Description in tagList order, then passes them to
        /// AssignTagString. tagList must be non-null here, since this method does not call
        /// InitializeTagList.
        /// </summary>
        public void AssignTagsFromTagList()
        {
            tags.Clear();
            foreach(Tag t in tagList)
            {
                Console.WriteLine(t.Description);
                tags.Add(t.Description);
            }
            AssignTagString();
            Dirty = true;
        }

        /// <summary>
        /// TagsString changes only here; tags goes through BubbleSort before being joined into
        /// tagString.
        /// </summary>
        public void AssignTagString()
        {
            tags.BubbleSort();

            tagString = stringListToString(tags);
            NotifyPropertyChanged("TagsString");
        }

        public string TagsString
        {
            get
            {
                return tagString;
            }
        }

        public bool Contains(Tag tag)
        {
            InitializeTagList();
            return tagList.Contains(tag);
        }

        /// <summary>
        /// Marks the note dirty only when the tag was actually added; a duplicate leaves the note
        /// unchanged.
        /// </summary>
        public void AddSystemTag(string tag)
        {
            if (addToListIfNotPresent(tag, systemtags))
            {
                Dirty = true;
            }
        }

        public void RemoveSystemTag(string tag)
        {
            if (removeFromList(tag, systemtags))
            {
                Dirty = true;
            }
        }

        public bool SystemTagContains(string tag)
        {
            return isInList(tag, systemtags);
        }

        /// <summary>
        /// Uses ordinal string equality; a null list counts as not containing the tag.
        /// </summary>
        bool isInList(string t, List<string> ts)
        {
            if (ts == null) return false;

            foreach (var i in ts)
            {
                if (t == i)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when t was appended; when ts is null, the new list exists only inside
        /// this method, so the caller's list stays null.
        /// </summary>
        bool addToListIfNotPresent(string t, List<string> ts)
        {
            if (ts == null)
            {
                ts = new List<string>();
            }

            foreach (var i in ts)
            {
                if (t == i)
                    return false;
            }

            ts.Add(t);

            return true;
        }

        /// <summary>
        /// Returns whether an item was removed; List.Remove drops only the first match.
        /// </summary>
        bool removeFromList(string t, List<string> ts)
        {
            if (ts == null) return false;
            return ts.Remove(t);
        }

        public string SizeString
        {
            get
            {
                // Counts UTF-16 code units of content, so "hi" gives "2 chars".
                return content.Length + " chars";
            }
        }

        /// <summary>
        /// Pinned, Markdown and Unread each map a flag to the presence of a fixed string in
        /// systemtags; setting one adds or removes that string and fires a change event only when
        /// the state flips.
        /// </summary>
        public bool Pinned
        {
            get
            {
                if (isInList("pinned", systemtags)) return true;
                else return false;
            }
            set
            {
                bool p = isInList("pinned", systemtags);
                if (value != p)
                {
                    if ((value))
                    {
                        AddSystemTag("pinned");
                    }
                    else
                    {
                        RemoveSystemTag("pinned");
                    }
                    Dirty = true;
                    NotifyPropertyChanged("Pinned");
                }
            }
        }

        public bool Markdown
        {
            get
            {
                if (isInList("markdown", systemtags)) return true;
                else return false;
            }
            set
            {
                bool p = isInList("markdown", systemtags);
                if (value != p)
                {
                    if ((value))
                    {
                        AddSystemTag("markdown");
                    }
                    else
                    {
                        RemoveSystemTag("markdown");
                    }
                    Dirty = true;
                    NotifyPropertyChanged("Markdown");
                }
            }
        }

        public bool Unread
        {
            get
            {
                if (isInList("unread", systemtags)) return true;
                else return false;
            }
            set
            {
                bool p = isInList("unread", systemtags);
                if (value != p)
                {
                    if ((value))
                    {
                        AddSystemTag("unread");
                    }
                    else
                    {
                        RemoveSystemTag("unread");
                    }
                    Dirty = true;
                    NotifyPropertyChanged("Unread");
                }
            }
        }

        /// <summary>
        /// Takes the remote copy as authoritative: key, deletion, dates, version fields, tag lists
        /// and content come from remoteNote, and localKey is dropped. tags and systemtags are
        /// assigned by reference, so both notes share the same lists afterwards.
        /// </summary>
        internal void Merge(Note remoteNote)
        {
            key = remoteNote.key;
            localKey = null; // no more local key

            if (Deleted != remoteNote.Deleted)
            {
                // Going through the property keeps deleted at 0 or 1 and marks the note dirty.
                Deleted = remoteNote.Deleted;
                NotifyPropertyChanged("Deleted");
            }

            if (createdate != remoteNote.CreateDate)
            {
                createdate = remoteNote.CreateDate;
                NotifyPropertyChanged("CreateDate");
            }

            SyncNum = remoteNote.SyncNum;
            version = remoteNote.version;
            minversion = remoteNote.minversion;
            sharekey = remoteNote.sharekey;
            publishkey = remoteNote.publishkey;

            // != compares list references, not contents, so any distinct list object is replaced.
            if (tags != remoteNote.tags)
            {
                tags = remoteNote.tags;
                NotifyPropertyChanged("TagsString");
            }

            if (systemtags != remoteNote.systemtags)
            {
                systemtags = remoteNote.systemtags;
                NotifyPropertyChanged("SystemTagsString");
            }

            if (Pinned != remoteNote.Pinned)
            {
                Pinned = remoteNote.Pinned;
                NotifyPropertyChanged("Pinned");
            }

            // Content's setter normalizes line endings and recomputes title and subtitle; a null
            // remote content keeps the local text.
            if (remoteNote.Content != null && Content != remoteNote.Content)
            {
                Content = remoteNote.Content;
                NotifyPropertyChanged("Content");
                NotifyPropertyChanged("Title");
                NotifyPropertyChanged("Subtitle");
            }

            IsNew = false;
            // Dirty = true re-stamps modifydate with the current time and clears Synced, so the
            // remote modifydate and Synced = true must come after it; the note also stays
            // registered through AddDirtyNote.
            Dirty = true;

            if (modifydate != remoteNote.ModifyDate)
            {
                modifydate = remoteNote.ModifyDate;
                NotifyPropertyChanged("ModifyDate");
            }
            Synced = true;
            NotifyPropertyChanged("Synced");
        }
    }
}

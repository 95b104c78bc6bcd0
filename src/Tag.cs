/*
 * Represents a note tag that keeps a two-way link with the notes that carry it. New tags come only
 * from GetNewTag, which registers the tag in App.ViewModel.Tags and links it to the note from both
 * sides. Renaming is guarded by a uniqueness check and makes every linked note rebuild its tags.
 * Toggling Active attaches the tag to ActiveNote or detaches it. Tags sort by Description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MetroNote
{
    public class Tag : INotifyPropertyChanged, IComparable
    {
        private string description;
        private bool active;
        private bool editing;
        /// <summary>
        /// Notes that carry this tag, kept free of duplicates by AddNote. Count reports its size.
        /// </summary>
        private List<Note> notes = new List<Note>();

        public static Tag GetNewTag(Note note)
        {
            return Tag.GetNewTag(note, "");
        }
        // We need the note because we need to create the bi-directional link from
        // the tag to the relevant notes.
        public static Tag GetNewTag(Note note, string description)
        {
            // The initializer runs the property setters, so Description passes the uniqueness
            // check. Active is set while ActiveNote is still null, so no note is linked here; the
            // explicit calls below do the linking.
            Tag t = new Tag { Active = true, Description = description, Editing = false};
            App.ViewModel.Tags.Add(t);
            // AddTagNoRefresh attaches the tag from the note's side, and AddNote records the
            // reverse link.
            note.AddTagNoRefresh(t);
            t.AddNote(note);
            return t;
        }
        /// <summary>
        /// Private so that tags are only made through GetNewTag.
        /// </summary>
        private Tag()
        {
        }
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                if (value != this.description)
                {
                    // On a duplicate the description stays as it was, and a status message is
                    // shown instead.
                    if (App.ViewModel.IsUniqueTagDescription(value))
                    {
                        // Flags the rename on the main view model, then has each linked note call
                        // AssignTagsFromTagList so it picks up the new text.
                        App.ViewModel.TagDescriptionChanged = true;
                        this.description = value;
                        foreach (Note n in this.notes)
                        {
                            n.AssignTagsFromTagList();
                        }
                        this.NotifyPropertyChanged("Description");
                    }
                    else
                    {
                        App.Status.Message = MetroNoteResources.TagsDuplicateTagsNotAllowed;
                    }
                }
            }
        }
        /// <summary>
        /// The note whose tags are being edited. Active toggles change links only for this note,
        /// and change no links while it is null.
        /// </summary>
        public Note ActiveNote { get; set; }
        public bool Active
        {
            get
            {
                return this.active;
            }
            set
            {
                if (value != this.active)
                {
                    this.active = value;
                    // Unchecking removes the tag from the note and the note from this tag.
                    // Checking re-adds both sides.
                    if (this.ActiveNote != null)
                    {
                        if (!this.active)
                        {
                            this.ActiveNote.RemoveTag(this);
                            this.RemoveNote(this.ActiveNote);

                        }
                        else
                        {
                            this.ActiveNote.AddTag(this);
                            this.AddNote(this.ActiveNote);
                        }
                    }
                    this.NotifyPropertyChanged("Active");
                    // Count changes whenever the link above changes, so it is notified along with
                    // Active.
                    this.NotifyPropertyChanged("Count"); // if we toggle, we need to update count
                }
            }
        }
        public bool Editing
        {
            get
            {
                return this.editing;
            }
            set
            {
                if (value != this.editing)
                {
                    this.editing = value;
                    this.NotifyPropertyChanged("Editing");
                }
            }
        }
        
        public int Count
        {
            get
            {
                return this.notes.Count;
            }
        }
        public void AddNote(Note note)
        {
            // The containment check makes repeated adds harmless.
            if (!this.notes.Contains(note))
            {
                this.notes.Add(note);
            }
        }
        public void RemoveNote(Note note)
        {
            if (this.notes.Contains(note))
            {
                this.notes.Remove(note);
            }
        }
        public void DeleteTagFromNotes()
        {
            foreach (Note n in this.notes)
            {
                n.RemoveTag(this);
            }
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        // Used to notify the page that a data context property changed
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        public int CompareTo(object obj)
        {
            Tag t = obj as Tag;
            if (t == null)
            {
                throw new ArgumentException("Object is not tag");
            }
            // Orders by Description using string.CompareTo, which is culture-sensitive. Comparing
            // with anything that is not a Tag throws ArgumentException.
            return this.Description.CompareTo(t.Description);
        }
    }
}

/*
 * Holds a description string alongside a VisibleNoteState value; both are settable properties.
 */
namespace MetroNote
{
    public class VisibleNoteFilterItem
    {
        public string Description
        {
            get;
            set;
        }

        public VisibleNoteState State
        {
            get;
            set;
        }
    }
}

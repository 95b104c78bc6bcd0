/*
 * Holds a description string alongside an integer Period; both are settable.
 */
namespace MetroNote
{
    public class SyncPeriodItem
    {
        public string Description
        {
            get;
            set;
        }

        public int Period
        {
            get;
            set;
        }
    }
}

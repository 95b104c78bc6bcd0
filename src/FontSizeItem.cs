/*
 * Holds a description string alongside a FontSize value; both are settable.
 */
namespace MetroNote
{
    public class FontSizeItem
    {
        public string Description
        {
            get;
            set;
        }

        public FontSize Size
        {
            get;
            set;
        }
    }
}

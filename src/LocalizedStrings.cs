/*
 * Exposes one shared MetroNoteResources instance so XAML can bind to localized strings through
 * this resource.
 */
namespace MetroNote
{
	public class LocalizedStrings
	{
		public LocalizedStrings ()
		{
		}

		private static MetroNoteResources localizedResources = new MetroNoteResources ();

		public MetroNoteResources LocalizedResources
		{
			get { return localizedResources; }
		}
	}
}

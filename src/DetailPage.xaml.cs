/*
 * Binds the page's DataContext to the note named by the Key query value; with no key the
 * DataContext is left unchanged, and leaving the page drops the note reference.
 */
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace MetroNote
{
	public partial class DetailPage : PhoneApplicationPage
	{
		private Note note;

		public DetailPage ()
		{
			InitializeComponent ();
			App.BindStatus (StatusText);
		}

		protected override void OnNavigatedTo (NavigationEventArgs e)
		{
			base.OnNavigatedTo (e);

			string key = "";
			if (NavigationContext.QueryString.TryGetValue ("Key", out key)) {
				note = App.ViewModel.GetNote (key);
				DataContext = note;
			}
		}

		protected override void OnNavigatedFrom (NavigationEventArgs e)
		{
			base.OnNavigatedFrom (e);
			note = null;
		}
	}
}

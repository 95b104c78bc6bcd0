/*
 * About page code that shows the purchase button only when IsFreeVersion returns true, and
 * launches phone tasks for a feedback e-mail, a store review and the store detail page.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace MetroNote
{
	public partial class Info : PhoneApplicationPage
	{
		public Info ()
		{
			InitializeComponent ();
			LayoutRoot.DataContext = App.Settings;
			Loaded += new RoutedEventHandler (InfoPage_Loaded);
		}

		private void InfoPage_Loaded (object sender, RoutedEventArgs e)
		{
			if (App.IsFreeVersion ())
				PurchaseAppButton.Visibility = Visibility.Visible;
		}

		private void EmailFeedback_Tap (object sender, System.Windows.Input.GestureEventArgs e)
		{
			EmailComposeTask emailTask = new EmailComposeTask ();
			// The recipient is whatever the text block shows, so changing that XAML text changes
			// where feedback goes.
			emailTask.To = EmailFeedback.Text;
			emailTask.Subject = "Feedback";
			emailTask.Show ();
		}

		private void RateAppButton_Click (object sender, RoutedEventArgs e)
		{
			MarketplaceReviewTask reviewTask = new MarketplaceReviewTask ();
			reviewTask.Show ();
		}

		private void PurchaseAppButton_Click (object sender, RoutedEventArgs e)
		{
			MarketplaceDetailTask detailTask = new MarketplaceDetailTask ();
			detailTask.ContentType = MarketplaceContentType.Applications;
			detailTask.ContentIdentifier = "00000000-0000-0000-0000-000000000000";
			detailTask.Show ();
		}
	}
}

// Stand-in for the phone platform: Microsoft.Phone.Tasks and .Marketplace. Each task prints what it
// would open, with its fields; the store's licence answers as an unpaid store does (IsTrial is true).
using System;
using System.Windows;

namespace Microsoft.Phone.Tasks
{
    public abstract class PhoneTask
    {
        internal static void Print(string task, params object[] fields)
        {
            PhoneHost.Output.WriteLine("task: " + task + " " + string.Join(", ", fields).Replace("\n", "\\n"));
        }
    }

    public class EmailComposeTask : PhoneTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            Print("e-mail", "to=" + To, "subject=" + Subject, "body=" + Body);
        }
    }

    public class SmsComposeTask : PhoneTask
    {
        public string Body { get; set; }

        public void Show()
        {
            Print("sms", "body=" + Body);
        }
    }

    public class PhoneCallTask : PhoneTask
    {
        public string PhoneNumber { get; set; }

        public void Show()
        {
            Print("call", "number=" + PhoneNumber);
        }
    }

    public class WebBrowserTask : PhoneTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Print("browser", "uri=" + Uri);
        }
    }

    public class MarketplaceReviewTask : PhoneTask
    {
        public void Show()
        {
            Print("store review");
        }
    }

    public enum MarketplaceContentType { Applications, Music }

    public class MarketplaceDetailTask : PhoneTask
    {
        public MarketplaceContentType ContentType { get; set; }
        public string ContentIdentifier { get; set; }

        public void Show()
        {
            Print("store detail", "type=" + ContentType, "id=" + ContentIdentifier);
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public sealed class LicenseInformation
    {
        /// <summary>No purchase is ever recorded on this phone, so the app is always a trial.</summary>
        public bool IsTrial()
        {
            return true;
        }
    }
}

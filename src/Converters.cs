/*
 * Both converters turn a bound count of seconds since the Unix epoch into display text, unless the
 * binding parameter supplies a non-empty format string, in which case the raw value is formatted
 * with it instead. The long form shows an absolute UTC date and time; the short form converts to
 * local time and picks a more compact form the older the date is. Neither supports converting
 * back, so bindings using them must be one-way.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace MetroNote
{
    public class LongDateFormatter : IValueConverter
    {
        private static DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string dateFormat = parameter as string;
            
            if (!string.IsNullOrEmpty(dateFormat))
            {
                return string.Format(culture, dateFormat, value);
            }

            // Unboxing requires the value to be a boxed long; a boxed int or double would throw
            // InvalidCastException.
            long seconds = (long)value;
            DateTime d = epoch.AddSeconds(seconds);

            return d.ToString("g", culture) + " UTC";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ShortDateFormatter : IValueConverter
    {
        private static DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string dateFormat = parameter as string;

            if (!string.IsNullOrEmpty(dateFormat))
            {
                return string.Format(culture, dateFormat, value);
            }

            long seconds = (long)value;
            DateTime d = epoch.AddSeconds(seconds).ToLocalTime();

            DateTime now = DateTime.Now;
            // Whole-day numbers let dates be compared by calendar day; with today as day 100, days
            // 97 to 99 show the weekday name and day 96 or earlier shows month and day.
            int modifiedDay = (int)(d.Date.Ticks / TimeSpan.TicksPerDay);
            int today = (int)(now.Date.Ticks / TimeSpan.TicksPerDay);

            // today
            if (modifiedDay == today)
            {
                return d.ToString("t", culture);
            }
            // within last four days
            else if (modifiedDay > today - 4)
            {
                return d.ToString("ddd", culture);
            }
            else
            {
                if (culture.Equals(System.Globalization.CultureInfo.InvariantCulture) || culture.Equals(new System.Globalization.CultureInfo("en-US")))
                {
                    return d.ToString("MMM d", culture);
                }
                else
                {
                    return d.ToString("d MMM", culture);
                }
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

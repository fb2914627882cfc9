// Stand-in for Syncfusion.SfCalendar.XForms.CalendarTappedEventArgs: the day a tap landed on.
using System;

namespace Syncfusion.SfCalendar.XForms
{
    /// <summary>
    /// Sent with SfCalendar.OnCalendarTapped.
    /// </summary>
    public class CalendarTappedEventArgs : EventArgs
    {
        internal CalendarTappedEventArgs(DateTime day)
        {
            DateTime = day;
        }

        /// <summary>
        /// The tapped day.
        /// </summary>
        public DateTime DateTime { get; }
    }
}

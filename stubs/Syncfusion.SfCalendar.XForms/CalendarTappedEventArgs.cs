// Stand-in for Syncfusion.SfCalendar.XForms.CalendarTappedEventArgs: sent when a tap lands on a day.
using System;

namespace Syncfusion.SfCalendar.XForms
{
    /// <summary>
    /// Sent with SfCalendar.OnCalendarTapped.
    /// </summary>
    public class CalendarTappedEventArgs : EventArgs
    {
    }
}

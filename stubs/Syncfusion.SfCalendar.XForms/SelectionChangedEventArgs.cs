// Stand-in for Syncfusion.SfCalendar.XForms.SelectionChangedEventArgs: sent when the selected day changes.
using System;

namespace Syncfusion.SfCalendar.XForms
{
    /// <summary>
    /// Sent with SfCalendar.SelectionChanged.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
    }
}

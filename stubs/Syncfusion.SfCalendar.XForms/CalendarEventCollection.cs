// Stand-in for Syncfusion.SfCalendar.XForms.CalendarEventCollection and CalendarInlineEvent: the
// events a calendar marks on its days.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    /// <summary>
    /// The events of a calendar's DataSource.
    /// </summary>
    public class CalendarEventCollection : ObservableCollection<CalendarInlineEvent>
    {
    }

    /// <summary>
    /// One event: a titled span of time with the colour of its mark.
    /// </summary>
    public class CalendarInlineEvent
    {
        public string Subject { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public Color Color { get; set; }
    }
}

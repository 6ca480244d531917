// Stand-in for WPFSamplesLib's MonthCalendar (namespace Microsoft.Samples.KMoore.WPFSamples.DateControls):
// hands on to WPF's own Calendar. SelectedDate is the Calendar's, and the routed event
// DateSelectionChanged is raised whenever the Calendar's selected dates change.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Samples.KMoore.WPFSamples.DateControls
{
    public delegate void DateSelectionChangedEventHandler(object sender, DateSelectionChangedEventArgs e);

    public class DateSelectionChangedEventArgs : RoutedEventArgs
    {
        public DateSelectionChangedEventArgs(RoutedEvent routedEvent, object source, DateTime? oldDate, DateTime? newDate)
            : base(routedEvent, source)
        {
            OldDate = oldDate;
            NewDate = newDate;
        }

        public DateTime? OldDate { get; }

        public DateTime? NewDate { get; }
    }

    public class MonthCalendar : Calendar
    {
        public static readonly RoutedEvent DateSelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "DateSelectionChanged", RoutingStrategy.Bubble, typeof(DateSelectionChangedEventHandler),
            typeof(MonthCalendar));

        private DateTime? _lastSelectedDate;

        public event DateSelectionChangedEventHandler DateSelectionChanged
        {
            add { AddHandler(DateSelectionChangedEvent, value); }
            remove { RemoveHandler(DateSelectionChangedEvent, value); }
        }

        protected override void OnSelectedDatesChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDatesChanged(e);
            DateTime? oldDate = _lastSelectedDate;
            _lastSelectedDate = SelectedDate;
            RaiseEvent(new DateSelectionChangedEventArgs(DateSelectionChangedEvent, this, oldDate, SelectedDate));
        }
    }
}

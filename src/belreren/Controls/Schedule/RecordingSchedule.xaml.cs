/*
 * Lets the user pick a recording start and end, each with a date, hour, minute and enable box, and
 * reports the choice through two bubbling routed events. The constructor and SetNewSchedule fill
 * the controls with the current date and time. The date properties follow the pickers as they
 * change, while hours, minutes and enable flags are copied from the controls only when OK is
 * pressed, just before OkRecClick is raised. Handlers of OkRecClick should therefore read the
 * public properties at that point, not earlier.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace belreren.Controls.Schedule
{
    public partial class RecordingSchedule
    {
        /// <summary>
        /// Bubble routing lets any ancestor element handle the cancel without holding a reference
        /// to this control; the CancelRecClick accessors below wrap this event.
        /// </summary>
        public static readonly RoutedEvent CancelRecClickEvent = EventManager.RegisterRoutedEvent(
            nameof(CancelRecClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RecordingSchedule));

        public static readonly RoutedEvent OkRecClickEvent = EventManager.RegisterRoutedEvent(
            nameof(OkRecClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RecordingSchedule));

        public RecordingSchedule()
        {
            InitializeComponent();

            // Start and end begin at the same moment, so an untouched form gives a zero-length
            // span; StartHour and the other time properties stay 0 until OK is pressed.
            var nowDate = DateTime.Now;
            BoxIsStart.IsChecked = true;
            StartDatePicker.SelectedDate = nowDate;
            EndDatePicker.SelectedDate = nowDate;
            StartDate = nowDate;
            EndDate = nowDate;
            NumUpDownStartHour.Value = nowDate.Hour;
            NumUpDownStartMin.Value = nowDate.Minute;
            NumUpDownEndHour.Value = nowDate.Hour;
            NumUpDownEndMin.Value = nowDate.Minute;
        }

        /// <summary>
        /// Repeats the constructor's resets and also unchecks BoxIsEnd, so a reused control drops
        /// an end choice left over from the previous schedule.
        /// </summary>
        public void SetNewSchedule()
        {
            var nowDate = DateTime.Now;
            BoxIsStart.IsChecked = true;
            BoxIsEnd.IsChecked = false;
            StartDatePicker.SelectedDate = nowDate;
            EndDatePicker.SelectedDate = nowDate;
            StartDate = nowDate;
            EndDate = nowDate;
            NumUpDownStartHour.Value = nowDate.Hour;
            NumUpDownStartMin.Value = nowDate.Minute;
            NumUpDownEndHour.Value = nowDate.Hour;
            NumUpDownEndMin.Value = nowDate.Minute;
        }

        /// <summary>
        /// StartDate and EndDate are also set by the picker handlers; the hour, minute and flag
        /// properties are written only by OkButtonOnClick.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int StartHour { get; set; }
        public int StartMinute { get; set; }
        public int EndHour { get; set; }
        public int EndMinute { get; set; }
        public bool IsEnd { get; set; }
        public bool IsStart { get; set; }

        // Provide CLR accessors for the event
        public event RoutedEventHandler CancelRecClick {
            add => AddHandler(CancelRecClickEvent, value);
            remove => RemoveHandler(CancelRecClickEvent, value);
        }

        // Provide CLR accessors for the event
        public event RoutedEventHandler OkRecClick {
            add => AddHandler(OkRecClickEvent, value);
            remove => RemoveHandler(OkRecClickEvent, value);
        }

        /// <summary>
        /// Each value is copied only when its control holds one, so a cleared control leaves the
        /// property's previous value in place. For example, with the start spinners at 21 and 30,
        /// StartHour becomes 21 and StartMinute becomes 30.
        /// </summary>
        void OkButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (NumUpDownStartHour.Value != null)
                StartHour = (int) NumUpDownStartHour.Value;
            if (NumUpDownStartMin.Value != null)
                StartMinute = (int) NumUpDownStartMin.Value;
            if (NumUpDownEndHour.Value != null)
                EndHour = (int) NumUpDownEndHour.Value;
            if (NumUpDownEndMin.Value != null)
                EndMinute = (int) NumUpDownEndMin.Value;
            if (BoxIsStart.IsChecked != null)
                IsStart = (bool) BoxIsStart.IsChecked;

            if (BoxIsEnd.IsChecked != null)
                IsEnd = (bool) BoxIsEnd.IsChecked;

            if (StartDatePicker.SelectedDate != null)
                StartDate = (DateTime) StartDatePicker.SelectedDate;

            if (EndDatePicker.SelectedDate != null)
                EndDate = (DateTime) EndDatePicker.SelectedDate;

            // Raised last, so handlers see every property already updated.
            RaiseEvent(new RoutedEventArgs(OkRecClickEvent, this));
        }

        void RecCancelButtonOnClick(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CancelRecClickEvent, this));
        }

        /// <summary>
        /// Updates StartDate as soon as the picker changes; a cleared picker leaves the last date
        /// in place.
        /// </summary>
        void StartDatePicker_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (StartDatePicker.SelectedDate != null)
                StartDate = (DateTime) StartDatePicker.SelectedDate;
        }

        void EndDatePicker_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (EndDatePicker.SelectedDate != null)
                EndDate = (DateTime) EndDatePicker.SelectedDate;
        }

        /// <summary>
        /// Handles a mouse press as a second cancel path and raises the same event as
        /// RecCancelButtonOnClick, so listeners need to handle only one event.
        /// </summary>
        void RecordingCancelButtonOnClick(object sender, MouseButtonEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CancelRecClickEvent, this));
        }
    }
}

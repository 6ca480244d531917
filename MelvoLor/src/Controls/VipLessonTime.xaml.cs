/*
 * Shows a lesson's available time range as "hh:mm~hh:mm" from a bound
 * VipLessonAvailableTimeInfoWrapper, and moves the whole range when the date-time picker changes.
 * The display refreshes when the DataContext becomes such a wrapper and on each IsEditing
 * notification. Every refresh shows the text and hides the picker host.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// VipLessonTime.xaml 的交互逻辑
    /// </summary>
    public partial class VipLessonTime
    {
        public VipLessonTime()
        {
            InitializeComponent();
            DataContextChanged += VipLessonTime_DataContextChanged;
            DateTimePicker.ValueChanged += DateTimePickerValueChanged;
        }

        private void VipLessonTime_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vipLessonDetailInfoWrapper = DataContext as VipLessonAvailableTimeInfoWrapper;
            if (vipLessonDetailInfoWrapper != null)
            {
                vipLessonDetailInfoWrapper.PropertyChanged += VipLessonTimeData_PropertyChanged;
                UpdateWhenIsEditingChanged(vipLessonDetailInfoWrapper);
            }
        }

        /// <summary>
        /// 当正在编辑状态发生变化时进行的操作
        /// </summary>
        /// <param name="vipLessonDetailInfoWrapper"></param>
        private void UpdateWhenIsEditingChanged(VipLessonAvailableTimeInfoWrapper vipLessonDetailInfoWrapper)
        {
            // The colon must be escaped in a TimeSpan custom format, and "hh" gives the hours with
            // two digits, so 9 hours 5 minutes prints as 09:05.
            DateText.Content = vipLessonDetailInfoWrapper.BeginTime.ToString("hh\\:mm") + "~" + vipLessonDetailInfoWrapper.EndTime.ToString("hh\\:mm");
            // Whatever IsEditing holds, the picker host is hidden and the text is shown.
            DatePickerHost.Visibility = Visibility.Hidden;
            DateText.Visibility = Visibility.Visible;
        }

        private void VipLessonTimeData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsEditing") return;
            var vipLessonDetailInfoWrapper = DataContext as VipLessonAvailableTimeInfoWrapper;
            if (vipLessonDetailInfoWrapper != null)
            {
                UpdateWhenIsEditingChanged(vipLessonDetailInfoWrapper);
            }
        }

        private void DateTimePickerValueChanged(object sender, EventArgs e)
        {
            var vipLessonDetailInfoWrapper = DataContext as VipLessonAvailableTimeInfoWrapper;
            if (vipLessonDetailInfoWrapper != null)
            {
                // The shift is taken from the old BeginTime before it is overwritten; for a range
                // of 09:00~10:00 with the picker set to 09:30, the shift is 30 minutes.
                var originaryTimeLong = DateTimePicker.Value.TimeOfDay - vipLessonDetailInfoWrapper.BeginTime;
                vipLessonDetailInfoWrapper.BeginTime = DateTimePicker.Value.TimeOfDay;
                // Adding the same shift to EndTime keeps the duration, so the example becomes
                // 09:30~10:30; moving the picker earlier gives a negative shift.
                vipLessonDetailInfoWrapper.EndTime = vipLessonDetailInfoWrapper.EndTime.Add(originaryTimeLong);
            }
        }
    }
}

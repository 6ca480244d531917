/*
 * Shows a lesson's length in minutes, derived from the bound wrapper's BeginTime and EndTime,
 * either as text or, while editing, as a numeric input. A change to IsEditing recomputes the
 * minutes and swaps the view. A user edit of the numeric moves EndTime to BeginTime plus the new
 * minutes and sets Price to twice the minutes. The _isSyncingValue flag separates these two
 * directions, so the control's own refresh is not taken for a user edit.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// VipEditingTimeLength.xaml 的交互逻辑
    /// </summary>
    public partial class VipEditingTimeLength
    {
        /// <summary>
        /// True only while UpdateWhenIsEditingChanged pushes the computed length into the numeric;
        /// the ValueChanged handler checks it before writing to the wrapper.
        /// </summary>
        private bool _isSyncingValue;

        public VipEditingTimeLength()
        {
            InitializeComponent();
            DataContextChanged += VipEditingTimeLength_DataContextChanged;
            LessonTimeLengthNumeric.ValueChanged += DateTimePickerValueChanged;
            //将TextBox设为只读
            LessonTimeLengthNumeric.ValueText.IsReadOnly = true;
        }

        private void VipEditingTimeLength_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vipLessonDetailInfoWrapper = DataContext as VipLessonDetailInfoWrapper;
            if (vipLessonDetailInfoWrapper != null)
            {
                vipLessonDetailInfoWrapper.PropertyChanged += IsEditing_PropertyChanged;
                UpdateWhenIsEditingChanged(vipLessonDetailInfoWrapper);
            }
        }

        /// <summary>
        /// 当正在编辑状态发生变化时进行的操作
        /// </summary>
        /// <param name="vipLessonDetailInfoWrapper"></param>
        private void UpdateWhenIsEditingChanged(VipLessonDetailInfoWrapper vipLessonDetailInfoWrapper)
        {
            var beginTime = vipLessonDetailInfoWrapper.BeginTime;
            var endTime = vipLessonDetailInfoWrapper.EndTime;
            // The cast truncates TotalMinutes: 09:00 to 10:45 gives 105, and 90.5 minutes would
            // give 90.
            int minutes = (int)(endTime - beginTime).TotalMinutes;
            _isSyncingValue = true;
            // The finally clears the flag even if setting Value throws, so later user edits are
            // not skipped.
            try
            {
                LessonTimeLengthNumeric.Value = minutes;
            }
            finally
            {
                _isSyncingValue = false;
            }
            if (vipLessonDetailInfoWrapper.IsEditing)
            {
                LessonTimeLengthNumeric.Visibility = Visibility.Visible;
                LessonTimeLengthText.Visibility = Visibility.Hidden;
            }
            else
            {
                // The text is set only in this branch because it is visible only when not editing.
                LessonTimeLengthText.Text = minutes.ToString();
                LessonTimeLengthNumeric.Visibility = Visibility.Hidden;
                LessonTimeLengthText.Visibility = Visibility.Visible;
            }
        }

        private void IsEditing_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsEditing triggers a refresh here, not changes to BeginTime or EndTime.
            if (e.PropertyName == "IsEditing")
            {
                var vipLessonDetailInfoWrapper = DataContext as VipLessonDetailInfoWrapper;
                if (vipLessonDetailInfoWrapper != null)
                {
                    UpdateWhenIsEditingChanged(vipLessonDetailInfoWrapper);
                }
            }
        }

        private void DateTimePickerValueChanged(object sender, EventArgs e)
        {
            var vipLessonDetailInfoWrapper = DataContext as VipLessonDetailInfoWrapper;
            if (vipLessonDetailInfoWrapper != null && !_isSyncingValue)
            {
                // For example, BeginTime 09:00 and a value of 45 give EndTime 09:45 and Price 90;
                // the casts keep only whole minutes.
                vipLessonDetailInfoWrapper.EndTime = vipLessonDetailInfoWrapper.BeginTime.Add(new TimeSpan(0, (int)LessonTimeLengthNumeric.Value, 0));
                vipLessonDetailInfoWrapper.Price = (int)LessonTimeLengthNumeric.Value*2;
            }
        }
    }
}

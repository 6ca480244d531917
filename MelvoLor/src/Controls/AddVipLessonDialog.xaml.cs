/*
 * A dialog that lets the user pick hourly VIP lesson start times for one day and submit them. Init
 * disables every hour box for a past day. For today it disables each hour that has already
 * started. For today and later days it also disables slots already present in
 * HoorayClientViewModel.Instance.VipLessonAvailableTimeList. The checked and unchecked handlers
 * keep _lessonBegainTimeCollection in step with the boxes and toggle BtnOk. BtnOk_OnClick joins
 * the collected times, sends them through RenbeVelExchange, and on success refreshes the lesson
 * list for that date and closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using Teldato.Common.Controls;

namespace MelvoLor.Controls
{
    /// <summary>
    /// AddVipLessonDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AddVipLessonDialog : Window
    {
        /// <summary>
        /// Scratch value holding the hour parsed from the Tag of the box toggled last; each handler
        /// overwrites it before use.
        /// </summary>
        private int _lessonBeginTime;
        private DateTime _selectedDateTime;

        /// <summary>
        /// Selected start times as "hh:mm:ss" strings, in the order they were checked, for example
        /// "09:00:00". BtnOk_OnClick sends them in this order.
        /// </summary>
        private ObservableCollection<string> _lessonBegainTimeCollection = new ObservableCollection<string>();

        /// <summary>
        /// The date must be stored before Init runs, and Init must follow InitializeComponent,
        /// because the named CheckBox fields are only assigned there.
        /// </summary>
        public AddVipLessonDialog(DateTime dateTime)
        {
            _selectedDateTime = dateTime;
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            // The year, month and day have no leading zeros, and the day name comes from the
            // current culture.
            ClassBeginDateTxtBlock.Text = _selectedDateTime.ToString("yyyy-M-d dddd");
            //若为以前的日期
            if (_selectedDateTime.Date < DateTime.Now.Date)
            {
                // Every hour box from 9 to 22 is disabled, and the else branch with the
                // existing-slot check is skipped for past days.
                CheckBox9.IsEnabled = false;
                CheckBox10.IsEnabled = false;
                CheckBox11.IsEnabled = false;
                CheckBox12.IsEnabled = false;
                CheckBox13.IsEnabled = false;
                CheckBox14.IsEnabled = false;
                CheckBox15.IsEnabled = false;
                CheckBox16.IsEnabled = false;
                CheckBox17.IsEnabled = false;
                CheckBox18.IsEnabled = false;
                CheckBox19.IsEnabled = false;
                CheckBox20.IsEnabled = false;
                CheckBox21.IsEnabled = false;
                CheckBox22.IsEnabled = false;
            }
            else
            {
                //若为当天
                if (_selectedDateTime.Date == DateTime.Now.Date)
                {
                    // Only the hour counts: at 14:30 the hour is 14, so boxes 9 through 14 are
                    // disabled and 15 onward stay enabled.
                    var currenthour = DateTime.Now.Hour;
                    if (currenthour >= 9)
                    {
                        CheckBox9.IsEnabled = false;
                    }
                    if (currenthour >= 10)
                    {
                        CheckBox10.IsEnabled = false;
                    }
                    if (currenthour >= 11)
                    {
                        CheckBox11.IsEnabled = false;
                    }
                    if (currenthour >= 12)
                    {
                        CheckBox12.IsEnabled = false;
                    }
                    if (currenthour >= 13)
                    {
                        CheckBox13.IsEnabled = false;
                    }
                    if (currenthour >= 14)
                    {
                        CheckBox14.IsEnabled = false;
                    }
                    if (currenthour >= 15)
                    {
                        CheckBox15.IsEnabled = false;
                    }
                    if (currenthour >= 16)
                    {
                        CheckBox16.IsEnabled = false;
                    }
                    if (currenthour >= 17)
                    {
                        CheckBox17.IsEnabled = false;
                    }
                    if (currenthour >= 18)
                    {
                        CheckBox18.IsEnabled = false;
                    }
                    if (currenthour >= 19)
                    {
                        CheckBox19.IsEnabled = false;
                    }
                    if (currenthour >= 20)
                    {
                        CheckBox20.IsEnabled = false;
                    }
                    if (currenthour >= 21)
                    {
                        CheckBox21.IsEnabled = false;
                    }
                    if (currenthour >= 22)
                    {
                        CheckBox22.IsEnabled = false;
                    }
                }

                // Runs for today and for future days. Entries are matched on BeginTime and EndTime
                // alone, so a slot that is already set stays disabled.
                foreach (VipLessonAvailableTimeDetailInfo vipLessonAvailableTimeDetailInfo in
                    HoorayClientViewModel.Instance.VipLessonAvailableTimeList)
                {
                    // Only a slot from h:00 to h:45, with h from 9 to 22, disables a box. Any
                    // other begin and end pair leaves every box unchanged.
                    if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(9, 0, 0) &&
                        vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(9, 45, 0))
                    {
                        CheckBox9.IsEnabled = false;
                    }
                    else if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(10, 0, 0) &&
                             vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(10, 45, 0))
                    {
                        CheckBox10.IsEnabled = false;
                    }
                    else if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(11, 0, 0) &&
                             vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(11, 45, 0))
                    {
                        CheckBox11.IsEnabled = false;
                    }
                    else if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(12, 0, 0) &&
                             vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(12, 45, 0))
                    {
                        CheckBox12.IsEnabled = false;
                    }
                    else if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(13, 0, 0) &&
                             vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(13, 45, 0))
                    {
                        CheckBox13.IsEnabled = false;
                    }
                    else if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(14, 0, 0) &&
                             vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(14, 45, 0))
                    {
                        CheckBox14.IsEnabled = false;
                    }
                    else if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(15, 0, 0) &&
                             vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(15, 45, 0))
                    {
                        CheckBox15.IsEnabled = false;
                    }
                    else if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(16, 0, 0) &&
                             vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(16, 45, 0))
                    {
                        CheckBox16.IsEnabled = false;
                    }
                    else if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(17, 0, 0) &&
                             vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(17, 45, 0))
                    {
                        CheckBox17.IsEnabled = false;
                    }
                    else if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(18, 0, 0) &&
                             vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(18, 45, 0))
                    {
                        CheckBox18.IsEnabled = false;
                    }
                    else if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(19, 0, 0) &&
                             vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(19, 45, 0))
                    {
                        CheckBox19.IsEnabled = false;
                    }
                    else if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(20, 0, 0) &&
                             vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(20, 45, 0))
                    {
                        CheckBox20.IsEnabled = false;
                    }
                    else if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(21, 0, 0) &&
                             vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(21, 45, 0))
                    {
                        CheckBox21.IsEnabled = false;
                    }
                    else if (vipLessonAvailableTimeDetailInfo.BeginTime == new TimeSpan(22, 0, 0) &&
                             vipLessonAvailableTimeDetailInfo.EndTime == new TimeSpan(22, 45, 0))
                    {
                        CheckBox22.IsEnabled = false;
                    }
                }
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void GridTitle_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is down, so it is called only in that
            // state.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            DateTime dateTime = _selectedDateTime;
            // String concatenation treats the starting null as empty, so the first pass yields
            // "09:00:00,".
            string beginTime = null;
            foreach (string s in _lessonBegainTimeCollection)
            {
                // Selecting 9 and then 14 builds "09:00:00,14:00:00," before the trailing comma is
                // cut.
                beginTime = beginTime + s + ",";
            }
            // Needs at least one selected time: with an empty collection beginTime is still null
            // here, so CheckBoxUnchecked disables BtnOk whenever the collection empties.
            beginTime = beginTime.Remove(beginTime.Length - 1);
            // The date is sent zero-padded as yyyy-MM-dd, unlike the displayed text.
            SetVipLessonAvailableTimeRequestInfo info1 = new SetVipLessonAvailableTimeRequestInfo
            {
                Date = dateTime.Date.ToString("yyyy-MM-dd"),
                BeginTime = beginTime
            };
            // The dialog closes only after a successful call, and only after the list for that
            // same date has been reloaded.
            if (RenbeVelExchange.Instance.SetVipLessonAvailableTimeInfo(info1))
            {
                HoorayClientViewModel.Instance.UpdateVipLessonList(dateTime.ToString("yyyy-MM-dd"));
                Close();
            }
            else
            {
                // On failure the dialog stays open so the selection can be changed and sent again.
                GlobalMethods.ShowDialog("开课失败，请检查开课时间与云课堂是否冲突！");
            }
        }

        private void CheckBoxChecked(object sender, RoutedEventArgs e)
        {
            // The handler takes e.Source rather than sender, so it can serve several boxes, and
            // any source that is not a CheckBox is ignored.
            var item = e.Source as CheckBox;
            if (item == null) return;
            {
                BtnOk.IsEnabled = true;
                // Tag must hold an integer hour string: "15" becomes a TimeSpan of 15:00:00 and is
                // stored as "15:00:00". A Tag that is not numeric makes int.Parse throw.
                _lessonBeginTime = int.Parse(item.Tag.ToString());
                TimeSpan timeSpan=new TimeSpan(_lessonBeginTime, 0, 0);
                // The colons are escaped because custom TimeSpan format strings treat unescaped
                // literals as errors.
                _lessonBegainTimeCollection.Add(timeSpan.ToString("hh\\:mm\\:ss"));
            }
        }

        private void CheckBoxUnchecked(object sender, RoutedEventArgs e)
        {
            var item = e.Source as CheckBox;
            if (item == null) return;
            {
                _lessonBeginTime = int.Parse(item.Tag.ToString());
                TimeSpan timeSpan = new TimeSpan(_lessonBeginTime, 0, 0);
                // The removal needs the exact string the checked handler added, so both handlers
                // must use the same format. Only the first matching entry is removed.
                _lessonBegainTimeCollection.Remove(timeSpan.ToString("hh\\:mm\\:ss"));
                if (_lessonBegainTimeCollection.Count == 0)
                    BtnOk.IsEnabled = false;
            }
        }
    }
}

/*
 * Collects a name, a date and a 45-minute hour slot for a new lesson under the course passed to
 * the constructor, then submits it. On load, the month calendar selects today and that date is
 * copied into _selectedDateTime. Later calendar changes overwrite that date. Checking an hour
 * radio button stores its Tag as the start hour and enables OK. The OK handler copies the course
 * fields from the constructor's info, adds the name, date and slot times, and sends the request.
 * Init greys out hour buttons whose slot has passed or matches an existing lesson's slot.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls.UserControls.CloudLessonSettingPage
{
    /// <summary>
    /// AddCloudLessonDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AddCloudLessonDialog
    {
        /// <summary>
        /// Start hour of the chosen slot, parsed from the checked radio button's Tag; it stays 0
        /// until a button is checked.
        /// </summary>
        private int _lessonBeginTime;
        private string _price;
        private DateTime _selectedDateTime;
        private string _courseId;
        private readonly RenbeVel.SaveCloudClassRequestInfo _saveCloudClassRequestInfo;
        private string _limit = "100";
        /// <summary>
        /// Course the new lesson is added to; it supplies id, stage, subject and price for the
        /// request, and the id for the list refresh after success.
        /// </summary>
        private readonly RenbeVel.CloudClassInfo _cloudClassInfo;


        public AddCloudLessonDialog(RenbeVel.CloudClassInfo cloudClassInfo)
        {
            _cloudClassInfo = cloudClassInfo;
            InitializeComponent();
        }

        /// <summary>
        /// Disables those hour buttons from 9 to 22 that cannot be picked for _selectedDateTime. A
        /// past date disables all fourteen. Today disables each slot whose hour has already begun:
        /// at 15:20, buttons 9 to 15 go grey and 16 to 22 stay. For today and later dates it then
        /// disables any slot taken by an entry in the view model's VIP lesson list. Buttons are
        /// only disabled here, never re-enabled.
        /// </summary>
        private void Init()
        {
            if (_selectedDateTime.Date < DateTime.Now.Date)
            {
                RadioButton9.IsEnabled = false;
                RadioButton10.IsEnabled = false;
                RadioButton11.IsEnabled = false;
                RadioButton12.IsEnabled = false;
                RadioButton13.IsEnabled = false;
                RadioButton14.IsEnabled = false;
                RadioButton15.IsEnabled = false;
                RadioButton16.IsEnabled = false;
                RadioButton17.IsEnabled = false;
                RadioButton18.IsEnabled = false;
                RadioButton19.IsEnabled = false;
                RadioButton20.IsEnabled = false;
                RadioButton21.IsEnabled = false;
                RadioButton22.IsEnabled = false;
            }
            else
            {
                if (_selectedDateTime.Date == DateTime.Now.Date)
                {
                    // Compares whole hours only, so a slot turns off as soon as its hour starts,
                    // not when it ends.
                    var nowHour = DateTime.Now.Hour;
                    if (nowHour >= 9)
                    {
                        RadioButton9.IsEnabled = false;
                    }
                    if (nowHour >= 10)
                    {
                        RadioButton10.IsEnabled = false;
                    }
                    if (nowHour >= 11)
                    {
                        RadioButton11.IsEnabled = false;
                    }
                    if (nowHour >= 12)
                    {
                        RadioButton12.IsEnabled = false;
                    }
                    if (nowHour >= 13)
                    {
                        RadioButton13.IsEnabled = false;
                    }
                    if (nowHour >= 14)
                    {
                        RadioButton14.IsEnabled = false;
                    }
                    if (nowHour >= 15)
                    {
                        RadioButton15.IsEnabled = false;
                    }
                    if (nowHour >= 16)
                    {
                        RadioButton16.IsEnabled = false;
                    }
                    if (nowHour >= 17)
                    {
                        RadioButton17.IsEnabled = false;
                    }
                    if (nowHour >= 18)
                    {
                        RadioButton18.IsEnabled = false;
                    }
                    if (nowHour >= 19)
                    {
                        RadioButton19.IsEnabled = false;
                    }
                    if (nowHour >= 20)
                    {
                        RadioButton20.IsEnabled = false;
                    }
                    if (nowHour >= 21)
                    {
                        RadioButton21.IsEnabled = false;
                    }
                    if (nowHour >= 22)
                    {
                        RadioButton22.IsEnabled = false;
                    }
                }
                // A slot counts as taken only when an entry's BeginTime and EndTime match it
                // exactly, such as 14:00 and 14:45; other ranges disable nothing. Only the times
                // are compared, not any date on the entry.
                foreach (var lw in HoorayClientViewModel.Instance.VipLessonListWrappers)
                {
                    if (lw.BeginTime == new TimeSpan(9, 0, 0) && lw.EndTime == new TimeSpan(9, 45, 0))
                    {
                        RadioButton9.IsEnabled = false;
                        // An entry can match at most one slot, so the remaining checks are
                        // skipped.
                        continue;
                    }
                    if (lw.BeginTime == new TimeSpan(10, 0, 0) && lw.EndTime == new TimeSpan(10, 45, 0))
                    {
                        RadioButton10.IsEnabled = false;
                        continue;
                    }
                    if (lw.BeginTime == new TimeSpan(11, 0, 0) && lw.EndTime == new TimeSpan(11, 45, 0))
                    {
                        RadioButton11.IsEnabled = false;
                        continue;
                    }
                    if (lw.BeginTime == new TimeSpan(12, 0, 0) && lw.EndTime == new TimeSpan(12, 45, 0))
                    {
                        RadioButton12.IsEnabled = false;
                        continue;
                    }
                    if (lw.BeginTime == new TimeSpan(13, 0, 0) && lw.EndTime == new TimeSpan(13, 45, 0))
                    {
                        RadioButton13.IsEnabled = false;
                        continue;
                    }
                    if (lw.BeginTime == new TimeSpan(14, 0, 0) && lw.EndTime == new TimeSpan(14, 45, 0))
                    {
                        RadioButton14.IsEnabled = false;
                        continue;
                    }
                    if (lw.BeginTime == new TimeSpan(15, 0, 0) && lw.EndTime == new TimeSpan(15, 45, 0))
                    {
                        RadioButton15.IsEnabled = false;
                        continue;
                    }
                    if (lw.BeginTime == new TimeSpan(16, 0, 0) && lw.EndTime == new TimeSpan(16, 45, 0))
                    {
                        RadioButton16.IsEnabled = false;
                        continue;
                    }
                    if (lw.BeginTime == new TimeSpan(17, 0, 0) && lw.EndTime == new TimeSpan(17, 45, 0))
                    {
                        RadioButton17.IsEnabled = false;
                        continue;
                    }
                    if (lw.BeginTime == new TimeSpan(18, 0, 0) && lw.EndTime == new TimeSpan(18, 45, 0))
                    {
                        RadioButton18.IsEnabled = false;
                        continue;
                    }
                    if (lw.BeginTime == new TimeSpan(19, 0, 0) && lw.EndTime == new TimeSpan(19, 45, 0))
                    {
                        RadioButton19.IsEnabled = false;
                        continue;
                    }
                    if (lw.BeginTime == new TimeSpan(20, 0, 0) && lw.EndTime == new TimeSpan(20, 45, 0))
                    {
                        RadioButton20.IsEnabled = false;
                        continue;
                    }
                    if (lw.BeginTime == new TimeSpan(21, 0, 0) && lw.EndTime == new TimeSpan(21, 45, 0))
                    {
                        RadioButton21.IsEnabled = false;
                        continue;
                    }
                    if (lw.BeginTime == new TimeSpan(22, 0, 0) && lw.EndTime == new TimeSpan(22, 45, 0))
                    {
                        RadioButton22.IsEnabled = false;
                       
                    }
                }
            }
          
        }

        /// <summary>
        /// Moves the window while the left button is held over the title grid; DragMove requires
        /// the button to be down, which is why it is checked first.
        /// </summary>
        private void GridTitle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Keeps only the date part of the calendar's selection. A cleared selection, or a sender
        /// that is not a MonthCalendar, leaves the previous date in place.
        /// </summary>
        private void MonthCalendar_OnDateSelectionChanged(object sender, Microsoft.Samples.KMoore.WPFSamples.DateControls.DateSelectionChangedEventArgs e)
        {
           var calendar= sender as Microsoft.Samples.KMoore.WPFSamples.DateControls.MonthCalendar;
            if (calendar != null && calendar.SelectedDate != null) _selectedDateTime = calendar.SelectedDate.Value.Date;
        }

        /// <summary>
        /// Validates the name, builds the request and reacts to the server's string reply.
        /// </summary>
        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            // Trimming makes a name of only spaces count as empty, which shows a prompt and stops
            // here.
            var cloudLessonName = CloudLessonNameTxt.Text.Trim();
            if (string.IsNullOrEmpty(cloudLessonName))
            {
                GlobalMethods.ShowDialog("请输入课堂名字");
                return;
            }
            var setLessonDate = _selectedDateTime;
            var order = new RenbeVel.SetCloudLessonRequestInfo();
            // The slot always runs 45 minutes from the whole hour: a start hour of 14 gives
            // 14:00:00 to 14:45:00. If no radio button was checked, _lessonBeginTime is 0 and the
            // slot is 00:00:00 to 00:45:00.
            var beginTime = new TimeSpan(_lessonBeginTime, 0, 0);
            var endTime = new TimeSpan(_lessonBeginTime, 45, 0);
            order.CourseId = _cloudClassInfo.Id;
            order.StageGid = _cloudClassInfo.StageGid;
            order.StageName = _cloudClassInfo.StageName;
            order.SubjectGid =_cloudClassInfo.SubjectGid;
            order.SubjectName = _cloudClassInfo.SubjectName;
            // int.Parse throws if the course's price string is not a whole number, and the request
            // is then never sent.
            order.Price = int.Parse(_cloudClassInfo.Price);
            // The seat limit comes from a shared config value, not from this dialog.
            order.Limit = ServerRequestAndResponseConfigs.LimitNumberCloudLesson;
            order.Name = cloudLessonName;
            // The date is sent as yyyy-MM-dd and the times as hh:mm:ss, so a start hour of 9
            // becomes "09:00:00".
            order.Date = setLessonDate.Date.ToString("yyyy-MM-dd");
            order.BeginTime = beginTime.ToString(@"hh\:mm\:ss");
            order.EndTime = endTime.ToString(@"hh\:mm\:ss");

            var result = RenbeVelExchange.Instance.DirectSetCloudLessonInfo(order);
            // The reply is a string. "false" reports failure and keeps the dialog open. "true"
            // refreshes the course's lesson list and closes the dialog. Any other text is shown to
            // the user as the message.
            switch (result)
            {
                case "false":
                    GlobalMethods.ShowDialog("增加课堂失败");
                    break;
                case "true":
                    HoorayClientViewModel.Instance.UpdateCloudDetailLessonList(_cloudClassInfo.Id);
                    Close();
                    break;
                default:
                    GlobalMethods.ShowDialog(result);
                    break;
            }
        }

        /// <summary>
        /// Handles Checked for the hour buttons; e.Source is the button that was checked.
        /// </summary>
        private void RadioButtonChecked(object sender, RoutedEventArgs e)
        {
            var radioButton = e.Source as RadioButton;
            if (radioButton != null)
            {
                BtnOk.IsEnabled = true;
                // The Tag must hold the start hour as an integer string, such as "14"; anything
                // else makes int.Parse throw.
                _lessonBeginTime =int.Parse(radioButton.Tag.ToString());
            }
        }

        private void RadioButtonUnchecked(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// Starts the dialog on today, so _selectedDateTime has a value even if the user never
        /// touches the calendar.
        /// </summary>
        private void AddCloudLessonDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            MonthCalendar.SelectedDate = DateTime.Today;
            _selectedDateTime = MonthCalendar.SelectedDate.Value.Date;
        }
    }
}

/*
 * Shows one lesson's details from the wrapper passed to the constructor and lets the user delete
 * the lesson. The constructor stores the wrapper and asks the view model to refresh its VIP lesson
 * list for the wrapper's Id before the XAML loads. Loaded then copies the wrapper's fields into
 * labels and the two time properties. Two buttons swap between the description panel and the
 * student list. The delete button asks for confirmation and calls the server; on success it
 * refreshes the list by status and closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls.UserControls.CloudLessonSettingPage
{
    /// <summary>
    /// CloudLessonDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CloudLessonDetailWindow
    {
        #region 新增属性


        /// <summary>
        /// Begin time text, set on load in hh:mm form; a nine-hour TimeSpan becomes "09:00".
        /// </summary>
        public string ShowBegainTime
        {
            get { return (string) GetValue(ShowBegainTimeProperty); }
            set { SetValue(ShowBegainTimeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ShowBegainTime.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShowBegainTimeProperty =
            DependencyProperty.Register("ShowBegainTime", typeof (string), typeof (CloudLessonDetailWindow),
                new PropertyMetadata(null));


        /// <summary>
        /// End time text, formatted the same way, such as "09:45".
        /// </summary>
        public string ShowEndTime
        {
            get { return (string) GetValue(ShowEndTimeProperty); }
            set { SetValue(ShowEndTimeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ShowEndTime.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShowEndTimeProperty =
            DependencyProperty.Register("ShowEndTime", typeof (string), typeof (CloudLessonDetailWindow),
                new PropertyMetadata(null));

        private LessonDetailInfoWrapper _lessonDetailInfoWrapper;

        public LessonDetailInfoWrapper LessonDetailInfoWrapper
        {
            get
            {
                return _lessonDetailInfoWrapper;
            }
            set
            {
                _lessonDetailInfoWrapper = value;
            }
        }

        #endregion

        public CloudLessonDetailWindow(LessonDetailInfoWrapper lessonDetailInfo)
        {
            LessonDetailInfoWrapper = lessonDetailInfo;
            // Runs before InitializeComponent and reads the wrapper's Id, so a null wrapper throws
            // here before the null check in Loaded is ever reached.
            HoorayClientViewModel.Instance.UpdateVipLessonListFromId(LessonDetailInfoWrapper.Id);
            InitializeComponent();
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CloudLessonDetailWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The date shows year, month and day with Chinese unit characters; the times drop
            // their seconds.
            if (LessonDetailInfoWrapper != null)
            {
                CourseName.Content = LessonDetailInfoWrapper.CourseName;
                StageName.Content = LessonDetailInfoWrapper.ShowStageName;
                SubjectName.Content = LessonDetailInfoWrapper.ShowSubjectName;
                ShowDate.Content = LessonDetailInfoWrapper.Date.ToString("yyyy年MM月dd日");
                ShowBegainTime = LessonDetailInfoWrapper.BeginTime.ToString(@"hh\:mm");
                ShowEndTime = LessonDetailInfoWrapper.EndTime.ToString(@"hh\:mm");
                ListensNum.Content = LessonDetailInfoWrapper.Num;
                LessonDesc.Text = LessonDetailInfoWrapper.Desc;
            }
        }

        /// <summary>
        /// Switches to the student list only while the description is showing. It disables this
        /// button and enables the description button, so the button for the panel already shown
        /// cannot be pressed again.
        /// </summary>
        private void LessonStudentListBtn_OnClick(object sender, RoutedEventArgs e)
        {
            if (LessonDescGrid.Visibility == Visibility.Visible)
            {
                LessonStudentList.Visibility = Visibility.Visible;
                LessonDescGrid.Visibility = Visibility.Collapsed;
                LessonStudentListBtn.IsEnabled = false;
                LessonDescBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Mirror of the student list button: it returns to the description and flips which button
        /// is enabled.
        /// </summary>
        private void LessonDescBtn_OnClick(object sender, RoutedEventArgs e)
        {
            if (LessonStudentList.Visibility == Visibility.Visible)
            {
                LessonDescGrid.Visibility = Visibility.Visible;
                LessonStudentList.Visibility = Visibility.Collapsed;
                LessonStudentListBtn.IsEnabled = true;
                LessonDescBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Deletes the lesson by its CourseId after the user confirms; cancelling does nothing.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            if (LessonDetailInfoWrapper == null) return;
            var info = new DeleteVIPLessonRequestInfo()
            {
                CourseId = LessonDetailInfoWrapper.CourseId
            };
            if (GlobalMethods.ShowDialog("删除课程", "确定要删除这节课?", HoorayMessageBoxType.OK_CANCEL) == HoorayDialogResult.OK)
            {
                var success = RenbeVelExchange.Instance.DeleteCloudLessonInfo(info);
                // A false result leaves the window open and tells the user the lesson already has
                // bookings.
                if (success)
                {
                    //更新列表为未预约状态,都不显示
                    switch (LessonDetailInfoWrapper.CourseOrderState)
                    {
                        // Lessons that are current or upcoming, ordered or not, refresh the list
                        // with status "0"; timed-out lessons refresh with "1". Any other state
                        // throws ArgumentOutOfRangeException after the server delete has already
                        // succeeded, and the window stays open.
                        case CourseOrderState.UnorderingTimeNow:
                        case CourseOrderState.UnorderingTimeWaiting:
                        case CourseOrderState.OrderedTimeNow:
                        case CourseOrderState.OrderedTimeWaiting:
                            HoorayClientViewModel.Instance.UpdateVipLessonListFromStatus("0");
                            break;
                        case CourseOrderState.UnorderedTimeout:
                        case CourseOrderState.OrderedTimeOut:
                            HoorayClientViewModel.Instance.UpdateVipLessonListFromStatus("1");
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    Close();
                }
                else
                {
                    GlobalMethods.ShowDialog("本课程已有学生预约,不可删除!");
                }
            }
        }
    }
}

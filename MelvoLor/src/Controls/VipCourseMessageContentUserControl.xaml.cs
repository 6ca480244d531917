/*
 * Sets up and handles the message button for a VIP lesson row. Whenever the DataContext changes,
 * the handler reads the current user's GroupId from the HoorayClientViewModel singleton. That
 * value decides which wrapper type to expect and whether MessageOptionButton is relabeled,
 * recolored or hidden. The click handler repeats the same GroupId test and casts DataContext
 * again. It then refreshes the lesson's message list through the view model and opens a modal
 * VipLessonMessageWindow owned by the main window. Exceptions in the click path are logged rather
 * than rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.View;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// VipCourseMessageContentUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipCourseMessageContentUserControl : UserControl
    {
        /// <summary>
        /// The handler is attached after InitializeComponent, so MessageOptionButton already exists
        /// when a DataContext arrives.
        /// </summary>
        public VipCourseMessageContentUserControl()
        {
            InitializeComponent();

            DataContextChanged += VipCourseMessageContentUserControl_DataContextChanged;
        }

        void VipCourseMessageContentUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // GroupId "2" expects a LessonDetailInfoWrapper, and every other group expects a
            // VipStudentPrepareToLessonDetailInfoWrapper. A null or differently typed DataContext
            // fails the 'as' cast and leaves the button as it was.
            if (HoorayClientViewModel.Instance.CurrentUserDetailInfo.GroupId == "2") //老师角色
            {
                //DataContext
                var lessonDetailInfoWrapper = e.NewValue as LessonDetailInfoWrapper;
                if (lessonDetailInfoWrapper != null)
                {
                    //试听课
                    if (lessonDetailInfoWrapper.CourseId == "0")
                    {
                        MessageOptionButton.Content = "查看留言";
                        // This is the same opaque ARGB brush (255, 74, 144, 226) that the student
                        // branch below builds.
                        MessageOptionButton.Foreground =  new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 74, 144, 226));
                    }
                    else
                    {
                        // For any CourseId other than "0", the button is collapsed in this branch.
                        MessageOptionButton.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                var vipStudentPrepareToLessonDetailInfoWrapper = e.NewValue as VipStudentPrepareToLessonDetailInfoWrapper;
                if (vipStudentPrepareToLessonDetailInfoWrapper != null)
                {
                    //试听课
                    if (vipStudentPrepareToLessonDetailInfoWrapper.CourseId == "0")
                    {
                        // Msg is concatenated unchanged, so Msg "3" gives 留言(3). A CourseId other
                        // than "0" leaves the button's content and color untouched.
                        var messge = "留言(" + vipStudentPrepareToLessonDetailInfoWrapper.Msg + ")";
                        MessageOptionButton.Content = messge;
                        MessageOptionButton.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 74, 144, 226));
                    }
                }
            }
        }

        private void MessageOptionButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (HoorayClientViewModel.Instance.CurrentUserDetailInfo.GroupId == "2") //老师
                {
                    var vipLesssonDetailInfoWrapper = DataContext as LessonDetailInfoWrapper;
                    if (vipLesssonDetailInfoWrapper == null) return;
                    if (vipLesssonDetailInfoWrapper.StuMsgTotal == 0) return; //如果留言总数一共是0的话，不让点击。

                    // The message list for this lesson Id is updated before the modal window for
                    // the same Id is constructed.
                    HoorayClientViewModel.Instance.UpdateVipLessonMessagesList(vipLesssonDetailInfoWrapper.Id);

                    var vipCourseMessageWindow = new VipLessonMessageWindow(vipLesssonDetailInfoWrapper.Id);
                    vipCourseMessageWindow.Owner = Application.Current.MainWindow;
                    // ShowDialog blocks this click handler until the message window closes.
                    vipCourseMessageWindow.ShowDialog();
                }
                else
                {
                    var vipStudentPrepareToLessonDetailInfoWrapper = DataContext as VipStudentPrepareToLessonDetailInfoWrapper;
                    if (vipStudentPrepareToLessonDetailInfoWrapper == null) return;
                    // Only the three Ordered states open the message window, and the three
                    // Unordered states do nothing. Any other value throws
                    // ArgumentOutOfRangeException, which the surrounding catch sends to the log.
                    switch (vipStudentPrepareToLessonDetailInfoWrapper.CourseOrderState)
                    {
                            // 已预约，超过上课时间
                        case CourseOrderState.OrderedTimeOut:
                            // 已预约，在上课时间
                        case CourseOrderState.OrderedTimeNow:
                            // 已预约，未到上课时间
                        case CourseOrderState.OrderedTimeWaiting:
                            HoorayClientViewModel.Instance.UpdateVipLessonMessagesList(vipStudentPrepareToLessonDetailInfoWrapper.Id);

                            var vipCourseMessageWindow = new VipLessonMessageWindow(vipStudentPrepareToLessonDetailInfoWrapper.Id);
                            vipCourseMessageWindow.Owner = Application.Current.MainWindow;
                            vipCourseMessageWindow.ShowDialog();
                            break;
                            // 未预约，超过上课时间
                        case CourseOrderState.UnorderedTimeout:
                            break;
                            // 未预约，在上课时间
                        case CourseOrderState.UnorderingTimeNow:
                            break;
                            // 未预约，未到上课时间
                        case CourseOrderState.UnorderingTimeWaiting:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

            }
            catch (Exception exception)
            {
                // Every exception in the click path, including the one from the default case, is
                // passed to LogInfo under this handler's name and swallowed.
                GlobalMethods.LogInfo("MessageOptionButton_OnClick", exception);
            }

        }
    }
}

/*
 * A delete button for a cloud lesson bound through a LessonDetailInfoWrapper DataContext. On load
 * it hides the button when there is no wrapper or when CourseId is "0". A click asks for OK/Cancel
 * confirmation, then asks RenbeVelExchange to delete the lesson by CourseId. On success it reloads
 * the VIP lesson list with status "0" or "1", chosen from the order state. On failure it reports
 * that a student has booked the lesson.
 */
using System.Windows;
using System.Windows.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// DeleteCloudLessonControl.xaml 的交互逻辑
    /// </summary>
    public partial class DeleteCloudLessonControl : UserControl
    {
        public DeleteCloudLessonControl()
        {
            InitializeComponent();
        }

        private void DeleteButton_OnClick(object sender, RoutedEventArgs e)
        {
            LessonDetailInfoWrapper lessonDetailInfoWrapper = DataContext as LessonDetailInfoWrapper;
            if (lessonDetailInfoWrapper != null)
            {
                DeleteVIPLessonRequestInfo info = new DeleteVIPLessonRequestInfo
                {
                    CourseId = lessonDetailInfoWrapper.CourseId
                };
                // Nothing is sent unless the user picks OK.
                if (GlobalMethods.ShowDialog("删除课程", "确定要删除这节课?", HoorayMessageBoxType.OK_CANCEL) ==
                    HoorayDialogResult.OK)
                {
                    bool isSuccess = RenbeVelExchange.Instance.DeleteCloudLessonInfo(info);
                    if (isSuccess)
                    {
                        // Lessons whose time is now or still waiting reload with status "0", and
                        // timed-out lessons reload with "1". Any other state reloads nothing.
                        switch (lessonDetailInfoWrapper.CourseOrderState)
                        {
                            // Falls through, so UnorderingTimeNow is handled like the other "0"
                            // cases.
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
                        }
                    }
                    else
                    {
                        // Every false result from the delete call is reported with this booked
                        // message.
                        GlobalMethods.ShowDialog("本课程已有学生预约,不可删除!");
                    }
                }
            }
        }

        /// <summary>
        /// Visibility is decided once at Loaded, and a later DataContext change does not
        /// re-evaluate it.
        /// </summary>
        private void DeleteCloudLessonControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            LessonDetailInfoWrapper lessonDetailInfoWrapper = DataContext as LessonDetailInfoWrapper;
            if (lessonDetailInfoWrapper == null)
            {
                DeleteButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (lessonDetailInfoWrapper.CourseId == "0")
                {
                    DeleteButton.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}

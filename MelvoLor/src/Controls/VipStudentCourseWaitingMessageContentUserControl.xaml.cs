/*
 * Renders a messages button whose caption shows the lesson's total message count and whose color
 * reflects the course order state, and opens the message window for ordered lessons. Both handlers
 * group the six CourseOrderState values the same way. The three ordered states get deep sky blue
 * and respond to a click. The three unordered states get gray and do nothing. A click refreshes
 * the view model's message list for the first student and then opens a modal message window for
 * that same student.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using MelvoLor.View;

#endregion

namespace MelvoLor.Controls
{
    /// <summary>
    ///     VipStudentCourseWaitingMessageContentUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipStudentCourseWaitingMessageContentUserControl : UserControl
    {
        public VipStudentCourseWaitingMessageContentUserControl()
        {
            InitializeComponent();
            DataContextChanged += VipStudentCourseWaitingMessageContentUserControl_DataContextChanged;
        }

        private void VipStudentCourseWaitingMessageContentUserControl_DataContextChanged(
            object sender, DependencyPropertyChangedEventArgs e)
        {
            var prepareToLesonDetailInfo = e.NewValue as VipStudentPrepareToLessonDetailInfoWrapper;
            if (prepareToLesonDetailInfo != null)
            {
                // For example, a TotalMessages of 3 gives the caption "留言(3)".
                var messageButtonContent = "留言" + "(" + prepareToLesonDetailInfo.TotalMessages + ")";

                MessageOptionButton.Content = messageButtonContent;

                // A state outside the six listed values throws ArgumentOutOfRangeException. Unlike
                // the click handler, this handler has no catch around the switch.
                switch (prepareToLesonDetailInfo.CourseOrderState)
                {
                    case CourseOrderState.OrderedTimeOut:
                        MessageOptionButton.Foreground = Brushes.DeepSkyBlue;
                        break;

                    case CourseOrderState.OrderedTimeNow:
                        MessageOptionButton.Foreground = Brushes.DeepSkyBlue;
                        break;

                    case CourseOrderState.OrderedTimeWaiting:
                        MessageOptionButton.Foreground = Brushes.DeepSkyBlue;

                        break;

                    case CourseOrderState.UnorderedTimeout:
                        MessageOptionButton.Foreground = Brushes.Gray;
                        break;

                    case CourseOrderState.UnorderingTimeNow:
                        MessageOptionButton.Foreground = Brushes.Gray;
                        break;

                    case CourseOrderState.UnorderingTimeWaiting:
                        MessageOptionButton.Foreground = Brushes.Gray;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void MessageOptionButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // 如果是已预约状态，可点击查看留言，否则不可点击
                var prepareToLesonDetailInfo = DataContext as VipStudentPrepareToLessonDetailInfoWrapper;
                if (prepareToLesonDetailInfo != null)
                {
                    switch (prepareToLesonDetailInfo.CourseOrderState)
                    {
                        case CourseOrderState.OrderedTimeOut:
                        case CourseOrderState.OrderedTimeNow:
                        case CourseOrderState.OrderedTimeWaiting:
                            // The message list is reloaded before the window opens, and both calls
                            // use the Id of the first entry in Students.
                            HoorayClientViewModel.Instance.UpdateVipLessonMessagesList(prepareToLesonDetailInfo.Students[0].Id);
                            var messageWindow = new VipLessonMessageWindow(prepareToLesonDetailInfo.Students[0].Id)
                            {
                                Owner = Application.Current.MainWindow
                            };
                            messageWindow.ShowDialog();

                            break;

                        case CourseOrderState.UnorderedTimeout:
                        case CourseOrderState.UnorderingTimeNow:
                        case CourseOrderState.UnorderingTimeWaiting:
                            // Unordered states are no-ops, which matches the gray color set when
                            // the data context changed.
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception in the click path is logged rather than rethrown, including
                // ArgumentOutOfRangeException from an unknown state.
                GlobalMethods.LogInfo("MessageOptionButton_OnClick", ex);
            }
        }
    }
}

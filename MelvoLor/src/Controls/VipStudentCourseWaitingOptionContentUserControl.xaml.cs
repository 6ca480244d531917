/*
 * Sets the caption and color of a course option button from the lesson's order state and, for an
 * ordered lesson whose time has passed, plays its classroom recording on click. The
 * DataContextChanged handler picks one of three captions: "回看" (playback) in green for
 * OrderedTimeOut, "已过期" (expired) in gray for UnorderedTimeout, and "进入课堂" (enter classroom) for
 * the other four states. Of those four, only OrderedTimeNow is deep sky blue and the rest are
 * gray. The click handler acts only on OrderedTimeOut, and the other five states are accepted
 * without any action.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MelvoLor.RenbeVel;

#endregion

namespace MelvoLor.Controls
{
    /// <summary>
    ///     VipStudentCourseWaitingOptionContentUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipStudentCourseWaitingOptionContentUserControl : UserControl
    {
        public VipStudentCourseWaitingOptionContentUserControl()
        {
            InitializeComponent();
            DataContextChanged += VipStudentCourseWaitingOptionContentUserControl_DataContextChanged;
        }

        private void VipStudentCourseWaitingOptionContentUserControl_DataContextChanged(
            object sender, DependencyPropertyChangedEventArgs e)
        {
            var prepareToLesonDetailInfo = e.NewValue as VipStudentPrepareToLessonDetailInfoWrapper;
            if (prepareToLesonDetailInfo != null)
            {
                // For example, UnorderingTimeNow yields "进入课堂" in gray. A value outside the six
                // cases throws ArgumentOutOfRangeException, and nothing in this handler catches
                // it.
                switch (prepareToLesonDetailInfo.CourseOrderState)
                {
                    case CourseOrderState.OrderedTimeOut:
                        CourseOptionButton.Content = "回看";
                        CourseOptionButton.Foreground = Brushes.Green;

                        break;

                    case CourseOrderState.OrderedTimeNow:
                        CourseOptionButton.Content = "进入课堂";
                        CourseOptionButton.Foreground = Brushes.DeepSkyBlue;

                        break;

                    case CourseOrderState.OrderedTimeWaiting:
                        CourseOptionButton.Content = "进入课堂";
                        CourseOptionButton.Foreground = Brushes.Gray;

                        break;

                    case CourseOrderState.UnorderedTimeout:
                        CourseOptionButton.Content = "已过期";
                        CourseOptionButton.Foreground = Brushes.Gray;
                        break;

                    case CourseOrderState.UnorderingTimeNow:
                        CourseOptionButton.Content = "进入课堂";
                        CourseOptionButton.Foreground = Brushes.Gray;
                        break;

                    case CourseOrderState.UnorderingTimeWaiting:
                        CourseOptionButton.Content = "进入课堂";
                        CourseOptionButton.Foreground = Brushes.Gray;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void CourseOptionButton_OnClick(object sender, RoutedEventArgs e)
        {
            var prepareToLesonDetailInfo = DataContext as VipStudentPrepareToLessonDetailInfoWrapper;
            if (prepareToLesonDetailInfo != null)
                switch (prepareToLesonDetailInfo.CourseOrderState)
                {
                    case CourseOrderState.OrderedTimeOut:
                        try
                        {
							// A null or empty ClassRoomRecord plays nothing. Exceptions from the
							// player are logged, and the handler then breaks out of the switch
							// normally.
							if (!string.IsNullOrEmpty(prepareToLesonDetailInfo.ClassRoomRecord))
							{
								HoorayMediaPlayer.Instance.Play(prepareToLesonDetailInfo.ClassRoomRecord);
							}
                        }
                        catch (Exception ex)
                        {
                            GlobalMethods.LogError("error：播放视频！", ex);
                        }
                        break;

                    case CourseOrderState.OrderedTimeNow:
                        break;

                    case CourseOrderState.OrderedTimeWaiting:
                        break;

                    case CourseOrderState.UnorderedTimeout:
                        break;

                    case CourseOrderState.UnorderingTimeNow:
                        break;

                    case CourseOrderState.UnorderingTimeWaiting:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
        }

    }
}

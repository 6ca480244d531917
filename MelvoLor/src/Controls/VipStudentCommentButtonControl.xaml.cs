/*
 * Switches between a comment button and a completed-comment button for a lesson row, and opens the
 * matching dialog. Whenever the data context changes, an empty Score shows the comment button and
 * any other Score shows the completed button. Users whose group id is "2" skip that update, and
 * both click handlers return early for them. The comment button opens a modal dialog for the
 * lesson Id. The completed button first fetches the saved comment through RenbeVelExchange and
 * passes the result to its own modal dialog. Both click handlers log exceptions rather than
 * letting them escape.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;

#endregion

namespace MelvoLor.Controls
{
    /// <summary>
    ///     VipStudentCommentButtonControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipStudentCommentButtonControl : UserControl
    {
        public VipStudentCommentButtonControl()
        {
            InitializeComponent();
            DataContextChanged += VipCourseMessageContentUserControl_DataContextChanged;
        }

        private void VipCourseMessageContentUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // For group id "2" the buttons keep their current visibility, because this handler
            // returns before touching them.
            if (HoorayClientViewModel.Instance.CurrentUserDetailInfo.GroupId == "2")
            {
                return;
            }

            var detailInfo = e.NewValue as VipStudentPrepareToLessonDetailInfoWrapper;

            if (detailInfo != null)
            {
                // A null Score is not equal to string.Empty, so a null Score shows the completed
                // button, not the comment button.
                if (detailInfo.Score == string.Empty)
                {
                    CommentButton.Visibility = System.Windows.Visibility.Visible;
                    CompleteCommentButton.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    CommentButton.Visibility = System.Windows.Visibility.Hidden;
                    CompleteCommentButton.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        private void CommentButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (HoorayClientViewModel.Instance.CurrentUserDetailInfo.GroupId == "2")
                {
                    return;
                }

                var detailInfo = DataContext as VipStudentPrepareToLessonDetailInfoWrapper;

                if (detailInfo != null)
                {
                    // Setting Owner to the main window ties the modal dialog to it, and ShowDialog
                    // blocks this handler until the dialog closes.
                    var commentDialog = new VipStudentCommentDialog(detailInfo.Id)
                    {
                        Owner = Application.Current.MainWindow
                    };
                    commentDialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogInfo("CommentButton_Click", ex);
            }
        }

        private void CompleteCommentButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (HoorayClientViewModel.Instance.CurrentUserDetailInfo.GroupId == "2")
                {
                    return;
                }

                var detailInfo = DataContext as VipStudentPrepareToLessonDetailInfoWrapper;

                var getVIPLessonCommentRequestInfo = new GetVIPLessonCommentRequestInfo();

                // When the DataContext is not the expected wrapper, the request is still sent,
                // with its Id left at its default.
                if (detailInfo != null)
                {
                    getVIPLessonCommentRequestInfo.Id = detailInfo.Id;
                }

                // The fetch runs before the dialog is built, so an exception here is logged by the
                // catch below and no dialog is shown.
                var resultData = RenbeVelExchange.Instance.GetVIPLessonCommentInfo(getVIPLessonCommentRequestInfo);

                var completeDialog = new VipStudentCommentCompleteDilaog(resultData)
                {
                    Owner = Application.Current.MainWindow
                };
                completeDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                GlobalMethods.LogInfo("CompleteCommentButton_Click", ex);
            }
        }
    }
}

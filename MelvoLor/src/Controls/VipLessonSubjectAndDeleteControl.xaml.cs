/*
 * Shows either a delete button or the subject name for a lesson slot, depending on whether its
 * bound data has a subject, and deletes the slot once the user confirms. The DataContextChanged
 * handler sets which of the two elements is visible. The click handler reads Id and Date from the
 * DataContext, asks for confirmation, sends the delete request through RenbeVelExchange, and then
 * asks the view model to reload the lesson list for that date.
 */
#region

using System.Windows;
using System.Windows.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;

#endregion

namespace MelvoLor.Controls
{
    /// <summary>
    ///     VipLessonSubjectAndDeleteControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipLessonSubjectAndDeleteControl : UserControl
    {
        public VipLessonSubjectAndDeleteControl()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     Dependency property identifier for SubjectName.
        /// </summary>
        public static readonly DependencyProperty SubjectNameProperty =
            DependencyProperty.Register("SubjectName", typeof (string), typeof(VipLessonSubjectAndDeleteControl),
                new PropertyMetadata(null));

        /// <summary>
        /// A null or empty SubjectName shows the delete button and hides the label. Any other data
        /// context, including null or another type, shows the label instead. Hidden keeps each
        /// element's layout space.
        /// </summary>
        private void VipLessonSubjectAndDeleteControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var info = e.NewValue as VipLessonDetailInfoWrapper;

            if (info != null && string.IsNullOrEmpty(info.SubjectName))
            {
                BtnDeleteLesson.Visibility = Visibility.Visible;
                LblSubjectName.Visibility = Visibility.Hidden;
            }

            else
            {
                BtnDeleteLesson.Visibility = Visibility.Hidden;
                LblSubjectName.Visibility = Visibility.Visible;
            }
        }

        public string SubjectName
        {
            set { SetValue(SubjectNameProperty, value); }
            get { return (string)GetValue(SubjectNameProperty); }
        }

        private void BtnDeleteLesson_OnClick(object sender, RoutedEventArgs e)
        {
            // Returns silently when the DataContext is not an available-time wrapper or has no Id,
            // so no confirmation dialog appears in those cases.
            var parentContext = DataContext as VipLessonAvailableTimeInfoWrapper;
            if (parentContext == null)
            {
                return;
            }

            var deleteVipLessonAvailableTimeRequestInfo = new DeleteVipLessonAvailableTimeRequestInfo();
            if (parentContext.Id == null)
            {
                return;
            }

            deleteVipLessonAvailableTimeRequestInfo.Id = parentContext.Id;


            // 刪除課程前需要確認
            if (GlobalMethods.ShowDialog("确定删除该节课程？", HoorayMessageBoxType.OK_CANCEL) ==
                HoorayDialogResult.CANCEL)
            {
                return;
            }

            // The list reload follows the delete call and receives the slot's date as a yyyy-MM-dd
            // string, with month and day zero-padded.
            RenbeVelExchange.Instance.DeleteVipLessonAvailableTimeInfo(deleteVipLessonAvailableTimeRequestInfo);

            HoorayClientViewModel.Instance.UpdateVipLessonList(parentContext.Date.ToString("yyyy-MM-dd"));
        }
    }
}

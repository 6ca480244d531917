/*
 * Shows a lesson's 1-based position in the view model's shared list of reserved future lessons.
 * The number is recomputed when this control's DataContext changes and also on every change to
 * that shared collection. As a result, adding, removing or moving lessons renumbers each row that
 * subscribed.
 */
#region

using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using MelvoLor.ViewModel;

#endregion

namespace MelvoLor.Controls
{
    /// <summary>
    ///     VipStudentFutureLessonNumber.xaml 的交互逻辑
    /// </summary>
    public partial class VipStudentFutureLessonNumber : UserControl
    {
        public VipStudentFutureLessonNumber()
        {
            InitializeComponent();
            HoorayClientViewModel.Instance.VipStudentReservedFutureLessonList.CollectionChanged +=
                VipStudentReservedStudentReservedFutureLessonListLessonListWrappers_CollectionChanged;
            DataContextChanged += VipStudentReservedStudentReservedFutureLessonListLessonNumber_DataContextChanged;
        }

        private void VipStudentReservedStudentReservedFutureLessonListLessonNumber_DataContextChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            UpdateNumberTextBlockText();
        }

        private void UpdateNumberTextBlockText()
        {
            // IndexOf locates the wrapper using the collection's equality check. An index of 2
            // shows "3.", and a wrapper missing from the list gives -1 + 1, shown as "0.".
            var lessonDetailInfo = DataContext as VipStudentPrepareToLessonDetailInfoWrapper;
            if (lessonDetailInfo != null)
            {
                // 得到预约列表的当前索引，然后增加1，最后更改显示内容
                NumberTextBlock.Text =
                    (HoorayClientViewModel.Instance.VipStudentReservedFutureLessonList.IndexOf(lessonDetailInfo) + 1) +
                    ".";
            }
        }

        private void VipStudentReservedStudentReservedFutureLessonListLessonListWrappers_CollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            UpdateNumberTextBlockText();
        }
    }
}

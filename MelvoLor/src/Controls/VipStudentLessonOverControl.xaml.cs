/*
 * Hosts the finished-lessons list, halves its mouse-wheel scroll speed and runs a lesson search
 * from the text box.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelvoLor.ViewModel;

#endregion

namespace MelvoLor.Controls
{
    /// <summary>
    ///     VipStudentLessonOverControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipStudentLessonOverControl : UserControl
    {
        public VipStudentLessonOverControl()
        {
            InitializeComponent();
        }

        private void VipStudentLessonOverThisWeekListControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A wheel delta of 120 moves the offset up by 60 and -120 moves it down by 60. Setting
            // Handled stops the list's own wheel scrolling from also applying.
            VipStudentLessonOverList.ScrollToVerticalOffset(VipStudentLessonOverList.VerticalOffset - e.Delta/2);
            e.Handled = true;
        }

        private void SearchLessonBtn_Click(object sender, RoutedEventArgs e)
        {
            // Passes the constant "1" along with the search text to the view model, then clears
            // the text box.
            HoorayClientViewModel.Instance.UpdateStudentLessonList("1", SearchLessonTxtBox.Text);
            SearchLessonTxtBox.Text = "";
        }
    }
}

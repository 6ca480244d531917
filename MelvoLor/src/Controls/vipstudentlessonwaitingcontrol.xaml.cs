/*
 * Sizes the columns of a list of lessons and takes over its mouse-wheel scrolling. Seven double
 * dependency properties hold the column widths, starting from the defaults above them. The
 * size-changed handler for the student courses list stretches only the teacher-name column to fill
 * what the other six leave. The wheel handler scrolls the list itself by half the wheel delta.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelvoLor.Controls
{
    /// <summary>
    /// VipStudentLessonWaitingControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipStudentLessonWaitingControl : UserControl
    {
        #region 依赖属效性名称
        /// <summary>
        /// Startup widths in device-independent pixels. In this control only the teacher-name width
        /// is replaced, by the size handler, so the other six keep these values unless set from
        /// outside.
        /// </summary>
        private static readonly double DefaultStudentOrderImageColumnWidth = 60;
        private static readonly double DefaultStudentDayColumnWidth = 80;
        private static readonly double DefaultStudentLessonTimeColumnWidth = 200;
        private static readonly double DefaultStudentSubjectColumnWidth = 50;
        private static readonly double DefaultStudentTeacherNameColumnWidth = 100;
        private static readonly double DefaultStudentEnterBroadColumnWidth = 80;
        private static readonly double DefaultStudentMessageColumnWidth = 80;

        /// <summary>
        /// Defaults to the order-image constant, 60. It is one of the six columns subtracted when
        /// the teacher-name width is worked out.
        /// </summary>
        public static readonly DependencyProperty StudentSerialNumColumnWidthProperty = DependencyProperty.Register("StudentSerialNumColumnWidth", typeof(double), typeof(VipStudentLessonWaitingControl),
            new PropertyMetadata(DefaultStudentOrderImageColumnWidth));

        public static readonly DependencyProperty StudentDayColumnWidthProperty = DependencyProperty.Register("StudentDayColumnWidth", typeof(double), typeof(VipStudentLessonWaitingControl),
            new PropertyMetadata(DefaultStudentDayColumnWidth));

        public static readonly DependencyProperty StudentLessonTimeColumnWidthProperty = DependencyProperty.Register("StudentLessonTimeColumnWidth", typeof(double), typeof(VipStudentLessonWaitingControl),
            new PropertyMetadata(DefaultStudentLessonTimeColumnWidth));

        public static readonly DependencyProperty StudentSubjectColumnWidthProperty = DependencyProperty.Register("StudentSubjectColumnWidth", typeof(double), typeof(VipStudentLessonWaitingControl),
            new PropertyMetadata(DefaultStudentSubjectColumnWidth));

        public static readonly DependencyProperty StudentTeacherNameColumnWidthProperty = DependencyProperty.Register("StudentTeacherNameColumnWidth", typeof(double), typeof(VipStudentLessonWaitingControl),
            new PropertyMetadata(DefaultStudentTeacherNameColumnWidth));

        public static readonly DependencyProperty StudentEnterBroadColumnWidthProperty = DependencyProperty.Register("StudentEnterBroadColumnWidth", typeof(double), typeof(VipStudentLessonWaitingControl),
            new PropertyMetadata(DefaultStudentEnterBroadColumnWidth));

        public static readonly DependencyProperty StudentMessageColumnWidthProperty = DependencyProperty.Register("StudentMessageColumnWidth", typeof(double), typeof(VipStudentLessonWaitingControl),
            new PropertyMetadata(DefaultStudentMessageColumnWidth));
        #endregion


        public VipStudentLessonWaitingControl()
        {
            InitializeComponent();
        }

        #region 依赖属性相关
        /// <summary>
        /// Wrappers that just forward to GetValue and SetValue. Bindings set the dependency
        /// properties directly, so code added here would not run for them.
        /// </summary>
        public double StudentSerialNumColumnWidth
        {
            get
            {
                return (double) GetValue(StudentSerialNumColumnWidthProperty);
            }
            set
            {
                SetValue(StudentSerialNumColumnWidthProperty, value);
            }
        }

        public double StudentDayColumnWidth
        {
            get
            {
                return (double) GetValue(StudentDayColumnWidthProperty);
            }
            set
            {
                SetValue(StudentDayColumnWidthProperty, value);
            }
        }
        public double StudentLessonTimeColumnWidth
        {
            get
            {
                return (double) GetValue(StudentLessonTimeColumnWidthProperty);
            }
            set
            {
                SetValue(StudentLessonTimeColumnWidthProperty, value);
            }
        }
        public double StudentSubjectColumnWidth
        {
            get
            {
                return (double) GetValue(StudentSubjectColumnWidthProperty);
            }
            set
            {
                SetValue(StudentSubjectColumnWidthProperty, value);
            }
        }
        public double StudentTeacherNameColumnWidth
        {
            get
            {
                return (double) GetValue(StudentTeacherNameColumnWidthProperty);
            }
            set
            {
                SetValue(StudentTeacherNameColumnWidthProperty, value);
            }
        }
        public double StudentEnterBroadColumnWidth
        {
            get
            {
                return (double) GetValue(StudentEnterBroadColumnWidthProperty);
            }
            set
            {
                SetValue(StudentEnterBroadColumnWidthProperty, value);
            }
        }
        public double StudentMessageColumnWidth
        {
            get
            {
                return (double) GetValue(StudentMessageColumnWidthProperty);
            }
            set
            {
                SetValue(StudentMessageColumnWidthProperty, value);
            }
        }
        #endregion

        private void VipCoursesListView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gives the teacher-name column the width of VipStudentLessonWaitingPanel minus the other
        /// six columns and another 150. With the defaults those six add up to 550, so a panel 900
        /// wide gives 900 - 550 - 150 = 200. Any panel narrower than 700 makes the width negative.
        /// </summary>
        private void VipStudentCoursesListView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            StudentTeacherNameColumnWidth = VipStudentLessonWaitingPanel.ActualWidth - StudentDayColumnWidth -
                                            StudentEnterBroadColumnWidth - StudentLessonTimeColumnWidth -
                                            StudentMessageColumnWidth - StudentSubjectColumnWidth -
                                            StudentSerialNumColumnWidth - 150;
        }

        /// <summary>
        /// Scrolls by half the wheel delta using integer division, so a standard notch of 120 moves
        /// the offset by 60 and an odd delta of 7 moves it by 3. A positive delta, from the wheel
        /// turned away from the user, lowers the offset and moves toward the top.
        /// </summary>
        private void TodayCourseList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            VipStudentLessonWaitingList.ScrollToVerticalOffset(VipStudentLessonWaitingList.VerticalOffset - e.Delta / 2);
            // Marking the tunnelling preview event handled keeps the default wheel scrolling from
            // also running and moving the list a second time.
            e.Handled = true;
        }
    }
}

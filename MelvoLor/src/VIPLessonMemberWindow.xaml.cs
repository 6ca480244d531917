/*
 * Shows a teacher's and a student's name and whether each is online. The four dependency
 * properties have change callbacks that write the names into named text blocks and switch between
 * paired online and offline images and labels. The four-argument constructor sets these properties
 * after InitializeComponent, so the named elements already exist when the callbacks run. The
 * parameterless constructor sets nothing, so the window shows whatever the markup defines.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelvoLor 
{
    /// <summary>
    /// VIPLessonMemberWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VIPLessonMemberWindow : Window
    {
        public VIPLessonMemberWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF runs a change callback only when the value actually changes. Passing false for a
        /// status, or an empty name, matches the registered default and runs no callback, so those
        /// parts keep their markup state.
        /// </summary>
        public VIPLessonMemberWindow(string teacherName,bool isTeacherOnline, string studentName, bool isStudentOnline)
        {
            InitializeComponent();
            TeacherName = teacherName;
            StudentName = studentName;
            IsTeacherOnline = isTeacherOnline;
            IsStudentOnline = isStudentOnline;
        }

        #region 属性

        /// <summary>
        /// The default is an empty string, so setting an empty name never reaches
        /// OnStudenNameChanged.
        /// </summary>
        public static readonly DependencyProperty StudentNameProperty =
            DependencyProperty.Register("StudentName", typeof (string), typeof (VIPLessonMemberWindow),
                new PropertyMetadata(string.Empty,OnStudenNameChanged));

        public string StudentName
        {
            get { return (string) GetValue(StudentNameProperty); }
            set { SetValue(StudentNameProperty, value); }
        }

        /// <summary>
        /// Runs on each change and copies the new name into StudentNameTextBlock. A null value is
        /// written as null text.
        /// </summary>
        private static void OnStudenNameChanged( DependencyObject d , DependencyPropertyChangedEventArgs e)
        {
            var v = d as VIPLessonMemberWindow;
            if (v != null)
            {
                v.StudentNameTextBlock.Text =  e.NewValue as string;

            }
        }

        public static readonly DependencyProperty TeacherNameProperty =
         DependencyProperty.Register("TeacherName", typeof(string), typeof(VIPLessonMemberWindow),
             new PropertyMetadata(string.Empty, OnTeacherNameChanged));

        public string TeacherName
        {
            get { return (string)GetValue(TeacherNameProperty); }
            set { SetValue(TeacherNameProperty, value); }
        }

        /// <summary>
        /// Works the same way as the student callback, writing into TeacherNameTextBlock.
        /// </summary>
        private static void OnTeacherNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = d as VIPLessonMemberWindow;
            if (v != null)
            {
                v.TeacherNameTextBlock.Text = e.NewValue as string;

            }
        }

        /// <summary>
        /// The default is false, so a teacher who starts offline leaves the offline and online
        /// elements as the markup sets them until the value becomes true.
        /// </summary>
        public static readonly DependencyProperty IsTeacherOnlineProperty =
         DependencyProperty.Register("IsTeacherOnline", typeof(bool), typeof(VIPLessonMemberWindow),
             new PropertyMetadata(false, OnTeacherOnlineStateChanged));

        public bool IsTeacherOnline
        {
            get { return (bool)GetValue(IsTeacherOnlineProperty); }
            set { SetValue(IsTeacherOnlineProperty, value); }
        }

        /// <summary>
        /// Each change shows one image and label pair and collapses the other pair. For example,
        /// true, then false shows the online pair and then switches back to the offline pair.
        /// </summary>
        private static void OnTeacherOnlineStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = d as VIPLessonMemberWindow;
            if (v != null)
            {
                var isOnline = (bool)e.NewValue;
                if (isOnline)
                {
                    v.TeacherOfflineStateImage.Visibility = Visibility.Collapsed;
                    v.TeacherOfflineStateTextBlock.Visibility = Visibility.Collapsed;
                    v.TeacherOnlineStateImage.Visibility = Visibility.Visible;
                    v.TeacherOnlineStateTextBlock.Visibility = Visibility.Visible;
                }
                else
                {
                    v.TeacherOfflineStateImage.Visibility = Visibility.Visible;
                    v.TeacherOfflineStateTextBlock.Visibility = Visibility.Visible;
                    v.TeacherOnlineStateImage.Visibility = Visibility.Collapsed;
                    v.TeacherOnlineStateTextBlock.Visibility = Visibility.Collapsed;
                }
                
            }
        }

        public static readonly DependencyProperty IsStudentOnlineProperty =
       DependencyProperty.Register("IsStudentOnline", typeof(bool), typeof(VIPLessonMemberWindow),
           new PropertyMetadata(false, OnStudentOnlineStateChanged));

        public bool IsStudentOnline
        {
            get { return (bool)GetValue(IsStudentOnlineProperty); }
            set { SetValue(IsStudentOnlineProperty, value); }
        }

        /// <summary>
        /// Works the same way as the teacher callback, for the student's four elements.
        /// </summary>
        private static void OnStudentOnlineStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = d as VIPLessonMemberWindow;
            if (v != null)
            {
                var isOnline = (bool)e.NewValue;
                if (isOnline)
                {
                    v.StudentOfflineStateImage.Visibility = Visibility.Collapsed;
                    v.StudentOfflineStateTextBlock.Visibility = Visibility.Collapsed;
                    v.StudentOnlineStateImage.Visibility = Visibility.Visible;
                    v.StudentOnlineStateTextBlock.Visibility = Visibility.Visible;
                }
                else
                {
                    v.StudentOfflineStateImage.Visibility = Visibility.Visible;
                    v.StudentOfflineStateTextBlock.Visibility = Visibility.Visible;
                    v.StudentOnlineStateImage.Visibility = Visibility.Collapsed;
                    v.StudentOnlineStateTextBlock.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion
    }
}

/*
 * Shows one course time slot as a WPF user control whose data arrives through string, image and
 * visibility dependency properties. When the Loaded handler runs, it reads CourseId and
 * StudentAvatarString once to choose between the cloud-course and VIP-course panels, and converts
 * the avatar string into an image. It then recolors the named time, stage and subject text
 * elements according to CourseOrderState and the current user's group. No property has a change
 * callback, so values must be in place before the handler runs; later changes to CourseId,
 * StudentAvatarString or CourseOrderState do not redo the panel choice or the colors.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MelvoLor.RenbeVel;

namespace MelvoLor.Controls
{
	/// <summary>
	/// VipCourseTimeContentUserControl.xaml 的交互逻辑
	/// </summary>
	public partial class VipCourseTimeContentUserControl : UserControl
	{
		public VipCourseTimeContentUserControl()
		{
			// Builds the elements declared in the markup, including LessonTimeText,
			// BegainTimeText, TimeSpitText, EndTimeText, StageText and SubjectText, which the
			// Loaded handler recolors directly.
			InitializeComponent();
        }

        private void VipCourseTimeContentUserControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            // CourseId is compared as a string, so only the exact text "0" takes this branch; the
            // null default and any other id show the cloud panel instead.
            if (CourseId == "0")
            {
                // With no avatar string, only the VIP panel is collapsed and CloudCourseVisibility
                // keeps whatever value it already has (Visible by default), so the cloud panel
                // stays shown.
                if (string.IsNullOrEmpty(this.StudentAvatarString))
                {
                    this.VipCourseVisibility = Visibility.Collapsed;
                }
                else
                {
                    // Converts the stored avatar string into a 50 by 50 image through the shared
                    // UserManager instance; the result goes into StudentAvatar, where the markup
                    // can bind to it.
                    this.StudentAvatar = UserManager.Instance.GetUserAvatarByAvatarString(this.StudentAvatarString, 50, 50);
                    this.CloudCourseVisibility = Visibility.Collapsed;
                    this.VipCourseVisibility = Visibility.Visible;
                }
            }
            else
            {
                this.CloudCourseVisibility = Visibility.Visible;
                this.VipCourseVisibility = Visibility.Collapsed;
            }
            // The four waiting and now states always get green time text with blue stage and
            // subject text. The two timeout states recolor only the time text, and only for group
            // "1"; otherwise the markup colors stay.
            switch (CourseOrderState)
            {
                case CourseOrderState.UnorderingTimeNow:
                case CourseOrderState.UnorderingTimeWaiting:
                case CourseOrderState.OrderedTimeNow:
                case CourseOrderState.OrderedTimeWaiting:
                    // Each element gets its own new opaque brush: green (48, 190, 86) for the time
                    // pieces, and blue (74, 144, 226) for stage and subject two lines below.
                    this.LessonTimeText.Foreground = new SolidColorBrush(Color.FromArgb(255, 48, 190, 86));
                    this.BegainTimeText.Foreground = new SolidColorBrush(Color.FromArgb(255, 48, 190, 86));
                    this.TimeSpitText.Foreground = new SolidColorBrush(Color.FromArgb(255, 48, 190, 86));
                    this.EndTimeText.Foreground = new SolidColorBrush(Color.FromArgb(255, 48, 190, 86));
                    this.StageText.Foreground = new SolidColorBrush(Color.FromArgb(255, 74, 144, 226));
                    this.SubjectText.Foreground = new SolidColorBrush(Color.FromArgb(255, 74, 144, 226));
                    break;
                case CourseOrderState.UnorderedTimeout:
                case CourseOrderState.OrderedTimeOut:
                    // Reads the group of the current user from UserManager at load time, so the
                    // result depends on who is signed in when the control appears, not when its
                    // properties were set.
                    if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "1")
                    {
                        this.LessonTimeText.Foreground = new SolidColorBrush(Color.FromArgb(255, 48, 190, 86));
                        this.BegainTimeText.Foreground = new SolidColorBrush(Color.FromArgb(255, 48, 190, 86));
                        this.TimeSpitText.Foreground = new SolidColorBrush(Color.FromArgb(255, 48, 190, 86));
                        this.EndTimeText.Foreground = new SolidColorBrush(Color.FromArgb(255, 48, 190, 86));
                    }
                    break;
                default:
                    // Any CourseOrderState value outside the six listed, for example an integer
                    // cast to the enum, throws from inside the Loaded handler instead of leaving
                    // the default colors.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #region Dependency Property

        public string CourseId
        {
            get { return (string)GetValue(CourseIdProperty); }
            set { SetValue(CourseIdProperty, value); }
        }
        /// <summary>
        /// Like every string property here, CourseId defaults to null and registers no change
        /// callback, so setting it updates bindings but not the handler's panel choice.
        /// </summary>
        public static readonly DependencyProperty CourseIdProperty =
            DependencyProperty.Register("CourseId", typeof(string), typeof(VipCourseTimeContentUserControl),
                new PropertyMetadata(null));

        public string CourseName
        {
            get { return (string)GetValue(CourseNameProperty); }
            set { SetValue(CourseNameProperty, value); }
        }
        public static readonly DependencyProperty CourseNameProperty =
            DependencyProperty.Register("CourseName", typeof (string), typeof (VipCourseTimeContentUserControl),
                new PropertyMetadata(null));


        public string SingleCourseName
        {
            get { return (string)GetValue(SingleCourseNameProperty); }
            set { SetValue(SingleCourseNameProperty, value); }
        }
        public static readonly DependencyProperty SingleCourseNameProperty =
            DependencyProperty.Register("SingleCourseName", typeof(string), typeof(VipCourseTimeContentUserControl),
                new PropertyMetadata(null));


        /// <summary>
        /// Raw avatar input; the Loaded handler reads it only when CourseId is "0" and turns a
        /// non-empty value into StudentAvatar.
        /// </summary>
        public string StudentAvatarString
        {
            get { return (string)GetValue(StudentAvatarStringProperty); }
            set { SetValue(StudentAvatarStringProperty, value); }
        }
        public static readonly DependencyProperty StudentAvatarStringProperty =
            DependencyProperty.Register("StudentAvatarString", typeof(string), typeof(VipCourseTimeContentUserControl),
                new PropertyMetadata(null));

        /// <summary>
        /// Filled by the Loaded handler from StudentAvatarString; a value set from outside is
        /// overwritten whenever that branch runs.
        /// </summary>
        public ImageSource StudentAvatar
        {
            get { return (ImageSource)GetValue(StudentAvatarProperty); }
            set { SetValue(StudentAvatarProperty, value); }
        }
        public static readonly DependencyProperty StudentAvatarProperty =
            DependencyProperty.Register("StudentAvatar", typeof(ImageSource), typeof(VipCourseTimeContentUserControl),
                new PropertyMetadata(null));
        

        public string VipStudentName
        {
            get { return (string)GetValue(VipStudentNameProperty); }
            set { SetValue(VipStudentNameProperty, value); }
        }
        public static readonly DependencyProperty VipStudentNameProperty =
            DependencyProperty.Register("VipStudentName", typeof(string), typeof(VipCourseTimeContentUserControl),
                new PropertyMetadata(null));


        public string ShowSubjectName
        {
            get { return (string)GetValue(ShowSubjectNameProperty); }
            set { SetValue(ShowSubjectNameProperty, value); }
        }
        public static readonly DependencyProperty ShowSubjectNameProperty =
            DependencyProperty.Register("ShowSubjectName", typeof(string), typeof(VipCourseTimeContentUserControl),
                new PropertyMetadata(null));

        public string ShowStageName
        {
            get { return (string)GetValue(ShowStageNameProperty); }
            set { SetValue(ShowStageNameProperty, value); }
        }
        public static readonly DependencyProperty ShowStageNameProperty =
            DependencyProperty.Register("ShowStageName", typeof (string), typeof (VipCourseTimeContentUserControl),
                new PropertyMetadata(null));

        public string ShowDate
        {
            get { return (string) GetValue(ShowDateProperty); }
            set { SetValue(ShowDateProperty, value); }
        }

        public static readonly DependencyProperty ShowDateProperty =
            DependencyProperty.Register("ShowDate", typeof (string), typeof (VipCourseTimeContentUserControl),
                new PropertyMetadata(null));

        public string BeginTime
        {
            get { return (string)GetValue(BeginTimeProperty); }
            set { SetValue(BeginTimeProperty, value); }
        }
        public static readonly DependencyProperty BeginTimeProperty =
            DependencyProperty.Register("BeginTime", typeof(string), typeof(VipCourseTimeContentUserControl),
                new PropertyMetadata(null));

        public string EndTime
        {
            get { return (string)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }
        public static readonly DependencyProperty EndTimeProperty =
            DependencyProperty.Register("EndTime", typeof(string), typeof(VipCourseTimeContentUserControl),
                new PropertyMetadata(null));


        public CourseOrderState CourseOrderState
        {
            get { return (CourseOrderState)GetValue(CourseOrderStateProperty); }
            set { SetValue(CourseOrderStateProperty, value); }
        }
        /// <summary>
        /// Defaults to UnorderedTimeout, so a control whose state is never set takes the timeout
        /// branch, which changes colors only for group "1".
        /// </summary>
        public static readonly DependencyProperty CourseOrderStateProperty =
            DependencyProperty.Register("CourseOrderState", typeof(CourseOrderState), typeof(VipCourseTimeContentUserControl),
                new PropertyMetadata(CourseOrderState.UnorderedTimeout));

        public Visibility LessonTimeTextVisiblility
        {
            get { return (Visibility)GetValue(LessonTimeTextVisiblilityProperty); }
            set { SetValue(LessonTimeTextVisiblilityProperty, value); }
        }
        /// <summary>
        /// Defaults to Visible, and the Loaded handler never changes it; only the markup or the
        /// code that places the control can hide it.
        /// </summary>
        public static readonly DependencyProperty LessonTimeTextVisiblilityProperty =
            DependencyProperty.Register("LessonTimeTextVisiblility", typeof(Visibility), typeof(VipCourseTimeContentUserControl),
                new PropertyMetadata(Visibility.Visible));

        
        public Visibility CloudCourseVisibility
        {
            get { return (Visibility)GetValue(CloudCourseVisibilityProperty); }
            set { SetValue(CloudCourseVisibilityProperty, value); }
        }
        /// <summary>
        /// Starts Visible together with VipCourseVisibility, so both panels count as visible until
        /// the Loaded handler collapses one or the other.
        /// </summary>
        public static readonly DependencyProperty CloudCourseVisibilityProperty =
            DependencyProperty.Register("CloudCourseVisibility", typeof(Visibility), typeof(VipCourseTimeContentUserControl),
                new PropertyMetadata(Visibility.Visible));


        public Visibility VipCourseVisibility
        {
            get { return (Visibility)GetValue(VipCourseVisibilityProperty); }
            set { SetValue(VipCourseVisibilityProperty, value); }
        }
        /// <summary>
        /// The handler collapses this only when CourseId is not "0", or when it is "0" with an
        /// empty avatar string; it is set back to Visible only when an avatar is present.
        /// </summary>
        public static readonly DependencyProperty VipCourseVisibilityProperty =
            DependencyProperty.Register("VipCourseVisibility", typeof(Visibility), typeof(VipCourseTimeContentUserControl),
                new PropertyMetadata(Visibility.Visible));
        #endregion

    }
}

/*
 * Lays out the columns of a list of finished lessons and downloads the recorded files for one
 * lesson. The column widths live in eight double dependency properties. The size-changed handler
 * recomputes seven of them from the control's ActualWidth, while the serial-number width stays as
 * it is. DownFile saves a chat room's .hwb and .m4a files from the configured server into Log
 * under the base directory, on its own thread. ShouldDownFiles looks for those exact paths, so the
 * two methods must build them the same way.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace MelvoLor.Controls
{
    /// <summary>
    /// VipStudentLessonOverThisWeekListControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipStudentLessonOverThisWeekListControl : UserControl
    {
        #region 依赖属效性名称
        /// <summary>
        /// Initial widths in device-independent pixels. Each is used as the default of the matching
        /// dependency property until something sets it.
        /// </summary>
        private static readonly double DefaultStudentOrderImageColumnWidth = 60;
        private static readonly double DefaultStudentDayColumnWidth = 120;
        private static readonly double DefaultStudentLessonTimeColumnWidth = 300;
        private static readonly double DefaultStudentSubjectColumnWidth = 50;
        private static readonly double DefaultStudentTeacherNameColumnWidth = 200;
        private static readonly double DefaultStudentEnterBroadColumnWidth = 100;
        private static readonly double DefaultStudentMessageColumnWidth = 60;
        private static readonly double DefaultStudentCommentColumnWidth = 60;

        /// <summary>
        /// Defaults to the order-image constant, 60. The size handler reads this width to size the
        /// rest but never changes it.
        /// </summary>
        public static readonly DependencyProperty StudentSerialNumColumnWidthProperty = DependencyProperty.Register("StudentSerialNumColumnWidth", typeof(double), typeof(VipStudentLessonOverThisWeekListControl),
            new PropertyMetadata(DefaultStudentOrderImageColumnWidth));

        public static readonly DependencyProperty StudentDayColumnWidthProperty = DependencyProperty.Register("StudentDayColumnWidth", typeof(double), typeof(VipStudentLessonOverThisWeekListControl),
            new PropertyMetadata(DefaultStudentDayColumnWidth));

        public static readonly DependencyProperty StudentLessonTimeColumnWidthProperty = DependencyProperty.Register("StudentLessonTimeColumnWidth", typeof(double), typeof(VipStudentLessonOverThisWeekListControl),
            new PropertyMetadata(DefaultStudentLessonTimeColumnWidth));

        public static readonly DependencyProperty StudentSubjectColumnWidthProperty = DependencyProperty.Register("StudentSubjectColumnWidth", typeof(double), typeof(VipStudentLessonOverThisWeekListControl),
            new PropertyMetadata(DefaultStudentSubjectColumnWidth));

        public static readonly DependencyProperty StudentTeacherNameColumnWidthProperty = DependencyProperty.Register("StudentTeacherNameColumnWidth", typeof(double), typeof(VipStudentLessonOverThisWeekListControl),
            new PropertyMetadata(DefaultStudentTeacherNameColumnWidth));

        public static readonly DependencyProperty StudentEnterBroadColumnWidthProperty = DependencyProperty.Register("StudentEnterBroadColumnWidth", typeof(double), typeof(VipStudentLessonOverThisWeekListControl),
            new PropertyMetadata(DefaultStudentEnterBroadColumnWidth));

        public static readonly DependencyProperty StudentMessageColumnWidthProperty = DependencyProperty.Register("StudentMessageColumnWidth", typeof(double), typeof(VipStudentLessonOverThisWeekListControl),
            new PropertyMetadata(DefaultStudentMessageColumnWidth));

        public static readonly DependencyProperty StudentCommentColumnWidthProperty = DependencyProperty.Register("StudentCommentColumnWidth", typeof(double), typeof(VipStudentLessonOverThisWeekListControl),
            new PropertyMetadata(DefaultStudentCommentColumnWidth));
        #endregion


        public VipStudentLessonOverThisWeekListControl()
        {
            InitializeComponent();
        }

        #region 依赖属性相关
        /// <summary>
        /// These wrappers only forward to GetValue and SetValue. Bindings and XAML set the
        /// dependency property without passing through them, so logic added here would be bypassed.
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
        public double StudentCommentColumnWidth
        {
            get
            {
                return (double)GetValue(StudentCommentColumnWidthProperty);
            }
            set
            {
                SetValue(StudentCommentColumnWidthProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Removes the serial column and a 30-unit reserve from ActualWidth, divides the rest by
        /// seven and adds a fixed offset per column: -20, +80, -50, +80, +10, -30 and -50, which
        /// total +20. With ActualWidth 800 and a serial width of 60, the rest is 710 and a seventh
        /// is about 101.4, giving widths near 81.4, 181.4, 51.4, 181.4, 111.4, 71.4 and 51.4.
        /// </summary>
        private void VipStudentLessonOverThisWeekListView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // If this falls below 350, which happens at an ActualWidth under 440 when the serial
            // column is 60, the subject and comment widths turn negative.
            double totalColumnCount = ActualWidth - StudentSerialNumColumnWidth - 30;
            StudentDayColumnWidth = totalColumnCount/7 - 20;
            StudentLessonTimeColumnWidth = totalColumnCount/7 + 80;
            StudentSubjectColumnWidth = totalColumnCount/7 - 50;
            StudentTeacherNameColumnWidth = totalColumnCount/7 + 80;
            StudentEnterBroadColumnWidth = totalColumnCount/7 + 10;
            StudentMessageColumnWidth = totalColumnCount/7 - 30;
            StudentCommentColumnWidth = totalColumnCount/7 - 50;
        }

        /// <summary>
        /// Disables the element first, on the calling thread, so it cannot start another download.
        /// The blocking transfers then run on a new thread to keep the UI responsive.
        /// </summary>
        private void DownFile(UIElement element, string chatroomId)
        {
            element.IsEnabled = false;
            new Thread(delegate()
            {
                try
                {
                    try
                    {
                        // Remote paths append the chat room id and extension to the configured
                        // base URLs. Local ones sit in Log under the base directory, which has to
                        // exist already or the write throws into the catch.
                        string audioUrl = ServerRequestAndResponseConfigs.AudioDownUrl + chatroomId + ".m4a";
                        string hwbUrl = ServerRequestAndResponseConfigs.HwbDownUrl + chatroomId + ".hwb";
                        string filePath = AppDomain.CurrentDomain.BaseDirectory + @"Log\" + chatroomId + ".hwb";
                        string filePath1 = AppDomain.CurrentDomain.BaseDirectory + @"Log\" + chatroomId + ".m4a";
                        // Each file is written under a .temp name and moved into place only once
                        // DownloadFile returns, so ShouldDownFiles does not see a partial file as
                        // present. Any stale .temp from an earlier failed try is deleted
                        // beforehand.
                        if (!File.Exists(filePath))
                        {
                            if (File.Exists(filePath + ".temp"))
                                File.Delete(filePath + ".temp");
                            WebClient client = new WebClient();
                            client.DownloadFile(new Uri(hwbUrl), filePath + ".temp");
                            File.Move(filePath + ".temp", filePath);
                        }
                        // Only reached if the .hwb step did not throw. Otherwise the audio is left
                        // for a later call, which skips any file already saved.
                        if (!File.Exists(filePath1))
                        {
                            if (File.Exists(filePath1 + ".temp"))
                                File.Delete(filePath1 + ".temp");
                            WebClient client = new WebClient();
                            client.DownloadFile(new Uri(audioUrl), filePath1 + ".temp");
                            File.Move(filePath1 + ".temp", filePath1);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception from the paths, downloads, deletes or renames is logged
                        // with the room id, reported in a dialog, then swallowed so the thread
                        // ends normally.
                        GlobalMethods.LogError("没有文件可以下载，房间号是" + chatroomId);
                        GlobalMethods.ShowDialog("下载文件失败！");
                    }
                }
                finally
                {
                    // Runs whether or not the downloads succeeded. The element belongs to the UI
                    // thread, so the re-enable goes through the dispatcher with Invoke.
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        element.IsEnabled = true;
                    }));
                }
            }).Start();
        }

        /// <summary>
        /// True when at least one of the two files is missing from Log; false only when both the
        /// .hwb and the .m4a are there.
        /// </summary>
        private bool ShouldDownFiles(string chatroomId)
        {
            string filePath = AppDomain.CurrentDomain.BaseDirectory + @"Log\" + chatroomId + ".hwb";
            string filePath1 = AppDomain.CurrentDomain.BaseDirectory + @"Log\" + chatroomId + ".m4a";
            if (File.Exists(filePath) && File.Exists(filePath1))
            {
                return false;
            }
            return true;
        }
    }
}

/*
 * Drives the action buttons of a VIP lesson row for two kinds of user. On each DataContext change
 * it reads GroupId from the HoorayClientViewModel singleton, casts the context to the student or
 * teacher wrapper, and shows, hides or enables buttons by CourseOrderState. Click handlers repeat
 * that cast. A current lesson is fetched again from RenbeVelExchange and, if still joinable,
 * opened in a modal CloudLessonWindow while the main window is hidden. A past lesson plays its
 * record, or opens ReplayLessonWindow once its .hwb and .m4a files exist under Log, downloading
 * them on a background thread first.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Teldato.Common.Controls;
using MelvoLor.Controls.UserControls.CloudLessonSettingPage;
using MelvoLor.RenbeVel;
using MelvoLor.View;
using MelvoLor.ViewModel;
using System.IO;
using System.Net;

namespace MelvoLor.Controls
{
    public partial class VipCourseOptionContentUserControl : UserControl
    {
        public VipCourseOptionContentUserControl()
        {
            InitializeComponent();

            // The handler is subscribed after InitializeComponent, since it touches the named
            // buttons.
            this.DataContextChanged += VipCourseOptionContentUserControl_DataContextChanged;
        }

        void VipCourseOptionContentUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // GroupId "1" expects a VipStudentPrepareToLessonDetailInfoWrapper. Any other group is
            // handled as a teacher with a LessonDetailInfoWrapper.
            if (HoorayClientViewModel.Instance.CurrentUserDetailInfo.GroupId == "1") //学生
            {
                // Students get the comment button, the course-detail button and the message
                // control collapsed whatever the lesson state.
                ShowCommetBtn.Visibility = System.Windows.Visibility.Collapsed;
                CourseDetailBtn.Visibility = System.Windows.Visibility.Collapsed;
                MessageContentUserControl.Visibility = System.Windows.Visibility.Collapsed;

                var vipStudentPrepareToLessonDetailInfoWrapper = e.NewValue as VipStudentPrepareToLessonDetailInfoWrapper;
                // A null or differently typed context skips the switch. An unlisted state throws
                // ArgumentOutOfRangeException out of this event handler, because nothing here
                // catches it.
                if (vipStudentPrepareToLessonDetailInfoWrapper != null)
                    switch (vipStudentPrepareToLessonDetailInfoWrapper.CourseOrderState)
                    {
                            // 已预约，超过上课时间
                        case CourseOrderState.OrderedTimeOut:
                            // A past ordered lesson swaps the course button for the replay button.
                            CourseOptionButton.Visibility = System.Windows.Visibility.Collapsed;
                            ReplayButton.Visibility = System.Windows.Visibility.Visible;
                            break;
                        // 已预约，在上课时间
                        case CourseOrderState.OrderedTimeNow:
                            // Only the ordered, in-progress state enables CourseOptionButton; the
                            // other states leave its IsEnabled unchanged by this handler.
                            CourseOptionButton.IsEnabled = true;
                            break;
                        // 已预约，未到上课时间
                        case CourseOrderState.OrderedTimeWaiting:
                            break;
                            // 未预约，超过上课时间
                        case CourseOrderState.UnorderedTimeout:
                            CourseOptionButton.Visibility = System.Windows.Visibility.Collapsed;
                            break;
                        // 未预约，在上课时间
                        case CourseOrderState.UnorderingTimeNow:
                            break;
                        // 未预约，未到上课时间
                        case CourseOrderState.UnorderingTimeWaiting:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
            }
            else
            {
                var lessonDetailInfoWrapper = e.NewValue as LessonDetailInfoWrapper;
                if (lessonDetailInfoWrapper != null)
                {
                    string courseId = lessonDetailInfoWrapper.CourseId;

                    // The comment button is enabled only when JudgedNum is non-zero. The
                    // course-detail button is hidden when CourseId is "0".
                    ShowCommetBtn.IsEnabled = lessonDetailInfoWrapper.JudgedNum == 0 ? false : true;
                    CourseDetailBtn.Visibility = courseId == "0" ? Visibility.Collapsed : Visibility.Visible;

                    // This switch mirrors the student one, but also collapses ShowCommetBtn in
                    // every state except OrderedTimeOut and UnorderedTimeout.
                    switch (lessonDetailInfoWrapper.CourseOrderState)
                    {
                            // 已预约，超过上课时间
                        case CourseOrderState.OrderedTimeOut:
                            // 老师模式下隐藏了上课按钮
                            CourseOptionButton.Visibility = System.Windows.Visibility.Collapsed;
                            ReplayButton.Visibility = System.Windows.Visibility.Visible;
                            break;
                        // 已预约，在上课时间
                        case CourseOrderState.OrderedTimeNow:
                            ShowCommetBtn.Visibility = System.Windows.Visibility.Collapsed;
                            CourseOptionButton.IsEnabled = true;
                            break;
                        // 已预约，未到上课时间
                        case CourseOrderState.OrderedTimeWaiting:
                            ShowCommetBtn.Visibility = System.Windows.Visibility.Collapsed;
                            break;
                        // 未预约，超过上课时间
                        case CourseOrderState.UnorderedTimeout:
                            CourseOptionButton.Visibility = System.Windows.Visibility.Collapsed;
                            break;
                        // 未预约，在上课时间
                        case CourseOrderState.UnorderingTimeNow:
                            ShowCommetBtn.Visibility = System.Windows.Visibility.Collapsed;
                            break;
                        // 未预约，未到上课时间
                        case CourseOrderState.UnorderingTimeWaiting:
                            ShowCommetBtn.Visibility = System.Windows.Visibility.Collapsed;

                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }

        /// <summary>
        /// In both branches only two states act: OrderedTimeOut plays the recording and
        /// OrderedTimeNow enters the live class. The other listed states do nothing, and an
        /// unlisted state throws outside any try block.
        /// </summary>
        private void CourseOptionButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (HoorayClientViewModel.Instance.CurrentUserDetailInfo.GroupId == "1") //学生
            {
                var vipStudentPrepareToLessonDetailInfoWrapper =
                    DataContext as VipStudentPrepareToLessonDetailInfoWrapper;

                if (vipStudentPrepareToLessonDetailInfoWrapper != null)
                    switch (vipStudentPrepareToLessonDetailInfoWrapper.CourseOrderState)
                    {
                            // 已预约，超过上课时间
                        case CourseOrderState.OrderedTimeOut:
                            try
                            {
                                //播放视频
                                if (!string.IsNullOrEmpty(vipStudentPrepareToLessonDetailInfoWrapper.ClassRoomRecord))
                                {
                                    HoorayMediaPlayer.Instance.Play(vipStudentPrepareToLessonDetailInfoWrapper.ClassRoomRecord);
                                }
                            }
                            catch (Exception exception)
                            {
                                GlobalMethods.LogError("error：播放视频！", exception);
                            }
                            break;
                        // 已预约，在上课时间
                        case CourseOrderState.OrderedTimeNow:
                            try
                            {
                                // Rather than use the bound wrapper as is, the reserved-lesson
                                // data is fetched again. The code first gets the total for Status
                                // "0", then the lessons for "0" with that total, and the entry
                                // with the same ScheduleId replaces the local wrapper.
                                var request = new GetStudentReservedVIPLessonRequestInfo();
                                request.Status = "0";
                                var total = RenbeVelExchange.Instance.GetStudentReservedVipLessonsTotalPage(request);

                                var vipinfolist = RenbeVelExchange.Instance.GetStudentReservedVipLessonsInfo("0", total);
                                foreach (var vipinfo in vipinfolist)
                                {
                                    // If no entry matches the ScheduleId, the loop simply ends and
                                    // nothing is opened or shown.
                                    if (vipinfo.ScheduleId == vipStudentPrepareToLessonDetailInfoWrapper.ScheduleId)
                                    {
                                        vipStudentPrepareToLessonDetailInfoWrapper =
                                            new VipStudentPrepareToLessonDetailInfoWrapper(vipinfo);
                                        // Joining requires CanJoin "1" and an empty
                                        // ClassRoomRecord; otherwise the user is asked to refresh
                                        // the classroom.
                                        if (vipStudentPrepareToLessonDetailInfoWrapper.CanJoin == "1" &&
                                            string.IsNullOrEmpty(vipStudentPrepareToLessonDetailInfoWrapper.ClassRoomRecord))
                                        {
                                            // Student infos for the schedule are updated before
                                            // CloudLessonWindow is built from the freshly fetched
                                            // wrapper.
                                            HoorayClientViewModel.Instance.UpdateStudentInfos(vipStudentPrepareToLessonDetailInfoWrapper.GetScheduleId());
                                            var cloudLessonWindow = new CloudLessonWindow(vipStudentPrepareToLessonDetailInfoWrapper);
                                            cloudLessonWindow.Owner = Application.Current.MainWindow;
                                            // The main window is hidden for the whole modal
                                            // session. Its reference is kept in mainWindow so it
                                            // can be shown again after ShowDialog returns.
                                            Application.Current.MainWindow.Visibility = System.Windows.Visibility.Hidden;
                                            var mainWindow = Application.Current.MainWindow;
                                            cloudLessonWindow.ShowDialog();
                                            // If Application.Current is null after the lesson
                                            // window closes, the method returns without showing
                                            // the main window or reloading the list.
                                            if (Application.Current == null)
                                            {
                                                return;
                                            }
                                            mainWindow.Show();
                                            // The student lesson list is reloaded with ("0", "")
                                            // after the lesson ends.
                                            HoorayClientViewModel.Instance.UpdateStudentLessonList("0", "");
                                        }
                                        else
                                        {
                                            GlobalMethods.ShowDialog("请重新刷新课堂！");
                                        }
                                        // This break leaves the foreach after the first matching
                                        // ScheduleId; the switch's own break follows below.
                                        break;
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                // Any failure in fetching, matching or running the lesson window
                                // is only logged.
                                GlobalMethods.LogError("error：进入云课堂白板", exception);
                            }
                            break;
                        // 已预约，未到上课时间
                        case CourseOrderState.OrderedTimeWaiting:
                            break;
                        // 未预约，超过上课时间
                        case CourseOrderState.UnorderedTimeout:
                            break;
                        // 未预约，在上课时间
                        case CourseOrderState.UnorderingTimeNow:
                            break;
                        // 未预约，未到上课时间
                        case CourseOrderState.UnorderingTimeWaiting:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
            }
            else
            {
                var lessonDetailInfoWrapper = DataContext as LessonDetailInfoWrapper;
                if (lessonDetailInfoWrapper != null)
                    switch (lessonDetailInfoWrapper.CourseOrderState)
                    {
                            // 已预约，超过上课时间
                        case CourseOrderState.OrderedTimeOut:
                            try
                            {
                                //播放视频
                                if (!string.IsNullOrEmpty(lessonDetailInfoWrapper.ClassroomRecord))
                                {
                                    HoorayMediaPlayer.Instance.Play(lessonDetailInfoWrapper.ClassroomRecord);
                                }
                            }
                            catch (Exception exception)
                            {
                                GlobalMethods.LogError("error：播放视频！", exception);
                            }
                            break;
                        // 已预约，在上课时间
                        case CourseOrderState.OrderedTimeNow:
                            try
                            {
                                // The teacher path fetches the same lesson by Id with WithStudent
                                // "1" and matches on Id rather than ScheduleId.
                                var request = new GetTeacherVIPLessonsRequestInfo();
                                request.Id = lessonDetailInfoWrapper.Id;
                                request.WithStudent = "1";
                                var list = RenbeVelExchange.Instance.GetVipLessonsInfo(request);
                                foreach (var vipLesson in list)
                                {
                                    if (vipLesson.Id == lessonDetailInfoWrapper.Id)
                                    {
                                        // The fetched lesson replaces the local wrapper, so
                                        // CanJoin and ClassroomRecord are checked against the
                                        // server's current values.
                                        lessonDetailInfoWrapper = new LessonDetailInfoWrapper(vipLesson);
                                        if (lessonDetailInfoWrapper.CanJoin == "1" && string.IsNullOrEmpty(lessonDetailInfoWrapper.ClassroomRecord))
                                        {
                                            HoorayClientViewModel.Instance.UpdateStudentInfos(lessonDetailInfoWrapper.GetScheduleId());
                                            var cloudLessonWindow = new CloudLessonWindow(lessonDetailInfoWrapper);
                                            cloudLessonWindow.Owner = Application.Current.MainWindow;
                                            // Unlike the student path, Hide and Show are called
                                            // directly on Application.Current.MainWindow around
                                            // the modal lesson.
                                            Application.Current.MainWindow.Hide();
                                            cloudLessonWindow.ShowDialog();
                                            Application.Current.MainWindow.Show();
                                            // After the lesson, the teacher's VIP lesson list is
                                            // refreshed for status "0".
                                            HoorayClientViewModel.Instance.UpdateVipLessonListFromStatus("0");
                                        }
                                        else
                                        {
                                            GlobalMethods.ShowDialog("请重新刷新课堂！");
                                        }
                                        break;
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                GlobalMethods.LogError("error：进入云课堂白板", exception);
                            }
                            break;
                        // 已预约，未到上课时间
                        case CourseOrderState.OrderedTimeWaiting:
                            break;
                        // 未预约，超过上课时间
                        case CourseOrderState.UnorderedTimeout:
                            break;
                        // 未预约，在上课时间
                        case CourseOrderState.UnorderingTimeNow:
                            break;
                        // 未预约，未到上课时间
                        case CourseOrderState.UnorderingTimeWaiting:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
            }
        }

        private void CourseDetailBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Only a teacher wrapper opens the detail window; with a student DataContext the click
            // does nothing.
            var lessonDetailInfoWrapper = DataContext as LessonDetailInfoWrapper;
            if (lessonDetailInfoWrapper == null) return;

            var cloudLessonDetailWindow = new CloudLessonDetailWindow(lessonDetailInfoWrapper);
            cloudLessonDetailWindow.Owner = Application.Current.MainWindow;
            cloudLessonDetailWindow.ShowDialog();
        }

        private void ShowCommetBtn_OnClick(object sender, RoutedEventArgs e)
        {
            var lessonDetailInfoWrapper = DataContext as LessonDetailInfoWrapper;
            if (lessonDetailInfoWrapper == null) return;

            // The role here is read from UserManager rather than HoorayClientViewModel, and group
            // "1" returns without action.
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "1") //学生
            {
                return;
            }
            else
            {
                // The lesson is fetched with its students, and the first student of the first
                // returned lesson goes to the dialog. An empty result or an empty student list
                // makes the indexing throw, and this handler does not catch it.
                var request = new GetTeacherVIPLessonsRequestInfo();
                request.Id = lessonDetailInfoWrapper.Id;
                request.WithStudent = "1";
                var list = RenbeVelExchange.Instance.GetVipLessonsInfo(request);
                var lessonDetailInfoWrappers = list.Select(vipLessonDetailInfo => new LessonDetailInfoWrapper(vipLessonDetailInfo)).ToList();
                var vipLessonStudentInfo = lessonDetailInfoWrappers[0].Students[0];

                var vipStudentCommentCompleteDilaog = new VipStudentCommentCompleteDilaog(null, vipLessonStudentInfo);

                vipStudentCommentCompleteDilaog.Owner = Application.Current.MainWindow;
                vipStudentCommentCompleteDilaog.ShowDialog();
            }
        }

        // 下载房间录像和白板
        private void DownFile(UIElement element, string chatroomId)
        {
            // The caller's element stays disabled until the worker thread finishes, whether the
            // downloads succeed or fail. This keeps repeated clicks from starting a second
            // download.
            element.IsEnabled = false;

            new Thread(() =>
            {
                try
                {
                    try
                    {
                        // Remote URLs and local paths share one naming rule. For chatroomId "123",
                        // the whiteboard is HwbDownUrl + "123.hwb", saved as
                        // BaseDirectory\Log\123.hwb. The audio is AudioDownUrl + "123.m4a", saved
                        // as Log\123.m4a.
                        string url = ServerRequestAndResponseConfigs.AudioDownUrl + chatroomId + ".m4a";
                        string url1 = ServerRequestAndResponseConfigs.HwbDownUrl + chatroomId + ".hwb";

                        string recordFileWb = AppDomain.CurrentDomain.BaseDirectory + @"Log\" + chatroomId + ".hwb"; //录像和白板存放文件夹
                        string recordFileVideo = AppDomain.CurrentDomain.BaseDirectory + @"Log\" + chatroomId + ".m4a";

                        // Each file is downloaded to a .temp name and moved into place only after
                        // DownloadFile returns. That way the final name never holds a partial
                        // file, and ShouldDownFiles only sees completed downloads. A leftover
                        // .temp from an earlier attempt is deleted first.
                        if (!File.Exists(recordFileWb))
                        {
                            if (File.Exists(recordFileWb + ".temp"))
                                File.Delete(recordFileWb + ".temp");

                            var client1 = new WebClient();
                            client1.DownloadFile(new Uri(url1), recordFileWb + ".temp");
                            File.Move(recordFileWb + ".temp", recordFileWb);
                        }

                        // The audio is fetched only after the whiteboard step, so a whiteboard
                        // failure means the audio is not attempted on this call.
                        if (!File.Exists(recordFileVideo))
                        {
                            if (File.Exists(recordFileVideo + ".temp"))
                                File.Delete(recordFileVideo + ".temp");

                            var client = new WebClient();
                            client.DownloadFile(new Uri(url), recordFileVideo + ".temp");
                            File.Move(recordFileVideo + ".temp", recordFileVideo);
                        }
                    }
                    catch (Exception)
                    {
                        // Any download or file error is logged with the room id and reported to
                        // the user. The next replay click finds a file missing and starts the
                        // download again.
                        GlobalMethods.LogError("没有文件可以下载，房间号是" + chatroomId);
                        GlobalMethods.ShowDialog("下载文件失败！");
                    }
                }
                finally
                {
                    // The element belongs to the UI thread, so re-enabling it goes through the
                    // dispatcher. It runs in finally, so the button comes back after success or
                    // failure.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { element.IsEnabled = true; }));
                }
            }).Start();
        }

        /// <summary>
        /// Returns false only when both the .hwb and the .m4a exist under Log for this room. If
        /// either is missing it returns true, and DownFile then skips whichever one is already
        /// present.
        /// </summary>
        private bool ShouldDownFiles(string chatroomId)
        {
            string recordFileWb = AppDomain.CurrentDomain.BaseDirectory + @"Log\" + chatroomId + ".hwb"; //录像和白板存放文件夹
            string recordFileVideo = AppDomain.CurrentDomain.BaseDirectory + @"Log\" + chatroomId + ".m4a";
            if (File.Exists(recordFileWb) && File.Exists(recordFileVideo))
            {
                return false;
            }

            return true;
        }

        private void ReplayButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Only a Button sender is handled, because this same instance is disabled and later
            // re-enabled by DownFile.
            Button button = sender as Button;
            if (button != null)
            {
                if (HoorayClientViewModel.Instance.CurrentUserDetailInfo.GroupId == "1") //学生
                {
                    var vipStudentPrepareToLessonDetailInfoWrapper =
                        DataContext as VipStudentPrepareToLessonDetailInfoWrapper;

                    if (vipStudentPrepareToLessonDetailInfoWrapper != null)
                        switch (vipStudentPrepareToLessonDetailInfoWrapper.CourseOrderState)
                        {
                                // 已预约，超过上课时间
                            case CourseOrderState.OrderedTimeOut:
                                try
                                {
                                    string chatroomId = vipStudentPrepareToLessonDetailInfoWrapper.GetChatroomId();
                                    // When a file is missing, this click only starts the download.
                                    // The replay window opens on a later click, once both files
                                    // exist.
                                    if (ShouldDownFiles(chatroomId))
                                    {
                                        // The button is disabled before the notice is shown, so it
                                        // is already off while the message is up. DownFile
                                        // disables it again and re-enables it when its thread
                                        // ends.
                                        button.IsEnabled = false;
                                        GlobalMethods.ShowDialog("正在下载文件，请稍后再试！");
                                        DownFile(button, chatroomId);
                                    }
                                    else
                                    {
                                        // The replay window gets the student wrapper. The main
                                        // window is hidden during playback and shown again only if
                                        // Application.Current is still non-null afterwards.
                                        var replayLessonWindow = new ReplayLessonWindow(vipStudentPrepareToLessonDetailInfoWrapper);
                                        replayLessonWindow.Owner = Application.Current.MainWindow;
                                        Application.Current.MainWindow.Visibility = System.Windows.Visibility.Hidden;
                                        var mainWindow = Application.Current.MainWindow;
                                        replayLessonWindow.ShowDialog();
                                        if (Application.Current == null)
                                        {
                                            return;
                                        }
                                        mainWindow.Show();
                                    }
                                }
                                catch (Exception exception)
                                {
                                    // Errors from the chatroom lookup, starting the download or
                                    // the replay window are logged under the playback message.
                                    GlobalMethods.LogError("error：播放视频！", exception);
                                }
                                break;
                            // 已预约，在上课时间
                            case CourseOrderState.OrderedTimeNow:
                                break;
                            // 已预约，未到上课时间
                            case CourseOrderState.OrderedTimeWaiting:
                                break;
                            // 未预约，超过上课时间
                            case CourseOrderState.UnorderedTimeout:
                                break;
                            // 未预约，在上课时间
                            case CourseOrderState.UnorderingTimeNow:
                                break;
                            // 未预约，未到上课时间
                            case CourseOrderState.UnorderingTimeWaiting:
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                }
                else
                {
                    var lessonDetailInfoWrapper = DataContext as LessonDetailInfoWrapper;
                    if (lessonDetailInfoWrapper != null)
                        switch (lessonDetailInfoWrapper.CourseOrderState)
                        {
                                // 已预约，超过上课时间
                            case CourseOrderState.OrderedTimeOut:
                                try
                                {
                                    string chatroomId = lessonDetailInfoWrapper.GetChatroomId();
                                    // The teacher flow is the same as the student one, using
                                    // LessonDetailInfoWrapper's chatroom id.
                                    if (ShouldDownFiles(chatroomId))
                                    {
                                        button.IsEnabled = false;
                                        GlobalMethods.ShowDialog("正在下载文件，请稍后再试！");
                                        DownFile(button, chatroomId);
                                    }
                                    else
                                    {
                                        // The teacher replay calls Hide and Show directly on
                                        // Application.Current.MainWindow around the modal window.
                                        var replayLessonWindow = new ReplayLessonWindow(lessonDetailInfoWrapper);
                                        replayLessonWindow.Owner = Application.Current.MainWindow;
                                        Application.Current.MainWindow.Hide();
                                        replayLessonWindow.ShowDialog();
                                        Application.Current.MainWindow.Show();
                                    }
                                }
                                catch (Exception exception)
                                {
                                    GlobalMethods.LogError("error：播放视频！", exception);
                                }
                                break;
                            // 已预约，在上课时间
                            case CourseOrderState.OrderedTimeNow:
                                break;
                            // 已预约，未到上课时间
                            case CourseOrderState.OrderedTimeWaiting:
                                break;
                            // 未预约，超过上课时间
                            case CourseOrderState.UnorderedTimeout:
                                break;
                            // 未预约，在上课时间
                            case CourseOrderState.UnorderingTimeNow:
                                break;
                            // 未预约，未到上课时间
                            case CourseOrderState.UnorderingTimeWaiting:
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                }
            }
        }
    }
}

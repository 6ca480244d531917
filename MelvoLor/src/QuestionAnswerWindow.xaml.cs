/*
 * Lets the user answer a question on a whiteboard while the window's board area is screen-recorded
 * to an MP4, then uploads the video and posts its URL as the answer. The constructor builds the
 * whiteboard from the question info, sizes the window to a 16:9 board and creates the pen toolbox,
 * which Loaded then shows. The start button runs StartToRecord and StartRecord, which open a
 * native recording through MediaPointer and start a stopwatch and timer; the stop button runs
 * StopToRecord, which ends the recording and hands the file to PutFile on a worker thread.
 * Put_PutFinished marshals back to the UI thread, posts the answer and closes the window.
 * RecordState, MediaPointer and VideoFilePathString are shared by start, stop, close and upload,
 * and every change of RecordState refreshes the buttons.
 */
using System;
using System.CodeDom;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Teldato.Common.Core.Helpers;
using Teldato.Common.Controls;
using MelvoLor.Controls;
using MelvoLor.Controls.WhiteBoard;
using MelvoLor.RenbeVel;
using MelvoLor.Helper;

namespace MelvoLor
{
    /// <summary>
    /// QuestionAnswerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionAnswerWindow : Window
    {
        /// <summary>
        /// Starts at NotBegin, so the constructor's UpdateAllButtonsState call shows only the start
        /// controls; write it through the RecordState property so the buttons follow each change.
        /// </summary>
        private RecordState _recordState = RecordState.NotBegin;
        /// <summary>
        /// Measures recorded time: started in StartRecord and ResumeRecording, stopped in
        /// PauseRecording and StopRecord, read by Timer_Tick. It is never reset, and StartRecord
        /// only runs from NotBegin, which no code here sets again, so it times a single recording
        /// per window.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Created in StartRecord and null until then, which is why Unloaded and StopRecord check
        /// it before stopping it.
        /// </summary>
        private DispatcherTimer _recordTimer;

        /// <summary>
        /// questionInfo must not be null, since its title is read right away, and UserManager must
        /// already hold a current user.
        /// </summary>
        public QuestionAnswerWindow(AnswerInfoWrapper questionInfo)
        {
            InitializeComponent();

            // The whiteboard is built in code and placed in WhiteBoardHost; it has to exist before
            // LoadPageNumberToPage and InitToolbox run below.
            QuestionAnswerWhiteBoard = new WhiteBoard(null, null);
            QuestionInfo = questionInfo;
            QuestionAnswerWhiteBoard.DefaultLoadString = QuestionInfo.QuestionTitle;
            // The first attachment's image becomes the default picture only when the list is
            // non-null and has at least one entry.
            if ( QuestionInfo.AttachInfo!=null && QuestionInfo.AttachInfo.Count > 0 )
            {
                QuestionAnswerWhiteBoard.DefaultLoadPicturePath = QuestionInfo.AttachInfo[0].ImgUrl;
            }
            QuestionAnswerWhiteBoard.OperatorUsername = UserManager.Instance.CurrentUserDetailInfo.Username;

            // Keeps the "page/total" label in step with every whiteboard navigation.
            QuestionAnswerWhiteBoard.Navigated += QuestionAnswerWhiteBoard_Navigated;
            WhiteBoardHost.Content = QuestionAnswerWhiteBoard;

            // Button state reflects NotBegin here, and the page label can be filled now that the
            // whiteboard is assigned.
            UpdateAllButtonsState();
            LoadPageNumberToPage();

            SetAnswerBoardSize();
            InitToolbox();
        }

        private void InitToolbox()
        {
            // The toolbox is bound to this window's whiteboard in question-answer mode; it is
            // created once and only shown or hidden afterwards.
            _penTypeToolbox = new CommonPenTypeToolbox(QuestionAnswerWhiteBoard,AnswerBoardMode.QuestionAnswer, null);
        }

        /// <summary>
        /// Fits a 16:9 board below the title row on the primary screen. Example with height 1040,
        /// width 1920, title 40: 1040 - 40 = 1000 is less than 1920 * 9 / 16 = 1080, so Height =
        /// 1040 and Width = 1000 * 16 / 9 ≈ 1777.8; otherwise the full width is used and the height
        /// is width * 9 / 16 plus the title row.
        /// </summary>
        private void SetAnswerBoardSize()
        {
            if (SystemParameters.FullPrimaryScreenHeight - TitleRow.Height.Value <
                (SystemParameters.FullPrimaryScreenWidth * 9) / 16)
            {
                Height = SystemParameters.FullPrimaryScreenHeight;
                Width = (SystemParameters.FullPrimaryScreenHeight-TitleRow.Height.Value) *16 / 9;
            }
            else
            {
                Width = SystemParameters.FullPrimaryScreenWidth;
                Height = (SystemParameters.FullPrimaryScreenWidth)*9/16 + TitleRow.Height.Value;
            }
        }

        /// <summary>
        /// When bLoad is false the toolbox is first placed at the mouse and clamped into the
        /// window; when bShow is true the fixed 40/200 offset is applied after that, so it sets the
        /// final position.
        /// </summary>
        public void ShowPenTypeToolbox(bool bLoad, bool bShow)
        {
            try
            {

                GlobalMethods.LogInfo("显示画笔工具栏窗口");
                if (bLoad == false)
                {
                    Point point = Mouse.GetPosition(this);
                    _penTypeToolbox.Left = Left + point.X;
                    _penTypeToolbox.Top = Top + point.Y;
                    KeepChildInParentRect(_penTypeToolbox);
                }
                if (bShow)
                {
                    _penTypeToolbox.Left = Left + PenTypeToolboxLeft;
                    _penTypeToolbox.Top = Top + PenTypeToolboxTop;
                    // Making this window the owner keeps the toolbox above it and minimizes it
                    // along with it.
                    _penTypeToolbox.Owner = this;
                    _penTypeToolbox.Show();
                }
                else
                    _penTypeToolbox.Hide();
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("显示工具栏出错", ex);
            }
        }

        /// <summary>
        /// Clamps a child window to a 2-unit margin inside this window. The right and bottom checks
        /// run after the left and top ones, so for a child wider than the window minus 4 the right
        /// edge wins. Example: Left 100, Width 800, child Width 200 at Left 750 gives 950 &gt; 898,
        /// so child.Left = 698.
        /// </summary>
        public void KeepChildInParentRect(Window child)
        {
            if (child.Left < Left + 2)
            {
                child.Left = Left + 2;
            }

            if (child.Left + child.Width > Left + Width - 2)
            {
                child.Left = Left + Width - child.Width - 2;
            }

            if (child.Top < Top + 2)
            {
                child.Top = Top + 2;
            }

            if (child.Top + child.Height > Top + Height - 2)
            {
                child.Top = Top + Height - child.Height - 2;
            }
        }

        /// <summary>
        /// The setter calls OnRecordStateChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public RecordState RecordState
        {
            get { return _recordState; }
            set
            {
                _recordState = value;
                OnRecordStateChanged();
            }
        }

        public string VideoFilePathString
        {
            get { return _videoFilePathString; }
            set { _videoFilePathString = value; }
        }

        public AnswerInfoWrapper QuestionInfo
        {
            get { return _questionInfo; }
            set { _questionInfo = value; }
        }

        private void QuestionAnswerWhiteBoard_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            LoadPageNumberToPage();
        }

        /// <summary>
        /// 下一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // While the whiteboard is disabled, the page buttons do nothing.
                if (QuestionAnswerWhiteBoard.IsEnabled == false)
                {
                    return;
                }
                QuestionAnswerWhiteBoard.NavigateToNextPage();
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("翻到下一页按钮" + ex.Message, ex, ex);
            }
        }

        /// <summary>
        /// 前一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrePageButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (QuestionAnswerWhiteBoard.IsEnabled == false)
                {
                    return;
                }
                QuestionAnswerWhiteBoard.NavigateToPreviousPage();
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("翻到上一页按钮" + ex.Message, ex, ex);
            }
        }

        /// <summary>
        /// 压栈窗体关闭后触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QuestionAnswerWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops only the elapsed-time timer, so it no longer ticks to update the label once
            // the window is unloaded.
            try
            {
                if (_recordTimer != null)
                {
                    _recordTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("关闭白板界面" + ex.Message, ex, ex);
            }
        }

        /// <summary>
        /// 加载时显示画笔工具栏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QuestionAnswerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs in Loaded rather than the constructor because the toolbox is placed
                // relative to the window's Left and Top; bLoad true skips the mouse placement.
                ShowPenTypeToolbox(true, true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("page_load" + ex.Message, ex, ex);
            }
        }

        private void LoadPageNumberToPage()
        {
            if (QuestionAnswerWhiteBoard == null)
            {
                return;
            }
            // Converts the zero-based index to one-based, e.g. the third of five pages shows
            // "3/5"; a CurrentPage not found in Pages yields -1 + 1 = 0.
            int pageIndex = QuestionAnswerWhiteBoard.Pages.IndexOf(QuestionAnswerWhiteBoard.CurrentPage) + 1;
            int totalPage = QuestionAnswerWhiteBoard.Pages.Count;
            PageIndexTextBlock.Content = pageIndex + "/" + totalPage;
        }

        private void ButtonMinWindow_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            ClosePage();
        }
        /// <summary>
        /// Users whose GroupId is "1" stop any recording and close with no prompt. Everyone else is
        /// asked to confirm giving up, depending on RecordState, and Cancel leaves the window open.
        /// </summary>
        public void ClosePage()
        {
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId=="1")
            {
                StopRecord();
                Close();
                return;
            }
            switch (RecordState)
            {
                case RecordState.NotBegin:
                    // After OK, the server is told of the give-up for this order and question. The
                    // returned Residue_Times and ExceedMax strings are parsed as integers to show
                    // the counts, and a null reply shows a failure message. The window closes in
                    // both cases.
                    if (GlobalMethods.ShowDialog("您还没有录制视频，确定放弃此次解题?", HoorayMessageBoxType.OK_CANCEL) == HoorayDialogResult.OK)
                    {
                        AnswerTheQuestionRequestion requestion = new AnswerTheQuestionRequestion()
                                       {
                                      OrderId=QuestionInfo.OrderId,QuestionId=QuestionInfo.QuestionId
                                       };
                        var giveUpInfo=RenbeVelExchange.Instance.GiveUpMyAnswers(requestion);
                        if (giveUpInfo != null)
                        {
                            var residue = int.Parse(giveUpInfo.Residue_Times);
                            var exceedmax = int.Parse(giveUpInfo.ExceedMax);
                            GlobalMethods.ShowDialog("您已放弃次数为" + exceedmax + "次\n您的剩余放弃次数为" + residue + "次");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("放弃解题失败", HoorayMessageBoxType.OK);
                        }

                        Close();
                    }
                    break;
                case RecordState.Recording:
                case RecordState.Pause:
                    if (GlobalMethods.ShowDialog("录制未完成时关闭白板，将不会保存之前录制的文件，确定放弃此次解题？", HoorayMessageBoxType.OK_CANCEL) == HoorayDialogResult.OK)
                    {
                        // Recording is stopped first so the recorder is no longer writing the file
                        // when it is deleted.
                        StopRecord();
                        File.Delete(VideoFilePathString);

                        AnswerTheQuestionRequestion requestion = new AnswerTheQuestionRequestion()
                        {
                            OrderId = QuestionInfo.OrderId,
                            QuestionId = QuestionInfo.QuestionId
                        };
                        var giveUpInfo = RenbeVelExchange.Instance.GiveUpMyAnswers(requestion);
                        if (giveUpInfo != null)
                        {
                            var residue = int.Parse(giveUpInfo.Residue_Times);
                            var exceedmax = int.Parse(giveUpInfo.ExceedMax);
                            GlobalMethods.ShowDialog("您已放弃次数为" + exceedmax + "次\n您的剩余放弃次数为" + residue + "次");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("放弃解题失败", HoorayMessageBoxType.OK);
                        }
                        Close();
                    }
                    break;
                // Once recording is over the window stays open; Put_PutFinished closes it when the
                // upload ends.
                case RecordState.Over:
                    return;
                default:
                    // Reached only for a RecordState value outside the four handled ones.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Does nothing unless the state is NotBegin. Setting Recording first switches the buttons
        /// before the native recorder starts.
        /// </summary>
        public void StartRecord()
        {
            if (RecordState != RecordState.NotBegin)
            {
                return;
            }

            RecordState = RecordState.Recording;
            // The name is the local time down to the second in year_month_day_hour_minute_second
            // order.
            string filename = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".mp4";
            // A user-defined directory takes precedence; otherwise the default directory is
            // appended straight onto the bin path, so its own separators decide the joined path.
            if (string.IsNullOrEmpty(Configs.Instance.SystemConfigs.VideoUserDefinedDirectory))
            {
                VideoFilePathString = GlobalMethods.GetBinPath() + Configs.Instance.SystemConfigs.VideoDefaultDirectory + @"\" + filename;
            }
            else
            {
                VideoFilePathString = Configs.Instance.SystemConfigs.VideoUserDefinedDirectory + @"\" + filename;
            }

            // The handle exists only after the window has been shown, which the start button
            // guarantees.
            IntPtr hMainWnd = new WindowInteropHelper(this).Handle;
            double titleHeight = TitleRow.Height.Value;

            // Frames are the window's actual width by its height minus the title row, and the
            // title height is passed as the capture offset, so only the board area is recorded;
            // the uint casts drop any fractional pixels.
            ScreenRecordHelper.CreateMediaRecordFile(out MediaPointer, VideoFilePathString, true, true, (uint)ActualWidth, (uint)(ActualHeight - titleHeight));
            ScreenRecordHelper.MediaFileStartRecording(MediaPointer, hMainWnd, (uint)titleHeight);

            _stopwatch.Start();
            // This timer refreshes the elapsed-time label five times a second from the stopwatch
            // until the recording stops or the window unloads.
            _recordTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(0.2) };
            _recordTimer.Tick += Timer_Tick;
            _recordTimer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            ShowRecordInfo(_stopwatch.Elapsed);
        }

        /// <summary>
        /// Only acts from Pause and refuses while the file already exists on disk; restarting the
        /// stopwatch continues the elapsed time from where it stopped.
        /// </summary>
        public void ResumeRecording()
        {
            if (RecordState != RecordState.Pause)
            {
                return;
            }

            if (File.Exists(VideoFilePathString))
            {
                GlobalMethods.ShowDialog("文件已存在！");
                return;
            }

            RecordState = RecordState.Recording;
            _stopwatch.Start();
        }

        /// <summary>
        /// Only acts from Recording; stopping the stopwatch keeps the paused time out of the shown
        /// duration.
        /// </summary>
        public void PauseRecording()
        {
            if (RecordState != RecordState.Recording)
            {
                return;
            }

            RecordState = RecordState.Pause;
            _stopwatch.Stop();
        }

        private void OnRecordStateChanged()
        {
            UpdateAllButtonsState();
        }

        /// <summary>
        /// NotBegin shows only the start controls, and Recording shows the clock, time label and
        /// stop controls; the pause button is hidden in both. Pause and Over change nothing, so
        /// after stopping, the Recording layout stays as it was.
        /// </summary>
        private void UpdateAllButtonsState()
        {
            switch (RecordState)
            {
                case RecordState.NotBegin:
                    StartRecordButton.Visibility = Visibility.Visible;
                    StartRecordButton.ToolTip = "开始回答";
                    StartRecordLabel.Visibility = Visibility.Visible;
                    StartRecordLabel.Content = "开始回答";
                    PauseRecordButton.Visibility = Visibility.Hidden;
                    ClockIcon.Visibility = Visibility.Hidden;
                    LabelTimeRecord.Visibility = Visibility.Hidden;
                    StopRecordButton.Visibility = Visibility.Hidden;
                    StopRecordLabel.Visibility = Visibility.Hidden;
                    break;
                case RecordState.Recording:
                    StartRecordButton.Visibility = Visibility.Hidden;
                    StartRecordLabel.Visibility = Visibility.Hidden;
                    PauseRecordButton.Visibility = Visibility.Hidden;
                    ClockIcon.Visibility = Visibility.Visible;
                    LabelTimeRecord.Visibility = Visibility.Visible;
                    StopRecordButton.Visibility = Visibility.Visible;
                    StopRecordButton.ToolTip = "结束回答";
                    StopRecordLabel.Visibility = Visibility.Visible;
                    StopRecordLabel.Content = "结束回答";
                    break;
                case RecordState.Pause:
                    GlobalMethods.LogError("录制及时问不可能暂停");
                    break;
                case RecordState.Over:
                    break;
            }
        }

        /// <summary>
        /// A no-op unless the state is Recording or Pause. The native recording is stopped before
        /// its handle is destroyed, then the state becomes Over, which refreshes the buttons, and
        /// the stopwatch and timer halt. MediaPointer keeps its old value.
        /// </summary>
        public void StopRecord()
        {
            if (RecordState == RecordState.NotBegin 
                || RecordState == RecordState.Over)
            {
                return;
            }
            ScreenRecordHelper.MediaFileStopRecording(MediaPointer);

            ScreenRecordHelper.MediaFileDestroy(MediaPointer);

            RecordState = RecordState.Over;
            _stopwatch.Stop();
            if (_recordTimer != null)
            {
                _recordTimer.Stop();
            }
        }

        /// <summary>
        /// 点击开始录制按钮
        /// </summary>
        public void StartToRecord()
        {
            // Before the first recording the path is still empty, so this check passes and
            // StartRecord builds a new path.
            if ((!string.IsNullOrEmpty(VideoFilePathString))&&File.Exists(VideoFilePathString))
            {
                GlobalMethods.ShowDialog("文件已存在！");
                return;
            }
            StartRecord();
            // StartRecord's state change already hid these; the extra step leaves them hidden even
            // when StartRecord returned early.
            StartRecordButton.Visibility = Visibility.Hidden;
            StartRecordLabel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The GUID name becomes the stored object's name. StopRecord runs first so the recorder
        /// has finished with the file before the upload thread reads it.
        /// </summary>
        public void StopToRecord()
        {
            string qiniufilename = Guid.NewGuid() + ".mp4";
            StopRecord();
            UpdateAllButtonsState();
            //上传云存储
            Thread upLoadfileThread = new Thread(PutFile);
            // The path and upload name travel as a two-element array, the exact shape PutFile
            // checks for.
            upLoadfileThread.SetApartmentState(ApartmentState.STA);
            object[] objs = { VideoFilePathString, qiniufilename };
            upLoadfileThread.Start(objs);
            // The progress window opens on the UI thread while the upload runs on the worker
            // thread.
            MultiProgressWindow.Instance.Show();
        }

        /// <summary>
        /// 录制结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopRecordButton_OnClick(object sender, RoutedEventArgs e)
        {
            GlobalMethods.LogInfo("点击结束录制按钮");
            try
            {
                // Stopping is allowed only while actually recording.
                if (RecordState != RecordState.Recording)
                {
                    return;
                }
                StopToRecord();
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("开始录制及时问按钮" + ex.Message, ex, ex);
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PauseRecordButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                GlobalMethods.LogInfo("点击暂停录制按钮");
                if (RecordState != RecordState.Recording)
                {
                    return;
                }
                // This button never pauses; in the Recording state it only logs.
                GlobalMethods.LogError("及时问不能点击暂停按钮");
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("点击暂停录制按钮" + ex.Message, ex, ex);
            }
        }

        /// <summary>
        /// 开始回答
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartRecordButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                GlobalMethods.LogInfo("点击开始录制按钮");
                // Ignored unless no recording has started yet.
                if (RecordState != RecordState.NotBegin)
                {
                    return;
                }
                StartToRecord();
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("开始录制及时问按钮" + ex.Message, ex, ex);
            }
        }

        /// <summary>
        /// 上传文件服务器
        /// </summary>
        /// <param name="obj"></param>
        private void PutFile(object obj)
        {
            // Runs on the upload thread; any argument that is not a two-element array is ignored.
            var objs = obj as object[];
            if (objs == null || objs.Length != 2)
            {
                return;
            }

            var localFilePath = objs[0].ToString();
            var newFilename = objs[1].ToString();
            var name = string.Empty;
            // The question title, when present, becomes the upload's display name, read back later
            // as the item's LessonName.
            if (QuestionInfo != null && QuestionInfo.QuestionTitle != null)
            {
                name = QuestionInfo.QuestionTitle;
            }
                // Passes the bucket, local file and new name along with the progress, error and
                // finish callbacks that are later unsubscribed in Put_PutFinished.
                UploadManagerViewModel.Instance.UploadFile(QiniuConfigs.BucketAsk, localFilePath, newFilename,
                Extra_Notify, Extra_NotifyErr, name, Put_PutFinished);
            
        }

        /// <summary>
        /// The hh format shows only the hours part of the TimeSpan, so whole days are dropped.
        /// </summary>
        public void ShowRecordInfo(TimeSpan timeSpan)
        {
            LabelTimeRecord.Content = timeSpan.ToString(@"hh\:mm\:ss");
        }

        /// <summary>
        /// 上传完成回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Put_PutFinished(object sender, Qiniu.RPC.CallRet e)
        {
            GlobalMethods.LogInfo(e.Response);
            try
            {
                // Invoke blocks the calling thread until the UI thread has run the block, so
                // window, dialogs and the upload map are only touched there.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    string finishFilename = string.Empty;
                    var putSender = sender as Qiniu.IO.Resumable.ResumablePut;
                    if (putSender != null)
                    {
                        // The map entry for this put is unsubscribed from all three handlers and
                        // removed, so later events from it no longer reach this window.
                        if (UploadManagerViewModel.Instance.PutQiniuMap.ContainsKey(putSender))
                        {
                            var item = UploadManagerViewModel.Instance.PutQiniuMap[putSender];
                            finishFilename = item.LessonName;
                            item.Extra.Notify -= Extra_Notify;
                            item.Extra.NotifyErr -= Extra_NotifyErr;
                            item.Put.PutFinished -= Put_PutFinished;

                            UploadManagerViewModel.Instance.RemoveItem(putSender);
                        }
                    }

                    // Only a JSON object response with a "key" field leads to posting the answer;
                    // any other response skips straight to Close.
                    var json = Newtonsoft.Json.JsonConvert.DeserializeObject(e.Response) as Newtonsoft.Json.Linq.JObject;
                    if (json != null && json["key"] != null)
                    {
                        string key = (json["key"]).ToString();

                        var requestion = new PostAnswerRequestion()
                                         {
                                             VideoUrl=QiniuConfigs.PrefixAskURL+key,
                                             QuestionId=QuestionInfo.QuestionId
                                         };

                        var flag = RenbeVelExchange.Instance.PostMyAnswerInfo(requestion);

                        if (flag)
                        {
                            // The local video is deleted only after the server accepts the answer;
                            // on failure it is kept on disk.
                            GlobalMethods.ShowDialog(finishFilename + " 提交答案成功！");
                            File.Delete(VideoFilePathString);
                        }
                        else
                        {
                            GlobalMethods.ShowDialog(finishFilename + " 提交答案失败,但录制的文件已经保存在草稿箱！");
                        }
                    }
                    
                    // The window closes whether or not the answer was posted.
                    Close();
                })); 
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("提交失败"+ex.Message, ex, ex);
            }
        }

        /// <summary>
        /// Upload errors are only logged by block index.
        /// </summary>
        private void Extra_NotifyErr(object sender, Qiniu.IO.Resumable.PutNotifyErrorEvent e)
        {
            GlobalMethods.LogInfo(e.BlkIdx.ToString());
        }

        private void Extra_Notify(object sender, Qiniu.IO.Resumable.PutNotifyEvent e)
        {
            GlobalMethods.LogInfo(e.BlkIdx.ToString());
            // Progress is accumulated on the UI thread by adding each finished block's size to the
            // matching upload item found in ExtraQiniuMap.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                var extraSender = sender as Qiniu.IO.Resumable.ResumablePutExtra;
                if (extraSender != null)
                {
                    if (UploadManagerViewModel.Instance.ExtraQiniuMap.ContainsKey(extraSender))
                    {
                        var item = UploadManagerViewModel.Instance.ExtraQiniuMap[extraSender];
                        item.FileStreamProgressLength += e.BlkSize;
                    }
                }
            }));
        }


        #region 白板
        private WhiteBoard QuestionAnswerWhiteBoard;
        private Controls.WhiteBoard.CommonPenTypeToolbox _penTypeToolbox; //画笔工具栏
        /// <summary>
        /// Fixed offset of the toolbox from the window's top-left corner, used whenever it is
        /// shown.
        /// </summary>
        private const float PenTypeToolboxLeft = 40f;
        private const float PenTypeToolboxTop = 200f;
        /// <summary>
        /// Native recorder handle filled by CreateMediaRecordFile and used by start, stop and
        /// destroy.
        /// </summary>
        public IntPtr MediaPointer;
        private string _videoFilePathString;
        private AnswerInfoWrapper _questionInfo;
        #endregion
    }
}

/*
 * Replays a recorded lesson. The window builds a read-only whiteboard, loads the replay for the
 * lesson's chatroom id and plays a local audio file alongside it. The message handlers take each
 * pen, image, page, office-file or class-over message, look up the target page on the PenAgent,
 * and pass the message's values to the matching PenAgent call. Audio and board are kept together
 * through the slider: a half-second timer moves the slider to the audio position, and a slider
 * jump of more than 5 seconds seeks both. The pause button drives both by checking its own label
 * text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Teldato.Common.Controls;
using Teldato.Common.Core;
using Teldato.Common.Core.Types;
using MelvoLor.Controls;
using MelvoLor.Controls.WhiteBoard;
using MelvoLor.RenbeVel;

namespace MelvoLor
{
    /// <summary>
    /// ReplayLessonWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReplayLessonWindow : Window, IReceiveMessageHandler
    {
        /// <summary>
        /// Set in the constructor to the base directory, then the Log folder, then the chatroom id
        /// with an .m4a extension; AudioMediaElement_OnLoaded reads it as the media source.
        /// </summary>
        private string _audioPath;


        /// <summary>
        /// Assigned last in the constructor by LoadFileByRoomId; the Start, Stop, Pause, Resume and
        /// DragTo wrappers all call through it, so it must be set before any of them runs.
        /// </summary>
        private ReplayControlManager _replay;
        private IVipLessonDetail _vipLessonDetail;
        /// <summary>
        /// Built in code rather than XAML and placed in WhiteBoardHost; it is disabled so the
        /// viewer cannot draw on the replay.
        /// </summary>
        private Teldato.Common.Controls.WhiteBoard ReplayWhiteBoard;
        /// <summary>
        /// Full audio length, taken when the media opens; it stays zero if the media has no time
        /// span.
        /// </summary>
        private TimeSpan _audioTimeSpan;

        public void HandlePenDownMessage(PenAgent remotePenAgent, MouseReceiveMessageData data)
        {
            // Resolves the page from the message's page number and turns the hex pen color into a
            // Color; the coordinates go to MouseDown together with the sender's screen width and
            // height.
            var page = remotePenAgent.GetPageByIndex(data.PageNum);
            var penColor = WhiteBoard.HexToColor(data.PenColor);
            remotePenAgent.MouseDown(data.PageNum, data.MouseX, data.MouseY, data.ScreenWidth, data.ScreenHeight,
                data.PenSize, penColor, data.EraserSize, page);
        }

        /// <summary>
        /// Same lookup and color conversion as pen-down, passed to MouseMove.
        /// </summary>
        public void HandlePenMoveMessage(PenAgent remotePenAgent, MouseReceiveMessageData data)
        {
            var page = remotePenAgent.GetPageByIndex(data.PageNum);
            var penColor = WhiteBoard.HexToColor(data.PenColor);
            remotePenAgent.MouseMove(data.PageNum, data.MouseX, data.MouseY, data.ScreenWidth, data.ScreenHeight,
                data.PenSize, penColor, data.EraserSize, page);
        }

        /// <summary>
        /// Same lookup and color conversion as pen-down, passed to MouseUp.
        /// </summary>
        public void HandlePenUpMessage(PenAgent remotePenAgent, MouseReceiveMessageData data)
        {
            var page = remotePenAgent.GetPageByIndex(data.PageNum);
            var penColor = WhiteBoard.HexToColor(data.PenColor);
            remotePenAgent.MouseUp(data.PageNum, data.MouseX, data.MouseY, data.ScreenWidth, data.ScreenHeight,
                data.PenSize, penColor, data.EraserSize, page);
        }

        public void HandleImageBeginMessage(PenAgent remotePenAgent, ImageOperationReceiveData imageOperationData)
        {
            // Only image placements sent by the lesson's teacher are applied; others return early.
            // The load handler makes the same check, but the move, resize, end and delete handlers
            // do not.
            if (imageOperationData.XmppUserName != VipLessonDetail.GetTeacherName())
            {
                return;
            }
            var page = remotePenAgent.GetPageByIndex(imageOperationData.PageNum);
            remotePenAgent.AddImage(imageOperationData.PageNum, imageOperationData.ImageX,
                imageOperationData.ImageY,
                imageOperationData.ImageWidth, imageOperationData.ImageHeight,
                imageOperationData.ScreenWidth, imageOperationData.ScreenHeight, imageOperationData.ImageId,
                page);
        }

        public void HandleUploadImageMessage(PenAgent remotePenAgent, ImageOperationReceiveData imageOperationData)
        {
        }

        public void HandleImageLoadMessage(PenAgent remotePenAgent, ImageOperationReceiveData imageOperationData)
        {
            // Same teacher-only check as the image-begin handler.
            if (imageOperationData.XmppUserName != VipLessonDetail.GetTeacherName())
            {
                return;
            }
            var page = remotePenAgent.GetPageByIndex(imageOperationData.PageNum);
            remotePenAgent.AddImageUrl(imageOperationData.PageNum, imageOperationData.ImageHttpUri,
                imageOperationData.ImageId, page);
        }

        public void HandleImageMoveMessage(PenAgent remotePenAgent, ImageOperationReceiveData imageOperationData)
        {
            var page = remotePenAgent.GetPageByIndex(imageOperationData.PageNum);

            // Move and resize messages are handled the same way, each passing the full new
            // position and size to MoveAndResizeImage.
            remotePenAgent.MoveAndResizeImage(imageOperationData.PageNum, imageOperationData.ImageX, imageOperationData.ImageY,
                imageOperationData.ImageWidth, imageOperationData.ImageHeight,
                imageOperationData.ScreenWidth, imageOperationData.ScreenHeight, imageOperationData.ImageId, page);
        }

        public void HandleImageResizeMessage(PenAgent remotePenAgent,
            ImageOperationReceiveData imageOperationData)
        {
            var page = remotePenAgent.GetPageByIndex(imageOperationData.PageNum);
            remotePenAgent.MoveAndResizeImage(imageOperationData.PageNum, imageOperationData.ImageX, imageOperationData.ImageY,
                imageOperationData.ImageWidth, imageOperationData.ImageHeight,
                imageOperationData.ScreenWidth, imageOperationData.ScreenHeight, imageOperationData.ImageId, page);
        }

        public void HandleImageEndMessage(PenAgent remotePenAgent, ImageOperationReceiveData imageOperationData)
        {
            var page = remotePenAgent.GetPageByIndex(imageOperationData.PageNum);
            // DropPicture receives the whole message rather than single fields.
            remotePenAgent.DropPicture(imageOperationData, page);
        }

        public void HandleImageDeleteMessage(PenAgent remotePenAgent, ImageOperationReceiveData imageOperationData)
        {
            // Deletion is by ImageId alone, with no page lookup.
            remotePenAgent.PictureRemoveFunction1(imageOperationData.ImageId);
        }

        public void HandleInsertNewPageMessage(PenAgent remotePenAgent, InserNewPageMessageReceiveData insertNewPageData)
        {
            // The page looked up is the one before the insert position: a message with PageNum 3
            // reads index 2 and inserts at 3.
            var page = remotePenAgent.GetPageByIndex(insertNewPageData.PageNum - 1);
            remotePenAgent.InsertNewPage(insertNewPageData.PageNum, page);
        }

        public void HandleTurnPageMessage(PenAgent remotePenAgent, ChangePageNumberMessageReceiveData data)
        {
            var page = remotePenAgent.GetPageByIndex(data.PageNum);
            remotePenAgent.ChangePageNumber(data.PageNum, data.PageMoveIndex, page);
        }

        public void HandleAddOfficeFileMessage(PenAgent remotePenAgent,
            AddOfficePictureMessageReceiveData addOfficePictureMessageReceiveData)
        {
            // Always looks up page index 0, whatever page number the message carries; the
            // message's page number, file URL, total count and source go to LoadTeacherFile.
            var page = remotePenAgent.GetPageByIndex(0);
            remotePenAgent.LoadTeacherFile(addOfficePictureMessageReceiveData.PageNum,
                addOfficePictureMessageReceiveData.PptFileUrl,
                addOfficePictureMessageReceiveData.TotalNum, addOfficePictureMessageReceiveData.Source, page);
        }

        public void HandleClassIsOverMessage(PenAgent remotePenAgent)
        {
            // Dispatcher.Invoke runs the dialog and the close on the UI thread and blocks the
            // caller until both finish; the window closes only after the dialog is dismissed.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
             {
                 GlobalMethods.ShowDialog("课程已经结束",HoorayMessageBoxType.OK);
                 this.Close();

             }));
        }

        public string AudioPath
        {
            get { return _audioPath; }
            set { _audioPath = value; }
        }

        public ReplayControlManager ReplayInstance
        {
            get { return _replay; }
            private set { _replay = value; }
        }

        public IVipLessonDetail VipLessonDetail
        {
            get
            {
                return _vipLessonDetail;
            }
            set { _vipLessonDetail = value; }
        }

        /// <summary>
        /// InitializeComponent must come first so the named controls exist. The whiteboard must be
        /// created before the page label is filled. The replay is loaded last because it needs that
        /// board.
        /// </summary>
        public ReplayLessonWindow(IVipLessonDetail vipLessonDetail)
        {
            InitializeComponent();
            VipLessonDetail = vipLessonDetail;
            // For chatroom id "abc" the path is the base directory followed by Log\abc.m4a.
            AudioPath = AppDomain.CurrentDomain.BaseDirectory + @"Log\" + VipLessonDetail.GetChatroomId() + ".m4a";
            InitReplayLessonWhiteBoard();
            UpdateAllButtonsState();
            LoadPageNumberToPage();
            SetAnswerBoardSize();

            ReplayInstance = ReplayControlManager.LoadFileByRoomId(this.ReplayWhiteBoard, VipLessonDetail.GetChatroomId());
        }

        private void InitReplayLessonWhiteBoard()
        {
            ReplayWhiteBoard = new Teldato.Common.Controls.WhiteBoard(this, null);
            ReplayWhiteBoard.IsEnabled = false;
            // Uses the system drag thresholds so small pointer movements on the board are not
            // taken as drags.
            ReplayWhiteBoard.MinimumHorizontalDragDistance = SystemParameters.MinimumHorizontalDragDistance;
            ReplayWhiteBoard.MinimumVerticalDragDistance = SystemParameters.MinimumVerticalDragDistance;
            // Each navigation refreshes the page label.
            ReplayWhiteBoard.Navigated+=ReplayWhiteBoard_Navigated;
            WhiteBoardHost.Content = ReplayWhiteBoard;
        }

        void ReplayWhiteBoard_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            LoadPageNumberToPage();
        }

        /// <summary>
        /// 把所有按钮的状态修改为最初状态
        /// </summary>
        private void UpdateAllButtonsState()
        {
            // Page navigation stays disabled for the replay, since the board follows the
            // recording.
            this.NavigationPanel.IsEnabled = false;
        }

        /// <summary>
        /// 设置回放窗口的大小，初始值最大为全屏幕大小
        /// </summary>
        private void SetAnswerBoardSize()
        {
            // Fits a 16:9 board plus the title and control rows on the primary screen. Example:
            // height 1040, width 1920, rows 40 and 60 leave 940, which is below 1080. The window
            // is then 1040 high and 940*16/9, about 1671, wide. Otherwise the width is full and
            // the height is the width's 9/16 plus the rows.
            if (SystemParameters.FullPrimaryScreenHeight - TitleRow.Height.Value - ReplayControlRow.Height.Value <
                (SystemParameters.FullPrimaryScreenWidth * 9d / 16d))
            {
                this.Height = SystemParameters.FullPrimaryScreenHeight;
                this.Width = (SystemParameters.FullPrimaryScreenHeight - TitleRow.Height.Value - ReplayControlRow.Height.Value) * 16d / 9d;
            }
            else
            {
                this.Width = SystemParameters.FullPrimaryScreenWidth;
                this.Height = SystemParameters.FullPrimaryScreenWidth * 9d / 16d + TitleRow.Height.Value + ReplayControlRow.Height.Value;
            }
        }

        private void LoadPageNumberToPage()
        {
            if (ReplayWhiteBoard!=null)
            {
                // IndexOf is zero-based, so the first page shows as 1/N; a current page missing
                // from Pages would show 0/N.
                var PageNumber = ReplayWhiteBoard.Pages.IndexOf(ReplayWhiteBoard.CurrentPage) + 1;
                var TotalNumber = ReplayWhiteBoard.Pages.Count;
                PageIndexTextBlock.Content = PageNumber + "/" + TotalNumber;
            }
            
        }
        #region 全屏按钮
        private void ButtonMinWindow_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        #endregion

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            StopReplay();
            this.Close();
        }

        public void StartReplay()
        {
            ReplayInstance.Start();
        }

        public void StopReplay()
        {
            ReplayInstance.Stop();
        }

        public void PauseReplay()
        {
            ReplayInstance.Pause();
        }

        public void ResumeReplay()
        {
            ReplayInstance.Resume();
        }

        public void DragTo(TimeSpan time)
        {
            ReplayInstance.DragTo(time);
        }

        public TimeSpan AudioTimeSpan
        {
            get { return _audioTimeSpan; }
            set { _audioTimeSpan = value; }
        }


        /// <summary>
        /// The slider is also moved by the timer every half second to the audio's position, so
        /// small differences are ignored; only a jump of more than 5 seconds from the audio's
        /// position counts as a user seek, and it moves the audio with the board.
        /// </summary>
        private void ReplaySlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Fractional seconds are dropped, so a slider value of 12.7 seeks to 12 s.
            var time = new TimeSpan(0, 0, 0, (int)e.NewValue);
            // Timer ticks set the slider to the audio position and fire this handler too; their
            // difference stays under 5 s, so only a real jump gets past.
            if (Math.Abs((time - AudioMediaElement.Position).TotalSeconds) > 5)
            {
                ReplayPauseButton.IsEnabled = false;
                ReplayPauseButton.Content = "正在恢复...";
                AudioMediaElement.Pause();
                AudioMediaElement.Position = time;
                // Subscribed before DragTo so the completion is not missed; the handler
                // unsubscribes itself, so each jump adds one subscription and removes one.
                ReplayInstance.DragCompleted += ReplayInstance_DragCompleted;
                DragTo(time);
            }

            
        }

        void ReplayInstance_DragCompleted(object sender, EventArgs e)
        {
            // Runs on the UI thread because the handler touches the button and media element.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                ReplayInstance.DragCompleted -= ReplayInstance_DragCompleted;
                ReplayPauseButton.IsEnabled = true;
                ReplayPauseButton.Content = "暂停";
                AudioMediaElement.Play();
            }));
        }

        private void AudioMediaElement_OnMediaOpened(object sender, RoutedEventArgs e)
        {
            // Slider range is in whole-audio seconds, matching the seconds the timer writes.
            ReplayProgressSlider.Maximum = AudioMediaElement.NaturalDuration.TimeSpan.TotalSeconds;
            AudioTimeSpan = AudioMediaElement.NaturalDuration.HasTimeSpan
                ? AudioMediaElement.NaturalDuration.TimeSpan
                : TimeSpan.Zero;

            // Stop then Play restarts the audio from the beginning; each time media opens, a new
            // timer is created.
            this.AudioMediaElement.Stop();
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            timer.Tick += new EventHandler(Timer_Tick1);
            timer.Start(); //开始启动定时器
            this.AudioMediaElement.Play();
        }

        private void Timer_Tick1(object sender, EventArgs e)
        {
            // Shows position over length, for example 00:01:05/00:45:00.
            AudioLengthTextBlock.Text = AudioMediaElement.Position.ToString(@"hh\:mm\:ss") + "/" +
                                        AudioTimeSpan.ToString(@"hh\:mm\:ss");

            // Setting the value raises ReplaySlider_OnValueChanged, which ignores it unless it
            // differs from the audio position by more than 5 s.
            ReplayProgressSlider.Value = AudioMediaElement.Position.TotalSeconds;
        }

        private void AudioMediaElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Audio and board replay start together here; the later MediaOpened handler restarts
            // the audio from zero.
            AudioMediaElement.Source = new Uri(AudioPath);
            AudioMediaElement.Play();
            StartReplay();
        }

        private void ReplayPauseButton_OnClick(object sender, RoutedEventArgs e)
        {
            // State is read from the label text. During a seek the label is "正在恢复..." and matches
            // neither branch, and the button is also disabled until DragCompleted.
            if (ReplayPauseButton.Content.ToString() == "暂停")
            {
                PauseReplay();
                ReplayPauseButton.Content = "开始";
                AudioMediaElement.Pause();
            }
            else if (ReplayPauseButton.Content.ToString() == "开始")
            {
                ResumeReplay();
                ReplayPauseButton.Content = "暂停";
                AudioMediaElement.Play();
            }
        }
    }
}

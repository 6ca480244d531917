/*
 * Runs the micro-lesson recording window: it hosts a whiteboard, sizes the window so the area
 * below the title row is 16:9, and floats a pen toolbox over it. Recording follows a RecordState
 * machine (NotBegin, Recording, Pause, Over). The button handlers call StartRecord,
 * PauseRecording, ResumeRecording or StopRecord, and these drive ScreenRecordHelper through the
 * shared MediaPointer. Each change to RecordState goes through its setter, which refreshes which
 * buttons show. A stopwatch holds the recorded time, and a DispatcherTimer copies it into the time
 * label.
 */
using Teldato.Common.Controls;
using MelvoLor.Controls.WhiteBoard;
using MelvoLor.Helper;
using MelvoLor.RenbeVel;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace MelvoLor
{
    /// <summary>
    /// MicroLessonWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MicroLessonWindow
    {
        /// <summary>
        /// Built in the constructor and placed in WhiteBoardHost; page navigation and the page
        /// label both read it.
        /// </summary>
        private WhiteBoard MicroLessonWhiteBoard = null;

        #region 画笔工具栏
        /// <summary>
        /// Created once by InitToolbox and then only moved, shown or hidden, never rebuilt.
        /// </summary>
        CommonPenTypeToolbox _penTypeToolbox;
        /// <summary>
        /// Fixed offset of the toolbox from the window's top-left corner, used whenever it is
        /// shown.
        /// </summary>
        private const float PenTypeToolboxLeft = 40;
        private const float PenTypeToolboxTop = 200;
        #endregion

        #region 视频处理

        /// <summary>
        /// Set only through the RecordState property so the buttons stay in step with the state.
        /// </summary>
        private RecordState _recordState = RecordState.NotBegin;

        private string _videoFilePathString = null;//保存视频文件路径和文件名
        /// <summary>
        /// Handle that CreateMediaRecordFile fills in; every later pause, resume, stop and destroy
        /// call passes it back.
        /// </summary>
        public IntPtr MediaPointer = IntPtr.Zero;
        //视频计时器
        private readonly Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Created fresh on each StartRecord; it stays null until the first recording starts.
        /// </summary>
        private DispatcherTimer _timer;

        #endregion

        public MicroLessonWindow()
        {
            // InitializeComponent must run first, because the later steps use XAML elements such
            // as WhiteBoardHost, TitleRow and the buttons.
            InitializeComponent();
            
            MicroLessonWhiteBoard = new WhiteBoard(null,null);
            WhiteBoardHost.Content = MicroLessonWhiteBoard;
            // Reads CurrentUserDetailInfo without a null check, so a user's detail info must be
            // loaded before this window is built.
            MicroLessonWhiteBoard.OperatorUsername = UserManager.Instance.CurrentUserDetailInfo.Username;
            // Subscribing before the first page-label refresh keeps the "current/total" label
            // updated on each later page change.
            MicroLessonWhiteBoard.Navigated += MicroLessonWhiteBoard_Navigated;
            UpdateAllButtonsState();
            LoadPageNumberToPage();
            SetAnswerBoardSize();
            InitToolbox();
        }
        private void InitToolbox()
        {
            _penTypeToolbox = new CommonPenTypeToolbox(MicroLessonWhiteBoard, AnswerBoardMode.MicroLesson, null);
        }
        /// <summary>
        /// Makes the part below the title row 16:9 and as large as the primary screen allows. For a
        /// 1920-wide screen with FullPrimaryScreenHeight 1040 and a 40 title row: 1040-40=1000 is
        /// less than 1920*9/16=1080, so Height=1040 and Width=1000*16/9≈1777.8.
        /// </summary>
        private void SetAnswerBoardSize()
        {
            if(SystemParameters.FullPrimaryScreenHeight - TitleRow.Height.Value < SystemParameters.FullPrimaryScreenWidth * 9 / 16.0)
            {
                this.Height = SystemParameters.FullPrimaryScreenHeight;
                this.Width = (SystemParameters.FullPrimaryScreenHeight - TitleRow.Height.Value) * 16 / 9.0;
            }
            else
            {
                this.Width = SystemParameters.FullPrimaryScreenWidth;
                this.Height = SystemParameters.FullPrimaryScreenWidth * 9 / 16.0 + TitleRow.Height.Value;
            }
        }

        #region 画笔工具栏
        /// <summary>
        /// When bLoad is false the toolbox first jumps to the mouse point and is clamped inside
        /// this window. When bShow is true, that position is then replaced by the fixed offset
        /// before Show; otherwise it is only hidden.
        /// </summary>
        public void ShowPenTypeToolbox(bool bLoad, bool bShow)
        {
            try
            {
                GlobalMethods.LogInfo("显示画笔工具栏窗口");
                if (!bLoad)
                {
                    Point pos = Mouse.GetPosition(this);
                    _penTypeToolbox.Left = this.Left + pos.X;
                    _penTypeToolbox.Top = this.Top + pos.Y;

                    KeepChildInParentRect(_penTypeToolbox);
                }

                if (bShow)
                {
                    _penTypeToolbox.Left = this.Left + PenTypeToolboxLeft;
                    _penTypeToolbox.Top = this.Top + PenTypeToolboxTop;
                    // Making this window the owner keeps the toolbox above it.
                    _penTypeToolbox.Owner = this;
                    _penTypeToolbox.Show();
                }
                else
                    _penTypeToolbox.Hide();
            }
            catch (Exception e)
            {
                GlobalMethods.LogError("显示工具栏出错", e);
            }
        }
        /// <summary>
        /// Keeps a 2-unit margin on each side in screen coordinates. The right and bottom checks
        /// run after the left and top ones, so a child larger than this window ends up aligned to
        /// the right and bottom edges.
        /// </summary>
        public void KeepChildInParentRect(Window child)
        {
            if (child.Left < this.Left + 2)
                child.Left = this.Left + 2;
            if (child.Left + child.Width > this.Left + this.Width - 2)
                child.Left = this.Left + this.Width - child.Width - 2;
            if (child.Top < this.Top + 2)
                child.Top = this.Top + 2;
            if (child.Top + child.Height > this.Top + this.Height - 2)
                child.Top = this.Top + this.Height - child.Height - 2;
        }
        #endregion

        public RecordState RecordState
        {
            get { return _recordState; }
            // Every assignment refreshes the buttons, even when the value does not change.
            set
            {
                _recordState = value;
                OnRecordStateChanged();
            }
        }

        private void OnRecordStateChanged()
        {
            UpdateAllButtonsState();
        }

        private void NextPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Page turns are ignored while the whiteboard is disabled.
                if (MicroLessonWhiteBoard.IsEnabled)
                {
                    MicroLessonWhiteBoard.NavigateToNextPage();
                }
            }
            catch(Exception exc)
            {
                GlobalMethods.LogError("翻到下一页按钮" + exc.Message, exc, exc);
            }    
        }

        private void PrePageButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MicroLessonWhiteBoard.IsEnabled)
                {
                    MicroLessonWhiteBoard.NavigateToPreviousPage();
                }
            }
            catch(Exception exc)
            {
                GlobalMethods.LogError("翻到上一页按钮" + exc.Message, exc, exc);
            }
        }

        private void LoadPageNumberToPage()
        {
            if(MicroLessonWhiteBoard != null)
            {
                // Converts the zero-based index into a one-based one for display, so the third of
                // five pages shows "3/5".
                int nCurrentPageIndex = MicroLessonWhiteBoard.Pages.IndexOf(MicroLessonWhiteBoard.CurrentPage)+1;
                int nTotalPageIndex = MicroLessonWhiteBoard.Pages.Count;
                this.PageIndexTextBlock.Content = nCurrentPageIndex + "/" + nTotalPageIndex;                
            }
        }
        private void ButtonMinWindow_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void StartRecordButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                GlobalMethods.LogInfo("点击开始录制按钮");
                // Start and Resume share this button: NotBegin starts a new file, Pause resumes
                // it, and Over does nothing.
                switch (RecordState)
                {
                    case RecordState.NotBegin:
                        {
                            StartRecord();
                        }
                        break;
                    case RecordState.Recording:
                        {
                            GlobalMethods.LogError("状态出现错误，开始或继续录制微课时，不可能为recording状态");
                        }
                        break;
                    case RecordState.Pause:
                        {
                            ResumeRecording();
                        }
                        break;
                    case RecordState.Over:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception exc)
            {
                GlobalMethods.LogError("开始录制及时问按钮" + exc.Message, exc, exc);
            }
        }
        public string VideoFilePathString
        {
            get { return _videoFilePathString; }
            set { _videoFilePathString = value; }
        }

        /// <summary>
        /// The Over state and any other value leave every control as it was, so the buttons keep
        /// their last Recording or Pause look.
        /// </summary>
        private void UpdateAllButtonsState()
        {
            switch (RecordState)
            {
                case RecordState.NotBegin:
                    {
                        StartRecordButton.Visibility = Visibility.Visible;
                        StartRecordButton.ToolTip = "开始制作";
                        StartRecordLabel.Visibility = Visibility.Visible;
                        StartRecordLabel.Content = "开始制作";
                        PauseRecordButton.Visibility = Visibility.Hidden;
                        this.ClockIcon.Visibility = Visibility.Hidden;               
                        this.LabelTimeRecord.Visibility = Visibility.Hidden;   
                        this.StopRecordButton.Visibility = Visibility.Hidden;
                        this.StopRecordLabel.Visibility = Visibility.Hidden;
                    }
                    break;
                case RecordState.Recording:
                    {
                        StartRecordButton.Visibility = Visibility.Hidden;
                        StartRecordLabel.Visibility = Visibility.Hidden;
                        PauseRecordButton.Visibility = Visibility.Visible;
                        PauseRecordButton.ToolTip = "暂停制作";
                        this.ClockIcon.Visibility = Visibility.Hidden;               
                        this.LabelTimeRecord.Visibility = Visibility.Visible;        
                        this.StopRecordButton.Visibility = Visibility.Visible;
                        this.StopRecordButton.ToolTip = "完成制作";
                        this.StopRecordLabel.Visibility = Visibility.Visible;
                        this.StopRecordLabel.Content = "完成制作";
                    }
                    break;
                case RecordState.Pause:
                    {
                        StartRecordButton.Visibility = Visibility.Visible;
                        StartRecordButton.ToolTip = "继续制作";
                        // In Pause only the button shows, now titled to continue; the label stays
                        // hidden.
                        StartRecordLabel.Visibility = Visibility.Hidden;
                        PauseRecordButton.Visibility = Visibility.Hidden;
                        this.ClockIcon.Visibility = Visibility.Hidden;               
                        this.LabelTimeRecord.Visibility = Visibility.Visible;        
                        this.StopRecordButton.Visibility = Visibility.Visible;
                        this.StopRecordButton.ToolTip = "完成制作";
                        this.StopRecordLabel.Visibility = Visibility.Visible;
                        this.StopRecordLabel.Content = "完成制作";
                    }
                    break;
                case RecordState.Over:
                    break;
                default:
                    break;
            }
        }
        public void StartRecord()
        {
            // The state is set to Recording before the file is created, so the buttons switch even
            // if a later step throws.
            if (RecordState != RecordState.NotBegin) return;
            RecordState = RecordState.Recording;

            //Ready to Start
            string pendingFileName = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".mp4";
            // The file name is a timestamp to the second. It goes into the user-defined directory
            // if one is set, otherwise into the default directory under the bin path.
            if (string.IsNullOrEmpty(Configs.Instance.SystemConfigs.VideoUserDefinedDirectory))
            {
                _videoFilePathString = GlobalMethods.GetBinPath() + Configs.Instance.SystemConfigs.VideoDefaultDirectory + "\\" + pendingFileName;
            }
            else
            {
                _videoFilePathString = Configs.Instance.SystemConfigs.VideoUserDefinedDirectory + "\\" + pendingFileName;
            }
            var pHost = new WindowInteropHelper(this).Handle;
            double titleHeight = TitleRow.Height.Value;
            // The capture size is the window's actual width by its height minus the title row. The
            // start call then gets the window handle and the title row height.
            ScreenRecordHelper.CreateMediaRecordFile(out MediaPointer,_videoFilePathString,true,true,(uint)this.ActualWidth,(uint)(this.ActualHeight-titleHeight));
            ScreenRecordHelper.MediaFileStartRecording(MediaPointer, pHost, (uint)titleHeight);

            _stopwatch.Start();
            // Only refreshes the time label; the stopwatch, not this timer, holds the recorded
            // duration. The timer runs until the recording stops, so after a pause it keeps
            // showing the frozen total.
            _timer = new DispatcherTimer();
            // A 0.2-second tick keeps the seconds display close to the stopwatch.
            _timer.Interval = TimeSpan.FromSeconds(0.2);
            _timer.Tick += Timer_Tick;
            _timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            ShowRecordInfo(_stopwatch.Elapsed);
        }

        public void ResumeRecording()
        {

            // If a file already exists at the final video path, a dialog is shown and the
            // recording stays paused.
            if (RecordState != RecordState.Pause) return;
            if (File.Exists(_videoFilePathString))
            {
                GlobalMethods.ShowDialog("文件已存在！");
                return;
            }
            ScreenRecordHelper.MediaFileResumeRecording(MediaPointer);
            RecordState = RecordState.Recording;

            // Restarting the stopwatch continues from the paused total instead of resetting it.
            _stopwatch.Start();
        }

        public void PauseRecording()
        {
            // Only a running recording can be paused; the native pause runs before the state and
            // stopwatch change.
            if (RecordState != RecordState.Recording) return;
            ScreenRecordHelper.MediaFilePauseRecording(MediaPointer);
            RecordState = RecordState.Pause;

            _stopwatch.Stop();
        }

        public void StopRecord()
        {
            // Returns early from NotBegin or Over, so a second call after a stop does nothing.
            if (RecordState == RecordState.NotBegin || RecordState == RecordState.Over) return;

            ScreenRecordHelper.MediaFileStopRecording(MediaPointer);
            // The media handle is destroyed right after stopping; MediaPointer keeps its old value
            // and must not be used again.
            ScreenRecordHelper.MediaFileDestroy(MediaPointer);
            RecordState = RecordState.Over;
            _stopwatch.Stop();
            if (_timer != null) _timer.Stop();
        }

        private void MicroLessonWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the label refresh when the window unloads.
            if (_timer != null) _timer.Stop();
        }

        private void MicroLessonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The toolbox is shown at its fixed offset once the window has loaded.
                ShowPenTypeToolbox(true, true);
            }
            catch (Exception exc)
            {
                GlobalMethods.LogError("page_load" + exc.Message, exc, exc);
            }
            
        }

        private void MicroLessonWhiteBoard_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            LoadPageNumberToPage();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            ClosePage();
        }
        public void ClosePage()
        {
            // For GroupId "1", any recording is stopped and the window closes without asking, and
            // the file is kept.
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "1")
            {
                StopRecord();
                Close();
                return;
            }
            switch (RecordState)
            {
                case RecordState.NotBegin:
                    {
                        var result = GlobalMethods.ShowDialog("您还没有录制视频，确定要关闭吗?", HoorayMessageBoxType.OK_CANCEL);
                        if (result == HoorayDialogResult.OK)
                        {
                            Close();
                        }
                    }
                    break;
                case RecordState.Recording:
                case RecordState.Pause:
                    {
                        var result = GlobalMethods.ShowDialog("录制未完成时关闭白板，将不会保存之前录制的文件，确定要关闭吗?", HoorayMessageBoxType.OK_CANCEL);
                        if (result == HoorayDialogResult.OK)
                        {
                            StopRecord();
                            // An unfinished recording is stopped, then its file at the final path
                            // is deleted before closing.
                            File.Delete(_videoFilePathString);
                            Close();
                        }
                    }
                    break;
                case RecordState.Over:
                    // In Over, the close button does nothing; that state is normally reached only
                    // through the finish button, which closes the window itself.
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void StopRecordButton_OnClick(object sender, RoutedEventArgs e)
        {
            GlobalMethods.LogInfo("点击结束录制按钮");
            try
            {
                // Finishing is accepted while recording or paused.
                if (RecordState != RecordState.Recording && RecordState != RecordState.Pause) return;
                if (string.IsNullOrEmpty(_videoFilePathString))
                {
                    GlobalMethods.LogError("VideoFilePathString字段为空！");
                    return;
                }
                // Finishing needs a file named the video path plus ".temp"; if it is missing, the
                // recording keeps running.
                if (!File.Exists(_videoFilePathString + ".temp"))
                {
                    GlobalMethods.ShowDialog("没有找到录制的微课文件！");
                    return;
                }
                StopRecord();
                // The info dialog gets the final path and runs modally, so this window closes only
                // after the dialog is dismissed.
                MicroLessonInfoEditDialog microLessonEditInfoDlg = new MicroLessonInfoEditDialog(_videoFilePathString);
                microLessonEditInfoDlg.Topmost = true;
                microLessonEditInfoDlg.ShowDialog();
                Close();
            }
            catch (Exception exc)
            {
                GlobalMethods.LogError("开始录制及时问按钮" + exc.Message, exc, exc);
            }
        }

        private void PauseRecordButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                GlobalMethods.LogInfo("点击暂停录制按钮");
                // Because of this guard, only the Recording case below can run.
                if (RecordState != RecordState.Recording) return;


                switch (RecordState)
                {
                    case RecordState.NotBegin:
                        {
                            GlobalMethods.LogError("状态出现错误，当前是微课正在录制状态");
                        }
                        break;
                    case RecordState.Recording:
                        {
                            PauseRecording();
                        }
                        break;
                    case RecordState.Pause:
                        {
                            GlobalMethods.LogError("状态出现错误，当前是微课正在录制状态");
                        }
                        break;
                    case RecordState.Over:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }


            }
            catch(Exception exc)
            {
                GlobalMethods.LogError("点击暂停录制按钮" + exc.Message, exc, exc);
            }
        }


        public void ShowRecordInfo(TimeSpan timeSpan)
        {
            // Hours, minutes and seconds with escaped colons; a total of one day or more shows
            // only the hours part of the day.
            LabelTimeRecord.Content = timeSpan.ToString("hh\\:mm\\:ss");
        }
    }
}

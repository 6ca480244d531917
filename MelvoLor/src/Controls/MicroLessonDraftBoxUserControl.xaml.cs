/*
 * Shows the .mp4 files of the configured video folder as a draft list and lets the user play,
 * publish or delete them. The constructor and every action handler rebuild the list from disk
 * through UpdateMicroLessonDraftBox, which assigns a fresh list of FileInfo objects from
 * GetMp4FilesListView as the ListView's ItemsSource, so the view shows the folder as of the last
 * refresh and does not track later changes. Row buttons find their file through their DataContext,
 * which is the row's FileInfo. Four width dependency properties let the XAML bind column widths,
 * and the size-changed handler recomputes the name column to fill the remaining space.
 */
using Teldato.Common.Controls;
using MelvoLor.Controls;
using MelvoLor.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelvoLor.RenbeVel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// MicroLessonDraftBoxUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class MicroLessonDraftBoxUserControl : UserControl
    {
        #region 列宽度定义

        /// <summary>
        /// Start value of the name column only; the size-changed handler overwrites NameColumnWidth
        /// with a computed width whenever the list is resized.
        /// </summary>
        private static double DefaultNameColumnWidth = 0.0;
        private static double DefaultCreationTimeColumnWidth = 170;
        private static double DefaultPublishedColumnWidth = 180;
        private static double DefaultDeletefileColumnWidth = 90;

        /// <summary>
        /// These Default fields must stay declared above the registrations, because static fields
        /// initialize in textual order and a default declared later would still read as 0 here; an
        /// instance that never sets a width reports 90, 180, 0 or 170.
        /// </summary>
        public static readonly DependencyProperty DeleteFileColumnWidthProperty =
          DependencyProperty.Register("DeleteFileColumnWidth", typeof(double), typeof(MicroLessonDraftBoxUserControl), new PropertyMetadata(DefaultDeletefileColumnWidth));

        public static readonly DependencyProperty PublishedColumnWidthProperty =
           DependencyProperty.Register("PublishedColumnWidth", typeof(double), typeof(MicroLessonDraftBoxUserControl), new PropertyMetadata(DefaultPublishedColumnWidth));

        public static readonly DependencyProperty NameColumnWidthProperty =
          DependencyProperty.Register("NameColumnWidth", typeof(double), typeof(MicroLessonDraftBoxUserControl), new PropertyMetadata(DefaultNameColumnWidth));

        public static readonly DependencyProperty CreationTimeColumnWidthProperty =
           DependencyProperty.Register("CreationTimeColumnWidth", typeof(double), typeof(MicroLessonDraftBoxUserControl), new PropertyMetadata(DefaultCreationTimeColumnWidth));

        /// <summary>
        /// The CLR wrappers only call GetValue and SetValue; bindings set the dependency property
        /// directly and bypass them, so no logic belongs in these accessors.
        /// </summary>
        public double DeleteFileColumnWidth
        {
            get
            {
                return (double)GetValue(DeleteFileColumnWidthProperty);
            }
            set
            {
                SetValue(DeleteFileColumnWidthProperty, value);
            }
        }

        public double PublishedColumnWidth
        {
            get
            {
                return (double)GetValue(PublishedColumnWidthProperty);
            }
            set
            {
                SetValue(PublishedColumnWidthProperty, value);
            }
        }

        public double NameColumnWidth
        {
            get
            {
                return (double)GetValue(NameColumnWidthProperty);
            }
            set
            {
                SetValue(NameColumnWidthProperty, value);
            }
        }

        public double CreationTimeColumnWidth
        {
            get
            {
                return (double)GetValue(CreationTimeColumnWidthProperty);
            }
            set
            {
                SetValue(CreationTimeColumnWidthProperty, value);
            }
        } 

        #endregion

        /// <summary>
        /// The list is filled at construction, which also creates the video folder on first run if
        /// it is missing; no try block guards this call.
        /// </summary>
        public MicroLessonDraftBoxUserControl()
        {
            InitializeComponent();

            UpdateMicroLessonDraftBox();
        }

        /// <summary>
        /// 更新草稿箱视频列表
        /// </summary>
        public void UpdateMicroLessonDraftBox()
        {
            // Replacing ItemsSource with a new plain List is what makes the ListView redraw, since
            // a List raises no change notifications when items are added to it.
            MicroLessonDraftBoxListView.ItemsSource = GetMp4FilesListView();
        }
       
        #region Private Methods

        /// <summary>
        /// 获取视频目录下的 mp4 文件列表，如果自定义视频路径为空则使用默认的视频路径。
        /// </summary>
        /// <returns></returns>
        private List<System.IO.FileInfo> GetMp4FilesListView()
        {
            List<System.IO.FileInfo> mp4FileList = new List<System.IO.FileInfo>();

            // A custom folder that is null, empty or no longer exists falls back to the bin path
            // joined with the default folder name by plain concatenation, so any separator has to
            // come from the configured values.
            string filePath = Configs.Instance.SystemConfigs.VideoUserDefinedDirectory;

            if (string.IsNullOrEmpty(filePath) || !Directory.Exists(filePath))
            {
                string binFilePath = MelvoLor.GlobalMethods.GetBinPath();
                filePath = binFilePath + Configs.Instance.SystemConfigs.VideoDefaultDirectory;
            }

            // If even the fallback folder is missing it is created and an empty list is returned,
            // since a new folder holds no files; a failure to create it throws to the caller.
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
                return mp4FileList;
            }

            DirectoryInfo folder = new DirectoryInfo(filePath);
            // Only the top level of the folder is read; subfolders are not searched.
            FileInfo[] fileInfoList = folder.GetFiles();

            foreach (FileInfo file in fileInfoList)
            {
                // The extension test is an exact, case-sensitive match, so a file named clip.MP4
                // is left out.
                if (file.Extension == ".mp4")
                {
                    mp4FileList.Add(file);
                }
            }
            return mp4FileList;
        }
        #endregion

        /// <summary>
        /// listView双击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MicroLessonDraftBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with no selected row, or from a sender that is not a ListView, does
            // nothing.
            try
            {
                ListView listView = sender as ListView;
                if (listView == null)
                {
                    return;
                }
                var selectItem = listView.SelectedItem as FileInfo;
                if (selectItem == null)
                {
                    return;
                }
                // The file is passed by full path; exceptions from the player are caught and
                // logged, not shown to the user.
                HoorayMediaPlayer.Instance.Play(selectItem.FullName);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("播放失败！", ex, new object[] { ex, ((ListView)sender).DataContext });
            }
        }

        /// <summary>
        /// 点击发布
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PublishButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The existence check guards against a file removed since the list was last built.
                ImageButton imageButton = sender as ImageButton;
                if (imageButton != null)
                {
                    FileInfo fileInfo = imageButton.DataContext as FileInfo;
                    if (fileInfo != null && File.Exists(fileInfo.FullName))
                    {
                        // Owner keeps the dialog above the main window; ShowDialog blocks until
                        // the dialog closes.
                        MicroLessonInfoEditDialog microLessonWindow = new MicroLessonInfoEditDialog(fileInfo.FullName) { Owner = Application.Current.MainWindow };
                        // UploadComplete refreshes the list and unhooks itself; see
                        // MicroLesson_UploadComplete.
                        microLessonWindow.UploadComplete += MicroLesson_UploadComplete;
                        microLessonWindow.ShowDialog();
                    }
                }
                // Runs after the modal dialog returns, so the list is refreshed even when the user
                // cancels or the button had no file.
                UpdateMicroLessonDraftBox();
            }
            catch (Exception ex)
            {
                GlobalMethods.LogInfo("发布不成功！", new object[] { ex, ((ImageButton)sender).DataContext });
            }
        }

        /// <summary>
        /// 微课上传完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MicroLesson_UploadComplete(object sender, EventArgs e)
        {
            // Refreshes when the dialog reports completion, then removes the handler from the
            // dialog passed as sender so it runs at most once per dialog.
            UpdateMicroLessonDraftBox();
            
            MicroLessonInfoEditDialog microLessonInfoEditDialog = sender as MicroLessonInfoEditDialog;
            if (microLessonInfoEditDialog != null)
            {
                microLessonInfoEditDialog.UploadComplete -= MicroLesson_UploadComplete;
            }
           
        }

        /// <summary>
        /// 删除视频文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ImageButton imageButton = sender as ImageButton;
                if (imageButton != null)
                {
                    var fileInfo = imageButton.DataContext as FileInfo;
                    if (fileInfo != null)
                    {
                        // Nothing is deleted unless the user answers OK in the confirmation box.
                        HoorayDialogResult teldatoDialogResult = GlobalMethods.ShowDialog("确定删除该文件吗？", HoorayMessageBoxType.OK_CANCEL);
                        if (teldatoDialogResult == HoorayDialogResult.OK)
                        {
                            // The existence check skips files already removed outside the program;
                            // File.Delete removes the file permanently, not to the recycle bin.
                            if (File.Exists(fileInfo.FullName))
                            {
                                File.Delete(fileInfo.FullName);
                            }
                        }
                    }
                }
                // Refreshes after cancel as well as after delete; if File.Delete throws, this step
                // is skipped because it sits in the same try block.
                UpdateMicroLessonDraftBox();
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("删除草稿箱视频出错！", ex, new object[] { ex, ((ImageButton)sender).DataContext });
            }
        }

        /// <summary>
        /// 修改列头宽度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MicroLessonDraftBoxListView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The name column gets the list width minus the creation-time and published widths and
            // a fixed 80, truncated to an integer: with the default widths, a list 800.6 wide
            // gives 800.6 - 170 - 180 - 80 = 370.6, stored as 370, and a list narrower than 430
            // gives a negative value.
            this.NameColumnWidth = (int)(this.MicroLessonDraftBoxListView.ActualWidth - this.CreationTimeColumnWidth - this.PublishedColumnWidth - 80);
        }
    }
}

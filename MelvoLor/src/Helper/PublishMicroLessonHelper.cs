/*
 * Publishes a recorded lesson video by storing the caller's metadata in fields, handing the file
 * to the upload manager on a new STA thread under a GUID-based .mp4 name, and showing the progress
 * window. Block notifications add to the upload item's progress on the UI thread. When the upload
 * ends, Put_Finished unhooks its handlers and removes the item from the manager. It then may
 * delete the local file, posts the stored metadata to the server, and raises UploadComplete.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using Teldato.Common.Core.Helpers;
using Teldato.Common.Core;
using System.IO;
using MelvoLor.RenbeVel;
using Qiniu.IO.Resumable;
using Qiniu.RPC;

namespace MelvoLor.Helper
{
    public class PublishMicroLessonHelper
    {
        /// <summary>
        /// Filled by PublishMicroLesson and read in Put_Finished once the upload ends, so it always
        /// describes the most recent publish call.
        /// </summary>
        private MicroLessonUpLoadInfo _currentUpLoadMicroLessonInfo;
        private string _videoFilePath = string.Empty;
        /// <summary>
        /// Together with _videoFilePath, decides in Put_Finished whether the local video is removed
        /// after a successful upload.
        /// </summary>
        private bool _isDeleteFile;

        /// <summary>
        /// Raised on the UI thread after every finished upload handled by Put_Finished, whether or
        /// not it succeeded.
        /// </summary>
        public event EventHandler UploadComplete;

        public void PublishMicroLesson(Window window, string videoFilePath, string microLessonName, string microLessonGrades,
            string microLessonSubjects, string microLessonContent, int price, bool isPublic,bool isDeleteFile)
        {
            _isDeleteFile = isDeleteFile;
            _videoFilePath = videoFilePath;
            // The remote name is a fresh GUID plus .mp4, so each upload gets a new name whatever
            // the local file is called. The same name builds VideoUrl below and is passed to the
            // upload.
            string fileName = Guid.NewGuid().ToString() + ".mp4";
            
            //记录微课发布的信息 由于微课上传到七牛在子进程中上传 
            //所以微课的信息暂时保存在类中 微课上传成功以后将微课发布信息发送到服务器
            _currentUpLoadMicroLessonInfo = new MicroLessonUpLoadInfo();
            _currentUpLoadMicroLessonInfo.Content = microLessonContent;
            _currentUpLoadMicroLessonInfo.Name = microLessonName;
            _currentUpLoadMicroLessonInfo.GradeName = microLessonGrades;
            _currentUpLoadMicroLessonInfo.CourseName = microLessonSubjects;
            _currentUpLoadMicroLessonInfo.Price = price.ToString();
            _currentUpLoadMicroLessonInfo.VideoUrl = QiniuConfigs.PrefixWeikeURL + fileName;
            // The server receives visibility as the string "1" for public and "0" otherwise.
            if (isPublic)
            {
                _currentUpLoadMicroLessonInfo.Publish = "1";
            }
            else
            {
                _currentUpLoadMicroLessonInfo.Publish = "0";
            }

            // The upload is started from a separate thread so this method returns at once and the
            // progress window can be shown.
            Thread thread = new Thread(new ParameterizedThreadStart(PutFile));
            thread.SetApartmentState(ApartmentState.STA);
            // PutFile unpacks this array by position: local path, remote name, lesson name.
            object[] data = { videoFilePath, fileName,microLessonName};
            thread.Start(data);
            //显示上传进度框并开始上传
            MultiProgressWindow.Instance.Show();
        }

        /// <summary>
        /// Upload completion handler; e.OK carries success, and the work below is pushed onto the
        /// UI thread because it touches view-model collections and dialogs.
        /// </summary>
        private void Put_Finished(object sender, CallRet e)
        {
            // The raw response is logged before switching threads, for both success and failure.
            GlobalMethods.LogInfo(e.Response);
            // 确保下面的操作在UI线程上执行
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    // Stays empty when the sender is not a tracked upload, which sends the flow to
                    // the failure log line instead of the success dialog.
                    string lessonName=string.Empty;
                    //停掉上传任务的计时器 从上传队列中移除此上传任务
                    ResumablePut resumablePut = sender as ResumablePut;
                    if (resumablePut != null)
                    {
                        if (UploadManagerViewModel.Instance.PutQiniuMap.ContainsKey(resumablePut))
                        {
                            QiniuUpload qiniu = UploadManagerViewModel.Instance.PutQiniuMap[resumablePut];
                            //微课发布信息在类中已经记录
                            lessonName = qiniu.LessonName;
                            // Unhooks the three handlers attached through PutFile before the item
                            // leaves the manager's maps, so this instance no longer receives
                            // events for it.
                            qiniu.Extra.Notify -= Extra_Notify;
                            qiniu.Extra.NotifyErr -= Extra_NotifyErr;
                            qiniu.Put.PutFinished -= Put_Finished;
                            
                            UploadManagerViewModel.Instance.RemoveItem(resumablePut);
                        }

                    }
                    //删除本地微课文件
                    if (e.OK && _isDeleteFile && !string.IsNullOrEmpty(_videoFilePath) && _videoFilePath.Contains(GlobalMethods.GetBinPath()))
                    {
                        // Reached only on success, with deletion requested, and when the path
                        // contains the application's bin path, so files elsewhere are kept.
                        File.Delete(_videoFilePath);
                    }

                    //发布微课到服务器
                    if (e.OK && RenbeVelExchange.Instance.PostMicroLessonInfo(_currentUpLoadMicroLessonInfo)&&lessonName!=string.Empty)
                    {        
                        //提示上传微课成功
                        GlobalMethods.ShowDialog(lessonName + " 微课上传成功！");
                    }
                    else
                    {
                       // Logged when the upload failed, the server post returned false, or the
                       // lesson name was not found. The post itself is attempted whenever e.OK is
                       // true.
                       GlobalMethods.LogInfo(lessonName + " 微课上传失败!");
                    }
                    
                    //执行微课上传完成后续操作
                    if (UploadComplete != null)
                    {
                        UploadComplete(this,EventArgs.Empty);
                    }            
                }));         
        }

        private void Extra_NotifyErr(object sender, PutNotifyErrorEvent e)
        {
            // Only the block index is logged; progress and upload state are left unchanged on
            // error.
            GlobalMethods.LogInfo(e.BlkIdx.ToString());
        }

        private void Extra_Notify(object sender, PutNotifyEvent e)
        {          
            //上传进度通知
            GlobalMethods.LogInfo(e.BlkIdx.ToString());        
            // The progress total feeds the UI, so the update is marshalled onto the dispatcher
            // thread.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                ResumablePutExtra extra = sender as ResumablePutExtra;
                if (extra != null)
                {
                    // Adds this block's size to the running total; for example, blocks of 4096 and
                    // 1000 bytes give 5096.
                    if (UploadManagerViewModel.Instance.ExtraQiniuMap.ContainsKey(extra))
                    {
                        QiniuUpload qiniu = UploadManagerViewModel.Instance.ExtraQiniuMap[extra];
                        //总进度为每个数据块的大小和
                        UploadManagerViewModel.Instance.ExtraQiniuMap[extra].FileStreamProgressLength+=e.BlkSize;                  
                    }
                }
            }));
        }

        //上传微课文件
        private void PutFile(object  obj)
        {
            // Runs on the thread started in PublishMicroLesson.
            object[] data = obj as object[];
            // Any other argument shape is ignored silently, so no upload starts and Put_Finished
            // never runs.
            if (data != null && data.Length == 3)
            {
                //七牛上传的视频文件名称
                string videoPath = data[0].ToString();
                //文件上传到七牛保存的名称
                string fileName = data[1].ToString();
                string microLessonName = data[2].ToString();
                // Passes the handlers so the manager can route block, error and completion events
                // back into this instance.
                UploadManagerViewModel.Instance.UploadFile(QiniuConfigs.BucketWeike,
                    videoPath, 
                    fileName,
                    new EventHandler<PutNotifyEvent>(Extra_Notify),
                    new EventHandler<PutNotifyErrorEvent>(Extra_NotifyErr),
                    microLessonName,
                    new EventHandler<CallRet>(Put_Finished));
               
            }
        }
    }
}

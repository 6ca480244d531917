/*
 * Fetches the two replay files for a chat room, an .m4a audio file and an .hwb file, into the Log
 * folder under the application base directory, and raises DownReplayFilesCompleted once both are
 * present. DownFile resets two completion flags under _downLock and marks the flag of each file
 * already on disk. If both files exist it raises the event at once; otherwise it starts one
 * download thread per missing file. Each download writes to a ".temp" path, and its completion
 * handler renames that file and sets its own flag. If the other flag is already set, the handler
 * raises the event on the WPF dispatcher thread. ChatRoomId is shared state that both handlers
 * read to rebuild their paths.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace MelvoLor.Core.Helpers
{
    public class DownReplayFileHelper
    {
        private string _chatRoomId;

        private string ChatRoomId
        {
            get { return _chatRoomId; }
            set { _chatRoomId = value; }
        }

        /// <summary>
        /// Guards the two completion flags, so the handler that sets its flag second is the one
        /// that sees both flags set and raises the event.
        /// </summary>
        private object _downLock = new object();
        private Boolean DownAudioCompleted { get; set; }
        private Boolean DownHwbCompleted { get; set; }



        /// <summary>
        /// Raised synchronously on the caller's thread when both files already exist, and through
        /// Application.Current.Dispatcher otherwise. It is not raised when a download fails or is
        /// cancelled.
        /// </summary>
        public event EventHandler DownReplayFilesCompleted;
        /// <summary>
        /// Example: for chatRoomId "42" the audio comes from AudioDownUrl + "42.m4a" and lands at
        /// BaseDirectory + "Log\42.m4a", first written as "Log\42.m4a.temp".
        /// </summary>
        public void DownFile(string chatRoomId)
        {
            ChatRoomId = chatRoomId;
            try
            {
                var audioUrl = ServerRequestAndResponseConfigs.AudioDownUrl + ChatRoomId + ".m4a";
                var hwbUrl = ServerRequestAndResponseConfigs.HwbDownUrl + ChatRoomId + ".hwb";
                string hwbLocalPath = AppDomain.CurrentDomain.BaseDirectory + "Log\\" + ChatRoomId + ".hwb";
                string audioLocalPath = AppDomain.CurrentDomain.BaseDirectory + "Log\\" + ChatRoomId + ".m4a";
                // Resets both flags so state from an earlier room doesn't count. A file already on
                // disk counts as done, so when only the audio is missing, the audio handler alone
                // raises the event.
                lock (_downLock)
                {
                    DownHwbCompleted = false;
                    DownAudioCompleted = false;
                    if (File.Exists(hwbLocalPath))
                    {
                        DownHwbCompleted = true;
                    }
                    if (File.Exists(audioLocalPath))
                    {
                        DownAudioCompleted = true;
                    }
                }
                if (File.Exists(hwbLocalPath) && File.Exists(audioLocalPath))
                {
                    if (DownReplayFilesCompleted != null)
                    {
                        DownReplayFilesCompleted(this, EventArgs.Empty);
                    }
                    return;
                }
                
                if (!File.Exists(hwbLocalPath))
                {
                    // Removes a leftover .temp file from an interrupted download before a new
                    // download writes to the same path.
                    if (File.Exists(hwbLocalPath + ".temp"))
                    {
                        File.Delete(hwbLocalPath + ".temp");
                    }
                    // Creates and starts the WebClient on its own thread. DownloadFileAsync
                    // returns at once, and completion arrives in
                    // HwbDownClient_DownloadFileCompleted.
                    new Thread(() =>
                    {
                        WebClient HwbDownClient = new WebClient();
                        HwbDownClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(HwbDownClient_DownloadFileCompleted);
                        HwbDownClient.DownloadFileAsync(new Uri(hwbUrl), hwbLocalPath + ".temp");
                    }).Start();
                }
                if (!File.Exists(audioLocalPath))
                {
                    if (File.Exists(audioLocalPath + ".temp"))
                    {
                        File.Delete(audioLocalPath + ".temp");
                    }
                    new Thread(() =>
                    {
                        WebClient AudioDownClient = new WebClient();
                        AudioDownClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(AudioDownClient_DownloadFileCompleted);
                        AudioDownClient.DownloadFileAsync(new Uri(audioUrl), audioLocalPath + ".temp");
                    }).Start();
                }
            }
            catch (Exception)
            {
                // Covers exceptions thrown on the calling thread, such as from the existence
                // checks and the temp-file deletes, and logs the room id.
                GlobalMethods.LogError("没有文件可以下载，房间号是" + ChatRoomId);
            }
        }

        private void AudioDownClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // On error or cancellation the .temp file stays and the flag stays false, so the event
            // is not raised for this call.
            if (e.Error != null || e.Cancelled)
            {
                return;
            }
            // Rebuilds the path from the current ChatRoomId, which must still be the room this
            // download was started for.
            string audioLocalPath = AppDomain.CurrentDomain.BaseDirectory + "Log\\" + ChatRoomId + ".m4a";
            File.Move(audioLocalPath + ".temp", audioLocalPath);
            bool notify = false;
            // Sets this flag and reads the other one under the lock; the event is raised outside
            // the lock.
            lock (_downLock)
            {
                DownAudioCompleted = true;
                if (DownHwbCompleted)
                {
                    notify = true;
                }
            }
            if (notify)
            {
                if (DownReplayFilesCompleted != null)
                {
                    // Invoke blocks this thread until the subscribers on the dispatcher thread
                    // return.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                DownReplayFilesCompleted(this, EventArgs.Empty);
                            }));
                }
            }

        }

        private void HwbDownClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled)
            {
                return;
            }
            // Mirrors the audio handler for the .hwb file.
            string hwbLocalPath = AppDomain.CurrentDomain.BaseDirectory + "Log\\" + ChatRoomId + ".hwb";
            File.Move(hwbLocalPath + ".temp", hwbLocalPath);
            bool notify = false;
            lock (_downLock)
            {
                DownHwbCompleted = true;
                if (DownAudioCompleted)
                {
                    notify = true;
                }
            }
            if (notify)
            {
                if (DownReplayFilesCompleted != null)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        DownReplayFilesCompleted(this, EventArgs.Empty);
                    }));
                }
            }
        }
    }
}

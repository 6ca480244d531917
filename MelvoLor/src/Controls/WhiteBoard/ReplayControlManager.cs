/*
 * Replays a recorded whiteboard session from a log file against a board, on a background thread
 * timed by a stopwatch. LoadFile or LoadFileByRoomId reads the file once into AllMessages, and
 * Start, Pause, Resume, Stop and DragTo then control a single worker thread. Each worker
 * deep-clones the messages and repeatedly takes every message at the head whose pts is below the
 * playback clock. It passes each one to the board's Input on the UI thread. A worker is cancelled
 * by replacing the _dragThread reference and paused through a shared reset event, and Start and
 * DragTo reset the board's pages before starting a worker.
 */
using Teldato.Common;
using Teldato.Common.Core.Types;
using MelvoLor.RenbeVel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;

namespace MelvoLor.Controls.WhiteBoard
{
    public class ReplayControlManager
    {
        public readonly string Path;
        /// <summary>
        /// Parsed log entries, each an object whose pts is compared with milliseconds of playback.
        /// When it is not an array, it is null and workers leave the board untouched.
        /// </summary>
        public JArray AllMessages { get; set; }

        private Teldato.Common.Controls.WhiteBoard _parent;

        /// <summary>
        /// Playback clock since the last start or drag; adding _dragtimeSpan to it gives
        /// GetCurrentTimeSpan.
        /// </summary>
        private Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// The current worker; a thread that finds itself no longer stored here stops.
        /// </summary>
        private Thread _dragThread;
        /// <summary>
        /// Starts signalled. Pause resets it so the worker blocks in KeepRunning, and Resume and
        /// DropWorker set it again.
        /// </summary>
        private readonly ManualResetEvent _running = new ManualResetEvent(true);
        /// <summary>
        /// Target of the last drag, added to the stopwatch. Only the drag worker sets it, so a
        /// later Start keeps counting from it.
        /// </summary>
        private TimeSpan _dragtimeSpan;

        /// <summary>
        /// Raised on the worker thread, not the UI thread, once a drag's catch-up replay has been
        /// delivered.
        /// </summary>
        public event EventHandler DragCompleted;

        private ReplayControlManager(string path)
        {
            this.Path = path;
        }

        /// <summary>
        /// The board is stored before returning so workers can feed it. The file is read and parsed
        /// here, synchronously.
        /// </summary>
        public static ReplayControlManager LoadFile(Teldato.Common.Controls.WhiteBoard parent, string path)
        {
            ReplayControlManager manager = new ReplayControlManager(path);
            manager._parent = parent;
            manager.Init();
            return manager;
        }

        public static ReplayControlManager LoadFileByRoomId(Teldato.Common.Controls.WhiteBoard parent, string roomId)
        {
            // The path is plain concatenation of the base directory, "Log\", the room id and
            // ".hwb".
            string path = AppDomain.CurrentDomain.BaseDirectory + @"Log\" + roomId + @".hwb";
            return ReplayControlManager.LoadFile(parent, path);
        }

        private void Init()
        {
            string jsonString = this.GetAllJsonFileString();
            //解析
            this.AllMessages = JsonConvert.DeserializeObject(jsonString) as JArray;
        }

        private string GetAllJsonFileString()
        {
            // A missing file leaves the text empty rather than "[]".
            string result = string.Empty;
            if (File.Exists(this.Path))
            {
                using (FileStream fileStream = new FileStream(this.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader fileReader = new StreamReader(fileStream, Encoding.UTF8))
                    {
                        result = fileReader.ReadToEnd();
                        //数据加工成正规的JSON数据格式
                        if (!string.IsNullOrEmpty(result))
                        {
                            StringBuilder builder = new StringBuilder(result);
                            // The file holds objects each followed by one separator character.
                            // Dropping the last character and wrapping the rest in brackets turns
                            // text like "{..},{..}," into "[{..},{..}]".
                            builder.Remove(builder.Length - 1, 1);
                            builder.Insert(0, "[");
                            builder.Append("]");
                            result = builder.ToString();
                        }
                        else
                        {
                            // An existing but empty file gives an empty array, so a worker ends as
                            // soon as it starts.
                            result = "[]";
                        }
                    }
                }
            }
            return result;
        }

        public TimeSpan GetCurrentTimeSpan()
        {
            // Example: after DragTo 30 s and 5 s of play, this returns 35 s, so messages with pts
            // below 35000 are due.
            return this._dragtimeSpan + this._stopwatch.Elapsed;
        }

        //启动
        public void Start()
        {
            // Start does not zero the stopwatch, so playback continues from the current clock.
            this._stopwatch.Start();
            if (this._dragThread != null)
            {
                try
                {
                    this.DropWorker();
                }
                catch (Exception)
                {
                }
            }
            // The new worker replays the whole log up to the clock, so the pages are reset first,
            // as DragTo does, rather than drawing what the board already shows a second time.
            this._parent.InitPages();
            this._dragThread = new Thread(new ThreadStart(() =>
            {
                this.NormalPostMessage();
            }));
            this._dragThread.SetApartmentState(System.Threading.ApartmentState.STA);
            this._dragThread.Start();
        }

        //暂停
        public void Pause()
        {
            // The clock stops, and the worker parks at its next KeepRunning check, after finishing
            // the batch it is delivering.
            this._stopwatch.Stop();
            if (this._dragThread != null)
            {
                try
                {
                    this._running.Reset();
                }
                catch (Exception)
                {
                }
            }
        }

        //恢复
        public void Resume()
        {
            this._stopwatch.Start();
            if (this._dragThread != null)
            {
                try
                {
                    this._running.Set();
                }
                catch (Exception)
                {
                }
            }
        }

        //重置
        public void Stop()
        {
            // Zeroes the clock only; what was already drawn stays on the board.
            this._stopwatch.Reset();
            try
            {
                if (this._dragThread != null) this.DropWorker();
            }
            catch (Exception)
            {
            }
        }

        //播放时拖动进度条
        public void DragTo(TimeSpan timeSpan)
        {
            if (this._dragThread != null)
            {
                try
                {
                    this.DropWorker();
                }
                catch (Exception)
                {
                }
            }
            // Pages are cleared because the new worker redraws everything up to the target from an
            // untouched clone.
            this._parent.InitPages();
            this._dragThread = new Thread(new ThreadStart(() =>
            {
                // Set inside the worker so the offset changes only after any previous worker has
                // been dropped.
                this._dragtimeSpan = timeSpan;
                this.InnerDragTo(timeSpan);
            }));
            this._dragThread.SetApartmentState(System.Threading.ApartmentState.STA);
            this._dragThread.Start();
        }

        /// <summary>
        /// Ends the worker: it sees it is no longer _dragThread where it loops and stops there; a
        /// paused one is let go first.
        /// </summary>
        private void DropWorker()
        {
            // The field is cleared before the event is set, so a paused worker that wakes already
            // sees it is no longer current.
            this._dragThread = null;
            this._running.Set();
        }

        /// <summary>
        /// Waits while paused; false once Stop, Start or DragTo has replaced this worker.
        /// </summary>
        private bool KeepRunning()
        {
            this._running.WaitOne();
            return Thread.CurrentThread == this._dragThread;
        }

        private void NormalPostMessage()
        {
            // Cloned because consuming removes items, which keeps AllMessages whole for the next
            // worker.
            JArray clone = this.AllMessages == null ? null : this.AllMessages.DeepClone() as JArray;
            if (clone != null)
            {
                // Polls every 15 ms until the clone is empty or this worker is replaced. Only the
                // head is ever checked, so entries must be in pts order.
                while (clone.Count > 0 && this.KeepRunning())
                {
                    this.FilterDataBeforeCertainTimeAndInput(clone, this.GetCurrentTimeSpan(), this._parent);
                    Thread.Sleep(15);
                }
            }
        }

        private void InnerDragTo(TimeSpan timeSpan)
        {
            JArray clone = this.AllMessages == null ? null : this.AllMessages.DeepClone() as JArray;
            if (clone != null)
            {
                // Catch-up delivers everything before the target in one batch. The restart then
                // makes the clock read timeSpan plus the time elapsed since.
                this.FilterDataBeforeCertainTimeAndInput(clone, timeSpan, this._parent);
                this._stopwatch.Restart();
                if (this.DragCompleted != null)
                {
                    this.DragCompleted(this, EventArgs.Empty);
                }
                while (clone.Count > 0 && this.KeepRunning())
                {
                    this.FilterDataBeforeCertainTimeAndInput(clone, this.GetCurrentTimeSpan(), this._parent);
                    Thread.Sleep(15);
                }
            }
        }

        private void FilterDataBeforeCertainTimeAndInput(JArray temp, TimeSpan timeSpan, Teldato.Common.Controls.WhiteBoard whiteBoard)
        {
            List<JObject> remove = new List<JObject>();
            // The index only caps the number of passes at the starting count; each pass looks at
            // temp[0]. A non-object head, or one whose pts is not strictly below timeSpan, ends
            // the scan, so a message with pts equal to the clock waits for the next tick.
            for (int i = temp.Count - 1; i >= 0; i--)
            {
                if (temp.Count <= 0)
                {
                    break;
                }
                //first
                if ((temp[0] as JObject) != null&&(temp[0] as JObject).SelectToken("pts").ToObject<long>() < timeSpan.TotalMilliseconds)
                {
                    var ret=(temp[0] as JObject);
                    // pts is stripped before cloning, so the queued copy carries only the message
                    // fields.
                    ret.Remove("pts");
                    remove.Add(ret.DeepClone() as JObject);
                    temp.Remove(ret);
                }
                else
                {
                    break;
                }
               
            }
            foreach (var item in remove)
            {
                // Checked for each message, so a dropped worker stops mid-batch; the items it
                // skips were removed only from its own clone.
                if (Thread.CurrentThread != this._dragThread) return;
                ReceiveAndMessageData receiveAndMessageData = item.ToObject<ReceiveAndMessageData>();
                // Entries with no XmppData are consumed but never sent to the board.
                if (receiveAndMessageData != null && receiveAndMessageData.XmppData.Count > 0)
                {
                   ReceiveAndSendMessageData data = new ReceiveAndSendMessageData();
                   receiveAndMessageData.XmppData.ForEach(i =>
                       {
                           data.XmppData.Add(i);
                       });

                 
                    // Invoke waits for Input to finish on the UI thread before the next message,
                    // which keeps delivery in order.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        whiteBoard.Input(data);
                    }));
                }
            }
            
        }

    }
}

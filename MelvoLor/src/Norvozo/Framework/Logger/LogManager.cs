/*
 * Hands out cached file loggers and writes their lines from one background thread. Each logger's
 * LogMessage event enqueues its line. Run drains the queue and, for each line, trims the logger's
 * folder, checks for rotation or upload, then appends to zennelia.log. A file over the size limit
 * is moved to zennelia_temp.log and uploaded on a later write by a separate thread. That thread's
 * completion callback deletes the file, reports its URL and frees the single upload slot.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using MelvoLor;
using Norvozo.Framework.Logger;
using Teldato.Common.Core;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Teldato.Common.Core.Helpers;
using Qiniu.IO.Resumable;

namespace Norvozo.Framework.Logger
{
    public static class LogManager
    {
        /// <summary>
        /// Set together when an upload starts; _isUploading is read and written under _syncObject,
        /// and the completion callback deletes the file named by _uploadingFilePath.
        /// </summary>
        static bool _isUploading = false;
        static string _uploadingFilePath;
        /// <summary>
        /// Logger的集合
        /// </summary>
        private static Dictionary<string, ILog> lstLogger = new Dictionary<string, ILog>();

        /// <summary>
        /// Appender的集合
        /// </summary>
        private static Dictionary<string, IAppender> lstAppender = new Dictionary<string, IAppender>();

        /// <summary>
        /// 消息队列
        /// </summary>
        private static Queue<LogInfo> lstLog = new Queue<LogInfo>();

        /// <summary>
        /// 日志结构
        /// </summary>
        struct LogInfo
        {
            public ILog log;
            public string strMsg;
        }

        /// <summary>
        /// 是否运行
        /// </summary>
        private static bool isRunning = false;

        public static string RootPath = AppDomain.CurrentDomain.BaseDirectory + @"Log\";

        /// <summary>
        /// 获得默认的Logger对象
        /// </summary>
        /// <returns></returns>
        public static ILog GetDefaultLogger()
        {
            ILog defaultLogger = GetFileLogger(string.Empty, "Default");
            // The logger is cached, so every call reassigns the shared appender's flags, and all
            // holders of the Default logger see the change.
            defaultLogger.Appender.AppenderType = AppenderType.DateTime | AppenderType.Level | AppenderType.MethodTrace | AppenderType.Message;
            return defaultLogger;
        }

        /// <summary>
        /// 获得记录操作日志的对象
        /// </summary>
        /// <returns></returns>
        public static ILog GetOperationLogger()
        {
            ILog defaultLogger = GetFileLogger(string.Empty, "Operation");
            // Operation and Alarm lines carry only the message text, with no time or level.
            defaultLogger.Appender.AppenderType = AppenderType.Message;
            return defaultLogger;
        }

        /// <summary>
        /// 报警的Logger
        /// </summary>
        /// <returns></returns>
        public static ILog GetAlarmLogger()
        {
            ILog defaultLogger = GetFileLogger(string.Empty, "Alarm");
            defaultLogger.Appender.AppenderType = AppenderType.Message;
            return defaultLogger;
        }

        /// <summary>
        /// 获得写文件的Logger对象
        /// </summary>
        /// <param name="curPath">当前文件路径</param>
        /// <param name="name">Logger文件名称</param>
        /// <returns></returns>
        public static ILog GetFileLogger(string curPath, string name)
        {
            string fileName, key;

            // With curPath "Sub" and name "X", the folder is RootPath\Sub\X and the cache key is
            // "Sub_X"; without curPath the folder is RootPath\X and the key is "X". The key, not
            // the folder, decides whether a logger is reused.
            if (!string.IsNullOrEmpty(curPath))
            {
                fileName = Path.Combine(RootPath, curPath);
                fileName = Path.Combine(fileName, name);
                key = curPath + "_" + name;
            }
            else
            {
                fileName = Path.Combine(RootPath, name);
                key = name;
            }

            // A new logger starts with only Message enabled and level ALL, and the cache keeps it
            // for the life of the process.
            ILog log = null;
            //首先查找
            if (lstLogger.ContainsKey(key))
                log = lstLogger[key];
            else
            {
                //创建一个文件追加器
                FileAppender logAppender = new FileAppender();
                //设置文件的路径
                logAppender.Path = fileName;
                //设置追加器的名称
                logAppender.Name = name;
                //设置追加器的时间格式
                logAppender.DateTimeFormat = "yyyy-MM-dd HH:mm:ss(fff)";
                //设置追加方式
                logAppender.AppenderType = AppenderType.Message;

                if (!Directory.Exists(RootPath))
                    Directory.CreateDirectory(RootPath);
                // The appender Path is created as a folder. Lines go to zennelia.log inside it.
                if (!Directory.Exists(logAppender.Path))
                    Directory.CreateDirectory(logAppender.Path);

                //创建一个日志对象
                log = new Logger(name, LogLevel.ALL, logAppender);
                // Routes each formatted line of this logger into the shared queue through
                // OnLogMessage.
                log.LogMessage += new LogMessageHanlder(OnLogMessage);

                //纳入到列表中进行管理
                lstLogger.Add(key, log);
            }

            // The writer thread is started by the first logger request and again by any request
            // made after StopLog; as a background thread, it does not keep the process alive.
            if (!isRunning)
            {
                isRunning = true;
                //创建一个线程进行消息的管理
                Thread thread = new Thread(Run);
                thread.IsBackground = true;
                thread.Start();
            }
            return log;
        }

        /// <summary>
        /// 获得一个文件的Logger
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static ILog GetFileLogger(string name)
        {
            // RootPath is absolute, so Path.Combine keeps it and the folder is RootPath\name. The
            // key is RootPath + "_" + name, which differs from the key that GetFileLogger("",
            // name) uses.
            return GetFileLogger(RootPath, name);
        }

        /// <summary>
        /// 停止日志记录
        /// </summary>
        public static void StopLog()
        {
            // Clearing the flag stops new lines from being queued and makes the writer thread
            // leave its loop after the current line; lines still in the queue are not written by
            // that thread.
            isRunning = false;
        }

        /// <summary>
        /// 当信息传出时触发该事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="msg"></param>
        private static void OnLogMessage(ILog sender, string msg)
        {
            if (isRunning)
            {
                LogInfo logInfo = new LogInfo();
                logInfo.log = sender;
                logInfo.strMsg = msg;
                lock (lstLog) lstLog.Enqueue(logInfo);
            }
        }

        /// <summary>
        /// 日志管理的程序
        /// </summary>
        private static void Run()
        {
            // Every queued line is written on each 50 ms pass.
            while (isRunning)
            {
                while (isRunning && lstLog.Count > 0)
                {
                    LogInfo logInfo;
                    // The queue is locked for each dequeue because loggers enqueue from other
                    // threads.
                    lock (lstLog) logInfo = lstLog.Dequeue();
                    try
                    {
                        //根据类型进行输出
                        if (logInfo.log != null)
                        {
                            // A FileAppender always reports LogType.File; the Console branch
                            // serves other appenders.
                            switch (logInfo.log.Appender.LogType)
                            {
                                case LogType.Console:
                                    Console.WriteLine(logInfo.strMsg);
                                    break;
                                case LogType.File:
                                    FileAppender fileAppender = logInfo.log.Appender as FileAppender;
                                    // Cleanup and the upload check run before each write. A
                                    // rotated file is therefore replaced by a fresh zennelia.log
                                    // when this line is written.
                                    fileAppender.AutoClear();
                                    string name = Path.Combine(fileAppender.Path, "zennelia.log");
                                    AutoUploadLogFile(name);
                                    // The file is opened in append mode and closed again for every
                                    // line, so the rotation step can move it between writes; an
                                    // I/O error drops only this line.
                                    using (StreamWriter fs = new StreamWriter(name, true))
                                    {
                                        //写日志信息
                                        fs.WriteLine(logInfo.strMsg);
                                        fs.Flush();
                                    }
                                    break;
                            }
                        }
                    }
                    catch
                    {
                        //避免在程序结束时，虽然已经停止写日志，但是队列中还存在日志信息。
                    }
                }
                Thread.Sleep(50);
            }
        }


        /// <summary>
        /// 自动上传文件
        /// </summary>
        /// <param name="filePath">上传文件路径</param>
        public static void AutoUploadLogFile(string filePath, bool forceUpload = false)
        {
            // This works in two steps. A live file over the size limit is moved to
            // zennelia_temp.log. A later call that finds the temp file starts the upload. While
            // the temp file exists, the live file is not rotated again.
            try
            {
                FileInfo _fileINfo = new FileInfo(filePath);
                var parentPath = Path.GetDirectoryName(filePath);
                var _filePathTemp = Path.Combine(parentPath, "zennelia_temp.log");
                if (File.Exists(_filePathTemp))
                {
                    lock (_syncObject)
                    {
                        // Only one upload runs at a time; a temp file found while another upload
                        // is running waits for a later call.
                        if (!_isUploading)
                        {
                            _isUploading = true;
                            _uploadingFilePath = _filePathTemp;
                            Thread _thread = new Thread(PutLogFile);
                            _thread.SetApartmentState(ApartmentState.STA);
                            object[] _arg = new object[] { _filePathTemp, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff") + "_pc.log" };
                            _thread.Start(_arg);
                        }
                    }
                }
                else if (_fileINfo.Exists)
                {
                    // Example: a live file of 1,100,000 bytes is over 1024 * 1000 = 1,024,000, so
                    // it is copied over any older temp file and deleted; the next write to this
                    // folder starts its upload. The size comes from the FileInfo read above, and
                    // forceUpload moves a file of any size.
                    if (forceUpload || _fileINfo.Length > 1024 * 1000)//文件大于1000k则上传
                    {
                        _fileINfo.CopyTo(_filePathTemp, true);
                        _fileINfo.Delete();
                    }
                }
            }
            catch
            {

            }

        }

        private static void PutLogFile(object obj)
        {
            object[] _temp = obj as object[];
            if (_temp != null && _temp.Length == 2)
            {
                string _filePath = _temp[0].ToString();
                string _files = _temp[1].ToString();
                // Uploads to the log bucket and reports back through PutLogFileFinished.
                UploadManagerViewModel.Instance.UploadFile(QiniuConfigs.BucketLog, _filePath, _files, null, null, null, PutLogFileFinished);
            }
        }

        private static void PutLogFileFinished(object sender, Qiniu.RPC.CallRet e)
        {
            ResumablePut put = sender as ResumablePut;
            // On success the response JSON carries the stored key; the URL is PrefixLogURL
            // followed by that key, and it is sent to the server as a file entry with the app
            // start time.
            if (e.OK)
            {
                JObject obj = JsonConvert.DeserializeObject(e.Response) as JObject;
                if (obj != null && obj["key"] != null)
                {
                    string _fileName = obj["key"].ToString();
                    string url = QiniuConfigs.PrefixLogURL + _fileName;
                    string _filePath = _uploadingFilePath;
                    // The temp file is removed only after a successful upload, so a failed upload
                    // leaves it in place for a later call to send again.
                    if (File.Exists(_filePath))//发送完成后删除文件
                    {
                        File.Delete(_filePath);
                    }
                    MelvoLor.RenbeVel.NewLogExceptionRequestInfo _newIogExceptionRequest = new MelvoLor.RenbeVel.NewLogExceptionRequestInfo()
                    {
                        LogDatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        Messages = url,
                        IsFile = "1",
                        AppStartDateTime = GlobalMethods.AppStartTime.ToString("yyyy-MM-dd HH:mm:ss")
                    };
                    RenbeVelExchange.Instance.LogExcptionToNewServer(_newIogExceptionRequest);
                }
            }
            // The flag is cleared whether or not the upload succeeded, so the next write to a
            // folder that holds a temp file can start a new upload.
            lock (_syncObject)
            {
                _isUploading = false;
            }
            if (put != null)
            {
                if (UploadManagerViewModel.Instance.PutQiniuMap.ContainsKey(put))
                {
                    QiniuUpload qiniu = UploadManagerViewModel.Instance.PutQiniuMap[put];
                    qiniu.Put.PutFinished -= PutLogFileFinished;
                    UploadManagerViewModel.Instance.RemoveItem(put);
                }
            }
        }
        /// <summary>
        /// Guards _isUploading between the writer thread, forced calls and upload callbacks.
        /// </summary>
        static object _syncObject = new object();
        public static void AutoUploadDefaultLogFile()
        {
            // RootPath ends with a separator, so this is RootPath\Default\zennelia.log.
            // forceUpload only moves the file to the temp name; the upload starts on the next call
            // that finds it.
            var filePath = Path.Combine(RootPath + "Default\\", "zennelia.log");
            AutoUploadLogFile(filePath, true);
        }
    }
}

/*
 * Hands out cached file loggers and writes their output on one background thread. GetFileLogger
 * builds or reuses a Logger with a FileAppender, subscribes OnLogMessage to its LogMessage event,
 * and starts Run the first time. Each logged line is then queued by OnLogMessage and drained by
 * Run into the appender's directory. Caller threads and the writer thread share the queue, and it
 * is locked for every enqueue and dequeue. The isRunning flag gates both the queue and the writer
 * loop, so StopLog ends writing and drops messages logged after it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace Norvozo.Framework.Logger
{
    /// <summary>
    /// Log Manager
    /// </summary>
    internal static class LogManager
    {

        #region Private Members

        /// <summary>
        /// Queue entry that pairs the formatted line with the logger that produced it, so Run can
        /// reach that logger's appender and directory.
        /// </summary>
        private struct LogInfo
        {
            public ILog log;
            public string strMsg;
        }

        /// <summary>
        /// Cache keyed by name or by subPath_name. Repeated requests return the same Logger, so its
        /// event is subscribed only once.
        /// </summary>
        private static Dictionary<string, ILog> lstLogger = new Dictionary<string, ILog>();
        private static Dictionary<string, IAppender> lstAppender = new Dictionary<string, IAppender>();

        private static Queue<LogInfo> lstLog = new Queue<LogInfo>();

        /// <summary>
        /// Set by the first GetFileLogger call and cleared only by StopLog.
        /// </summary>
        private static bool isRunning = false;

        #endregion

        #region Public Members
        /// <summary>
        /// Defualt log path will be current assembly location log directory 
        /// </summary>
        public static string RootPath = System.AppDomain.CurrentDomain.BaseDirectory + "Log\\";
        #endregion

        /// <summary>
        /// Sets the field flags of the cached Default logger again on every call, replacing the
        /// Message-only setting it gets at creation.
        /// </summary>
        public static ILog GetDefaultLogger()
        {
            ILog instance = GetFileLogger(String.Empty, "Default");
            instance.Appender.AppenderType = AppenderType.DateTime
                | AppenderType.Level
                | AppenderType.Message;

            return instance;
        }
        public static ILog GetOperationLogger()
        {
            ILog instance = GetFileLogger(String.Empty, "Operation");
            instance.Appender.AppenderType = AppenderType.Message;


            return instance;
        }
        public static ILog GetAlarmLogger()
        {
            ILog instance = GetFileLogger(String.Empty, "Alarm");
            instance.Appender.AppenderType = AppenderType.Message;
            return instance;
        }

        /// <summary>
        /// Get File Logger
        /// </summary>
        /// <param name="curPath">sub path</param>
        /// <param name="name">log file name</param>
        /// <returns></returns>
        public static ILog GetFileLogger(string curPath, string name)
        {
            string path;
            string key;
            if (!string.IsNullOrEmpty(curPath))
            {
                // Path.Combine returns its second argument when that argument is rooted, so an
                // absolute sub path replaces RootPath entirely.
                path = System.IO.Path.Combine(RootPath, curPath);
                path = System.IO.Path.Combine(path, name);


                // The key differs from the empty-sub-path key even when the directory is the same.
                // For example, curPath "A" and name "B" give key "A_B" and directory RootPath\A\B.
                key = curPath + "_" + name;
            }
            else
            {
                path = System.IO.Path.Combine(RootPath, name);
                key = name;
            }

            ILog logger = null;
            if (lstLogger.ContainsKey(key))
            {
                logger = lstLogger[key];
            }
            else
            {
                FileAppender appender = new FileAppender();

                appender.Path = path;
                appender.Name = name;

                appender.DateTimeFormat = "yyyy-MM-dd HH:mm:ss(fff)";
                // Default field set for a new logger; the Get...Logger helpers above replace it
                // afterwards.
                appender.AppenderType = AppenderType.Message;


                if (!System.IO.Directory.Exists(RootPath))
                {
                    System.IO.Directory.CreateDirectory(RootPath);
                }

                if (!System.IO.Directory.Exists(appender.Path))
                {
                    System.IO.Directory.CreateDirectory(appender.Path);
                }

                logger = new Logger(name, LogLevel.ALL, appender);
                logger.LogMessage += OnLogMessage;
                lstLogger.Add(key, logger);
            }

            // After StopLog, the next request sets the flag again and starts a new writer thread.
            // The thread is a background thread, so it does not keep the process alive.
            if (!isRunning)
            {
                isRunning = true;
                Thread th = new Thread(Run);
                th.IsBackground = true;
                th.Start();
            }

            return logger;
        }

        /// <summary>
        /// Get File Logger 
        /// Using LogManger.RootPath as root path parameter.  
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static ILog GetFileLogger(string name)
        {
            // When RootPath is absolute, as the BaseDirectory default is, combining it with itself
            // gives RootPath\name again. The key, however, becomes RootPath_name, so a logger
            // separate from GetFileLogger("", name) is cached.
            return GetFileLogger(LogManager.RootPath, name);
        }
        public static void StopLog()
        {
            isRunning = false;
        }
        private static void OnLogMessage(ILog sender, string msg)
        {

            // Lines raised while the writer is stopped are discarded, not queued.
            if (isRunning)
            {
                LogInfo info = new LogInfo();
                info.log = sender;
                info.strMsg = msg;
                lock (lstLog)
                {
                    lstLog.Enqueue(info);
                }
            }
        }

        /// <summary>
        /// Handles every queued message on each 50 ms tick, opening and closing the file for each line.
        /// A write failure loses only that line.
        /// </summary>
        private static void Run()
        {
            while (isRunning)
            {
                // isRunning is checked again inside the drain, so StopLog halts output even with a
                // backlog. Entries not yet written stay in the queue.
                while (isRunning && lstLog.Count > 0)
                {
                    LogInfo info;
                    lock (lstLog) info = lstLog.Dequeue();
                    try
                    {
                        if (info.log != null)
                        {
                            //Output
                            LogType logType = info.log.Appender.LogType;

                            if (logType == LogType.File)
                            {
                                FileAppender fa = info.log.Appender as FileAppender;
                                // Pruning runs before every single write.
                                fa.AutoClear();
                                // Every logger writes to the same file name inside its own
                                // directory, in append mode.
                                using (StreamWriter sw = new StreamWriter(System.IO.Path.Combine(fa.Path, "hooray.common.log"), true))
                                {
                                    sw.WriteLine(info.strMsg);
                                    sw.Flush();
                                }
                            }
                            else if (logType == LogType.Console)
                            {
                                Console.WriteLine(info.strMsg);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // Poll interval between drains, so a queued line can wait about 50 ms before it is
                // written.
                Thread.Sleep(50);
            }
        }

    }
}

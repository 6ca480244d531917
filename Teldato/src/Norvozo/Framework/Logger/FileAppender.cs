/*
 * Formats one log record as a comma-separated line and prunes the log directory. LogManager
 * creates one instance for each cached logger. Logger.Update calls GetMessage to build the text.
 * LogManager's writer thread calls AutoClear before it appends each line to a file under Path.
 */
using System;


namespace Norvozo.Framework.Logger
{
    /// <summary>
    /// LogManager.GetFileLogger sets these properties after construction. AppenderType is a set of
    /// flags whose bits choose which fields GetMessage writes, and it can be reassigned on a cached
    /// instance.
    /// </summary>
    internal class FileAppender : IAppender
    {
        #region IAppender 成员

        public string Name
        {
            get;
            set;
        }
        public string Path
        {
            get;
            set;
        }
        public AppenderType AppenderType
        {
            get;
            set;
        }
        /// <summary>
        /// Fixed at File; the writer thread checks this value to choose file output over console
        /// output.
        /// </summary>
        public LogType LogType
        {
            get { return LogType.File; }
        }
        public string DateTimeFormat
        {
            get;
            set;
        }
        public string FileFormat
        {
            get;
            set;
        }

        /// <summary>
        /// Fields are appended in a fixed order, each followed by a comma, and the final comma is
        /// then cut off. If no field was added, the empty string is returned.
        /// </summary>
        public string GetMessage(LogLevel level, string loggerInfo, int threadId, string exStackTrace, string msg)
        {

            string result = string.Empty;


            #region "All flag is set"
            if ((AppenderType & AppenderType.DateTime) == 0)
            {
                result += DateTime.Now.ToString(DateTimeFormat) + ",";
            }

            if ((AppenderType & AppenderType.Level) == AppenderType.Level)
            {
                result += level.ToString() + ",";
            }

            if ((AppenderType & AppenderType.MethodTrace) == AppenderType.MethodTrace)
            {
                result += loggerInfo + ",";
            }

            if ((AppenderType & AppenderType.Message) == AppenderType.Message)
            {
                result += msg + ",";
            }

            if ((AppenderType & AppenderType.StackTrace) == AppenderType.StackTrace)
            {
                result += exStackTrace + ",";
            }
            if ((AppenderType & AppenderType.ThreadInfo) == AppenderType.ThreadInfo)
            {
                // The thread id is wrapped as in ThreadId(7).
                result += "ThreadId(" + threadId.ToString() + "),";
            }
            #endregion
            if (result.EndsWith(","))
            {
                result = result.Substring(0, result.Length - 1);
            }
            return result;
        }


        #endregion

        /// <summary>
        /// When Path holds six or more files, deletes the first name that Directory.GetFiles
        /// returns. Errors such as a missing directory or a locked file are swallowed, so logging
        /// goes on.
        /// </summary>
        public void AutoClear()
        {
            try
            {
                string[] lstFiles = System.IO.Directory.GetFiles(this.Path);
                if (lstFiles != null)
                {
                    if (lstFiles.Length >= 6)
                    {
                        System.IO.File.Delete(lstFiles[0]);
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }
    }

}

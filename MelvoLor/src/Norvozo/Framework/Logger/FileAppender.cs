/*
 * Describes one file log target and turns a log event into a single text line. GetMessage joins
 * the fields enabled in the AppenderType flags with commas in a fixed order. AutoClear trims the
 * target folder by file count. LogManager creates the instance, sets Path to a folder and calls
 * both methods from its writer thread.
 */
using System;
using System.IO;
using MelvoLor;

namespace Norvozo.Framework.Logger
{
    /// <summary>
    /// 文件追加器
    /// </summary>
    public class FileAppender : IAppender
    {
        /// <summary>
        /// 追加器的名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }
        /// <summary>
        /// 追加的路径
        /// 如果Type为File那么需要指定文件类型信息
        /// 例如为文件那么Path=@"D:\Logs\Log.log"
        /// </summary>
        public string Path
        {
            get;
            set;
        }

        /// <summary>
        /// 追加器追加的类型
        /// </summary>
        public AppenderType AppenderType
        {
            get;
            set;
        }

        /// <summary>
        /// 追加器追加的日志方式
        /// </summary>
        public LogType LogType => LogType.File;

        /// <summary>
        /// 时间格式
        /// </summary>
        public string DateTimeFormat
        {
            get;
            set;
        }

        /// <summary>
        /// 日志格式
        /// </summary>
        public string FileFormat
        {
            get;
            set;
        }
        /// <summary>
        /// 获取消息内容
        /// </summary>
        /// <param name="level"></param>
        /// <param name="loggerInfo"></param>
        /// <param name="exStackTrace"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public string GetMessage(LogLevel level, string loggerInfo, int threadId, string exStackTrace, string msg)
        {
            // Fields are appended in a fixed order: time, level, method, message, stack trace,
            // thread, each followed by a comma. For example, with DateTime, Level and Message set,
            // level INFO and msg "started", the result is "<time>,INFO,started".
            string strBuilder = string.Empty;
            //获取当前时间
            if ((AppenderType & AppenderType.DateTime) == AppenderType.DateTime)
                strBuilder += DateTime.Now.ToString(DateTimeFormat) + ",";

            //level
            if ((AppenderType & AppenderType.Level) == AppenderType.Level)
                strBuilder += level.ToString() + ",";

            //方法
            if ((AppenderType & AppenderType.MethodTrace) == AppenderType.MethodTrace)
                strBuilder += loggerInfo + ",";

            //msg
            if ((AppenderType & AppenderType.Message) == AppenderType.Message)
                strBuilder += msg + ",";

            if ((AppenderType & AppenderType.StackTrace) == AppenderType.StackTrace)
                strBuilder += exStackTrace + ",";

            //线程
            if ((AppenderType & AppenderType.ThreadInfo) == AppenderType.ThreadInfo)
                strBuilder += "ThreadId(" + threadId + "),";

            // Drops the trailing comma left by the last field; with no flags set, the result is
            // the empty string.
            if (strBuilder.EndsWith(","))
                strBuilder = strBuilder.Substring(0, strBuilder.Length - 1);
            return strBuilder;
        }

        public void AutoClear()
        {
            try
            {
                // Path is a folder here. When it holds more than five files, one file (the first
                // name GetFiles returns) is deleted per call. Any I/O error, including a missing
                // folder, is ignored.
                string[] files = Directory.GetFiles(Path);;
                if (files != null && files.Length > 5)
                {
                    File.Delete(files[0]);
                }
            }
            catch
            {
            }
            
        }
    }
}

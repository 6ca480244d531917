using System;

namespace Norvozo.Framework.Logger
{
    /// <summary>
    /// Parts of a log line that an appender can include.
    /// </summary>
    public enum AppenderType
    {
        /// <summary>
        /// 时间戳
        /// </summary>
        DateTime = 0x000,

        /// <summary>
        /// 线程标识
        /// </summary>
        ThreadInfo = 0x001,

        /// <summary>
        /// 日志级别
        /// </summary>
        Level = 0x002,

        /// <summary>
        /// 方法调用
        /// </summary>
        MethodTrace = 0x004,

        /// <summary>
        /// 日志详细内容
        /// </summary>
        Message = 0x008,

        /// <summary>
        /// 异常堆栈
        /// </summary>
        StackTrace = 0x010
    }

    public interface IAppender
    {
        AppenderType AppenderType { get; set; }
        /// <summary>
        /// Builds one formatted line from the level, logger info, thread, stack trace and message.
        /// </summary>
        string GetMessage(LogLevel level, string loggerInfo,int threadId, string exStackTrace, string msg);
        LogType LogType { get; }
    }
}

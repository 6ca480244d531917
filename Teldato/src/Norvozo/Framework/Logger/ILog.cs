/*
 * Defines the logging contract: severity levels, an event raised with message text, and per-level
 * write methods. Each ILog exposes its IAppender and a settable LogLevel. How the level filters
 * writes is decided by the implementing logger.
 */
using System;

namespace Norvozo.Framework.Logger
{
    /// <summary>
    /// The values are cumulative bit masks, and each level contains every bit of the more severe
    /// levels. For example, WARN 0x07 holds ERROR 0x03, which holds FATAL 0x01. OFF is 0 and holds
    /// no bits, while ALL sets the low eight bits.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// 关闭
        /// </summary>
        OFF = 0x0000,

        /// <summary>
        /// 致命
        /// </summary>
        FATAL = 0x0001,

        /// <summary>
        /// 错误
        /// </summary>
        ERROR = 0x0003,

        /// <summary>
        /// 警告
        /// </summary>
        WARN = 0x0007,

        /// <summary>
        /// 信息
        /// </summary>
        INFO = 0x000F,

        /// <summary>
        /// 调试
        /// </summary>
        DEBUG = 0x001F,

        /// <summary>
        /// 全部
        /// </summary>
        ALL = 0x00FF
    }

    /// <summary>
    /// Signature for the LogMessage event: the logger that raised it and the message text.
    /// </summary>
    public delegate void LogMessageHanlder(ILog sender, string msg);

    public interface ILog
    {
        /// <summary>
        /// Each severity has two overloads: a message with trailing arguments, and the same with an
        /// exception attached.
        /// </summary>
        void Debug(String message, params Object[] args);
        void Debug(String message, Exception ex, params Object[] args);

        void Info(String message,params Object[] args);
        void Info(String message, Exception ex, params Object[] args);

        void Warn(String message, params Object[] args);
        void Warn(String message, Exception ex, params Object[] args);

        void Error(String message, params Object[] args);
        void Error(String message, Exception ex, params Object[] args);

        void Fatal(String message, params Object[] args);
        void Fatal(String message, Exception ex, params Object[] args);

        event LogMessageHanlder LogMessage;

        /// <summary>
        /// 日志类型
        /// </summary>
        IAppender Appender { get; }

        /// <summary>
        /// 日志级别
        /// </summary>
        LogLevel Level { get; set; }
    }
}

/*
 * Named logger that filters by level, formats the message and passes the finished line to
 * subscribers of LogMessage instead of writing it. Setting Level recomputes the five enabled
 * switches. Each public level method checks its switch and calls Update, and Update asks the
 * Appender to lay out the line. LogManager subscribes to the event and queues the line for its
 * writer thread.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace Norvozo.Framework.Logger
{
    /// <summary>
    /// 日志记录器
    /// </summary>
    public sealed class Logger : ILog
    {
        /// <summary>
        /// 日志级别
        /// </summary>
        private LogLevel _Level = LogLevel.ALL;

        /// <summary>
        /// 记录器的名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        public bool IsDebugEnabled
        {
            get;
            private set;
        }

        public bool IsInfoEnabled
        {
            get;
            private set;
        }

        public bool IsWarnEnabled
        {
            get;
            private set;
        }

        public bool IsErrorEnabled
        {
            get;
            private set;
        }

        public bool IsFatalEnabled
        {
            get;
            private set;
        }

        /// <summary>
        /// 日志级别，设置时同步各级别的开关
        /// </summary>
        public LogLevel Level
        {
            get
            {
                return _Level;
            }
            set
            {
                // Each switch is true when all bits of that level are present in the value, so a
                // combined mask enables several levels at once.
                _Level = value;
                IsDebugEnabled = (_Level & LogLevel.DEBUG) == LogLevel.DEBUG;
                IsInfoEnabled = (_Level & LogLevel.INFO) == LogLevel.INFO;
                IsWarnEnabled = (_Level & LogLevel.WARN) == LogLevel.WARN;
                IsErrorEnabled = (_Level & LogLevel.ERROR) == LogLevel.ERROR;
                IsFatalEnabled = (_Level & LogLevel.FATAL) == LogLevel.FATAL;
            }
        }

        /// <summary>
        /// 追加器
        /// </summary>
        public IAppender Appender
        {
            get;
            private set;
        }

        /// <summary>
        /// 有日志信息输出时触发
        /// </summary>
        public event LogMessageHanlder LogMessage;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="level">日志级别</param>
        /// <param name="appender">追加器</param>
        public Logger(string name, LogLevel level, IAppender appender)
        {
            Name = name;
            Appender = appender;
            // Level is assigned through its setter so the enabled switches get computed; Appender
            // must be set because every later Update call reads it.
            Level = level;
        }

        /// <summary>
        /// The two overloads of each level differ only in whether an exception is passed; a
        /// disabled level returns before any formatting or stack walk.
        /// </summary>
        public void Debug(string message, params object[] args)
        {
            if (IsDebugEnabled)
                Update(message, LogLevel.DEBUG, null, args);
        }

        public void Debug(string message, Exception ex, params object[] args)
        {
            if (IsDebugEnabled)
                Update(message, LogLevel.DEBUG, ex, args);
        }

        public void Info(string message, params object[] args)
        {
            if (IsInfoEnabled)
                Update(message, LogLevel.INFO, null, args);
        }

        public void Info(string message, Exception ex, params object[] args)
        {
            if (IsInfoEnabled)
                Update(message, LogLevel.INFO, ex, args);
        }

        public void Warn(string message, params object[] args)
        {
            if (IsWarnEnabled)
                Update(message, LogLevel.WARN, null, args);
        }

        public void Warn(string message, Exception ex, params object[] args)
        {
            if (IsWarnEnabled)
                Update(message, LogLevel.WARN, ex, args);
        }

        public void Error(string message, params object[] args)
        {
            if (IsErrorEnabled)
                Update(message, LogLevel.ERROR, null, args);
        }

        public void Error(string message, Exception ex, params object[] args)
        {
            if (IsErrorEnabled)
                Update(message, LogLevel.ERROR, ex, args);
        }

        public void Fatal(string message, params object[] args)
        {
            if (IsFatalEnabled)
                Update(message, LogLevel.FATAL, null, args);
        }

        public void Fatal(string message, Exception ex, params object[] args)
        {
            if (IsFatalEnabled)
                Update(message, LogLevel.FATAL, ex, args);
        }

        /// <summary>
        /// 组织日志信息并传出
        /// </summary>
        private void Update(string message, LogLevel level, Exception ex, params object[] args)
        {
            string methodInfo = string.Empty;
            try
            {
                // Placeholders are filled only when arguments are given; if string.Format throws,
                // for example on a stray brace, the raw message is kept.
                if (args != null && args.Length != 0)
                    message = string.Format(message, args);
            }
            catch
            {
            }

            //调用方法
            if ((Appender.AppenderType & AppenderType.MethodTrace) == AppenderType.MethodTrace)
            {
                // Frame 0 is Update and frame 1 the public level method, so frame 2 is the code
                // that called Debug, Info and the rest; the result looks like
                // "Namespace.Type(Method)". The stack is walked only when the appender wants
                // MethodTrace.
                StackTrace stackTrace = new StackTrace(true);
                MethodBase method = stackTrace.GetFrame(2).GetMethod();
                methodInfo = method.ReflectedType.FullName + "(" + method.Name + ")";
            }

            string targetSite = string.Empty;
            // The exception's target site, not its stack trace, goes into the appender's
            // stack-trace field; the stack trace itself is appended to the message below.
            if (ex != null && ex.TargetSite != null)
                targetSite = ex.TargetSite.ToString();
            // An empty message falls back to the exception text, and the exception's stack trace
            // is then added after a space.
            if (string.IsNullOrEmpty(message) && ex != null)
                message = ex.Message;
            if (ex != null && ex.StackTrace != null)
                message = message + " " + ex.StackTrace;

            string logMessage = Appender.GetMessage(level, methodInfo, Thread.CurrentThread.ManagedThreadId, targetSite, message);
            // With no subscriber, the formatted line is discarded.
            if (LogMessage != null)
                LogMessage(this, logMessage);
        }
    }
}

/*
 * Implements ILog by filtering calls by level, building the message text, and raising LogMessage
 * with the appender's formatted line. Each Debug, Info, Warn, Error and Fatal overload checks its
 * cached Is...Enabled flag and then calls Update. Update formats the arguments, captures the
 * caller if asked, folds in exception details, and asks the appender for the final line. Nothing
 * is written here: LogManager subscribes to LogMessage and queues the line.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Reflection;

namespace Norvozo.Framework.Logger
{
    internal sealed class Logger : ILog
    {

        /// <summary>
        /// Starts at ALL, but the Is...Enabled flags stay false until the Level setter runs, which
        /// the constructor does.
        /// </summary>
        private LogLevel _Level = LogLevel.ALL;

        /// <summary>
        /// Level is assigned last, which computes the five enabled flags from the given mask.
        /// </summary>
        public Logger(string name, LogLevel level, IAppender appender)
        {
            this.Name = name;
            this.Appender = appender;
            this.Level = level;
        }

        #region Debug
        public void Debug(string message, params object[] args)
        {
            if (this.IsDebugEnabled)
            {
                this.Update(message, LogLevel.DEBUG, null, args);
            }
        }

        /// <summary>
        /// Overloads that take an exception pass it on so Update can fold its message and stack
        /// trace into the text.
        /// </summary>
        public void Debug(string message, Exception ex, params object[] args)
        {
            if (this.IsDebugEnabled)
            {
                this.Update(message, LogLevel.DEBUG, ex, args);
            }
        }
        #endregion

        #region Info
        public void Info(string message, params object[] args)
        {
            if (this.IsInfoEnabled)
            {
                this.Update(message, LogLevel.INFO, null, args);
            }
        }

        public void Info(string message, Exception ex, params object[] args)
        {
            if (this.IsInfoEnabled)
            {
                this.Update(message, LogLevel.INFO, ex, args);
            }
        }
        #endregion

        #region Warn
        public void Warn(string message, params object[] args)
        {
            if (this.IsWarnEnabled)
            {
                this.Update(message, LogLevel.WARN, null, args);
            }
        }

        public void Warn(string message, Exception ex, params object[] args)
        {
            if (this.IsWarnEnabled)
            {
                this.Update(message, LogLevel.WARN, ex, args);
            }
        }

        #endregion

        #region Error
        public void Error(string message, params object[] args)
        {
            if (this.IsErrorEnabled)
            {
                this.Update(message, LogLevel.ERROR, null, args);
            }
        }

        public void Error(string message, Exception ex, params object[] args)
        {
            if (this.IsErrorEnabled)
            {
                this.Update(message, LogLevel.ERROR, ex, args);
            }
        }
        #endregion

        #region Fatal
        public void Fatal(string message, params object[] args)
        {
            if (this.IsFatalEnabled)
            {
                this.Update(message, LogLevel.FATAL, null, args);
            }
        }

        public void Fatal(string message, Exception ex, params object[] args)
        {
            if (this.IsFatalEnabled)
            {
                this.Update(message, LogLevel.FATAL, ex, args);
            }
        }

        #endregion

        /// <summary>
        /// Formatting runs only when arguments are given, so without args a message containing
        /// braces passes through unchanged. A format error is swallowed and the unformatted text is
        /// kept.
        /// </summary>
        private void Update(string message, LogLevel level, Exception ex, params object[] args)
        {
            string clsInfo = string.Empty;
            try
            {
                if (args != null && args.Length > 0)
                {
                    message = string.Format(message, args);
                }
            }
            catch
            {
            }
            if ((this.Appender.AppenderType & AppenderType.MethodTrace) == AppenderType.MethodTrace)
            {
                // Frame 0 is Update and frame 1 is the public Debug/Info/... method, so frame 2 is
                // the code that called the logger. Called from Foo.Bar in namespace Ns, this gives
                // "Ns.Foo(Bar)". Through a wrapper such as GlobalMethods.LogInfo, frame 2 is that
                // wrapper.
                StackTrace st = new StackTrace(true);
                MethodBase calledBy = st.GetFrame(2).GetMethod();
                clsInfo = calledBy.ReflectedType.FullName + "(" + calledBy.Name + ")";
            }

            string exceptionInfo = string.Empty;
            if (ex != null)
            {
                if (ex.TargetSite != null)
                {
                    // The method that threw is passed to GetMessage as its stack-trace argument,
                    // while the full stack trace goes into the message text below.
                    exceptionInfo = ex.TargetSite.ToString();
                }
            }
            // A null or empty message logged with an exception falls back to the exception's own
            // message.
            if (string.IsNullOrEmpty(message) && ex != null)
            {
                message = ex.Message;
            }
            if (ex != null && ex.StackTrace != null)
            {
                message += " " + ex.StackTrace;
            }

            string logMessage = this.Appender.GetMessage(level, clsInfo, Thread.CurrentThread.ManagedThreadId, exceptionInfo, message);

            // With no subscriber the line is dropped. Loggers built by LogManager always have
            // OnLogMessage attached.
            if (this.LogMessage != null)
            {
                this.LogMessage(this, logMessage);
            }
        }

        #region ILog Members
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
        /// Each flag is a bit test against the mask, so a combined mask turns on several levels.
        /// For example, WARN|ERROR enables only the Warn and Error calls.
        /// </summary>
        public LogLevel Level
        {
            get
            {
                return _Level;
            }
            set
            {
                _Level = value;
                this.IsDebugEnabled = (this._Level & LogLevel.DEBUG) == LogLevel.DEBUG;
                this.IsInfoEnabled = (this._Level & LogLevel.INFO) == LogLevel.INFO;
                this.IsWarnEnabled = (this._Level & LogLevel.WARN) == LogLevel.WARN;
                this.IsErrorEnabled = (this._Level & LogLevel.ERROR) == LogLevel.ERROR;
                this.IsFatalEnabled = (this._Level & LogLevel.FATAL) == LogLevel.FATAL;
            }
        }

        public IAppender Appender
        {
            get;
            private set;
        }
        /// <summary>
        /// The only output path; it is raised synchronously on the thread that logged.
        /// </summary>
        public event LogMessageHanlder LogMessage;

        #endregion
    }

}

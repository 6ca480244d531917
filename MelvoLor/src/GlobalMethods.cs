using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using MelvoLor.RenbeVel;

namespace MelvoLor
{
    /// <summary>
    /// The program's helpers. The bin folder and machine helpers are Hooray.Common's; the version
    /// is this program's (HoorayClient), the log goes through this program's own logger
    /// (zennelia.log), and the message box is this program's window.
    /// </summary>
    public static class GlobalMethods
    {
        public static DateTime AppStartTime
        {
            get { return Teldato.Common.GlobalMethods.AppStartTime; }
            set { Teldato.Common.GlobalMethods.AppStartTime = value; }
        }

        public static string GetBinPath()
        {
            return Teldato.Common.GlobalMethods.GetBinPath();
        }

        public static string GetBinImagePath()
        {
            return Teldato.Common.GlobalMethods.GetBinImagePath();
        }

        public static FileVersionInfo GetCurrentApplicationVesion()
        {
            return FileVersionInfo.GetVersionInfo(typeof(GlobalMethods).Assembly.Location);
        }

        public static string GetCurrentApplicationVesionString()
        {
            return "v" + GetCurrentApplicationVesion().ProductVersion;
        }

        public static string GetCurrentOsMachineName()
        {
            return Teldato.Common.GlobalMethods.GetCurrentOsMachineName();
        }

        public static string GetCurrentOsVersion()
        {
            return Teldato.Common.GlobalMethods.GetCurrentOsVersion();
        }

        /// <summary>
        /// Whole seconds of a length given in seconds ("12.3" gives 13) or as a time ("00:01:05"
        /// gives 65); 0 when it is neither.
        /// </summary>
        public static int GetTimeSecond(string time)
        {
            double seconds;
            if (double.TryParse(time, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                return (int)Math.Ceiling(seconds);
            }
            TimeSpan span;
            return TimeSpan.TryParse(time, CultureInfo.InvariantCulture, out span) ? (int)span.TotalSeconds : 0;
        }

        public static void LogInfo(string message, params object[] args)
        {
            _logger.Info(message, args);
        }

        public static void LogInfo(string message, Exception ex, params object[] args)
        {
            _logger.Info(message, ex, args);
        }

        public static void LogError(string message, params object[] args)
        {
            _logger.Error(message, args);
        }

        public static void LogError(string message, Exception ex, params object[] args)
        {
            _logger.Error(message, ex, args);
        }

        public static HoorayDialogResult ShowDialog(string msg)
        {
            return ShowDialog(string.Empty, msg, HoorayMessageBoxType.OK);
        }

        public static HoorayDialogResult ShowDialog(string msg, HoorayMessageBoxType type)
        {
            return ShowDialog(string.Empty, msg, type);
        }

        public static HoorayDialogResult ShowDialog(string title, string msg)
        {
            return ShowDialog(title, msg, HoorayMessageBoxType.OK);
        }

        /// <summary>
        /// Shows the message box on the UI thread, over the active window, and waits for the
        /// answer; callers on other threads wait too.
        /// </summary>
        public static HoorayDialogResult ShowDialog(string title, string msg, HoorayMessageBoxType type)
        {
            LogInfo("提示：{0} {1}", title, msg);
            return Application.Current.Dispatcher.Invoke(() =>
            {
                TeldatoMessageBox box = new TeldatoMessageBox();
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.IsActive && window != box)
                    {
                        box.Owner = window;
                    }
                }
                return box.ShowDialog(title, msg, type);
            });
        }

        /// <summary>
        /// Created on first use, and with it the logger's writer thread.
        /// </summary>
        private static readonly Norvozo.Framework.Logger.ILog _logger = Norvozo.Framework.Logger.LogManager.GetDefaultLogger();
    }
}

/*
 * Static helpers for the application: the binary directory and its image folder, cached version
 * and machine strings, and logging shortcuts, plus an extension method that downloads an image.
 * The Log* methods forward to one default logger obtained from LogManager when the class's static
 * fields are initialized. Getting that logger also creates the log directory and starts the log
 * writer thread. The version and path getters compute their value on first use and reuse it
 * afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;

using Norvozo.Framework.Logger;

namespace Teldato.Common
{
	public class GlobalMethods
	{
        /// <summary>
        /// Holds default(DateTime) until a caller assigns it.
        /// </summary>
        private static DateTime _appStartTime;

        public static DateTime AppStartTime
        {
            get { return _appStartTime; }
            set { _appStartTime = value; }
        }


		#region private Members

        private static string _currentApplicationVesionString;

        private static string _currentOsVersion;

		#endregion
        #region public Methods
        /// <summary>
        /// Directory of the assembly that contains GlobalMethods, cached after the first call.
        /// </summary>
        public static string GetBinPath()
        {
            if (string.IsNullOrEmpty(_binPathString))
            {
                _binPathString = Path.GetDirectoryName(typeof(GlobalMethods).Assembly.Location);
            }
            return _binPathString;
        }

        /// <summary>
        /// Appends a backslash-separated subfolder and creates it on any call where it is missing,
        /// so callers can write into it straight away.
        /// </summary>
        public static string GetBinImagePath()
        {
            string imagePath = GetBinPath() + "\\UserData\\Images";
            if (!Directory.Exists(imagePath))
            {
                Directory.CreateDirectory(imagePath);
            }
            return imagePath;
        }
        #endregion

        /// <summary>
        /// The wrappers add a stack frame, so a method trace, if turned on for the default logger,
        /// would name the wrapper rather than its caller.
        /// </summary>
        public static void LogDebug(string message, Exception ex, params object[] args)
        {
            m_logger.Debug(message, ex, args);
        }

        public static void LogDebug(string message, params object[] args)
        {
            m_logger.Debug(message, args);
        }

        public static void LogInfo(string message, Exception ex, params object[] args)
        {
            m_logger.Info(message, ex, args);
        }

        public static void LogInfo(string message, params object[] args)
        {
            m_logger.Info(message, args);
        }

        public static void LogError(string message, Exception ex, params object[] args)
        {
            m_logger.Error(message, ex, args);
        }

        public static void LogError(string message, params object[] args)
        {
            m_logger.Error(message, args);
        }

        /// <summary>
        /// Cached after the first non-empty result; for example, a ProductVersion of 1.2.3 gives
        /// v1.2.3.
        /// </summary>
        public static string GetCurrentApplicationVesionString()
        {
            if (string.IsNullOrEmpty(_currentApplicationVesionString))
            {
                System.Diagnostics.FileVersionInfo currentApplicationVesion = GetCurrentApplicationVesion();
                if (currentApplicationVesion == null || string.IsNullOrEmpty(currentApplicationVesion.ProductVersion))
                {
                    _currentApplicationVesionString = string.Empty;
                }
                if (currentApplicationVesion != null)
                {
                    _currentApplicationVesionString = "v" + currentApplicationVesion.ProductVersion;
                }
            }
            return _currentApplicationVesionString;
        }

        /// <summary>
        /// Gives, for example, "HOST/8/user": machine name, processor count and user name.
        /// </summary>
        public static string GetCurrentOsMachineName()
        {
            return System.Environment.MachineName + "/" +
                System.Environment.ProcessorCount + "/" +
                System.Environment.UserName;
        }

        public static System.Diagnostics.FileVersionInfo GetCurrentApplicationVesion()
        {

            // Reads the file version resource of the assembly that contains this code, which can
            // differ from the entry executable.
            return System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
        }

        public static string GetCurrentOsVersion()
        {
            if (string.IsNullOrEmpty(_currentOsVersion))
            {

                string osString = System.Environment.OSVersion.ToString();

                // The suffix marks a 64-bit or 32-bit OS, and the string is built once and cached.
                if (System.Environment.Is64BitOperatingSystem)
                {
                    _currentOsVersion = osString + "/" + "64位";
                }
                else
                {
                    _currentOsVersion = osString + "/" + "32位";
                }
            }
            return _currentOsVersion;
        }

        #region private Members

        private static string _binPathString = string.Empty;

        /// <summary>
        /// Initialized with the class's other static fields, so LogManager.GetDefaultLogger runs
        /// before any member of GlobalMethods is used.
        /// </summary>
        private static Norvozo.Framework.Logger.ILog m_logger = Norvozo.Framework.Logger.LogManager.GetDefaultLogger();

        #endregion
	}



    public static class ImageExtensions
    {
        /// <summary>
        /// Returns null on any failure, including exceptions thrown by the two callbacks.
        /// requestAction can adjust the request before it is sent. When responseFunc is given, its
        /// result is returned instead of the default decoding, and the response is disposed right
        /// after it returns.
        /// </summary>
        public static System.Drawing.Image GetImageFromNet(this Uri url, Action<WebRequest> requestAction = null, Func<WebResponse, System.Drawing.Image> responseFunc = null)
        {
            try
            {
                System.Net.WebRequest webRequest = System.Net.WebRequest.Create(url);
                if (requestAction != null)
                {
                    requestAction(webRequest);
                }
                using (System.Net.WebResponse webResponse = webRequest.GetResponse())
                {
                    if (responseFunc != null)
                    {
                        return responseFunc(webResponse);
                    }
                    // The stream is rewound because CopyTo leaves it at the end. It is not
                    // disposed because System.Drawing needs the source stream open for the image's
                    // lifetime.
                    MemoryStream imageStream = new MemoryStream();
                    webResponse.GetResponseStream().CopyTo(imageStream);
                    imageStream.Position = 0;
                    return System.Drawing.Image.FromStream(imageStream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

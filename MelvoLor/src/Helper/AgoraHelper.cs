/*
 * Declares P/Invoke entry points into the native hrmediaapi.dll for media sessions. They cover
 * setup and teardown with a window handle, joining and leaving a channel, local muting, the log
 * file and video control. Every function uses the Cdecl convention and returns an Int32 code that
 * callers receive as is.
 */
using System;
using System.Runtime.InteropServices;

namespace MelvoLor.Helper
{
    public class AgoraHelper
    {
        /// <summary>
        /// The IntPtr is passed through as a native window handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("hrmediaapi.dll", CallingConvention = CallingConvention.Cdecl)] 
        public static extern Int32 hrmedia_init(IntPtr hwnd);

        [System.Runtime.InteropServices.DllImport("hrmediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hrmedia_close();

        /// <summary>
        /// With no CharSet given, each String is marshaled as an ANSI string and each Boolean as a
        /// 4-byte Win32 BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("hrmediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hrmedia_start(String szChannelName, UInt32 uId, Boolean enableVideo, Boolean enableLocalVideo);

        [System.Runtime.InteropServices.DllImport("hrmediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hrmedia_stop();

        [System.Runtime.InteropServices.DllImport("hrmediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hrmedia_setLogFile(String pszLogFile);

        [System.Runtime.InteropServices.DllImport("hrmediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hrmedia_muteLocal();

        [System.Runtime.InteropServices.DllImport("hrmediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hrmedia_unmuteLocal();

        /// <summary>
        /// uid selects the remote participant whose video is bound to the given window handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("hrmediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hrmedia_setupRemoteVideo(UInt32 uid, IntPtr hwnd);

        [System.Runtime.InteropServices.DllImport("hrmediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hrmedia_muteLocalVideoStream(Boolean mute);

        [System.Runtime.InteropServices.DllImport("hrmediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hrmedia_enableVideo();

        [System.Runtime.InteropServices.DllImport("hrmediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 hrmedia_disableVideo();
    }
}

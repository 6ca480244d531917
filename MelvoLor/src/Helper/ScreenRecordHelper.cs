/*
 * Exposes entry points of the native posamediaapi.dll to managed code: recording to a file,
 * feeding RGB32 frames, choosing audio devices, teacher and student roles, and raw-to-MP4
 * conversion. Functions with an out IntPtr return an opaque handle that the other calls take as
 * their first argument. Every import uses the cdecl convention, and the callback delegates are
 * declared cdecl to match. Two helpers turn a string into UTF-8 bytes and pass it through
 * TeacherInputWbData or StudentInputWbData.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Drawing.Imaging;

namespace MelvoLor.Helper
{
    public class ScreenRecordHelper
    {
        /// <summary>
        /// Callback type for InitMediaLib. szBuffer points at dwBufLen bytes owned by native code,
        /// so copy them with Marshal.Copy before returning. The delegate instance must stay
        /// referenced in managed code while native code may still call it, or the garbage collector
        /// can reclaim it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int TelephoneCallback(int nRtmpKind, int nRtmpState, int nMsgType, IntPtr szBuffer, int dwBufLen);
        //录制功能接口集

        //创建媒体录制对象
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CreateMediaRecordFile(out IntPtr pMedia, string szFilePath, Boolean bAudio, Boolean bVideo, uint nDstWidth, uint nDstHeight);

        //启动录制 传入视频窗口句柄
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MediaFileStartRecording(IntPtr pMedia, IntPtr hwndForWindows, uint dwYPosforWindows = 0);

        //暂停录制
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MediaFilePauseRecording(IntPtr pMedia);

        //继续录制
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MediaFileResumeRecording(IntPtr pMedia);

        //停止录制
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MediaFileStopRecording(IntPtr pMedia);

        //销毁媒体录制对象
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MediaFileDestroy(IntPtr pMedia);

        //图像采集 需要传入bitmap的数组的指针
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MediaFileInputRgb32(IntPtr pMedia, [MarshalAs(UnmanagedType.SysInt)] IntPtr pBuffer, uint dwLen, uint dwWidth, uint dwHeight, uint dwTime);

        //initialize the Media library
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitMediaLib(string pszLog, TelephoneCallback fcb);

        //release the Media library
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReleaseMediaLib();

        //get the number of playback devices
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetPlayoutDevices(IntPtr pMedia);

        //get the number of recording devices
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetRecordingDevices(IntPtr pMedia);

        //get speaker device name by index
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetPlayoutDeviceName(IntPtr pMedia, int index, byte[] name);

        //get microphone device name by index
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetRecordingDeviceName(IntPtr pMedia, int index, byte[] name);

        //set speaker device to used by index
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetPlayoutDevIndex(IntPtr pMedia, int nIndex);

        //set microphone device to used by index
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetRecordDevIndex(IntPtr pMedia, int nIndex);

        /// <summary>
        /// Writes a new handle to pMedia; both address strings use the default ANSI string
        /// marshalling.
        /// </summary>
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IAmATeacher(out IntPtr pMedia, string strRtmpTeacher, string strRtmpStudent);
        /// <summary>
        /// Returns void, so failures are not reported to the caller. It takes the file path, window
        /// handle and vertical offset in one call.
        /// </summary>
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void TeacherStartRecord(IntPtr pMedia, string szFilePath, IntPtr hwndForWindows, uint dwYPos);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void TeacherStopRecord(IntPtr pMedia);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TeacherStartPublish(IntPtr pMedia);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TeacherStopPublish(IntPtr pMedia);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TeacherStartListenToStudent(IntPtr pMedia);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TeacherStopListenToStudent(IntPtr pMedia);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TeacherClassIsOver(IntPtr pMedia);

        /// <summary>
        /// Takes the source frame size and a separate destination size. For a tightly packed 32-bit
        /// frame dwLen is width*height*4; for example, 1280x720 gives 3686400 bytes.
        /// </summary>
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TeacherInputRgb32(IntPtr pMedia, [MarshalAs(UnmanagedType.SysInt)] IntPtr pBuffer, uint dwLen,
                                uint dwWidth, uint dwHeight, uint dwDstWidth, uint dwDstHeight, uint dwTime);

        /// <summary>
        /// The byte array is passed as a pointer to its first element and dwLen gives the byte
        /// count; no terminator is added.
        /// </summary>
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TeacherInputWbData(IntPtr pMedia, byte[] pBuffer, int dwLen);

        /// <summary>
        /// Student counterpart of IAmATeacher, with the same two address strings and out handle.
        /// </summary>
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IAmAStudent(out IntPtr pMedia, string strRtmpTeacher, string strRtmpStudent);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StudentStartPublish(IntPtr pMedia);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StudentStopPublish(IntPtr pMedia);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StudentStartListenToTeacher(IntPtr pMedia);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StudentStopListenToTeacher(IntPtr pMedia);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StudentStartListenToStudent(IntPtr pMedia);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StudentStopListenToStudent(IntPtr pMedia);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StudentInputWbData(IntPtr pMedia, byte[] pBuffer, int dwLen);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StudentClassIsOver(IntPtr pMedia);

        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Trigger_TestCallback();

        /// <summary>
        /// The delegate passed here must stay referenced in managed code for as long as native code
        /// may invoke it.
        /// </summary>
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void TestCallback(TelephoneCallback2 fcb);

        /// <summary>
        /// Writes a conversion handle to ppConvert; fcb receives an unsigned error code from native
        /// code.
        /// </summary>
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MediaAPI_CreateRawConvertModule(out IntPtr ppConvert, FConvertRawCallback fcb);

        /// <summary>
        /// Paths are raw pointers, so the caller allocates the native strings, chooses their
        /// encoding and frees them afterward. The first argument is the handle value, not the out
        /// pointer.
        /// </summary>
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MediaAPI_ConvertRaw2Mp4(IntPtr ppConvert, IntPtr szRawFile, IntPtr szMp4File);

        /// <summary>
        /// Takes the same handle value that MediaAPI_CreateRawConvertModule wrote out.
        /// </summary>
        [DllImport("posamediaapi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MediaAPI_DestroyRawConvertModule(IntPtr ppConvert);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FConvertRawCallback(uint nError);

        /// <summary>
        /// Used only by TestCallback; it receives a buffer pointer and length and, unlike
        /// TelephoneCallback, returns nothing.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TelephoneCallback2(IntPtr szBuffer, int dwBufLen);

 

        // 向媒体库发送JSON消息
        public static int TeacherSendMessage(IntPtr pMedia, string message)
        {
            // A UTF8Encoding with default settings; GetBytes never writes a byte-order mark.
            UTF8Encoding coding = new UTF8Encoding();
            // Throws ArgumentNullException for a null message; an empty string yields a
            // zero-length array that is still sent.
            byte[] buffer = coding.GetBytes(message);
            // The length is in bytes, not characters: "{}" gives 2, while one CJK character such
            // as 课 takes 3.
            return TeacherInputWbData(pMedia, buffer, buffer.Length);
        }

        /// <summary>
        /// Same encoding and length rule as TeacherSendMessage, sent through the student import.
        /// </summary>
        public static int StudentSendMessage(IntPtr pMedia, string message)
        {
            UTF8Encoding coding = new UTF8Encoding();
            byte[] buffer = coding.GetBytes(message);
            return StudentInputWbData(pMedia, buffer, buffer.Length);
        }
    }
}

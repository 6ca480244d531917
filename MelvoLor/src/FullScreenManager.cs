/*
 * Keeps a maximized window within its monitor's work area by answering the WM_GETMINMAXINFO
 * message itself. RepairWpfWindowFullScreenBehavior only subscribes to SourceInitialized, and once
 * the window has a native handle WindowProc is added as a message hook. WindowProc finds the
 * monitor nearest the window, reads its full and work rectangles and rewrites the maximized
 * position and size in the structure Windows passed in. The call must come before the window is
 * shown, because SourceInitialized is raised only once.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace MelvoLor
{
    /// <summary>
    /// A window without a system border covers the taskbar when maximized; this keeps a
    /// maximized window inside the work area of its monitor.
    /// </summary>
    public static class FullScreenManager
    {
        private const int WM_GETMINMAXINFO = 0x0024;
        /// <summary>
        /// Makes MonitorFromWindow return the closest monitor, rather than no handle, when the
        /// window lies on none.
        /// </summary>
        private const int MONITOR_DEFAULTTONEAREST = 2;

        public static void RepairWpfWindowFullScreenBehavior(Window window)
        {
            if (window == null)
            {
                return;
            }
            window.SourceInitialized += (sender, e) =>
            {
                HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
                if (source != null)
                {
                    source.AddHook(WindowProc);
                }
            };
        }

        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_GETMINMAXINFO)
            {
                IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
                // cbSize must hold the structure's size before GetMonitorInfo fills it; if either
                // call fails, the message is left untouched.
                MONITORINFO monitorInfo = new MONITORINFO { cbSize = Marshal.SizeOf(typeof(MONITORINFO)) };
                if (monitor != IntPtr.Zero && GetMonitorInfo(monitor, ref monitorInfo))
                {
                    MINMAXINFO info = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
                    RECT work = monitorInfo.rcWork;
                    RECT area = monitorInfo.rcMonitor;
                    // The maximized position is relative to the monitor's top-left corner: a work
                    // area starting at 1960 on a monitor starting at 1920 gives X = 40.
                    info.ptMaxPosition.X = work.Left - area.Left;
                    info.ptMaxPosition.Y = work.Top - area.Top;
                    // A 1920 by 1080 monitor with a 40 pixel taskbar along the bottom gives a
                    // maximized size of 1920 by 1040.
                    info.ptMaxSize.X = work.Right - work.Left;
                    info.ptMaxSize.Y = work.Bottom - work.Top;
                    Marshal.StructureToPtr(info, lParam, true);
                }
            }
            // handled stays false, so the message still reaches the window's other processing
            // after the structure is rewritten.
            return IntPtr.Zero;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int flags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr monitor, ref MONITORINFO info);

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }
    }
}

/*
 * Sequential-layout structs carrying native engine callback data: a user's video mute flag, and a
 * first decoded remote video's size and elapsed time.
 */
using System;
using System.Runtime.InteropServices;

namespace MelvoLor
{
    //用户静音（视频）
    [StructLayout(LayoutKind.Sequential)]
    internal struct _AGE_USER_MUTE_VIDEO
    {
        public UInt32 uid;
        public bool muted;
    };

    [StructLayout(LayoutKind.Sequential)]
    internal struct _AGE_FIRST_REMOTE_VIDEO_DECODED
    {
        public UInt32 uid;
        public int width;
        public int height;
        public int elapsed;
    }
}

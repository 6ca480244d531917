/*
 * Builds RTMP stream addresses for a room from static host settings. getRtmpUrl resolves the
 * publish or play host to an IPv4 address and fills it into the URL pattern. It then appends the
 * room id and the suffix from getRole, which also records the role in the static mRole.
 */
using System;

namespace MelvoLor
{
    public class StreamUtils
    {
        public static readonly int roleTeacher = 0;       //主讲
        public static readonly int roleStudent = 1;       //  听众

        private static readonly string TAG = "StreamClient";

        private static int mRole;

        public static string rtmpPublishHostName = "stream.streamhost.example";

        public static string rtmpPlayHostName = "streamplay.streamhost.example";

        public static string rtmpUrlFormat = "rtmp://{0}/live/";

        public static string rtmpResourceTeacher = "_teacher";

        public static string rtmpResourceStudent = "_student";

        public static int rtmpReconnectMaxTimes = 5;

        //常量，进入房间时的身份标识
        public static readonly int XMPP_ACCESS_ROOM_TEACHER = 1;

        public static readonly int XMPP_ACCESS_ROOM_STUDENT = 2;

        public static readonly int XMPP_ACCESS_ROOM_OBSERVER = 3;    //observer一角色

        //常量，进入房间的方式
        public static readonly int XMPP_ACCESS_ROOM_LESSON = 1;

        public static readonly int XMPP_ACCESS_ROOM_PROBLEM = 2;

        public static readonly int XMPP_ACCESS_ROOM_PROBLEMREASK = 3;

        private long mBeginTimestamp = 0;

        public static string STREAM_SERVER_ADDRESS = "stream.streamhost.example";

        public static string getRole(string roomId, int mAccessType, int mAccessMethod)
        {
            // Students and observers set mRole to 0; every other access type sets it to 1.
            mRole = (mAccessType == XMPP_ACCESS_ROOM_STUDENT || mAccessType == XMPP_ACCESS_ROOM_OBSERVER) ? 0 : 1;

            // The result is the room id, "-i" and a four-character code for the access method, for
            // example "12-iQXXX" for room 12 entered as a problem; an unknown method gets "NXXX".
            String mTestRoomId = roomId + "-";
            mTestRoomId += "i";

            if (mAccessMethod == XMPP_ACCESS_ROOM_LESSON)
            {
                mTestRoomId += "LXXX";
            }
            else if (mAccessMethod == XMPP_ACCESS_ROOM_PROBLEM)
            {
                mTestRoomId += "QXXX";
            }
            else if (mAccessMethod == XMPP_ACCESS_ROOM_PROBLEMREASK)
            {
                mTestRoomId += "Q1XX";
            }
            else
            {
                mTestRoomId += "NXXX";
            }
            return mTestRoomId;

        }

        public static string getRtmpUrl(string roomId, int accessType, int accessMethod, bool isPlay)
        {
            //IP
            String rtmpServerAddr = null;
            //域名
            string rtmpServerHostName = isPlay ? rtmpPlayHostName : rtmpPublishHostName;

            // DNS failures propagate as exceptions. When several IPv4 addresses come back, the
            // last one in the list is used, and results with no IPv4 address make the method
            // return null.
            var ipList = System.Net.Dns.GetHostAddresses(rtmpServerHostName);
            foreach (System.Net.IPAddress ip in ipList)
            {
                if (ip.AddressFamily.Equals(System.Net.Sockets.AddressFamily.InterNetwork))
                {
                    rtmpServerAddr = ip.ToString();
                }
            }

            if (rtmpServerAddr == null)
            {
                return null;
            }

            String rtmpUrl;
            rtmpUrl = String.Format(rtmpUrlFormat, rtmpServerAddr);

            rtmpUrl += roomId;
            String role = getRole(roomId, accessType, accessMethod);

            rtmpUrl += role;
            return rtmpUrl;
        }

    }
}

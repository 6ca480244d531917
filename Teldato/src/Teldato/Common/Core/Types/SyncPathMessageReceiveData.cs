/*
 * Holds an incoming stroke-sync message. It has the page, board size, message type and sender,
 * plus a list of strokes under path, each with a color, a size and its points.
 */
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 接收到的同步笔迹集合
    /// </summary>
    public class SyncPathMessageReceiveData
    {
        [JsonProperty(PropertyName = WhiteboardTag.PAGENUM)]
        public int PageNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDHEIGHT)]
        public double ScreenHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGTYPE)]
        public string MsgType { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.XMPP_USERNAME)]
        public string XmppUserName { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDWIDTH)]
        public double ScreenWidth { set; get; }
        /// <summary>
        /// The list has a setter, so it stays null when the JSON has no path key. Callers must
        /// check before they iterate.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.SYNC_PATH_DATA)]
        public List<PathReceiveData> Path { set; get; }
    }

    /// <summary>
    /// 同步的笔迹数据
    /// </summary>
    public class PathReceiveData
    {
        [JsonProperty(PropertyName = WhiteboardTag.PENCOLOR)]
        public int PenColor { set; get; }
        /// <summary>
        /// Pen size is an int here, unlike the double pensize in MouseReceiveMessageData.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.PENSIZE)]
        public int PenSize { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.SYNC_PATH_DATA_POINTS)]
        public List<Point> Points { set; get; }
    }
}

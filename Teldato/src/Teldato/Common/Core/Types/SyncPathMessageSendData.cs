/*
 * Outgoing stroke-sync message with the same keys as SyncPathMessageReceiveData. Page, board size,
 * type, color and size are strings, while the points stay as System.Windows.Point values.
 */
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 同步笔迹消息结构体
    /// </summary>
    public class SyncPathMessageSendData
    {
        [JsonProperty(PropertyName = WhiteboardTag.PAGENUM)]
        public string PageNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDHEIGHT)]
        public string ScreenHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGTYPE)]
        public string MsgType { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.XMPP_USERNAME)]
        public string XmppUserName { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDWIDTH)]
        public string ScreenWidth { set; get; }
        /// <summary>
        /// The strokes list has a setter and no initializer, so the sender must assign it.
        /// Otherwise path is written as null.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.SYNC_PATH_DATA)]
        public List<PathSendData> Path { set; get; }

    }

    /// <summary>
    /// 同步笔迹消息结构体
    /// </summary>
    public class PathSendData
    {
        [JsonProperty(PropertyName = WhiteboardTag.PENCOLOR)]
        public string PenColor { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PENSIZE)]
        public string PenSize { set; get; }
        /// <summary>
        /// Points share the points key with the receive side, so both sides use the same Point type
        /// for coordinates.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.SYNC_PATH_DATA_POINTS)]
        public List<Point> Points { set; get; }

    }
}

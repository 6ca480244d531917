/*
 * Outgoing pen or touch event with the same sixteen keys as MouseReceiveMessageData. Every value
 * is a string, so the sender formats the coordinates, sizes, color and page numbers as text.
 */
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 鼠标触屏发送的数据
    /// </summary>
    public class MouseSendMessageData
    {
        [JsonProperty(PropertyName = WhiteboardTag.PENSHAPE)]
        public string PenShape { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PAGE_SUB_NUM)]
        public string PageSubNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGMODE)]
        public string MsgMode { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PENTYPE)]
        public string PenType { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PENSTYLE)]
        public string PenStyle { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PENCOLOR)]
        public string PenColor { set; get; }
        /// <summary>
        /// The coordinates go out under X and Y. The receive side reads them as doubles relative to
        /// the board size sent here too.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.POSITIONX)]
        public string MouseX { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.XMPP_USERNAME)]
        public string XmppUserName { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDWIDTH)]
        public string ScreenWidth { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDHEIGHT)]
        public string ScreenHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PENSIZE)]
        public string PenSize { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.TIMESTAMP)]
        public string TimeStamp { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGTYPE)]
        public string MsgType { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.POSITIONY)]
        public string MouseY { set; get; }
        /// <summary>
        /// Here the property is named EarseSize, matching its earsesize key, while the receive
        /// class calls it EraserSize.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.EARSESIZE)]
        public string EarseSize { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PAGENUM)]
        public string PageNum { set; get; }
    }
}

/*
 * Holds one incoming pen or touch event: the pen's shape, type, style, color and size, the eraser
 * size, the touch position, the page and sub-page, the board size, the message type and mode, the
 * sender and a timestamp. Json.NET fills it through WhiteboardTag keys. Shape, type, style, color
 * and pages are ints, and position and sizes are doubles.
 */
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 鼠标触屏接受的数据
    /// </summary>
    public class MouseReceiveMessageData
    {
        [JsonProperty(PropertyName = WhiteboardTag.PENSHAPE)]
        public int PenShape { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PAGE_SUB_NUM)]
        public int PageSubNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGMODE)]
        public string MsgMode { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PENTYPE)]
        public int PenType { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PENSTYLE)]
        public int PenStyle { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PENCOLOR)]
        public int PenColor { set; get; }
        /// <summary>
        /// X and Y use the single capital letters X and Y as keys.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.POSITIONX)]
        public double MouseX { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.XMPP_USERNAME)]
        public string XmppUserName { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDWIDTH)]
        public double ScreenWidth { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDHEIGHT)]
        public double ScreenHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PENSIZE)]
        public double PenSize { set; get; }
        /// <summary>
        /// The timestamp stays a string under the ts key, even on this receive side where most
        /// numbers are typed.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.TIMESTAMP)]
        public string TimeStamp { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGTYPE)]
        public int MsgType { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.POSITIONY)]
        public double MouseY { set; get; }
        /// <summary>
        /// The key is earsesize, spelled that way in WhiteboardTag, while this property is named
        /// EraserSize.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.EARSESIZE)]
        public double EraserSize { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PAGENUM)]
        public int PageNum { set; get; }
    }
}

/*
 * Holds an incoming button-click message that Json.NET reads through WhiteboardTag keys. Next to
 * the page number, board size, message type, mode and sender name used by the other whiteboard
 * messages, ButtonId from the buttonid key is its only extra field. It is an int, so it is read as
 * a number.
 */
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 按钮点击接收数据
    /// </summary>
    public class ButtonClickMessageReceiveData
    {
        [JsonProperty(PropertyName = WhiteboardTag.PAGENUM)]
        public int PageNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDWIDTH)]
        public double ScreenWidth { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDHEIGHT)]
        public double ScreenHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGTYPE)]
        public int MsgType { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGMODE)]
        public string MsgMode { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.UICMD_BUTTON_ID)]
        public int ButtonId { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.XMPP_USERNAME)]
        public string XmppUserName { set; get; }
    }
}

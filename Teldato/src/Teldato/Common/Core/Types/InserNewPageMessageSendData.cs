/*
 * Outgoing insert-new-page request with the same six keys as the receive class, all strings. It
 * carries no page content, only the shared page, type, mode, sender and board-size fields.
 */
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 发送的增加新页请求内容
    /// </summary>
    public class InserNewPageMessageSendData
    {
        [JsonProperty(PropertyName = WhiteboardTag.PAGENUM)]
        public string PageNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDHEIGHT)]
        public string ScreenHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGTYPE)]
        public string MsgType { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGMODE)]
        public string MsgMode { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.XMPP_USERNAME)]
        public string XmppUserName { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDWIDTH)]
        public string ScreenWidth { set; get; }
    }
}

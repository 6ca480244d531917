/*
 * Outgoing page-change request with the same seven WhiteboardTag keys as
 * ChangePageNumberMessageReceiveData, but every value is a string. The sender must format the page
 * number, move index and board size as text before serializing.
 */
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 发送的切页请求内容
    /// </summary>
    public class ChangePageNumberMessageSendData
    {
        [JsonProperty(PropertyName = WhiteboardTag.PAGENUM)]
        public string PageNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDHEIGHT)]
        public string ScreenHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGTYPE)]
        public string MsgType { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGMODE)]
        public string MsgMode { set; get; }
        /// <summary>
        /// This goes under the pagemoveIndex key, which is the field the receive class reads into
        /// its int PageMoveIndex.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.CHANGEPAGEINDEX)]
        public string PageMoveIndex { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.XMPP_USERNAME)]
        public string XmppUserName { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDWIDTH)]
        public string ScreenWidth { set; get; }
    }
}

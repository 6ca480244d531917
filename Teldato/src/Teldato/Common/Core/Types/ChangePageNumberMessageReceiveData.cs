/*
 * Holds an incoming page-change message. The page number, message type and move index are ints,
 * and the board size is doubles.
 */
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 换页接收数据
    /// </summary>
    public class ChangePageNumberMessageReceiveData
    {
        [JsonProperty(PropertyName = WhiteboardTag.PAGENUM)]
        public int PageNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDHEIGHT)]
        public double ScreenHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGTYPE)]
        public int MsgType { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGMODE)]
        public string MsgMode { set; get; }
        /// <summary>
        /// The key is pagemoveIndex, with a capital I, unlike most lower-case keys. Json.NET tries
        /// an exact match of the JsonProperty name first and then falls back to a case-insensitive
        /// match.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.CHANGEPAGEINDEX)]
        public int PageMoveIndex { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.XMPP_USERNAME)]
        public string XmppUserName { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDWIDTH)]
        public double ScreenWidth { set; get; }
    }
}

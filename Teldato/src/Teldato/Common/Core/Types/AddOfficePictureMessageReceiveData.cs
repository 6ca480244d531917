/*
 * Holds an incoming message that adds a page from an office file; Json.NET fills it. Each property
 * is bound to a WhiteboardTag key by its JsonProperty name, so the C# names and their order do not
 * matter on the wire. Page number, message type, total pages and board size are int and double
 * here, while the send class uses the same nine keys with strings.
 */
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 增加ppt文件页接收数据
    /// </summary>
    public class AddOfficePictureMessageReceiveData
    {
        [JsonProperty(PropertyName = WhiteboardTag.PAGENUM)]
        public int PageNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDHEIGHT)]
        public double ScreenHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGTYPE)]
        public int MsgType { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGMODE)]
        public string MsgMode { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.XMPP_USERNAME)]
        public string XmppUserName { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDWIDTH)]
        public double ScreenWidth { set; get; }
        /// <summary>
        /// Binds to pptfileurl, the same key the send type writes from PptFileUrl.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.UICMD_PPT_FILE_URI)]
        public string PptFileUrl { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PPT_FILE_TOTAL_NUM)]
        public int TotalNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PPT_FILE_SOURCE)]
        public string Source { set; get; }
    }
}

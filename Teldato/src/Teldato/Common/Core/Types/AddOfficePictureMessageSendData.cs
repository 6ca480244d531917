/*
 * Outgoing counterpart of AddOfficePictureMessageReceiveData with the same nine keys, but every
 * property is a string. The sender therefore formats the page number, board size, message type and
 * total page count itself before serializing. Under Json.NET's default settings, properties left
 * null are written as JSON null.
 */
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    public class AddOfficePictureMessageSendData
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
        [JsonProperty(PropertyName = WhiteboardTag.UICMD_PPT_FILE_URI)]
        public string PptFileUrl { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PPT_FILE_TOTAL_NUM)]
        public string TotalNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PPT_FILE_SOURCE)]
        public string Source { set; get; }
    }
}

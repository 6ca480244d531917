/*
 * Builds the outgoing image-list sync message. SyncImageListSendData holds the sender, page
 * number, total pages, message type and board size as strings, plus a list of SyncImageSendData
 * entries. Each entry gives one image's type, id, page, address, position and size.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 同步图片集合事件的数据
    /// </summary>
    public class SyncImageListSendData
    {
        [JsonProperty(PropertyName = WhiteboardTag.XMPP_USERNAME)]
        public string XmppUserName { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PAGENUM)]
        public string PageNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.TOTALPAGES)]
        public string TotalPages { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGTYPE)]
        public string MsgType { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDHEIGHT)]
        public string ScreenHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDWIDTH)]
        public string ScreenWidth { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.SYNC_IMAGE_LIST_DATA)]
        public List<SyncImageSendData> ImageList { get { return _imagelist; } }
        private List<SyncImageSendData> _imagelist;

        /// <summary>
        /// The list is created here and exposed without a setter, so it is never null. Callers add
        /// entries in place, and Json.NET writes them under imageList.
        /// </summary>
        public SyncImageListSendData()
        {
            _imagelist = new List<SyncImageSendData>();
        }
    }

    /// <summary>
    /// 同步图片集合事件中具体的大小，位置对象结构
    /// </summary>
    public class SyncImageSendData
    {
        /// <summary>
        /// Under imageType, WhiteboardTag defines IMG and PPT as the type values.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.SYNC_IMAGE_TYPE)]
        public string ImageType { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_ID)]
        public string ImageId { set; get; }
        /// <summary>
        /// Each entry carries its own pagenum, apart from the PageNum and TotalPages of the
        /// enclosing message.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.PAGENUM)]
        public string PageNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.IMAGEHTTPURI)]
        public string ImageHttpUri { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_POSITION_X)]
        public string ImageX { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_POSITION_Y)]
        public string ImageY { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_WIDTH)]
        public string ImageWidth { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_HEIGHT)]
        public string ImageHeight { set; get; }
    }
}

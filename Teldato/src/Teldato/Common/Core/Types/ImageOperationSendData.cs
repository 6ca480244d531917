/*
 * Outgoing image operation with the same twelve keys as ImageOperationReceiveData, but every value
 * is a string. Position, size, page and board size must be formatted as text by the sender.
 */
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 图片操作发送的数据
    /// </summary>
    public class ImageOperationSendData
    {
        [JsonProperty(PropertyName = WhiteboardTag.XMPP_USERNAME)]
        public string XmppUserName { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGMODE)]
        public string MsgMode { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PAGENUM)]
        public string PageNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDHEIGHT)]
        public string ScreenHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDWIDTH)]
        public string ScreenWidth { set; get; }
        /// <summary>
        /// Position and size share the imagePosX, imagePosY, imagewidth and imageheight keys with
        /// SyncImageSendData, so one image is described the same way in both messages.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_POSITION_X)]
        public string ImageX { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_POSITION_Y)]
        public string ImageY { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_WIDTH)]
        public string ImageWidth { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_HEIGHT)]
        public string ImageHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_ID)]
        public string ImageId { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_TYPE)]
        public string ImageOperation { set; get; }
        /// <summary>
        /// This sends the image's file address under imagehttpuri.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.IMAGEHTTPURI)]
        public string ImageHttpUri { set; get; }
    }
}

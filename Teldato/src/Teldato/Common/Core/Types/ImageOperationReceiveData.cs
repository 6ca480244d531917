/*
 * Holds an incoming image operation with its sender, mode, page, board size, the image's position
 * and size, its id, the operation name and its address. Numbers are int or double, and the ids and
 * names are strings.
 */
using Newtonsoft.Json;
using System.Windows;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 图片操作的数据
    /// </summary>
    public class ImageOperationReceiveData
    {
        [JsonProperty(PropertyName = WhiteboardTag.XMPP_USERNAME)]
        public string XmppUserName { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGMODE)]
        public string MsgMode { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.PAGENUM)]
        public int PageNum { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDHEIGHT)]
        public double ScreenHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.WHITEBOARDWIDTH)]
        public double ScreenWidth { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_POSITION_X)]
        public double ImageX { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_POSITION_Y)]
        public double ImageY { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_WIDTH)]
        public double ImageWidth { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_HEIGHT)]
        public double ImageHeight { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_ID)]
        public string ImageId { set; get; }
        /// <summary>
        /// The operation name comes from the imageOP key. WhiteboardTag defines operation strings
        /// such as begin, load, move, resize, end and delete next to it.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.OPERATION_IMAGE_TYPE)]
        public string ImageOperation { set; get; }
        /// <summary>
        /// The image address is read from imagehttpuri, the same key that SyncImageSendData uses
        /// for its entries.
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.IMAGEHTTPURI)]
        public string ImageHttpUri { set; get; }
    }
}

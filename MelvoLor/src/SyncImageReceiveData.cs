/*
 * Describes the JSON shapes of incoming image-sync messages. SyncImageReceiveData carries one
 * image's page, position, size, id, HTTP URI and state. SyncImageListReceiveData wraps these in a
 * list of lists, along with a user name, page number, message type and whiteboard size.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelvoLor
{
    public class SyncImageReceiveData
    {
        [JsonProperty(PropertyName = "imageType")]
        public string ImageType { get; set; }
        [JsonProperty(PropertyName = "pagenum")]
        public int PageNum { get; set; }
        [JsonProperty(PropertyName = "imagePosX")]
        public double ImageX { get; set; }
        [JsonProperty(PropertyName = "imagePosY")]
        public double ImageY { get; set; }
        [JsonProperty(PropertyName = "imagewidth")]
        public double ImageWidth { get; set; }
        [JsonProperty(PropertyName = "imageheight")]
        public double ImageHeight { get; set; }
        [JsonProperty(PropertyName = "imageId")]
        public string ImageId { get; set; }
        [JsonProperty(PropertyName = "imagehttpuri")]
        public string ImageHttpUri { get; set; }
        /// <summary>
        /// The JSON key "state" maps to ImageState, so the C# name and the JSON key differ.
        /// </summary>
        [JsonProperty(PropertyName = "state")]
        public string ImageState { get; set; }
    }

    public class SyncImageListReceiveData
    {
        [JsonProperty(PropertyName = "xmppusername")]
        public string XmppUserName { get; set; }
        [JsonProperty(PropertyName = "pagenum")]
        public int PageNum { get; set; }
        [JsonProperty(PropertyName = "msgtype")]
        public string MsgType { get; set; }
        /// <summary>
        /// The whiteboard_height and whiteboard_width keys map to ScreenHeight and ScreenWidth.
        /// </summary>
        [JsonProperty(PropertyName = "whiteboard_height")]
        public double ScreenHeight { get; set; }
        [JsonProperty(PropertyName = "whiteboard_width")]
        public double ScreenWidth { get; set; }
        /// <summary>
        /// This is get-only, so Json.NET fills the list already created in the field rather than
        /// assigning a new one. A missing imageList therefore leaves it empty, not null.
        /// </summary>
        [JsonProperty(PropertyName = "imageList")]
        public List<List<SyncImageReceiveData>> ImageList
        {
            get { return _imagelist; }
        }
        private List<List<SyncImageReceiveData>> _imagelist = new List<List<SyncImageReceiveData>>();
    }
}

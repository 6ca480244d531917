/*
 * Small control message made of a message type string and a target user name. It uses the username
 * key, which is separate from the xmppusername key that the whiteboard messages use for their
 * sender.
 */
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    public class ControlMessage
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.MSGTYPE)]
        public string MsgType { set; get; }
        /// <summary>
        /// 目标用户名称
        /// </summary>
        [JsonProperty(PropertyName = WhiteboardTag.USERNAME)]
        public string Username { set; get; }
    }
}

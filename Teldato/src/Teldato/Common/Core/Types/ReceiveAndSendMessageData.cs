/*
 * Wraps a batch of message objects under the xmppdata key. The list is created with the object and
 * has no setter, so callers add items in place and Json.NET fills that same list when reading.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 同步笔迹事件的集合
    /// </summary>
    public class ReceiveAndSendMessageData
    {
        [JsonProperty(PropertyName = WhiteboardTag.XMPP_DATA)]
        public List<Object> XmppData{
            get {
                return _xmppData;
            }
        }

        private List<Object> _xmppData = new List<Object>();
    }
}

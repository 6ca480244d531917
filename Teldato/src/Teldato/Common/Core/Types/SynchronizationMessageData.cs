/*
 * Sync message that carries a teacher-side and a student-side page index and a message type under
 * teaindex, stuindex and msgtype. All three are strings.
 */
using Newtonsoft.Json;

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 同步页码与白板消息内容
    /// </summary>
    public class SynchronizationMessageData
    {
        [JsonProperty(PropertyName = WhiteboardTag.TEACHERINDEX)]
        public string TeacherIndex { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.STUDENTINDEX)]
        public string StudentIndex { set; get; }
        [JsonProperty(PropertyName = WhiteboardTag.MSGTYPE)]
        public string MsgType { set; get; }
    }
}

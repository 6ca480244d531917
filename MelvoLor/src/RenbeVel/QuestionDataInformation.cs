/*
 * Json.NET data classes for two kinds of payload: the small whiteboard and control messages
 * exchanged during a session, and the paged question and answer listings. Each property binds to
 * the JSON key in its JsonProperty attribute, so the C# name can be renamed, but the attribute
 * string must stay exactly as written for the payload to bind. The send-side message types hold
 * every value as a string, while QuestionImageMessageReceiveData types the same keys as int and
 * double, so the two shapes are not interchangeable. Every List property here is get-only over a
 * field that starts as an empty list, so Json.NET fills that existing list and readers never see
 * it null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelvoLor.RenbeVel
{
    /// <summary>
    /// Pairs a teacher index and a student index with a batch of message payloads carried under the
    /// "xmppdata" key.
    /// </summary>
    public class ReceiveAndMessageData
    {
        [JsonProperty(PropertyName = "teaindex")]
        public string TeacherIndex
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "stuindex")]
        public string StudentIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Elements are typed object, so Json.NET keeps each JSON object as a JObject, each array
        /// as a JArray and each scalar as a primitive value; callers must check the runtime type or
        /// convert each element (for example with ToObject) into a concrete message type. With no
        /// setter, the incoming array is appended to the list created at construction.
        /// </summary>
        [JsonProperty(PropertyName = "xmppdata")]
        public List<object> XmppData
        {
            get
            {
                return _xmppData;
            }
        }

        /// <summary>
        /// Field initialisers run before any constructor body, whatever their position after the
        /// property, so XmppData is non-null even on a freshly created instance.
        /// </summary>
        private List<object> _xmppData = new List<object>();
    }

//    	按钮点击消息结构体
    public class ButtonClickMessageSendData
    {
        /// <summary>
        /// Every property is a string, so numeric values such as the page number and the whiteboard
        /// size go out as JSON strings: PageNum "3" is written as "pagenum":"3". A property left
        /// null is written as null under Json.NET's default settings.
        /// </summary>
        [JsonProperty(PropertyName = "pagenum")]
        public string PageNum
        {
            get;
            set;
        }

        /// <summary>
        /// On the wire only the key "whiteboard_width" matters; the C# name ScreenWidth is not
        /// sent.
        /// </summary>
        [JsonProperty(PropertyName = "whiteboard_width")]
        public string ScreenWidth
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "whiteboard_height")]
        public string ScreenHeight
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "msgtype")]
        public string MsgType
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "msgmode")]
        public string MsgMode
        {
            get;
            set;
        }

        /// <summary>
        /// 指令按钮ID
        /// </summary>
        [JsonProperty(PropertyName = "buttonid")]
        public string ButtonId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "xmppusername")]
        public string XmppUserName
        {
            get;
            set;
        }
    }

//    	发送题面图片消息结构体
    public class QuestionImageMessageSendData
    {
        /// <summary>
        /// Uses the same envelope keys as the button message plus "problemiconurl", again all as
        /// strings. Json.NET matches by key, not by position, so the order of declarations here
        /// does not have to follow the receive type.
        /// </summary>
        [JsonProperty(PropertyName = "pagenum")]
        public string PageNum
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "whiteboard_height")]
        public string ScreenHeight
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "msgtype")]
        public string MsgType
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "msgmode")]
        public string MsgMode
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "xmppusername")]
        public string XmppUserName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "whiteboard_width")]
        public string ScreenWidth
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "problemiconurl")]
        public string QuestionImageUrl
        {
            get;
            set;
        }
    }

    //接收题面图片消息结构体
    public class QuestionImageMessageReceiveData
    {
        /// <summary>
        /// Receive counterpart of the image message. PageNum and MsgType are int and the whiteboard
        /// sizes are double, so Json.NET converts the incoming values: "pagenum":3 or "pagenum":"3"
        /// both give 3. A non-numeric string or a JSON null for these non-nullable fields makes
        /// deserialisation throw, and a missing key leaves 0.
        /// </summary>
        [JsonProperty(PropertyName = "pagenum")]
        public int PageNum
        {
            get;
            set;
        }

        /// <summary>
        /// As a double, a height sent as 720, 720.0 or "720" reads as 720.0 in every case.
        /// </summary>
        [JsonProperty(PropertyName = "whiteboard_height")]
        public double ScreenHeight
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "msgtype")]
        public int MsgType
        {
            get;
            set;
        }

        /// <summary>
        /// MsgMode stays a string on both the send and the receive side, so its text passes through
        /// unconverted.
        /// </summary>
        [JsonProperty(PropertyName = "msgmode")]
        public string MsgMode
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "xmppusername")]
        public string XmppUserName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "whiteboard_width")]
        public double ScreenWidth
        {
            get;
            set;
        }

        /// <summary>
        /// This is null when "problemiconurl" is absent, so check it before loading the image.
        /// </summary>
        [JsonProperty(PropertyName = "problemiconurl")]
        public string QuestionImageUrl
        {
            get;
            set;
        }
    }

    //空消息
    public class EmptyMessageData
    {
        /// <summary>
        /// Same envelope as the other messages, without whiteboard size or image URL; "uselessdata"
        /// is bound like any other string key.
        /// </summary>
        [JsonProperty(PropertyName = "pagenum")]
        public string PageNum
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "msgtype")]
        public string MsgType
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "msgmode")]
        public string MsgMode
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "xmppusername")]
        public string XmppUserName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "uselessdata")]
        public string UselessData
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Carries only "msgtype" and "username". The user key here is "username", not the
    /// "xmppusername" used by the other message classes, so these payloads do not fill each other's
    /// user field.
    /// </summary>
    public class NimControlMessage
    {
        [JsonProperty(PropertyName = "msgtype")]
        public string MsgType
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "username")]
        public string Username
        {
            get;
            set;
        }
    }

    /// <summary>
    /// "total_number" is read as an int, so a JSON null or a non-numeric string throws while a
    /// missing key leaves 0. The property holds whatever that key carries.
    /// </summary>
    public class QuestionListInfo
    {
        [JsonProperty(PropertyName = "total_number")]
        public int TotalPageNumber 
        {
            get;
            set;
        }

        /// <summary>
        /// Each element of the "item" array is deserialised as a QuestionInfo and appended to the
        /// pre-created list; an absent key leaves the list empty.
        /// </summary>
        [JsonProperty(PropertyName = "item")]
        public List<QuestionInfo> Items
        {
            get
            {
                return _items;
            }
        }

        private List<QuestionInfo> _items = new List<QuestionInfo>();
    }

    /// <summary>
    /// Same paging shape as QuestionListInfo, but the elements are AnswerInfo, which also carries
    /// every QuestionInfo key.
    /// </summary>
    public class AnswerListInfo
    {
        [JsonProperty(PropertyName = "total_number")]
        public int TotalPageNumber
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "item")]
        public List<AnswerInfo> Items
        {
            get
            {
                return _items;
            }
        }

        private List<AnswerInfo> _items = new List<AnswerInfo>();
    }


    /// <summary>
    /// Nearly every field is a string, ids, times and counts included, so Json.NET turns a JSON
    /// number such as 42 into "42" and callers parse values themselves. Any key the server omits
    /// stays null.
    /// </summary>
    public class QuestionInfo
    {
        [JsonProperty(PropertyName = "avatar")]
        public string Avatar
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "stages_name")]
        public string StagesName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "post_id")]
        public string PostId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "question_id")]
        public string QuestionId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "order_id")]
        public string OrderId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "order_sn")]
        public string OrderSn
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "classroom_id")]
        public string ClassroomId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "first")]
        public string First
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "grade_id")]
        public string GradeId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "subject_id")]
        public string SubjectId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "question_title")]
        public string QuestionTitle
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "question_detail")]
        public string QuestionDetail
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "add_time")]
        public string AddTime
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "published_uid")]
        public string PublishedUid
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "published_nickname")]
        public string PublishedNickname
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "published_username")]
        public string PublishedUsername
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "grade_name")]
        public string GradeName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "subject_name")]
        public string SubjectName
        {
            get;
            set;
        }

        /// <summary>
        /// The "attach_info" array is appended to the list built from the field initialiser
        /// declared further down, so AttachInfo is empty rather than null when the key is missing.
        /// </summary>
        [JsonProperty(PropertyName = "attach_info")]
        public List<QuestionAttachInfo> AttachInfo
        {
            get
            {
                return _attachInfo;
            }
        }

        [JsonProperty(PropertyName = "answer_uid")]
        public string AnswerUid
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "answer_username")]
        public string AnswerUsername
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "answer_nickname")]
        public string AnswerNickname
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "replies")]
        public string Replies
        {
            get;
            set;
        }

        /// <summary>
        /// This binds only to the key "confrim" exactly as written, so keep the attribute string
        /// unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "confrim")]
        public string Confrim
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "refund_status")]
        public string RefundStatus
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "reward")]
        public string Reward
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "s_is_comment")]
        public string SIsComment
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "t_is_comment")]
        public string TIsComment
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "answer_add_time")]
        public string AnswerAddTime
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "answer_timestamp")]
        public string AnswerTimestamp
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "teacher_append_answer")]
        public string TeacherAppendAnswer
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "content")]
        public string Content
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "rating")]
        public string Rating
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "comment_time")]
        public string CommentTime
        {
            get;
            set;
        }

        /// <summary>
        /// Typed object, so any JSON shape is accepted without a deserialisation error: an object
        /// arrives as a JObject, an array as a JArray and a scalar as a primitive. Consumers must
        /// test the runtime type before reading it.
        /// </summary>
        [JsonProperty(PropertyName = "describe")]
        public object Describe
        {
            get;
            set;
        }

        private List<QuestionAttachInfo> _attachInfo = new List<QuestionAttachInfo>();

        [JsonProperty(PropertyName = "published_head")]
        public string PublishedHead
        {
            get;
            set;
        }

        /// <summary>
        /// This is a string, not a bool, so comparisons must use the text the server sends.
        /// </summary>
        [JsonProperty(PropertyName = "isfav")]
        public string Isfavorite
        {
            get;
            set;
        }
    }

    /// <summary>
    /// A wrapper with one untyped "data" list; as with XmppData, its elements are JSON tokens or
    /// primitives until the caller converts them.
    /// </summary>
    public class QuestionInfoDescribeData
    {
        [JsonProperty(PropertyName = "data")]
        public List<object> Data
        {
            get
            {
                return _data;
            }
        }

        private List<object> _data = new List<object>();
    }

    public class QuestionInfoDescribeContent
    {
        [JsonProperty(PropertyName = "content")]
        public string Content
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One attachment entry. Image and voice keys share the same object, and any of them is null
    /// when the server leaves it out; VoiceLength is text and needs parsing before arithmetic.
    /// </summary>
    public class QuestionAttachInfo
    {
        [JsonProperty(PropertyName = "imgUrl")]
        public string ImgUrl
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "voice_url")]
        public string VoiceURL
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "voice_length")]
        public string VoiceLength
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Inherits every QuestionInfo key, so one "item" object in an answer list fills the question
    /// fields and the three answer fields below together.
    /// </summary>
    public class AnswerInfo : QuestionInfo
    {
        [JsonProperty(PropertyName = "answer_head")]
        public string AnswerHead
        {
            get;
            set;
        }

        /// <summary>
        /// A single object, not a list: if "answer_attach_info" arrives as a JSON array,
        /// deserialisation throws, and it is null when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "answer_attach_info")]
        public AnswerAttachInfo AnswerAttachInfo
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "question_answer")]
        public string QuestionAnswer
        {
            get;
            set;
        }
    }

    public class AnswerAttachInfo
    {
        [JsonProperty(PropertyName = "src")]
        public string Src
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "thumbnail")]
        public string Thumbnail
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "video_url")]
        public string VideoURL
        {
            get;
            set;
        }

        /// <summary>
        /// AudioURL binds to "vedio_url", a different key from VideoURL's "video_url", so the two
        /// properties are filled independently.
        /// </summary>
        [JsonProperty(PropertyName = "vedio_url")]
        public string AudioURL
        {
            get;
            set;
        }
    }
}

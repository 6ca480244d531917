/*
 * Json.NET shapes for a paged list of teacher documents, plus a small record of remaining give-up
 * attempts. TeacherFilesList holds one page of TeacherFilesInfo entries in a get-only list created
 * empty at construction, beside its page counters and a PageLinks object with the self, next and
 * last links. Every counter is a string, so callers parse it before any arithmetic.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelvoLor.RenbeVel
{
    public class TeacherFilesList
    {
        /// <summary>
        /// 所有老师文档
        /// </summary>
        [JsonProperty(PropertyName = "teacher_files")]
        public List<TeacherFilesInfo> TeacherFiles
        {
            // With no setter, Json.NET appends the "teacher_files" entries to the list created by
            // the field initialiser, so the list is never null.
            get
            {
                return _teacherFiles;
            }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        [JsonProperty(PropertyName = "page_count")]
        public string PageCount
        {
            get;
            set;
        }

        /// <summary>
        /// 总记录数
        /// </summary>
        [JsonProperty(PropertyName = "total_count")]
        public string TotalCount
        {
            get;
            set;
        }

        /// <summary>
        /// 当前页码
        /// </summary>
        [JsonProperty(PropertyName = "CurrentPage")]
        public string CurrentPage
        {
            // Its key is "CurrentPage" in that casing, unlike the snake_case "page_count" and
            // "total_count" beside it; the attribute string must stay as written.
            get;
            set;
        }

        /// <summary>
        /// 当前页 下一页链接
        /// </summary>
        [JsonProperty(PropertyName = "pageLinks")]
        public PageLinks PageLinks
        {
            get;
            set;
        }

        private List<TeacherFilesInfo> _teacherFiles = new List<TeacherFilesInfo>();
    }

    /// <summary>
    /// Both values arrive as strings, so comparing the remaining count with the limit needs parsing
    /// first; "10" &lt; "9" as text.
    /// </summary>
    public class QuestionGiveupInfo
    {
        /// <summary>
        /// 剩余次数
        /// </summary>
        [JsonProperty(PropertyName = "residue_times")]
        public string Residue_Times
        {
            get;
            set;
        }

        /// <summary>
        /// 限制最大次数
        /// </summary>
        [JsonProperty(PropertyName = "exceedmax")]
        public string ExceedMax
        {
            get;
            set;
        }

    }

    /// <summary>
    /// 页面链接类
    /// </summary>
    public class PageLinks
    {
        /// <summary>
        /// 当前页面
        /// </summary>
        [JsonProperty(PropertyName = "self")]
        public string SelfPage;

        /// <summary>
        /// 下一页
        /// </summary>
        [JsonProperty(PropertyName = "next")]
        public string NextPage;

        /// <summary>
        /// 最后一页
        /// </summary>
        [JsonProperty(PropertyName = "last")]
        public string LastPage;
    }

    /// <summary>
    /// Every field is a string. The upload key "inputKey" binds to FileName, so the property can be
    /// renamed but the key must stay.
    /// </summary>
    public class TeacherFilesInfo
    {
        /// <summary>
        /// 文档Id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// 用户Id
        /// </summary>
        [JsonProperty(PropertyName = "user_id")]
        public string UserId
        {
            get;
            set;
        }

        /// <summary>
        /// 视频标识（用来判断是不是视频）
        /// </summary>
        [JsonProperty(PropertyName = "persistentId")]
        public string PersistentId
        {
            get;
            set;
        }

        /// <summary>
        /// 附件所在的空间名
        /// </summary>
        [JsonProperty(PropertyName = "inputBucket")]
        public string InputBucket
        {
            get;
            set;
        }

        /// <summary>
        /// 上传时生成的文件名
        /// </summary>
        [JsonProperty(PropertyName = "inputKey")]
        public string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// 视频文件会有这个值
        /// </summary>
        [JsonProperty(PropertyName = "itemsKey")]
        public string ItemsKey
        {
            get;
            set;
        }

        /// <summary>
        /// 文档页数
        /// </summary>
        [JsonProperty(PropertyName = "page_num")]
        public string PageNumber
        {
            // The page count is text from "page_num"; parse it before using it as a number, and
            // expect null when the key is absent.
            get;
            set;
        }

        /// <summary>
        /// 文档描述
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// 上传时间
        /// </summary>
        [JsonProperty(PropertyName = "created_at")]
        public string CreatedTime
        {
            get;
            set;
        }

        /// <summary>
        /// 修改时间
        /// </summary>
        [JsonProperty(PropertyName = "updated_at")]
        public string UpdatedTime
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "source")]
        public string Source
        {
            get;
            set;
        }
    }
}

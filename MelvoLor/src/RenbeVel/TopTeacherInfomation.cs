/*
 * Json.NET shapes for teacher profiles, for the stage, grade and subject lookup tables, and for
 * micro-lesson records with their paged lists. TopTeacherDetailInfo nests stage/subject pairs
 * (TopTeacherStagesSubjectsInfo holding TopTeacherSubjectInfo) and a list of question items
 * (TopTeacherItemInfo, which reuses QuestionAttachInfo). Two near-identical stage/subject families
 * use different keys, "stages_id"/"subjects_id" versus "stage_id"/"subject_id", so use each only
 * with the payload whose keys it names. The lists in TopTeacherDetailInfo and TopTeacherItemInfo
 * have setters, unlike the get-only lists in the other classes, so those can be replaced or set to
 * null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelvoLor.RenbeVel
{
    /// <summary>
    /// Every scalar is a string, counts and ratings included; for example "follower":"120" must be
    /// parsed before comparing or adding.
    /// </summary>
    public class TopTeacherDetailInfo
    {
        [JsonProperty(PropertyName = "user_id")]
        public string UserId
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

        [JsonProperty(PropertyName = "status")]
        public string Status
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "nickname")]
        public string Nickname
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "avatar")]
        public string Avatar
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "regdate")]
        public string RegDate
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "profile")]
        public string Profile
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "gender")]
        public string Gender
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "characteristics")]
        public string Characteristics
        {
            get;
            set;
        }

        /// <summary>
        /// With a setter, a caller or a JSON null can replace the pre-created list, so readers
        /// should not assume Tags is non-null.
        /// </summary>
        [JsonProperty(PropertyName = "tags")]
        public List<string> Tags
        {
            get
            {
                return _tags;
            }
            set
            {
                _tags = value;
            }
        }

        [JsonProperty(PropertyName = "teaching_age")]
        public string TeachingAge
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

        [JsonProperty(PropertyName = "follower")]
        public string Follower
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "comment_num")]
        public string CommentNum
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "comment_sum_rating")]
        public string CommentSumRating
        {
            get;
            set;
        }

        /// <summary>
        /// The positive, moderate and negative counts are three separate strings; any total or
        /// ratio is up to the caller.
        /// </summary>
        [JsonProperty(PropertyName = "positive")]
        public string Positive
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "moderate")]
        public string ModeRate
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "negative")]
        public string Negative
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "question_num")]
        public string QuestionNum
        {
            get;
            set;
        }

        /// <summary>
        /// This binds only to the key "coureses_num" exactly as written.
        /// </summary>
        [JsonProperty(PropertyName = "coureses_num")]
        public string CoursesNum
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "commentRating")]
        public string CommentRating
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "commentCount")]
        public string CommentCount
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "teacherPopularity")]
        public string TeacherPopularity
        {
            get;
            set;
        }

        /// <summary>
        /// The elements are TopTeacherStagesSubjectsInfo, which reads "stage_id"/"stage_name";
        /// StagesSubjectsInfo would not bind here because it expects "stages_id"/"stages_name".
        /// </summary>
        [JsonProperty(PropertyName = "stage_subject")] 
        public List<TopTeacherStagesSubjectsInfo> StageSubject
        {
            get
            {
                return _stageSubject;
            }
            set
            {
                _stageSubject = value;
            }
        }

        /// <summary>
        /// The backing fields are scattered between the properties, but their initialisers still
        /// run before the constructor body, so each list starts empty.
        /// </summary>
        private List<string> _tags = new List<string>();

        [JsonProperty(PropertyName = "isFocus")]
        public string IsFocus
        {
            get;
            set;
        }

        private List<TopTeacherStagesSubjectsInfo> _stageSubject = new List<TopTeacherStagesSubjectsInfo>();

        /// <summary>
        /// Filled from the "item" key; like Tags and StageSubject, its setter allows the list to
        /// become null.
        /// </summary>
        [JsonProperty(PropertyName = "item")]
        public List<TopTeacherItemInfo> ItemInfos
        {
            get
            {
                return _itemInfos;
            }
            set
            {
                _itemInfos = value;
            }
        }

        [JsonProperty(PropertyName = "month_question_num")]
        public string MonthQuestionNum
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "micro_courses_num")]
        public string MicroCoursesNum
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "month_micro_courses_num")]
        public string MonthMicroCoursesNum
        {
            get;
            set;
        }

        private List<TopTeacherItemInfo> _itemInfos = new List<TopTeacherItemInfo>();
    }

    /// <summary>
    /// A reduced question record. "attach_info" reuses QuestionAttachInfo, so each attachment
    /// carries imgUrl, voice_url and voice_length.
    /// </summary>
    public class TopTeacherItemInfo
    {
        [JsonProperty(PropertyName = "question_id")]
        public string QuestionId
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

        [JsonProperty(PropertyName = "answer_add_time")]
        public string AnswerAddTime
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "attach_info")]
        public List<QuestionAttachInfo> AttachInfos
        {
            get
            {
                return _attachInfos;
            }
            // The setter lets the whole list be swapped or nulled, unlike the get-only AttachInfo
            // on QuestionInfo.
            set
            {
                _attachInfos = value;
            }
        }

        [JsonProperty(PropertyName = "stage_name")]
        public string StageName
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

        private List<QuestionAttachInfo> _attachInfos = new List<QuestionAttachInfo>();
    }

    /// <summary>
    /// StageId is an int, so "stages_id" must be a number or a numeric string; a null throws and a
    /// missing key leaves 0. The subjects use SubjectInfo with "subjects_id" keys.
    /// </summary>
    public class StagesSubjectsInfo
    {
        [JsonProperty(PropertyName = "stages_id")]
        public int StageId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "stages_name")]
        public string StageName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "subjects")]
        public List<SubjectInfo> Subjects
        {
            get
            {
                return _subjects;
            }
        }

        private List<SubjectInfo> _subjects = new List<SubjectInfo>();
    }

    /// <summary>
    /// Shared by StagesSubjectsInfo and GradesSubjectsInfo; SubjectId is a string, while the stage
    /// id beside it is an int.
    /// </summary>
    public class SubjectInfo
    {
        [JsonProperty(PropertyName = "subjects_id")]
        public string SubjectId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "subjects_name")]
        public string SubjectName
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Same structure as StagesSubjectsInfo but with singular keys, and its get-only Subjects list
    /// is always present.
    /// </summary>
    public class TopTeacherStagesSubjectsInfo
    {
        [JsonProperty(PropertyName = "stage_id")]
        public int StageId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "stage_name")]
        public string StageName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "subjects")]
        public List<TopTeacherSubjectInfo> Subjects
        {
            get
            {
                return _subjects;
            }
        }

        private List<TopTeacherSubjectInfo> _subjects = new List<TopTeacherSubjectInfo>();
    }

    /// <summary>
    /// The singular-key counterpart of SubjectInfo, read from "subject_id" and "subject_name".
    /// </summary>
    public class TopTeacherSubjectInfo
    {
        [JsonProperty(PropertyName = "subject_id")]
        public string SubjectId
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
    }

    /// <summary>
    /// Unlike the stage classes, GradesId stays a string, so no numeric conversion happens; it
    /// reuses SubjectInfo for its "subjects" list.
    /// </summary>
    public class GradesSubjectsInfo
    {
        [JsonProperty(PropertyName = "grades_id")]
        public string GradesId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "grades_name")]
        public string GradesName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "subjects")]
        public List<SubjectInfo> Subjects
        {
            get
            {
                return _subjects;
            }
        }

        private List<SubjectInfo> _subjects = new List<SubjectInfo>();
    }

    /// <summary>
    /// Every field is a string, including price, view and purchase counts and the video duration,
    /// so none of them is validated on read.
    /// </summary>
    public class MicroLessonsInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "name")]
        public string Name
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "user_id")]
        public string UserId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "realname")]
        public string Realname
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "stagename")]
        public string StageName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "coursename")]
        public string CourseName
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "video_url")]
        public string VideoUrl
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "video_small_image")]
        public string VideoSmallImage
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "video_middle_image")]
        public string VideoMiddleImage
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "video_big_image")]
        public string VideoBigImage
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "video_duration")]
        public string VideoDuration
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

        [JsonProperty(PropertyName = "viewnums")]
        public string ViewNumbers
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "price")]
        public string Price
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "buynums")]
        public string BuyNumbers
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
    /// The paging values are ints, so a null or non-numeric value throws. Each data element wraps
    /// the lesson inside a "feed" object next to its "feed_id".
    /// </summary>
    public class MyBoughtMicroLessonsListInfo
    {
        [JsonProperty(PropertyName = "page_count")]
        public int PageCount
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "page")]
        public int Page
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "page_size")]
        public int PageSize
        {
            get;
            set;
        }

        /// <summary>
        /// Get-only and created empty, so an absent "data" key gives an empty list.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public List<MyMicroLessonItemInfo> Data
        {
            get
            {
                return _data;
            }
        }
        private List<MyMicroLessonItemInfo> _data = new List<MyMicroLessonItemInfo>();
    }

    /// <summary>
    /// Same paging keys as the bought list, but "data" holds MicroLessonsInfo directly with no feed
    /// wrapper, so neither class can read the other's payload.
    /// </summary>
    public class MyPublishedMicroLessonsListInfo
    {
        [JsonProperty(PropertyName = "page_count")]
        public int PageCount
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "page")]
        public int Page
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "page_size")]
        public int PageSize
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "data")]
        public List<MicroLessonsInfo> Data
        {
            get
            {
                return _data;
            }
        }
        private List<MicroLessonsInfo> _data = new List<MicroLessonsInfo>();
    }

    /// <summary>
    /// FeedId is an int, so a null "feed_id" throws; Feed is null when the "feed" key is absent.
    /// </summary>
    public class MyMicroLessonItemInfo
    {
        [JsonProperty(PropertyName = "feed_id")]
        public int FeedId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "feed")]
        public MicroLessonsInfo Feed
        {
            get;
            set;
        }
    }
}

/*
 * Json.NET data types for the server's answers, with each property bound by JsonProperty to a
 * snake_case key of the JSON. ServerResponse is the outer object, and the other classes describe
 * payloads such as UserDetailInfo, the paged lesson lists or CloudLessonDetailInfo.
 * VIPLessonDetailInfo, StudentVIPLessonDetailInfo and VipLessonSettingDetailInfo inherit the
 * schedule members of CloudLessonDetailSchedule and add their own. Many numbers and times arrive
 * as strings and stay strings here while others are typed, so the same kind of value can be text
 * in one class and an int or DateTime in another.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelvoLor.RenbeVel
{
    /// <summary>
    /// The envelope of every server answer: Code 200 means success, and Data holds the payload,
    /// which callers turn back into text and parse into its own type.
    /// </summary>
    public class ServerResponse
    {
        [JsonProperty(PropertyName = "code")]
        public int Code { set; get; }
        [JsonProperty(PropertyName = "message")]
        public string Message { set; get; }
        /// <summary>
        /// Declared as object, so Json.NET fills it with a JObject, a JArray or a plain value,
        /// depending on the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public object Data { set; get; }
    }

    public class UserLoginReturnData
    {
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { set; get; }
    }

    /// <summary>
    /// GroupId is "1" for a student and "2" for a teacher; PasswordSafetyLevel runs "1" to "3".
    /// </summary>
    public class UserDetailInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "username")]
        public string Username { set; get; }
        [JsonProperty(PropertyName = "nickname")]
        public string Nickname { set; get; }
        /// <summary>
        /// Text, while WhiteBoardUserType holds the same groups as the ints 1 and 2, so comparing
        /// the two needs a conversion on one side.
        /// </summary>
        [JsonProperty(PropertyName = "group_id")]
        public string GroupId { set; get; }
        [JsonProperty(PropertyName = "avatar")]
        public string Avatar { set; get; }
        [JsonProperty(PropertyName = "rating")]
        public string Rating { set; get; }
        [JsonProperty(PropertyName = "password_safety_level")]
        public string PasswordSafetyLevel { set; get; }
    }

    public class UserCheckinInfo
    {
        [JsonProperty(PropertyName = "days")]
        public int Days { set; get; }
        [JsonProperty(PropertyName = "checked_today")]
        public bool CheckedToday { set; get; }
    }

    public class UserTaskInfo
    {
        [JsonProperty(PropertyName = "tasks")]
        public List<string> Tasks { set; get; }
    }

    public class UserTradeInfo
    {
        /// <summary>
        /// Balance is a whole number; Trades are plain strings, one list entry per string in the
        /// JSON array.
        /// </summary>
        [JsonProperty(PropertyName = "balance")]
        public int Balance { set; get; }
        [JsonProperty(PropertyName = "trades")]
        public List<string> Trades { set; get; }
    }

    public class FavoriteListInfo
    {
        [JsonProperty(PropertyName = "items")]
        public List<string> Items { set; get; }
    }

    public class CoinCardInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        /// <summary>
        /// Coin and Price are whole numbers, unlike CloudClassInfo.Price, which stays text.
        /// </summary>
        [JsonProperty(PropertyName = "coin")]
        public int Coin { set; get; }
        [JsonProperty(PropertyName = "price")]
        public int Price { set; get; }
    }

    public class CoinRateInfo
    {
        [JsonProperty(PropertyName = "rate")]
        public string Rate { set; get; }
    }

    /// <summary>
    /// Same id and name shape as SchoolInfo, but a separate type.
    /// </summary>
    public class CityInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "name")]
        public string Name { set; get; }
    }

    public class SchoolInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "name")]
        public string Name { set; get; }
    }

    /// <summary>
    /// A teacher's document. Source is "qiniu" or "ownserver"; TotalPageNumber is a number as text.
    /// </summary>
    public class TeacherFileDetails
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "items_key")]
        public string ItemsKey { set; get; }
        [JsonProperty(PropertyName = "source")]
        public string Source { set; get; }
        /// <summary>
        /// Text, so a page count has to be parsed before any arithmetic; a missing key leaves it
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "total_page_number")]
        public string TotalPageNumber { set; get; }
    }

    public class CloudClassInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "price")]
        public string Price { set; get; }
        /// <summary>
        /// Each gid pairs with the name beside it: StageGid with StageName, SubjectGid with
        /// SubjectName.
        /// </summary>
        [JsonProperty(PropertyName = "stage_gid")]
        public string StageGid { set; get; }
        [JsonProperty(PropertyName = "stage_name")]
        public string StageName { set; get; }
        [JsonProperty(PropertyName = "subject_gid")]
        public string SubjectGid { set; get; }
        [JsonProperty(PropertyName = "subject_name")]
        public string SubjectName { set; get; }
    }

    /// <summary>
    /// Score is "0" (一般), "1" (很好) or "2" (非常好).
    /// </summary>
    public class VIPLessonCommentInfo
    {
        [JsonProperty(PropertyName = "comment")]
        public string Comment { set; get; }
        [JsonProperty(PropertyName = "label")]
        public string Label { set; get; }
        /// <summary>
        /// Matches CommentState only through the text sent: (int)CommentState.Nice is 1 while Nice
        /// is sent as "2", so the enum's own values cannot stand in for the score.
        /// </summary>
        [JsonProperty(PropertyName = "score")]
        public string Score { set; get; }
        /// <summary>
        /// Parsed into a DateTime by Json.NET, whereas VIPLessonStudentInfo.JudgeAt keeps the same
        /// key as text.
        /// </summary>
        [JsonProperty(PropertyName = "judge_at")]
        public DateTime JudgeAt { set; get; }
    }

    public class VIPLessonStudentInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "username")]
        public string Username { set; get; }
        [JsonProperty(PropertyName = "avatar")]
        public string Avatar { set; get; }
        /// <summary>
        /// The per-student copy of a lesson comment: comment, judge_at, label and score use the
        /// same keys as VIPLessonCommentInfo.
        /// </summary>
        [JsonProperty(PropertyName = "comment")]
        public string Comment { set; get; }
        /// <summary>
        /// Text here, so parse it before comparing times.
        /// </summary>
        [JsonProperty(PropertyName = "judge_at")]
        public string JudgeAt { set; get; }
        [JsonProperty(PropertyName = "label")]
        public string Label { set; get; }
        [JsonProperty(PropertyName = "score")]
        public string Score { set; get; }
    }

    public class VIPLessonMessageDialogueInfo
    {
        /// <summary>
        /// user_id, username and avatar identify whose message it is.
        /// </summary>
        [JsonProperty(PropertyName = "user_id")]
        public string UserId { set; get; }
        [JsonProperty(PropertyName = "username")]
        public string UserName { set; get; }
        [JsonProperty(PropertyName = "avatar")]
        public string Avatar { set; get; }
        [JsonProperty(PropertyName = "content")]
        public string Content { set; get; }
        /// <summary>
        /// Kept as the server's text, not as a DateTime.
        /// </summary>
        [JsonProperty(PropertyName = "created_at")]
        public string CreatedAt { set; get; }
    }

    public class VipLessonAvailableTimeDetailInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        /// <summary>
        /// Date carries the day, while BeginTime and EndTime are times of day, so a JSON value
        /// "08:30:00" becomes a TimeSpan of 8 hours 30 minutes.
        /// </summary>
        [JsonProperty(PropertyName = "date")]
        public DateTime Date { set; get; }
        [JsonProperty(PropertyName = "begintime")]
        public TimeSpan BeginTime { set; get; }
        [JsonProperty(PropertyName = "endtime")]
        public TimeSpan EndTime { set; get; }
    }

    public class VIPLessonStartInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "classroom_id")]
        public string ClassroomId { set; get; }
        [JsonProperty(PropertyName = "classroom_record")]
        public string ClassroomRecord { set; get; }
    }

    /// <summary>
    /// VipLessonStudentBeatInfo, VipLessonStudentStartInfo and GetCloudLessonStudentInfo each hold
    /// only schedule_id and share one shape.
    /// </summary>
    public class VipLessonStudentBeatInfo
    {
        [JsonProperty(PropertyName = "schedule_id")]
        public string ScheduleId { set; get; }
    }

    public class VipLessonStudentStartInfo
    {
        [JsonProperty(PropertyName = "schedule_id")]
        public string ScheduleId { set; get; }
    }

    public class StudentNicknameInfo
    {
        [JsonProperty(PropertyName = "username")]
        public string Username { set; get; }
        [JsonProperty(PropertyName = "nickname")]
        public string Nickname { set; get; }
    }

    public class GetCloudLessonStudentInfo
    {
        [JsonProperty(PropertyName = "schedule_id")]
        public string ScheduleId { set; get; }
    }

    /// <summary>
    /// A lesson a teacher has published, as the lesson lists return it.
    /// </summary>
    public class VIPLessonDetailInfo : CloudLessonDetailSchedule
    {
        /// <summary>
        /// The name of the cloud course the lesson belongs to; "name" is the lesson's own.
        /// </summary>
        [JsonProperty(PropertyName = "course_name")]
        public string CourseName { set; get; }
        /// <summary>
        /// These keys are added to the schedule members inherited from CloudLessonDetailSchedule.
        /// </summary>
        [JsonProperty(PropertyName = "desc")]
        public string Desc { set; get; }
        [JsonProperty(PropertyName = "judged_num")]
        public int JudgedNum { set; get; }
        /// <summary>
        /// A count as an int, while StudentVIPLessonDetailInfo.TotalMessages keeps its count as
        /// text.
        /// </summary>
        [JsonProperty(PropertyName = "stu_msg_total")]
        public int StuMsgTotal { set; get; }
        /// <summary>
        /// One entry per student of the lesson, carrying that student's comment, label and score.
        /// </summary>
        [JsonProperty(PropertyName = "students")]
        public List<VIPLessonStudentInfo> Students { set; get; }
    }

    /// <summary>
    /// A lesson a student has booked: Id is the booking (the reserve id of its messages and its
    /// comment), ScheduleId the lesson; Score is "" until the student has rated the lesson;
    /// Students holds the one booking as the teacher sees it.
    /// </summary>
    public class StudentVIPLessonDetailInfo : CloudLessonDetailSchedule
    {
        [JsonProperty(PropertyName = "schedule_id")]
        public string ScheduleId { set; get; }
        [JsonProperty(PropertyName = "msg")]
        public string Msg { set; get; }
        /// <summary>
        /// Text, though it is a count; compare VIPLessonDetailInfo.StuMsgTotal.
        /// </summary>
        [JsonProperty(PropertyName = "total_messages")]
        public string TotalMessages { set; get; }
        [JsonProperty(PropertyName = "rating")]
        public string Rating { set; get; }
        [JsonProperty(PropertyName = "score")]
        public string Score { set; get; }
        [JsonProperty(PropertyName = "teacher_avatar")]
        public string TeacherAvatar { set; get; }
        [JsonProperty(PropertyName = "students")]
        public List<VIPLessonStudentInfo> Students { set; get; }
    }

    public class StudentVipLessonDetailPagedInfo
    {
        /// <summary>
        /// The page total comes alongside the list of this answer, which Json.NET reads from the
        /// key course.
        /// </summary>
        [JsonProperty(PropertyName = "total_page")]
        public int TotalPage { set; get; }
        [JsonProperty(PropertyName = "course")]
        public List<StudentVIPLessonDetailInfo> Course { set; get; }
    }

    /// <summary>
    /// One lesson setting (a time slot with its price) of a teacher's day.
    /// </summary>
    public class VipLessonSettingDetailInfo : CloudLessonDetailSchedule
    {
    }

    public class VipLessonSettingDetailPagedInfo
    {
        /// <summary>
        /// Same paging shape as StudentVipLessonDetailPagedInfo, with lesson settings as entries.
        /// </summary>
        [JsonProperty(PropertyName = "total_page")]
        public int TotalPage { set; get; }
        [JsonProperty(PropertyName = "course")]
        public List<VipLessonSettingDetailInfo> Course { set; get; }
    }

    public class CloudLessonDetailInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "name")]
        public string Name { set; get; }
        /// <summary>
        /// Each schedule is read as a VIPLessonDetailInfo, whose course_name field sits beside the
        /// course Name given here.
        /// </summary>
        [JsonProperty(PropertyName = "schedules")]
        public List<VIPLessonDetailInfo> Schedules { set; get; }
    }
}

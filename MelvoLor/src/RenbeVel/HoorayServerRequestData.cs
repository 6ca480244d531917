/*
 * Declares plain data classes whose only behaviour is their JSON mapping through Newtonsoft.Json.
 * A caller fills an instance and the serializer writes it out, or the serializer fills one from
 * JSON. Each JsonProperty attribute fixes the key on the wire, so renaming a C# property leaves
 * the payload unchanged, but editing a PropertyName changes it. No class calls another or shares
 * state. Under Newtonsoft's default settings an unset string is written as null and an unset int
 * as 0, so every key still appears. Most values are strings even where they hold numbers, flags or
 * dates, so callers format and parse them themselves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace MelvoLor.RenbeVel
{
    /// <summary>
    /// One lesson schedule entry: ids and names as strings, plus typed members that the serializer
    /// converts. Date is a DateTime, BeginTime and EndTime are TimeSpans, and Price, Limit, Num and
    /// Time are ints. A JSON value that cannot be converted to its member's type makes
    /// deserialization of the whole object fail, not just that field.
    /// </summary>
    public class CloudLessonDetailSchedule
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "course_id")]
        public string CourseId { set; get; }
        [JsonProperty(PropertyName = "stage_gid")]
        public string StageGid { set; get; }
        [JsonProperty(PropertyName = "stage_name")]
        public string StageName { set; get; }
        [JsonProperty(PropertyName = "subject_gid")]
        public string SubjectGid { set; get; }
        [JsonProperty(PropertyName = "subject_name")]
        public string SubjectName { set; get; }
        [JsonProperty(PropertyName = "code")]
        public string Code { set; get; }
        [JsonProperty(PropertyName = "name")]
        public string Name { set; get; }
        [JsonProperty(PropertyName = "teacher_id")]
        public string TeacherId { set; get; }
        [JsonProperty(PropertyName = "username")]
        public string Username { set; get; }
        /// <summary>
        /// A date-only value deserializes to midnight of that day, and the clock times are kept
        /// apart in BeginTime and EndTime.
        /// </summary>
        [JsonProperty(PropertyName = "date")]
        public DateTime Date { set; get; }
        /// <summary>
        /// Newtonsoft reads a string such as "09:30:00" into a TimeSpan of 9 hours 30 minutes.
        /// Adding it to Date (Date + BeginTime) gives a single DateTime.
        /// </summary>
        [JsonProperty(PropertyName = "begintime")]
        public TimeSpan BeginTime { set; get; }
        [JsonProperty(PropertyName = "endtime")]
        public TimeSpan EndTime { set; get; }
        [JsonProperty(PropertyName = "price")]
        public int Price { set; get; }
        /// <summary>
        /// The backing field starts at 1, so if the JSON has no limit key the value stays 1 rather
        /// than 0. DefaultValue(1) has an effect only when the serializer uses a
        /// DefaultValueHandling other than the default Include. With Ignore, limit is left out of
        /// the output whenever it equals 1. With Populate, a missing key is set to 1.
        /// </summary>
        [DefaultValue(1)]
        [JsonProperty(PropertyName = "limit")]
        public int Limit { set { _limit = value; } get { return _limit; } }
        private int _limit = 1;
        [JsonProperty(PropertyName = "num")]
        public int Num { set; get; }
        [JsonProperty(PropertyName = "classroom_id")]
        public string ClassroomId { set; get; }
        [JsonProperty(PropertyName = "classroom_record")]
        public string ClassroomRecord { set; get; }
        [JsonProperty(PropertyName = "chatroom_id")]
        public string ChatRoomId { set; get; }
        /// <summary>
        /// The plural key maps to one string, so any list inside it is split by the caller, not by
        /// the serializer.
        /// </summary>
        [JsonProperty(PropertyName = "chatroom_ids")]
        public string OtherChatRoomIds { set; get; }
        [JsonProperty(PropertyName = "expire")]
        public string Expire { set; get; }
        /// <summary>
        /// These state flags are strings, not bools, so callers compare the stored text instead of
        /// testing a boolean.
        /// </summary>
        [JsonProperty(PropertyName = "is_up")]
        public string IsUp { set; get; }
        [JsonProperty(PropertyName = "is_down")]
        public string IsDown { set; get; }
        [JsonProperty(PropertyName = "is_coming")]
        public string IsComing { set; get; }
        [JsonProperty(PropertyName = "is_over")]
        public string IsOver { set; get; }
        [JsonProperty(PropertyName = "can_join")]
        public string CanJoin { set; get; }
        [JsonProperty(PropertyName = "now")]
        public DateTime Now { set; get; }
        /// <summary>
        /// Time is an int while the neighbouring duration is a string, so the two are read
        /// differently and cannot be swapped without changing the type.
        /// </summary>
        [JsonProperty(PropertyName = "time")]
        public int Time { set; get; }
        [JsonProperty(PropertyName = "duration")]
        public string Duration { set; get; }
        [JsonProperty(PropertyName = "sn")]
        public string Sn { set; get; }

    }




    /// <summary>
    /// Every member is a string, including VersionNumber and Enforce, so ordering versions or
    /// testing whether an update is enforced means parsing or comparing text. Filemd5 holds an MD5
    /// digest as text. Comparing it to a locally computed hash needs the same letter case and
    /// formatting.
    /// </summary>
    public class VersionInfo
    {
        [JsonProperty(PropertyName = "version_name")]
        public string VersionName { set; get; }
        [JsonProperty(PropertyName = "version_number")]
        public string VersionNumber { set; get; }
        [JsonProperty(PropertyName = "version_url")]
        public string VersionUrl { set; get; }
        [JsonProperty(PropertyName = "filemd5")]
        public string Filemd5 { set; get; }
        [JsonProperty(PropertyName = "vid")]
        public string Vid { set; get; }
        [JsonProperty(PropertyName = "enforce")]
        public string Enforce { set; get; }
        [JsonProperty(PropertyName = "explain")]
        public string Explain { set; get; }
    }

    /// <summary>
    /// Apart from the last two, the keys match the parameter names of the OAuth 2.0 resource-owner
    /// password token request: grant_type, username, password, client_id, client_secret and scope.
    /// allow_teacher and allow_student are sent alongside them as strings.
    /// </summary>
    public class UserLoginRequestInfo
    {
        [JsonProperty(PropertyName = "grant_type")]
        public string GrantType { set; get; }
        [JsonProperty(PropertyName = "username")]
        public string Username { set; get; }
        [JsonProperty(PropertyName = "password")]
        public string Password { set; get; }
        [JsonProperty(PropertyName = "client_id")]
        public string ClientId { set; get; }
        [JsonProperty(PropertyName = "client_secret")]
        public string ClientSecret { set; get; }
        [JsonProperty(PropertyName = "scope")]
        public string Scope { set; get; }
        /// <summary>
        /// The C# name differs from the wire key allow_teacher; AllowStudentToLogin below likewise
        /// maps to allow_student.
        /// </summary>
        [JsonProperty(PropertyName = "allow_teacher")]
        public string AllowTeacherToLogin { set; get; }
        [JsonProperty(PropertyName = "allow_student")]
        public string AllowStudentToLogin { set; get; }
    }

    public class TelephoneInfo
    {
        [JsonProperty(PropertyName = "telephone")]
        public string Telephone { set; get; }
    }

    /// <summary>
    /// Carries only telephone and username. The follow-up CheckFindPasswordBackInfo adds the code,
    /// the user id and the new password.
    /// </summary>
    public class FindPasswordBackInfo
    {
        [JsonProperty(PropertyName = "telephone")]
        public string Telephone { set; get; }
        [JsonProperty(PropertyName = "username")]
        public string Username { set; get; }
    }

    /// <summary>
    /// Sends the verification code under ver_code, and the new password with its safety level under
    /// pwsafety. pwsafety is the same key that ChangePasswordInfo and RegisterInfo use, always as a
    /// string.
    /// </summary>
    public class CheckFindPasswordBackInfo
    {
        [JsonProperty(PropertyName = "telephone")]
        public string Telephone { set; get; }
        [JsonProperty(PropertyName = "ver_code")]
        public string VerificationCode { set; get; }
        [JsonProperty(PropertyName = "user_id")]
        public string UserId { set; get; }
        [JsonProperty(PropertyName = "password")]
        public string Password { set; get; }
        [JsonProperty(PropertyName = "pwsafety")]
        public string PasswordSafetyLevel { set; get; }
    }

    /// <summary>
    /// Uses the key ver_code for the code. CheckTelephoneVerificationCodeInfo below uses the key
    /// "VerificationCode" for the same property name, so the two types produce different JSON.
    /// </summary>
    public class CheckTelephoneVerificationCodeWhenRegisterInfo
    {
        [JsonProperty(PropertyName = "telephone")]
        public string Telephone { set; get; }
        [JsonProperty(PropertyName = "ver_code")]
        public string VerificationCode { set; get; }
    }
    /// <summary>
    /// The code's key is the PascalCase "VerificationCode", not ver_code.
    /// </summary>
    public class CheckTelephoneVerificationCodeInfo
    {
        [JsonProperty(PropertyName = "telephone")]
        public string Telephone { set; get; }
        [JsonProperty(PropertyName = "VerificationCode")]
        public string VerificationCode { set; get; }
    }

    public class EmailInfo
    {
        [JsonProperty(PropertyName = "email")]
        public string Email { set; get; }
    }
    /// <summary>
    /// Serializes to exactly the same two keys as CheckTelephoneVerificationCodeInfo, telephone and
    /// "VerificationCode", so both produce identical JSON for the same values.
    /// </summary>
    public class CheckEmailVerificationCodeInfo
    {
        [JsonProperty(PropertyName = "telephone")]
        public string Telephone { set; get; }
        [JsonProperty(PropertyName = "VerificationCode")]
        public string VerificationCode { set; get; }
    }

    /// <summary>
    /// The password goes under newpassword, not the password key that RegisterInfo and the login
    /// request use.
    /// </summary>
    public class ChangePasswordInfo
    {
        [JsonProperty(PropertyName = "newpassword")]
        public string NewPassword { set; get; }
        [JsonProperty(PropertyName = "pwsafety")]
        public string PasswordSafetyLevel { set; get; }
    }
    public class UsernameInfo
    {
        [JsonProperty(PropertyName = "username")]
        public string Username { set; get; }
    }
    /// <summary>
    /// The C# name NewNickname maps to the plain key nickname.
    /// </summary>
    public class SetUserNicknameInfo
    {
        [JsonProperty(PropertyName = "nickname")]
        public string NewNickname { set; get; }
    }

    public class RegisterInfo
    {
        [JsonProperty(PropertyName = "username")]
        public string Username { set; get; }
        [JsonProperty(PropertyName = "password")]
        public string Password { set; get; }
        [JsonProperty(PropertyName = "pwsafety")]
        public string PasswordSafetyLevel { set; get; }
        [JsonProperty(PropertyName = "telephone")]
        public string Telephone { set; get; }
    }

    public class SetUserProfileInfo
    {
        [JsonProperty(PropertyName = "profile")]
        public string Profile { set; get; }
    }
    public class SetUserCharacteristicsInfo
    {
        [JsonProperty(PropertyName = "characteristics")]
        public string Characteristics { set; get; }
    }
    /// <summary>
    /// Grade is an int, so it goes out as a JSON number, and a fresh instance sends 0.
    /// </summary>
    public class SetUserGradeInfo
    {
        [JsonProperty(PropertyName = "grade")]
        public int Grade { set; get; }
    }
    public class SetUserAvatarInfo
    {
        [JsonProperty(PropertyName = "avatar")]
        public string Avatar { set; get; }
    }

    /// <summary>
    /// A fresh instance sends parent_id 0, because int members cannot be left out the way a null
    /// string is left empty.
    /// </summary>
    public class GetAreaListsInfo
    {
        [JsonProperty(PropertyName = "parent_id")]
        public int ParentId { set; get; }
    }

    public class SetUserAreaInfo
    {
        [JsonProperty(PropertyName = "area_id")]
        public int AreaId { set; get; }
    }

    /// <summary>
    /// Three int filters and a text key. Under default settings an unset int goes out as 0 and an
    /// unset Key as null, rather than being omitted.
    /// </summary>
    public class SearchSchoolInfo
    {
        [JsonProperty(PropertyName = "area_id")]
        public int AreaId { set; get; }
        [JsonProperty(PropertyName = "grade")]
        public int Grade { set; get; }
        [JsonProperty(PropertyName = "level")]
        public int Level { set; get; }
        [JsonProperty(PropertyName = "key")]
        public string Key { set; get; }
    }

    public class SetUserSchoolInfo
    {
        [JsonProperty(PropertyName = "school_id")]
        public int SchoolId { set; get; }
    }

    /// <summary>
    /// resource_id is numeric and resource_type is text.
    /// </summary>
    public class AddFavoriteInfo
    {
        [JsonProperty(PropertyName = "resource_id")]
        public int ResourceId { set; get; }
        [JsonProperty(PropertyName = "resource_type")]
        public string ResourceType { set; get; }
    }

    /// <summary>
    /// Carries favorite_id and also the same resource_id and resource_type keys as AddFavoriteInfo.
    /// Any int left unset is sent as 0.
    /// </summary>
    public class CancelFavoriteInfo
    {
        [JsonProperty(PropertyName = "favorite_id")]
        public int FavoriteId { set; get; }
        [JsonProperty(PropertyName = "resource_type")]
        public string ResourceType { set; get; }
        [JsonProperty(PropertyName = "resource_id")]
        public int ResourceId { set; get; }
    }
    public class GetFavoriteListInfo
    {
        [JsonProperty(PropertyName = "resource_type")]
        public string ResourceType { set; get; }
    }

    public class DoTaskInfo
    {
        [JsonProperty(PropertyName = "type")]
        public string Type { set; get; }
    }

    /// <summary>
    /// Filters by the keys subject and stage. GetVerifyQuestionListRequestionInfo uses subject_id
    /// and stage_id instead, so the two types are not interchangeable.
    /// </summary>
    public class GetQuestionListRequestionInfo
    {
        [JsonProperty(PropertyName = "subject")]
        public string Subject { set; get; }
        [JsonProperty(PropertyName = "stage")]
        public string Stage { set; get; }
        [JsonProperty(PropertyName = "order_type")]
        public string OrderType { set; get; }
    }

    public class GetVerifyQuestionListRequestionInfo
    {
        [JsonProperty(PropertyName = "subject_id")]
        public string SubjectId { set; get; }
        [JsonProperty(PropertyName = "stage_id")]
        public string StageId { set; get; }
    }

    /// <summary>
    /// There is no parameterless constructor, so each instance starts from a MyQuestionStatus. The
    /// constructor stores the enum's underlying integer, which is written as the JSON number
    /// type_id. The public setter still lets a caller overwrite TypeId afterwards.
    /// </summary>
    public class GetMyAskAnswerInfo
    {
        public GetMyAskAnswerInfo(MyQuestionStatus myAskAnswerStatus)
        {
            TypeId = (int)myAskAnswerStatus;
        }
        [JsonProperty(PropertyName = "type_id")]
        public int TypeId { set; get; }
    }

    /// <summary>
    /// Every member is a string, even reward, the ids, sizes and lengths. The caller converts
    /// numbers to text, and they go out quoted. Image and voice are passed as URLs plus size and
    /// length, and whatever is left unset is sent as null.
    /// </summary>
    public class PostQuestionRequestion
    {
        [JsonProperty(PropertyName = "answer_username")]
        public string AnswerUsername { set; get; }
        [JsonProperty(PropertyName = "subject_name")]
        public string SubjectName { set; get; }
        [JsonProperty(PropertyName = "question_title")]
        public string QuestionTitle { set; get; }
        [JsonProperty(PropertyName = "reward")]
        public string Reward { set; get; }
        [JsonProperty(PropertyName = "grade_id")]
        public string GradeId { set; get; }
        [JsonProperty(PropertyName = "subject_id")]
        public string SubjectId { set; get; }
        [JsonProperty(PropertyName = "img_size")]
        public string ImageSize { set; get; }
        [JsonProperty(PropertyName = "voice_url")]
        public string VoiceUrl { set; get; }
        [JsonProperty(PropertyName = "voice_size")]
        public string VoiceSize { set; get; }
        [JsonProperty(PropertyName = "question_type_name")]
        public string QuestionTypeName { set; get; }
        [JsonProperty(PropertyName = "grade_name")]
        public string GradeName { set; get; }
        [JsonProperty(PropertyName = "answer_uid")]
        public string AnswerUid { set; get; }
        [JsonProperty(PropertyName = "question_type_id")]
        public string QuestionTypeId { set; get; }
        [JsonProperty(PropertyName = "img_url")]
        public string ImageUrl { set; get; }
        [JsonProperty(PropertyName = "voice_length")]
        public string VoiceLength { set; get; }

    }
    /// <summary>
    /// Same shape as the question request for image and voice, plus video_url, video_size and
    /// video_length and a post_type string. All of them are text.
    /// </summary>
    public class PostAnswerRequestion
    {
        [JsonProperty(PropertyName = "question_id")]
        public string QuestionId { set; get; }
        [JsonProperty(PropertyName = "question_answer")]
        public string QuestionAnswer { set; get; }
        [JsonProperty(PropertyName = "img_url")]
        public string ImageUrl { set; get; }
        [JsonProperty(PropertyName = "img_size")]
        public string ImageSize { set; get; }
        [JsonProperty(PropertyName = "voice_url")]
        public string VoiceUrl { set; get; }
        [JsonProperty(PropertyName = "voice_size")]
        public string VoiceSize { set; get; }
        [JsonProperty(PropertyName = "voice_length")]
        public string VoiceLength { set; get; }
        [JsonProperty(PropertyName = "video_url")]
        public string VideoUrl { set; get; }
        [JsonProperty(PropertyName = "video_size")]
        public string VideoSize { set; get; }
        [JsonProperty(PropertyName = "video_length")]
        public string VideoLength { set; get; }
        [JsonProperty(PropertyName = "post_type")]
        public string PostType { set; get; }
    }

    public class AnswerTheQuestionRequestion
    {
        [JsonProperty(PropertyName = "order_id")]
        public string OrderId { set; get; }
        [JsonProperty(PropertyName = "question_id")]
        public string QuestionId { set; get; }
    }

    /// <summary>
    /// question_id is an int here, so it is written as a JSON number. PostAnswerRequestion and
    /// AnswerTheQuestionRequestion send the same key as a string.
    /// </summary>
    public class AnswerDeleteRequestion
    {
        [JsonProperty(PropertyName = "question_id")]
        public int QuestionId { set; get; }
    }

    /// <summary>
    /// classroom_id is an int here, while CloudLessonDetailSchedule holds the same key as a string.
    /// </summary>
    public class UpdateClassroomIdRequestion
    {
        [JsonProperty(PropertyName = "classroom_id")]
        public int ClassroomId { set; get; }
    }

    /// <summary>
    /// Carries no page number. The request is described by page_size, feed_id and slip_direction,
    /// all as strings. GetStudentReservedVIPLessonRequestInfo, by contrast, sends an integer page.
    /// </summary>
    public class GetMyBoughtMicroLessonListRequestionInfo
    {
        [JsonProperty(PropertyName = "type")]
        public string Type { set; get; }
        [JsonProperty(PropertyName = "page_size")]
        public string PageSize { set; get; }
        [JsonProperty(PropertyName = "feed_id")]
        public string FeedId { set; get; }
        [JsonProperty(PropertyName = "slip_direction")]
        public string SlipDirection { set; get; }
    }

    public class GetMyPublishedMicroLessonListRequestionInfo
    {
        [JsonProperty(PropertyName = "page_size")]
        public string PageSize { set; get; }
    }

    /// <summary>
    /// The keys gradename and coursename have no underscore, unlike the stage_name and subject_name
    /// keys elsewhere. price is a string here, but an int in SetVIPLessonRequestInfo and
    /// SaveClassSettingRequestInfo.
    /// </summary>
    public class MicroLessonUpLoadInfo
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { set; get; }
        [JsonProperty(PropertyName = "gradename")]
        public string GradeName { set; get; }
        [JsonProperty(PropertyName = "coursename")]
        public string CourseName { set; get; }
        [JsonProperty(PropertyName = "video_url")]
        public string VideoUrl { set; get; }
        [JsonProperty(PropertyName = "content")]
        public string Content { set; get; }
        [JsonProperty(PropertyName = "price")]
        public string Price { set; get; }
        [JsonProperty(PropertyName = "publish")]
        public string Publish { set; get; }
    }

    public class MicroLessonDeleteRequestion
    {
        /// <summary>
        /// A public field with no JsonProperty, so Newtonsoft writes it under its own name, id, as
        /// a JSON array of numbers. It starts as an empty list, so an instance with nothing added
        /// sends "id":[] rather than null.
        /// </summary>
        public List<int> id = new List<int>();
    }

    public class UpdateMicroLessonViewNumber
    {
        [JsonProperty(PropertyName = "micro_id")]
        public string MicroId { set; get; }
    }

    /// <summary>
    /// The publish state is text under the key publish, the same key MicroLessonUpLoadInfo uses.
    /// </summary>
    public class ChangeMicroLessonPublishStateRequestion
    {
        [JsonProperty(PropertyName = "micro_id")]
        public string MicroId { set; get; }
        [JsonProperty(PropertyName = "publish")]
        public string PublishState { set; get; }
    }

    public class SubjectLevelRequestInfo
    {
        [JsonProperty(PropertyName = "subject")]
        public string Subject { set; get; }
    }

    /// <summary>
    /// Every filter is a string, including date, status and the with_student and with_course
    /// switches. Any filter left unset is sent as null, not dropped.
    /// </summary>
    public class GetTeacherVIPLessonsRequestInfo
    {
        [JsonProperty(PropertyName = "teacher_id")]
        public string TeacherId { set; get; }
        [JsonProperty(PropertyName = "date")]
        public string Date { set; get; }
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "with_student")]
        public string WithStudent { set; get; }
        [JsonProperty(PropertyName = "stage_gid")]
        public string StageGid { set; get; }
        [JsonProperty(PropertyName = "subject_gid")]
        public string SubjectGid { set; get; }
        [JsonProperty(PropertyName = "with_course")]
        public string WithCourse { set; get; }
        [JsonProperty(PropertyName = "status")]
        public string Status { set; get; }
    }

    /// <summary>
    /// Date, begin time and end time are strings here, so the caller formats them.
    /// CloudLessonDetailSchedule reads the same keys into a DateTime and TimeSpans. Limit starts at
    /// 1 through its backing field, with the same DefaultValue behaviour as in
    /// CloudLessonDetailSchedule.
    /// </summary>
    public class SetVIPLessonRequestInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "course_id")]
        public string CourseId { set; get; }
        [JsonProperty(PropertyName = "name")]
        public string Name { set; get; }
        [JsonProperty(PropertyName = "date")]
        public string Date { set; get; }
        [JsonProperty(PropertyName = "begintime")]
        public string BeginTime { set; get; }
        [JsonProperty(PropertyName = "endtime")]
        public string EndTime { set; get; }
        [JsonProperty(PropertyName = "price")]
        public int Price { set; get; }
        [DefaultValue(1)]
        [JsonProperty(PropertyName = "limit")]
        public int Limit { set { _limit = value; } get { return _limit; } }
        private int _limit =1;
    }

    /// <summary>
    /// Identifies the lesson by both id and course_id.
    /// </summary>
    public class DeleteVIPLessonRequestInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "course_id")]
        public string CourseId { set; get; }
        
    }

    /// <summary>
    /// Price is an int and goes out as a JSON number. desc carries the description text.
    /// </summary>
    public class SaveClassSettingRequestInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "stage_gid")]
        public string StageGid { set; get; }
        [JsonProperty(PropertyName = "stage_name")]
        public string StageName { set; get; }
        [JsonProperty(PropertyName = "subject_gid")]
        public string SubjectGid { set; get; }
        [JsonProperty(PropertyName = "subject_name")]
        public string SubjectName { set; get; }
        [JsonProperty(PropertyName = "name")]
        public string Name { set; get; }
        [JsonProperty(PropertyName = "price")]
        public int Price { set; get; }
        [JsonProperty(PropertyName = "desc")]
        public string Desc { set; get; }
    }

    /// <summary>
    /// Date and times are caller-formatted strings under the same keys as SetVIPLessonRequestInfo.
    /// </summary>
    public class SetVipLessonAvailableTimeRequestInfo
    {
        [JsonProperty(PropertyName = "date")]
        public string Date { set; get; }
        [JsonProperty(PropertyName = "begintime")]
        public string BeginTime { set; get; }
        [JsonProperty(PropertyName = "endtime")]
        public string EndTime { set; get; }
    }

    public class DeleteVipLessonAvailableTimeRequestInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
    }

    /// <summary>
    /// Both the teacher id and the date are sent as strings.
    /// </summary>
    public class GetVipLessonAvailableTimeRequestInfo
    {
        [JsonProperty(PropertyName = "teacher_id")]
        public string TeacherId { set; get; }
        [JsonProperty(PropertyName = "date")]
        public string Date { set; get; }
    }
    
    public class GetVIPLessonMessagesRequestInfo
    {
        /// <summary>
        /// The property name ReserverId maps to the key reserve_id; SetVipLessonMessageRequestInfo
        /// uses the same mapping.
        /// </summary>
        [JsonProperty(PropertyName = "reserve_id")]
        public string ReserverId { set; get; }
        [JsonProperty(PropertyName = "schedule_id")]
        public string ScheduleId { set; get; }
        [JsonProperty(PropertyName = "order")]
        public string Order { set; get; }
    }

    public class GetVIPLessonCommentRequestInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
    }

    /// <summary>
    /// page is an int, so a fresh instance requests page 0.
    /// </summary>
    public class GetStudentReservedVIPLessonRequestInfo
    {
        [JsonProperty(PropertyName = "status")]
        public string Status { set; get; }
        [JsonProperty(PropertyName = "page")]
        public int Page { set; get; }
    }

    public class SetVipLessonMessageRequestInfo
    {
        [JsonProperty(PropertyName = "reserve_id")]
        public string ReserverId { set; get; }
        [JsonProperty(PropertyName = "content")]
        public string Content { set; get; }
    }

    /// <summary>
    /// score is a string, so any numeric rating is formatted by the caller.
    /// </summary>
    public class SetVipLessonCommentRequestInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { set; get; }
        [JsonProperty(PropertyName = "score")]
        public string Score { set; get; }
        [JsonProperty(PropertyName = "comment")]
        public string Comment { set; get; }
    }

    /// <summary>
    /// Sends a single user_id string.
    /// </summary>
    public class GetTopTeacherDetailRequestInfo
    {
        [JsonProperty(PropertyName = "user_id")]
        public string UserId { set; get; }
    }
}

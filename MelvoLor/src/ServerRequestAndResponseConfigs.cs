/*
 * Server addresses and request constants, all derived from one root address. ServerRoot loads the
 * "ServerRoot" appSettings value on its first read unless it has already been assigned, and its
 * setter makes sure the root ends with a slash. Every URL property is expression-bodied and
 * concatenates a path onto ServerRoot on each read, so assigning a new root changes all of them at
 * once, including the storage file addresses. Setting backs the other configurable values too, and
 * those are read from the config on every access. MicroLessonConfigs only holds constant picture
 * sizes.
 */
using System.Configuration;

namespace MelvoLor
{
    /// <summary>
    /// Every server address the program calls. All of them are built from one server root, the
    /// setting "ServerRoot" of the program's config file (default: the server stand-in on this
    /// machine); the XMPP server and the log server's header values are settings too.
    /// </summary>
    public static class ServerRequestAndResponseConfigs
    {
        /// <summary>
        /// Null until ServerRoot is first read or assigned; after that it holds the root with its
        /// closing slash.
        /// </summary>
        private static string _serverRoot;

        /// <summary>
        /// Ends with a slash, e.g. "http://127.0.0.1:5080/".
        /// </summary>
        public static string ServerRoot
        {
            get
            {
                // The config is read once and the value is kept, so a config change while the
                // program runs has no effect; the assignment goes through the setter, so the
                // config value is normalized too.
                if (_serverRoot == null)
                {
                    ServerRoot = Setting("ServerRoot", "http://127.0.0.1:5080/");
                }
                return _serverRoot;
            }
            // A root "srv" is stored as "srv/" and "srv/" is kept as it is, so "srv/" + "version"
            // yields "srv/version" with one slash between them.
            set { _serverRoot = value.EndsWith("/") ? value : value + "/"; }
        }

        /// <summary>
        /// A value of the program's config file (appSettings), or the default when it is not set.
        /// </summary>
        public static string Setting(string key, string defaultValue)
        {
            // AppSettings returns null for a key the config file lacks.
            string value = ConfigurationManager.AppSettings[key];
            // Null and empty both fall back to defaultValue; any other text, even whitespace, is
            // returned as it is.
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        /// <summary>
        /// Verb strings for the HTTP requests.
        /// </summary>
        public const string HttpGetMethodName = "GET";
        public const string HttpPostMethodName = "POST";
        public const string HttpDeleteMethodName = "DELETE";
        /// <summary>
        /// Sent as the request body's content type (JSON in UTF-8), while the Accept value asks for
        /// JSON back.
        /// </summary>
        public const string RequestContentTypeString = "application/json; charset=utf-8";
        public const string RequestAcceptString = "application/json";
        public const string LogServerReqContentTypeString = "application/json; charset=utf-8";
        /// <summary>
        /// Header names for the log server's credentials; their values come from the two properties
        /// below.
        /// </summary>
        public const string LogServerReqHeaderUsrnme = "X-Log-Username";
        public const string LogServerReqHeaderPaswrd = "X-Log-Password";
        /// <summary>
        /// Expression-bodied, so the config is consulted on each read rather than once, as
        /// ServerRoot does.
        /// </summary>
        public static string LogServerReqHeaderUsrnmeValue => Setting("LogServerUsername", "client");
        public static string LogServerReqHeaderPaswrdValue => Setting("LogServerPassword", "");

        /// <summary>
        /// Appended to a URL before the access token.
        /// </summary>
        public const string AccessTokenString = "?access-token=";

        /// <summary>
        /// How many students one cloud lesson takes.
        /// </summary>
        public const int LimitNumberCloudLesson = 1;

        /// <summary>
        /// Read from the config on each access, falling back to the local machine.
        /// </summary>
        public static string XmppServerIp => Setting("XmppServerIp", "127.0.0.1");
        /// <summary>
        /// int.Parse of the setting on each read: "5222" gives 5222, while a non-numeric value
        /// throws a FormatException every time the port is read.
        /// </summary>
        public static int XmppServerPort => int.Parse(Setting("XmppServerPort", "5222"));

        /// <summary>
        /// Recomputed on every read: with a root of "srv/" this gives "srv/version", and once a new
        /// root is assigned it follows that one.
        /// </summary>
        public static string PrefixVersionDetectionURL => ServerRoot + "version";
        public static string UserLoginURL => ServerRoot + "oauth/login";
        public static string PrefixLogoutURL => ServerRoot + "oauth/logout";
        public static string PrefixRegisterTeacherURL => ServerRoot + "register/teacher";
        public static string PrefixRegisterStudentURL => ServerRoot + "register/student";
        public static string PrefixFindPasswordBackURL => ServerRoot + "password/find";
        public static string PrefixChangePasswordURL => ServerRoot + "password/change";
        public static string PrefixUserInfoURL => ServerRoot + "user/info";
        public static string PrefixUserNicknameURL => ServerRoot + "user/nickname";
        public static string PrefixUserProfileURL => ServerRoot + "user/profile";
        public static string PrefixTeacherFeatureURL => ServerRoot + "user/feature";
        public static string PrefixUserGradeURL => ServerRoot + "user/grade";
        public static string PrefixUserAvatarURL => ServerRoot + "user/avatar";
        public static string PrefixSetUserAreaURL => ServerRoot + "user/area";
        public static string PrefixSetUserSchoolURL => ServerRoot + "user/school";
        public static string PrefixApplyForAuthenticationURL => ServerRoot + "user/authentication";
        public static string UserCheckinURL => ServerRoot + "user/checkin";
        public static string GetUserCheckinInfoURL => ServerRoot + "user/checkin/info";
        public static string GetUserTaskInfoURL => ServerRoot + "user/tasks";
        public static string PrefixDoTaskURL => ServerRoot + "user/tasks/do";
        public static string PrefixGetUserCoinCardInfoURL => ServerRoot + "coin/cards";
        public static string PrefixGetUserCoinRateInfoURL => ServerRoot + "coin/rate";
        public static string PrefixGetUserTradeInfoURL => ServerRoot + "coin/trades";
        /// <summary>
        /// Sending and checking the SMS code, checking the number and binding it share the
        /// telephone path.
        /// </summary>
        public static string PrefixSendTelephoneVerificationCodeURL => ServerRoot + "telephone/sms";
        public static string PrefixCheckTelephoneVerificationCodeURL => ServerRoot + "telephone/sms/check";
        public static string PrefixCheckTelephoneURL => ServerRoot + "telephone/check";
        public static string PrefixBindTelephoneURL => ServerRoot + "telephone/bind";
        public static string PrefixCheckEmailURL => ServerRoot + "email/check";
        public static string PrefixSendEmailVerificationCodeURL => ServerRoot + "email/code";
        public static string PrefixCheckEmailVerificationCodeURL => ServerRoot + "email/code/check";
        public static string PrefixBindEmailURL => ServerRoot + "email/bind";
        public static string PrefixGetAreaListsURL => ServerRoot + "areas";
        public static string PrefixSearchSchoolURL => ServerRoot + "schools";
        public static string PrefixAddFavoriteURL => ServerRoot + "favorites/add";
        public static string PrefixCancelFavoriteURL => ServerRoot + "favorites/cancel";
        public static string PrefixGetFavoriteListsURL => ServerRoot + "favorites";
        public static string PrefixGetSubjectsURL => ServerRoot + "subjects";
        public static string PrefixGetVerifySubjectsURL => ServerRoot + "subjects/verify";
        public static string PrefixGetQuestionsURL => ServerRoot + "questions";
        public static string PrefixUpLoadQuestionURL => ServerRoot + "questions/post";
        public static string PrefixGetMyAnswersURL => ServerRoot + "answers/mine";
        public static string PrefixAnswerTheQuestionURL => ServerRoot + "answers/take";
        public static string PrefixGiveUpAnswerURL => ServerRoot + "answers/giveup";
        public static string PrefixUpLoadAnswersURL => ServerRoot + "answers/post";
        /// <summary>
        /// The bought, published, state and view-count routes all sit under microlessons.
        /// </summary>
        public static string PrefixMicroLessonsURL => ServerRoot + "microlessons";
        public static string PrefixMyBoughtMicroLessonListURL => ServerRoot + "microlessons/bought";
        public static string PrefixMyPublishedMicroLessonListURL => ServerRoot + "microlessons/published";
        public static string PrefixChangeMicroLessonsStateURL => ServerRoot + "microlessons/state";
        public static string PrefixUpdateMicroLessonsViewNumberURL => ServerRoot + "microlessons/views";
        public static string PrefixTeacherFilesListURL => ServerRoot + "teacher/files";
        public static string PrefixTeacherFileInfoURL => ServerRoot + "teacher/file";
        /// <summary>
        /// TrimEnd drops every closing slash, turning "srv/" into "srv"; this is the only address
        /// here without the root's slash.
        /// </summary>
        public static string NewPdfFilesRootURL => ServerRoot.TrimEnd('/');
        public static string PrefixGetTopTeacherDetailURL => ServerRoot + "teachers/top";
        /// <summary>
        /// vip/settings, vip/lessons, vip/times and vip/reserved each have list, delete or paged
        /// routes of their own below.
        /// </summary>
        public static string PrefixVIPLessonSettingURL => ServerRoot + "vip/settings";
        public static string PrefixDeleteVIPLessonSettingURL => ServerRoot + "vip/settings/delete";
        public static string PrefixGetLessonsSettingInfoURL => ServerRoot + "vip/settings/list";
        public static string PrefixGetLessonDeleteInfoURL => ServerRoot + "vip/lessons/delete";
        public static string PrefixGetVIPLessonsInfoURL => ServerRoot + "vip/lessons";
        public static string PrefixSetLessonAvailableTimeInfoURL => ServerRoot + "vip/times";
        public static string PrefixDeleteLessonAvailableTimeInfoURL => ServerRoot + "vip/times/delete";
        public static string PrefixGetLessonAvailableTimeInfoURL => ServerRoot + "vip/times/list";
        public static string PrefixVIPLessonsTeacherStartURL => ServerRoot + "vip/lessons/teacher-start";
        public static string PrefixVipLessonStudentStartURL => ServerRoot + "vip/lessons/student-start";
        public static string PrefixCloudLessonStudentBeatURL => ServerRoot + "vip/lessons/student-beat";
        public static string PrefixGetStudentReservedVIPLessonsInfoURL => ServerRoot + "vip/reserved";
        public static string PrefixGetStudentReservedVIPLessonsPagedInfoURL => ServerRoot + "vip/reserved/paged";
        public static string PrefixGetVipLessonMessagesURI => ServerRoot + "vip/messages";
        public static string PrefixSetVipLessonMessageURI => ServerRoot + "vip/messages/post";
        public static string PrefixGetorSetVIPLessonCommentURL => ServerRoot + "vip/comments";
        public static string PrefixCloudClassSettingAndPublishURL => ServerRoot + "cloud/classes";
        public static string PrefixCloudLessonPublishURL => ServerRoot + "cloud/lessons/publish";
        public static string PrefixGetCloudLessonDetailInfoURL => ServerRoot + "cloud/lessons/detail";
        public static string PrefixGetCloudLessonStudentsInfoURL => ServerRoot + "cloud/lessons/students";
        /// <summary>
        /// Unlike most addresses here these end with a slash, so text appended directly becomes a
        /// segment under record/start/ or record/stop/.
        /// </summary>
        public static string StartRecordURL => ServerRoot + "record/start/";
        public static string StopRecordURL => ServerRoot + "record/stop/";
        /// <summary>
        /// HwbDownUrl and AudioDownUrl resolve to the same folder, files/record/.
        /// </summary>
        public static string HwbDownUrl => ServerRoot + "files/record/";
        public static string AudioDownUrl => ServerRoot + "files/record/";
        /// <summary>
        /// Both log addresses are built on the same root as the API, not on a separate host.
        /// </summary>
        public static string LogExceptionURL => ServerRoot + "log/exception";
        public static string NewLogServerURL => ServerRoot + "log/report";
    }

    /// <summary>
    /// The storage buckets and the addresses their files are read from (the server's file route).
    /// </summary>
    public static class QiniuConfigs
    {
        /// <summary>
        /// Bucket names, used here as path segments of the file addresses below.
        /// </summary>
        public const string BucketAsk = "ask";
        public const string BucketLog = "log";
        public const string BucketWeike = "weike";
        /// <summary>
        /// With a root of "srv/", PrefixAskURL is "srv/files/ask/", so each bucket gets its own
        /// folder under files/.
        /// </summary>
        public static string PrefixAskURL => ServerRequestAndResponseConfigs.ServerRoot + "files/" + BucketAsk + "/";
        public static string PrefixLogURL => ServerRequestAndResponseConfigs.ServerRoot + "files/" + BucketLog + "/";
        public static string PrefixWeikeURL => ServerRequestAndResponseConfigs.ServerRoot + "files/" + BucketWeike + "/";
        /// <summary>
        /// files/system/ has no bucket constant of its own.
        /// </summary>
        public static string PrefixSystemURL => ServerRequestAndResponseConfigs.ServerRoot + "files/system/";
    }

    /// <summary>
    /// Sizes of the micro-lesson pictures in the lists, per MicroVideoViewType.
    /// </summary>
    public static class MicroLessonConfigs
    {
        /// <summary>
        /// Each pair is 16:9 (320 by 180, 240 by 135 and 160 by 90), with Middle three quarters and
        /// Small half the size of Big.
        /// </summary>
        public const int VideoBigViewWidth = 320;
        public const int VideoBigViewHeight = 180;
        public const int VideoMiddleViewWidth = 240;
        public const int VideoMiddleViewHeight = 135;
        public const int VideoSmallViewWidth = 160;
        public const int VideoSmallViewHeight = 90;
    }
}

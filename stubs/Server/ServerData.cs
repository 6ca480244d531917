// Plain stand-in of the backend server: the contents of data.json (users, robot accounts, the
// version the server offers), read once when the server is made.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelvoLor.Server
{
    public class ServerData
    {
        /// <summary>The VersionInfo answered by "version", as the client reads it.</summary>
        [JsonProperty("version")]
        public JObject Version { get; set; }

        [JsonProperty("users")]
        public List<UserRecord> Users { get; set; } = new List<UserRecord>();

        [JsonProperty("robots")]
        public List<RobotAccount> Robots { get; set; } = new List<RobotAccount>();
    }

    /// <summary>
    /// A user of the server. GroupId is "1" for a student and "2" for a teacher.
    /// </summary>
    public class UserRecord
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("nickname")]
        public string Nickname { get; set; }

        [JsonProperty("group_id")]
        public string GroupId { get; set; }

        [JsonProperty("avatar")]
        public string Avatar { get; set; }

        [JsonProperty("rating")]
        public string Rating { get; set; }

        [JsonProperty("password_safety_level")]
        public string PasswordSafetyLevel { get; set; }

        /// <summary>
        /// The subjects a teacher is verified for: [{subject: {subject_id, subject_name},
        /// stage: [{stage_id, stage_name}]}], as the client's screens index them.
        /// </summary>
        [JsonProperty("verify_subjects")]
        public JArray VerifySubjects { get; set; } = new JArray();

        public bool IsTeacher => GroupId == "2";

        /// <summary>
        /// The user's UserDetailInfo as the client reads it (no password).
        /// </summary>
        public JObject Detail()
        {
            return new JObject
            {
                ["id"] = Id,
                ["username"] = Username,
                ["nickname"] = Nickname,
                ["group_id"] = GroupId,
                ["avatar"] = Avatar,
                ["rating"] = Rating,
                ["password_safety_level"] = PasswordSafetyLevel
            };
        }
    }

    /// <summary>
    /// A robot's IM account, listed by "oauth/random" for RobotTest.
    /// </summary>
    public class RobotAccount
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }
    }
}

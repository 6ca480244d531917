// Plain stand-in of the backend server: the core routes (version, login and logout, the user's
// details and verified subjects, applying for authentication, log reports, start/stop record,
// the storage folder's files, the robots' accounts) and their state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelvoLor.Server
{
    public partial class StubServer
    {
        private readonly Dictionary<string, UserRecord> _tokens = new Dictionary<string, UserRecord>();
        private readonly List<JObject> _reports = new List<JObject>();
        private readonly List<JObject> _exceptions = new List<JObject>();
        private readonly HashSet<string> _recordingRooms = new HashSet<string>();
        private readonly List<string> _authenticationRequests = new List<string>();

        /// <summary>The bodies posted to "log/report", oldest first.</summary>
        public IReadOnlyList<JObject> Reports
        {
            get { lock (_sync) return _reports.ToList(); }
        }

        /// <summary>The bodies posted to "log/exception", oldest first.</summary>
        public IReadOnlyList<JObject> Exceptions
        {
            get { lock (_sync) return _exceptions.ToList(); }
        }

        /// <summary>The rooms between "record/start/room" and "record/stop/room".</summary>
        public IReadOnlyCollection<string> RecordingRooms
        {
            get { lock (_sync) return _recordingRooms.ToList(); }
        }

        /// <summary>The user names that applied for authentication, in order.</summary>
        public IReadOnlyList<string> AuthenticationRequests
        {
            get { lock (_sync) return _authenticationRequests.ToList(); }
        }

        private void AddCoreRoutes()
        {
            Map("GET", "version", call => Ok(_data.Version));
            Map("POST", "oauth/login", Login);
            Map("GET", "oauth/logout", Logout);
            Map("GET", "oauth/random", call => Ok(_data.Robots));
            Map("GET", "user/info", call => Ok(UserOf(call).Detail()));
            Map("GET", "subjects/verify", call => Ok(UserOf(call).VerifySubjects));
            Map("GET", "user/authentication", ApplyForAuthentication);
            Map("POST", "log/report", call => Keep(_reports, call));
            Map("POST", "log/exception", call => Keep(_exceptions, call));
            Map("GET", "record/start/*", call => Record(call, true));
            Map("GET", "record/stop/*", call => Record(call, false));
            Map("GET", "files/*", StoredFile);
        }

        /// <summary>
        /// A known user name with its password gets a fresh access token; "allow_teacher" or
        /// "allow_student" set to "0"/"false" refuses that group.
        /// </summary>
        private Reply Login(Call call)
        {
            JObject body = call.BodyObject();
            string username = (string)body["username"];
            string password = (string)body["password"];
            UserRecord user = _data.Users.FirstOrDefault(u => u.Username == username);
            if (user == null || user.Password != password)
            {
                return Error(401, "wrong user name or password");
            }
            if (Refuses((string)body[user.IsTeacher ? "allow_teacher" : "allow_student"]))
            {
                return Error(401, "this client does not take " + (user.IsTeacher ? "teachers" : "students"));
            }

            string token = Guid.NewGuid().ToString("N");
            _tokens[token] = user;
            return Ok(new JObject { ["access_token"] = token });
        }

        private static bool Refuses(string allow)
        {
            return allow == "0" || string.Equals(allow, "false", StringComparison.OrdinalIgnoreCase);
        }

        private Reply Logout(Call call)
        {
            UserOf(call);
            _tokens.Remove(call.Token);
            return Ok();
        }

        private Reply ApplyForAuthentication(Call call)
        {
            UserRecord user = UserOf(call);
            if (!user.IsTeacher)
            {
                return Error(403, "only a teacher applies for authentication");
            }
            _authenticationRequests.Add(user.Username);
            return Ok();
        }

        private static Reply Keep(List<JObject> list, Call call)
        {
            list.Add(call.BodyObject());
            return Ok();
        }

        private Reply Record(Call call, bool start)
        {
            if (start)
            {
                _recordingRooms.Add(call.Rest);
            }
            else
            {
                _recordingRooms.Remove(call.Rest);
            }
            return Ok(new JObject { ["room"] = call.Rest, ["recording"] = start });
        }

        /// <summary>
        /// The bytes of storageFolder/bucket/key, the key made a file name as stubs/Qiniu stores
        /// it; the query (e.g. "?imageView2/...") is ignored.
        /// </summary>
        private Reply StoredFile(Call call)
        {
            string file = Path.GetFullPath(Path.Combine(StorageFolder, Qiniu.Conf.Config.FileNameOf(call.Rest)));
            if (!file.StartsWith(StorageFolder + Path.DirectorySeparatorChar, StringComparison.Ordinal)
                || !File.Exists(file))
            {
                return NotFound("no file " + call.Rest);
            }
            return new Reply
            {
                ContentType = ContentTypeOf(file),
                Body = File.ReadAllBytes(file)
            };
        }

        private static string ContentTypeOf(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".bmp": return "image/bmp";
                case ".mp3": return "audio/mpeg";
                case ".mp4": return "video/mp4";
                case ".pdf": return "application/pdf";
                case ".json": return "application/json";
                case ".txt":
                case ".log": return "text/plain; charset=utf-8";
                default: return "application/octet-stream";
            }
        }
    }
}

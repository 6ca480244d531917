/*
 * Json.NET payload for an exception report. The environment fields are read-only; each is filled
 * on its first read from UserManager or GlobalMethods and then cached. The exception details and
 * timestamps are plain settable strings.
 */
using System;
using Newtonsoft.Json;

namespace MelvoLor.RenbeVel
{
    public class LogExceptionRequestInfo
    {
        private string _username;

        [JsonProperty(PropertyName = "username")]
        public string Username
        {
            get
            {
                // Returns "{null}" without caching while no user is logged in, so a read after
                // login picks up the real name. Once cached, the name never changes.
                if (String.IsNullOrEmpty(_username))
                {
                    if(UserManager.Instance.CurrentUserDetailInfo == null)
                    {
                        return "{null}";
                    }
                    _username = UserManager.Instance.CurrentUserDetailInfo.Username;
                }
                return _username;
            }
        }

        private string _osVersion;

        [JsonProperty(PropertyName = "os_version")]
        public string OsVersion 
        {
            get
            {
                // A null or empty result is not cached, so the call repeats on every read.
                if(String.IsNullOrEmpty(_osVersion))
                {
                    _osVersion = GlobalMethods.GetCurrentOsVersion();
                }
                return _osVersion;
            }
        }

        private string _softVersion;
        [JsonProperty(PropertyName = "soft_version")]
        public string SoftVersion 
        {
            get
            {
                if (String.IsNullOrEmpty(_softVersion))
                {
                    _softVersion = GlobalMethods.GetCurrentApplicationVesionString();
                }
                return _softVersion;
            }
        }

        private string _brand;

        [JsonProperty(PropertyName = "brand")]
        public string Brand 
        {
            get
            {
                if (String.IsNullOrEmpty(_brand))
                {
                    _brand = GlobalMethods.GetCurrentOsMachineName();
                }
                return _brand;
            }
        }

        [JsonProperty(PropertyName = "stack_trace")]
        public string StackTrace { get; set; }

        /// <summary>
        /// The key names in these attributes are what goes on the wire, whatever the property
        /// names.
        /// </summary>
        [JsonProperty(PropertyName = "excetion_message")]
        public string ExcepMessage { get; set; }

        [JsonProperty(PropertyName = "excetion_source")]
        public string ExcepSource { get; set; }

        [JsonProperty(PropertyName = "exception_target_site")]
        public string ExcepTargetSite { get; set; }

        [JsonProperty(PropertyName = "messages")]
        public string Messages { get; set; }

        /// <summary>
        /// Times are strings, in whatever format the caller writes.
        /// </summary>
        [JsonProperty(PropertyName = "crash_datetime")]
        public string CrashDateTime { get; set; }

        [JsonProperty(PropertyName = "app_start_datetime")]
        public string AppStartDateTime { get; set; }
    }
}

/*
 * Json.NET payload for a log report, sent with a different key set from LogExceptionRequestInfo.
 * User, client role, platform, OS, version and hardware are read-only; each is computed on its
 * first read and then cached. The log time, content and file flag are set by the caller.
 */
using System;
using Newtonsoft.Json;

namespace MelvoLor.RenbeVel
{
    public class NewLogExceptionRequestInfo
    {
        private string _username;

        [JsonProperty(PropertyName = "user_name")]
        public string Username
        {
            get
            {
                if (String.IsNullOrEmpty(_username))
                {
                    // With no current user this returns "{null}" and caches nothing, so the next
                    // read tries again.
                    if (UserManager.Instance.CurrentUserDetailInfo == null)
                    {
                        return "{null}";
                    }
                    _username = UserManager.Instance.CurrentUserDetailInfo.Username;
                }
                return _username;
            }
        }

        [JsonProperty(PropertyName = "log_datetime")]
        public string LogDatetime { get; set; }

        /// <summary>
        /// StackTrace is sent as "primary_info" and Messages as "additional_info".
        /// </summary>
        [JsonProperty(PropertyName = "primary_info")]
        public string StackTrace { get; set; }

        [JsonProperty(PropertyName = "additional_info")]
        public string Messages { get; set; }

        /// <summary>
        /// IsFile is a string, not a bool, so Json.NET writes it quoted.
        /// </summary>
        [JsonProperty(PropertyName = "is_file")]
        public string IsFile { get; set; }

        private string _softVersion;
        [JsonProperty(PropertyName = "hooray_version")]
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

        private string _hooray_client;

        [JsonProperty(PropertyName = "hooray_client")]
        public string HoorayClient
        {
            get
            {
                if (String.IsNullOrEmpty(_hooray_client))
                {
                    if (UserManager.Instance.CurrentUserDetailInfo == null)
                    {
                        return "{null}";
                    }
                    // GroupId "1" gives "student"; any other value, including null, gives
                    // "teacher". As with Username, "{null}" is returned uncached when there is no
                    // user.
                    if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "1")
                    {
                        _hooray_client = "student";
                    }
                    else
                    {
                        _hooray_client = "teacher";
                    }
                }
                return _hooray_client;
            }
        }

        /// <summary>
        /// Always "pc"; the property has no backing field.
        /// </summary>
        [JsonProperty(PropertyName = "platform")]
        public string Platform
        {
            get
            {
                return "pc";
            }
        }

        private string _osVersion;

        [JsonProperty(PropertyName = "os_version")]
        public string OsVersion
        {
            get
            {
                if (String.IsNullOrEmpty(_osVersion))
                {
                    _osVersion = GlobalMethods.GetCurrentOsVersion();
                }
                return _osVersion;
            }
        }

        private string _brand;

        /// <summary>
        /// Brand is sent as "hardware" and holds the machine name from GlobalMethods.
        /// </summary>
        [JsonProperty(PropertyName = "hardware")]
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

        [JsonProperty(PropertyName = "app_start_datetime")]
        public string AppStartDateTime { get; set; }
    }
}

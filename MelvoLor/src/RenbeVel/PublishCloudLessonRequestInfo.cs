/*
 * Json.NET request body describing a lesson to publish: stage and subject ids and names, name,
 * price, description, date, times, limit and status.
 */
using Newtonsoft.Json;

namespace MelvoLor.RenbeVel
{
    public class PublishCloudLessonRequestInfo
    {
        [JsonProperty(PropertyName = "stage_gid")]
        public string StageGid { get; set; }

        [JsonProperty(PropertyName = "stage_name")]
        public string StageName { get; set; }

        [JsonProperty(PropertyName = "subject_gid")]
        public string SubjectGid { get; set; }

        [JsonProperty(PropertyName = "subject_name")]
        public string SubjectName { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Price, EndTime and Limit are ints, so when unset they are 0, and Json.NET still writes 0
        /// under its default settings.
        /// </summary>
        [JsonProperty(PropertyName = "price")]
        public int Price { get; set; }

        [JsonProperty(PropertyName = "desc")]
        public string Desc { get; set; }

        [JsonProperty(PropertyName = "date")]
        public string Date { get; set; }

        /// <summary>
        /// BeginTime is a string while EndTime is an int, so the two travel as different JSON
        /// types.
        /// </summary>
        [JsonProperty(PropertyName = "begintime")]
        public string BeginTime { get; set; }

        [JsonProperty(PropertyName = "endtime")]
        public int EndTime { get; set; }

        [JsonProperty(PropertyName = "limit")]
        public int Limit { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }
    }
}

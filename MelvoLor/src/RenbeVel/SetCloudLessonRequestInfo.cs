/*
 * Json.NET request body for a lesson's settings: ids, name, date, times, price, limit, and stage
 * and subject fields.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace MelvoLor.RenbeVel
{
    public class SetCloudLessonRequestInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Id and CourseId are separate keys, "id" and "course_id".
        /// </summary>
        [JsonProperty(PropertyName = "course_id")]
        public string CourseId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "date")]
        public string Date { get; set; }

        [JsonProperty(PropertyName = "begintime")]
        public string BeginTime { get; set; }

        /// <summary>
        /// EndTime is a string here, matching BeginTime.
        /// </summary>
        [JsonProperty(PropertyName = "endtime")]
        public string EndTime { get; set; }

        [JsonProperty(PropertyName = "price")]
        public int Price { get; set; }

        /// <summary>
        /// Starts at 1, so an instance that never sets Limit sends 1.
        /// </summary>
        private int _limit = 1;
        /// <summary>
        /// DefaultValue changes Json.NET output only under DefaultValueHandling settings that
        /// consult it. Under Ignore, for example, a limit of 1 would be dropped; under the default
        /// Include it has no effect.
        /// </summary>
        [DefaultValue(1)]
        [JsonProperty(PropertyName = "limit")]
        public int Limit
        {
            get { return _limit; }
            set { _limit = value; }
        }

        [JsonProperty(PropertyName = "stage_gid")]
        public string StageGid { get; set; }

        [JsonProperty(PropertyName = "stage_name")]
        public string StageName { get; set; }

        [JsonProperty(PropertyName = "subject_gid")]
        public string SubjectGid { get; set; }

        [JsonProperty(PropertyName = "subject_name")]
        public string SubjectName { get; set; }
    }
}

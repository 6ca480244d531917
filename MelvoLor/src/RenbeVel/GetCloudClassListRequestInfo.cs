/*
 * Request body for a cloud class list, serialized by Json.NET under the keys page, id, stage_gid
 * and subject_gid, all as strings.
 */
using Newtonsoft.Json;
using MelvoLor.RenbeVel;

namespace MelvoLor.RenbeVel
{
    public class GetCloudClassListRequestInfo
    {
        [JsonProperty(PropertyName = "page")]
        public string Page { get; set; }

        /// <summary>
        /// CourseId goes on the wire as "id".
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string CourseId { get; set; }

        [JsonProperty(PropertyName = "stage_gid")]
        public string StageGid { get; set; }

        [JsonProperty(PropertyName = "subject_gid")]
        public string SubjectGid { get; set; }
    }
}

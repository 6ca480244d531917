/*
 * Json.NET request body for saving a class: id, stage and subject ids and names, name, price and
 * description, all strings.
 */
using Newtonsoft.Json;

namespace MelvoLor.RenbeVel
{
    public class SaveCloudClassRequestInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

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
        /// Price is a string here, so Json.NET writes it quoted, e.g. "100" rather than 100.
        /// </summary>
        [JsonProperty(PropertyName = "price")]
        public string Price { get; set; }

        [JsonProperty(PropertyName = "desc")]
        public string Desc { get; set; }
    }
}

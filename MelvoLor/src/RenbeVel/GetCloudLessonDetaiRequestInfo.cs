/*
 * Json.NET request body carrying one course id under the key "id".
 */
using Newtonsoft.Json;

namespace MelvoLor.RenbeVel
{
    public class GetCloudLessonDetaiRequestInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string CourseId { get; set; }
    }


}

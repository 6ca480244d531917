/*
 * Json.NET request body with a class id and a status, both strings, under "id" and "status".
 */
using Newtonsoft.Json;

namespace MelvoLor.RenbeVel
{
    public class PublishCloudClassRequestInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }
    }
}

/*
 * Holds one robot's credentials as deserialized from the server's user_id and token JSON fields.
 */
using Newtonsoft.Json;

namespace RobotTest
{
    public class RobotInfo
    {
        [JsonProperty(PropertyName = "user_id")]
        public string UserId { get; set; }
        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }
    }
}

/*
 * Holds the login credentials of a robot, mapped to the JSON keys user_id and token.
 */
using Newtonsoft.Json;
namespace RobotUnit
{
    public class RobotInfo
    {
        [JsonProperty(PropertyName="user_id")]
        public string UserId { get; set; }
        [JsonProperty(PropertyName="token")]
        public string Token { get; set; }
    }
}

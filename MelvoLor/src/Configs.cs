/*
 * Defines a configuration object that is reached through a lazily created static instance. It
 * carries system settings and a dictionary of login entries keyed by string. Both are exposed for
 * JSON serialization.
 */
using System;
using Newtonsoft.Json;

namespace MelvoLor
{
    /// <summary>
    /// OptIn means only members marked JsonProperty are serialized, so fields and the Instance
    /// property stay out of the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Configs : ConfigureBase
    {
        private static Configs _instance;
        private SystemConfigs _systemConfigs = new SystemConfigs();
        private SerializableDictionary<string, LoginAdiminConfigs> _loginAdminCinfigs = new SerializableDictionary<string, LoginAdiminConfigs>();

        [JsonProperty]
        public SystemConfigs SystemConfigs
        {
            get { return _systemConfigs; }
        }

        [JsonProperty]
        public SerializableDictionary<string, LoginAdiminConfigs> LoginAdminCinfigs
        {
            get { return _loginAdminCinfigs; }
        }

        /// <summary>
        /// The first read creates an empty Configs. The setter lets a caller put another instance
        /// in its place, such as one loaded elsewhere.
        /// </summary>
        public static Configs Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Configs();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        public Configs()
        {
            // Stores the runtime type in the base class member, so a subclass records its own
            // type.
            Type = this.GetType();
        }
    }
}

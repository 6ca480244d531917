// Stand-in for the NIM instant-messaging SDK (C# wrapper, namespaces NimUtility and NimUtility.Json):
// plain in-process replacement of the SDK's configuration reader and JSON extension.
using System;
using System.IO;
using Newtonsoft.Json;

namespace NimUtility
{
    /// <summary>
    /// The SDK's server configuration. The in-process service needs no server address, so it has
    /// no settings; it is read from nim_server.json all the same, as the real one is.
    /// </summary>
    public class NimConfig
    {
    }

    public static class ConfigReader
    {
        /// <summary>The file beside the program; shipped as <c>{}</c>.</summary>
        private const string FileName = "nim_server.json";

        /// <summary>Reads nim_server.json beside the program; a default NimConfig when it is missing.</summary>
        public static NimConfig GetServerConfig()
        {
            string path = Path.Combine(AppContext.BaseDirectory, FileName);
            if (!File.Exists(path))
            {
                return new NimConfig();
            }
            return JsonConvert.DeserializeObject<NimConfig>(File.ReadAllText(path)) ?? new NimConfig();
        }
    }
}

namespace NimUtility.Json
{
    /// <summary>The extension of a message: a JSON string.</summary>
    public class JsonExtension
    {
        /// <summary>Keeps the given JSON.</summary>
        public JsonExtension(string json)
        {
            Value = json;
        }

        /// <summary>The object serialized to JSON.</summary>
        public JsonExtension(object value)
        {
            Value = JsonConvert.SerializeObject(value);
        }

        public string Value { get; }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace MelvoLor
{
    /// <summary>
    /// A settings object kept as a JSON file. Type is the concrete type that Load reads back.
    /// </summary>
    public abstract class ConfigureBase
    {
        public Type Type { get; set; }

        /// <summary>
        /// The settings read from the file, or this object unchanged when the file is missing or
        /// cannot be read.
        /// </summary>
        public object Load(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    object loaded = JsonConvert.DeserializeObject(File.ReadAllText(path), Type);
                    if (loaded != null)
                    {
                        return loaded;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("读取配置文件失败:" + path, ex);
            }
            return this;
        }

        public void Save(string path)
        {
            try
            {
                File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("保存配置文件失败:" + path, ex);
            }
        }
    }

    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    public class SystemConfigs
    {
        /// <summary>
        /// The settings file in the bin folder.
        /// </summary>
        public static string ConfigsFilePath = Path.Combine(GlobalMethods.GetBinPath(), "Configs.bin");

        public string CurrentUserName { get; set; }

        public string CurrentOfficeSelect { get; set; }

        /// <summary>
        /// Below the bin folder, starting with a backslash.
        /// </summary>
        public string VideoDefaultDirectory { get; set; } = @"\UserData\Videos";

        /// <summary>
        /// A full path chosen by the user; empty means VideoDefaultDirectory.
        /// </summary>
        public string VideoUserDefinedDirectory { get; set; }
    }

    /// <summary>
    /// What the login window keeps for one account.
    /// </summary>
    public class LoginAdiminConfigs
    {
        public string UserName { get; set; }

        /// <summary>
        /// Kept only while IsRememberPassword is set.
        /// </summary>
        public string Password { get; set; }

        public bool IsRememberPassword { get; set; }

        public bool IsAutoLogin { get; set; }
    }
}

// Stand-in for the Qiniu cloud-storage SDK (old resumable-upload API): a working replacement
// that keeps the uploaded files in a local storage folder, as <folder>/<bucket>/<key> (the key
// made a file name by Config.FileNameOf).
// The folder is the setting "QiniuStorageFolder" of the program's config file
// (default: <temp>/MelvoLorStorage); the server stand-in serves the same folder.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Qiniu.Conf
{
    public static class Config
    {
        public static string ACCESS_KEY = "<Please apply your access key>";
        public static string SECRET_KEY = "<Dont send your secret key to anyone>";

        /// <summary>Where the stored files live; read from the config file by Init.</summary>
        public static string STORAGE_FOLDER;

        public static void Init()
        {
            if (string.IsNullOrEmpty(STORAGE_FOLDER))
            {
                STORAGE_FOLDER = ConfigurationManager.AppSettings["QiniuStorageFolder"];
            }
            if (string.IsNullOrEmpty(STORAGE_FOLDER))
            {
                STORAGE_FOLDER = Path.Combine(Path.GetTempPath(), "MelvoLorStorage");
            }
        }

        /// <summary>
        /// The stored file's name for a key: each character Windows refuses in a name (the ':' of
        /// a log's time key) becomes '_'. The server stand-in finds the file by the same rule.
        /// </summary>
        public static string FileNameOf(string key)
        {
            return Regex.Replace(key, "[:*?\"<>|]", "_");
        }
    }
}

namespace Qiniu.Auth.digest
{
    /// <summary>Signing keys; the local storage signs nothing.</summary>
    public class Mac
    {
        public string AccessKey { get; private set; }

        public Mac(string accessKey = null, byte[] secretKey = null)
        {
            AccessKey = accessKey ?? Conf.Config.ACCESS_KEY;
        }
    }
}

namespace Qiniu.RPC
{
    public class CallRet : EventArgs
    {
        public CallRet(bool ok, string response, Exception exception = null)
        {
            OK = ok;
            Response = response;
            Exception = exception;
        }

        public bool OK { get; private set; }
        public string Response { get; private set; }
        public Exception Exception { get; private set; }
    }
}

namespace Qiniu.RS
{
    /// <summary>An upload policy: which bucket may be written, until when.</summary>
    public class PutPolicy
    {
        public PutPolicy(string scope, uint expires = 3600)
        {
            Scope = scope;
            Expires = expires;
        }

        public string Scope { get; set; }
        public uint Expires { get; set; }

        /// <summary>The policy as an upload token: access key and the encoded policy.</summary>
        public string Token(Auth.digest.Mac mac = null)
        {
            mac = mac ?? new Auth.digest.Mac();
            var policy = new JObject
            {
                ["scope"] = Scope,
                ["deadline"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Expires
            };
            return mac.AccessKey + ":" + Convert.ToBase64String(Encoding.UTF8.GetBytes(policy.ToString(Formatting.None)));
        }

        /// <summary>The bucket an upload token allows, or null when it is invalid or expired.</summary>
        internal static string ScopeOf(string upToken)
        {
            try
            {
                var policy = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(upToken.Substring(upToken.LastIndexOf(':') + 1))));
                if ((long)policy["deadline"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                {
                    return null;
                }
                return (string)policy["scope"];
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

namespace Qiniu.IO
{
    public class PutRet : RPC.CallRet
    {
        public PutRet(RPC.CallRet ret) : base(ret.OK, ret.Response, ret.Exception)
        {
        }
    }
}

namespace Qiniu.IO.Resumable
{
    public class Settings
    {
        public Settings(int chunkSize = 1 << 22, int tryTimes = 3)
        {
            ChunkSize = chunkSize;
            TryTimes = tryTimes;
        }

        public int ChunkSize { get; set; }
        public int TryTimes { get; set; }
    }

    public class PutNotifyEvent : EventArgs
    {
        public PutNotifyEvent(int blkIdx, int blkSize)
        {
            BlkIdx = blkIdx;
            BlkSize = blkSize;
        }

        public int BlkIdx { get; private set; }
        public int BlkSize { get; private set; }
    }

    public class PutNotifyErrorEvent : EventArgs
    {
        public PutNotifyErrorEvent(int blkIdx, string error)
        {
            BlkIdx = blkIdx;
            Error = error;
        }

        public int BlkIdx { get; private set; }
        public string Error { get; private set; }
    }

    public class ResumablePutExtra
    {
        public NameValueCollection CallbackParams { get; set; }

        public event EventHandler<PutNotifyEvent> Notify;
        public event EventHandler<PutNotifyErrorEvent> NotifyErr;

        internal void OnNotify(PutNotifyEvent e)
        {
            Notify?.Invoke(this, e);
        }

        internal void OnNotifyErr(PutNotifyErrorEvent e)
        {
            NotifyErr?.Invoke(this, e);
        }
    }

    /// <summary>Uploads a file block by block into the storage folder.</summary>
    public class ResumablePut
    {
        private readonly Settings _settings;
        private readonly ResumablePutExtra _extra;

        public ResumablePut(Settings settings, ResumablePutExtra extra)
        {
            _settings = settings;
            _extra = extra;
        }

        public event EventHandler<RPC.CallRet> PutFinished;

        public RPC.CallRet PutFile(string upToken, string localFile, string key)
        {
            RPC.CallRet ret;
            int blkIdx = 0;
            try
            {
                string bucket = RS.PutPolicy.ScopeOf(upToken);
                if (string.IsNullOrEmpty(bucket))
                {
                    throw new UnauthorizedAccessException("invalid or expired upload token");
                }
                Conf.Config.Init();
                string target = Path.Combine(Conf.Config.STORAGE_FOLDER, bucket, Conf.Config.FileNameOf(key));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                long size = 0;
                using (FileStream input = File.OpenRead(localFile))
                using (FileStream output = File.Create(target))
                {
                    byte[] block = new byte[_settings.ChunkSize];
                    int read;
                    while ((read = input.Read(block, 0, block.Length)) > 0)
                    {
                        output.Write(block, 0, read);
                        size += read;
                        _extra.OnNotify(new PutNotifyEvent(blkIdx, read));
                        blkIdx++;
                    }
                }
                var response = new JObject { ["key"] = key, ["bucket"] = bucket, ["fsize"] = size };
                if (_extra.CallbackParams != null)
                {
                    foreach (string name in _extra.CallbackParams)
                    {
                        response[name] = _extra.CallbackParams[name];
                    }
                }
                ret = new RPC.CallRet(true, response.ToString(Formatting.None));
            }
            catch (Exception ex)
            {
                _extra.OnNotifyErr(new PutNotifyErrorEvent(blkIdx, ex.Message));
                ret = new RPC.CallRet(false, new JObject { ["error"] = ex.Message }.ToString(Formatting.None), ex);
            }
            PutFinished?.Invoke(this, ret);
            return ret;
        }
    }
}

// Plain stand-in of the backend server: one request as a route sees it (Call), its answer
// (Reply), and the error a route throws to answer with an error envelope (ReplyError).
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelvoLor.Server
{
    public sealed class Call
    {
        internal Call(HttpListenerRequest request, string path, string rest)
        {
            Request = request;
            Path = path;
            Rest = rest;
            if (request.HasEntityBody)
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    BodyText = reader.ReadToEnd();
                }
            }
        }

        public HttpListenerRequest Request { get; }

        /// <summary>The path without the leading slash and the query, e.g. "record/start/r1".</summary>
        public string Path { get; }

        /// <summary>For a route mapped as "prefix/*": the unescaped part after "prefix/".</summary>
        public string Rest { get; }

        public string BodyText { get; }

        /// <summary>The value the client appends as "?access-token=".</summary>
        public string Token => Request.QueryString["access-token"];

        /// <summary>
        /// The JSON body as T; a missing or malformed body answers code 400.
        /// </summary>
        public T Body<T>() where T : class
        {
            T body = null;
            try
            {
                body = JsonConvert.DeserializeObject<T>(BodyText ?? string.Empty);
            }
            catch (JsonException)
            {
            }
            if (body == null)
            {
                throw new ReplyError(400, "bad body");
            }
            return body;
        }

        /// <summary>The JSON body as an object; a missing or malformed body answers code 400.</summary>
        public JObject BodyObject()
        {
            return Body<JObject>();
        }
    }

    public sealed class Reply
    {
        public int Status { get; set; } = 200;
        public string ContentType { get; set; }
        public byte[] Body { get; set; }

        /// <summary>
        /// The envelope {code, message, data} that the client reads as ServerResponse.
        /// </summary>
        public static Reply Envelope(int status, int code, string message, object data)
        {
            var envelope = new JObject
            {
                ["code"] = code,
                ["message"] = message,
                ["data"] = data == null ? JValue.CreateNull() : JToken.FromObject(data)
            };
            return new Reply
            {
                Status = status,
                ContentType = "application/json; charset=utf-8",
                Body = Encoding.UTF8.GetBytes(envelope.ToString(Formatting.None))
            };
        }
    }

    /// <summary>
    /// Thrown by a route (or a helper it calls) to answer with an error envelope: code, message,
    /// and HTTP 200 unless Status says otherwise.
    /// </summary>
    public sealed class ReplyError : Exception
    {
        public ReplyError(int code, string message, int status = 200) : base(message)
        {
            Code = code;
            Status = status;
        }

        public int Code { get; }
        public int Status { get; }
    }
}

// Plain stand-in of the backend server behind RenbeVelExchange: it listens on 127.0.0.1 only and
// answers, in the {code, message, data} envelope that ServerResponse reads, the requests the
// program's screens and the robots send, computing each answer from the request and its
// in-memory data (data.json, the tokens of the logged-in users, what was reported).
// The routes of each area are in a partial file (StubServer.Core.cs, ...), added in the
// constructor; the helpers below read the body, find the user of a token and build envelopes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace MelvoLor.Server
{
    public partial class StubServer
    {
        private sealed class Route
        {
            public string Method;
            public string Path;
            public bool IsPrefix;
            public Func<Call, Reply> Handler;
        }

        private readonly object _sync = new object();
        private readonly List<Route> _routes = new List<Route>();
        private readonly ServerData _data;
        private HttpListener _listener;

        /// <summary>data.json beside MelvoLor.Server.dll.</summary>
        public static string DefaultDataFile =>
            Path.Combine(Path.GetDirectoryName(typeof(StubServer).Assembly.Location), "data.json");

        /// <param name="dataFile">The users, robot accounts and version (data.json).</param>
        /// <param name="storageFolder">The storage folder whose files "files/..." serves.</param>
        public StubServer(string dataFile, string storageFolder)
        {
            _data = JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(dataFile));
            StorageFolder = Path.GetFullPath(storageFolder);
            AddCoreRoutes();
            AddLessonsRoutes();
            AddQuestionRoutes();
            AddMicroLessonRoutes();
            AddStudentRoutes();
            AddClassroomRoutes();
        }

        public string StorageFolder { get; }

        /// <summary>"http://127.0.0.1:port/" once started.</summary>
        public string Address { get; private set; }

        /// <summary>When set, one line per request is written here.</summary>
        public TextWriter Log { get; set; }

        public void Start(int port)
        {
            Address = "http://127.0.0.1:" + port + "/";
            _listener = new HttpListener();
            _listener.Prefixes.Add(Address);
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            HttpListener listener = _listener;
            _listener = null;
            if (listener != null)
            {
                listener.Close();
            }
        }

        /// <summary>
        /// Adds a route. A path ending in "/*" takes every path below it, and the part after
        /// the prefix reaches the handler as Call.Rest.
        /// </summary>
        private void Map(string method, string path, Func<Call, Reply> handler)
        {
            bool isPrefix = path.EndsWith("/*");
            _routes.Add(new Route
            {
                Method = method,
                Path = isPrefix ? path.Substring(0, path.Length - 1) : path,
                IsPrefix = isPrefix,
                Handler = handler
            });
        }

        private async Task AcceptLoop()
        {
            HttpListener listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimStart('/');
            Reply reply;
            try
            {
                reply = Dispatch(request, path);
            }
            catch (Exception ex)
            {
                reply = Reply.Envelope(500, 500, ex.Message, null);
            }

            Log?.WriteLine("{0} {1} -> {2}", request.HttpMethod, request.Url.PathAndQuery, reply.Status);
            try
            {
                HttpListenerResponse response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to answer.
            }
        }

        private Reply Dispatch(HttpListenerRequest request, string path)
        {
            foreach (Route route in _routes)
            {
                if (route.Method != request.HttpMethod)
                {
                    continue;
                }
                string rest = null;
                if (route.IsPrefix)
                {
                    if (!path.StartsWith(route.Path, StringComparison.Ordinal) || path.Length == route.Path.Length)
                    {
                        continue;
                    }
                    rest = Uri.UnescapeDataString(path.Substring(route.Path.Length));
                }
                else if (path != route.Path)
                {
                    continue;
                }

                var call = new Call(request, path, rest);
                try
                {
                    lock (_sync)
                    {
                        return route.Handler(call);
                    }
                }
                catch (ReplyError error)
                {
                    return Reply.Envelope(error.Status, error.Code, error.Message, null);
                }
            }
            return NotFound("no route " + request.HttpMethod + " " + path);
        }

        // Helpers for the routes. Each route runs under _sync, so it may read and change the state.

        /// <summary>Code 200 with the data.</summary>
        private static Reply Ok(object data = null)
        {
            return Reply.Envelope(200, 200, "ok", data);
        }

        /// <summary>An error envelope with HTTP 200, so that the client reads its code.</summary>
        private static Reply Error(int code, string message)
        {
            return Reply.Envelope(200, code, message, null);
        }

        /// <summary>HTTP 404 with the envelope: the client takes it as a failed call.</summary>
        private static Reply NotFound(string message)
        {
            return Reply.Envelope(404, 404, message, null);
        }

        /// <summary>
        /// The user whose access token the request carries; an unknown or missing token answers
        /// code 401.
        /// </summary>
        private UserRecord UserOf(Call call)
        {
            UserRecord user;
            if (call.Token == null || !_tokens.TryGetValue(call.Token, out user))
            {
                throw new ReplyError(401, "bad access token");
            }
            return user;
        }

        /// <summary>
        /// The user of the request, who must be a teacher; a student answers code 403.
        /// </summary>
        private UserRecord TeacherOf(Call call)
        {
            UserRecord user = UserOf(call);
            if (!user.IsTeacher)
            {
                throw new ReplyError(403, "only a teacher");
            }
            return user;
        }
    }
}

// Stand-in for the NIM instant-messaging SDK (C# wrapper, namespace NIM with its class Plugin): plain
// in-process replacement of the IM service. It has the types and members the program and the
// robots call, and nothing else.
//
// The service lives in this process. ClientAPI.Login makes an account the current account of the
// process (one client login per process, as with the real SDK); a later Login replaces it, so a
// test can act as a second account: log in as A, join a room, log in as B, join the same room.
// Chat-room calls (NIMChatRoom.ChatRoomApi) then act for the current account.
//
// Callbacks and events run on one dedicated thread, as the real SDK calls back on its own thread.
// Every call changes the state at once and queues its callbacks in the same lock, so callbacks
// come in the order of the calls, and a handler that calls the SDK again (e.g. resends a failed
// message) does not recurse.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NIM
{
    public enum ResponseCode
    {
        kNIMResSuccess = 200,
        /// <summary>Wrong account or token (the stand-in: an empty one).</summary>
        kNIMResUidPassError = 302,
        /// <summary>Not allowed: not logged in, or not a member of the room.</summary>
        kNIMResForbidden = 403,
        /// <summary>Never produced by the stand-in; the callers handle it.</summary>
        kNIMResTimeoutError = 408,
        /// <summary>A missing or malformed argument, e.g. chat-room login info of another room.</summary>
        kNIMResParameterError = 414,
    }

    public enum NIMLoginStep
    {
        kNIMLoginStepLinking = 0,
        kNIMLoginStepLink = 1,
        kNIMLoginStepLogining = 2,
        kNIMLoginStepLogin = 3,
    }

    public enum NIMLogoutType
    {
        kNIMLogoutKickout = 2,
        kNIMLogoutAppExit = 3,
    }

    public class NIMLoginResult
    {
        public NIMLoginStep LoginStep { get; set; }
        public ResponseCode Code { get; set; }
    }

    public class NIMLogoutResult
    {
    }

    /// <summary>Parameter type of a kick-out handler; the stand-in never kicks out.</summary>
    public class NIMKickoutResult
    {
    }

    /// <summary>Parameter type of a multi-spot login handler; the stand-in has no other spots.</summary>
    public class NIMMultiSpotLoginNotifyResult
    {
    }

    public static class ClientAPI
    {
        public delegate void LoginResultDelegate(NIMLoginResult result);
        public delegate void LogoutResultDelegate(NIMLogoutResult result);

        /// <summary>Nothing to set up in process: always true. The config is not needed.</summary>
        public static bool Init(string appDataDir, string appInstallDir = "", NimUtility.NimConfig config = null)
        {
            return true;
        }

        /// <summary>
        /// Calls back the steps Linking, Link, Logining (success) and Login: success for an account
        /// with a non-empty token, which becomes the current account of the process;
        /// kNIMResUidPassError for an empty account or token, which leaves the state as it was.
        /// The app key is not checked.
        /// </summary>
        public static void Login(string appKey, string account, string token, LoginResultDelegate cb)
        {
            lock (Service.Sync)
            {
                bool ok = !string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(token);
                if (ok)
                {
                    Service.CurrentAccount = account;
                }
                foreach (var step in new[] { NIMLoginStep.kNIMLoginStepLinking, NIMLoginStep.kNIMLoginStepLink, NIMLoginStep.kNIMLoginStepLogining })
                {
                    var result = new NIMLoginResult { LoginStep = step, Code = ResponseCode.kNIMResSuccess };
                    Service.Post(() => cb?.Invoke(result));
                }
                var last = new NIMLoginResult
                {
                    LoginStep = NIMLoginStep.kNIMLoginStepLogin,
                    Code = ok ? ResponseCode.kNIMResSuccess : ResponseCode.kNIMResUidPassError
                };
                Service.Post(() => cb?.Invoke(last));
            }
        }

        /// <summary>
        /// Ends the login (there is then no current account) and calls back. Rooms joined stay
        /// joined: a chat room has its own link, as with the real SDK; ChatRoomApi.Exit leaves them.
        /// </summary>
        public static void Logout(NIMLogoutType logoutType, LogoutResultDelegate cb)
        {
            lock (Service.Sync)
            {
                Service.CurrentAccount = null;
                Service.Post(() => cb?.Invoke(new NIMLogoutResult()));
            }
        }

        /// <summary>The in-process link never drops, so the callback is never called.</summary>
        public static void RegDisconnectedCb(Action cb)
        {
        }

        /// <summary>
        /// A process has one client, and another login in it replaces the account rather than
        /// kicking it out, so the callback is never called.
        /// </summary>
        public static void RegKickoutCb(Action<NIMKickoutResult> cb)
        {
        }
    }

    /// <summary>
    /// A static class rather than a namespace, so that both <c>NIM.Plugin.ChatRoom</c> and, after
    /// <c>using NIM;</c>, <c>Plugin.ChatRoom</c> name it, as the callers write.
    /// </summary>
    public static class Plugin
    {
        public static class ChatRoom
        {
            public delegate void RequestLoginInfoDelegate(ResponseCode ret, string result);

            /// <summary>
            /// Answers kNIMResSuccess with the login info of the current account for the room
            /// (JSON with room_id and account, which ChatRoomApi.Login reads), or kNIMResForbidden
            /// and null when no account is logged in. The extension is not used.
            /// </summary>
            public static void RequestLoginInfo(long roomId, RequestLoginInfoDelegate cb, string jsonExtension = null)
            {
                lock (Service.Sync)
                {
                    string account = Service.CurrentAccount;
                    if (account == null)
                    {
                        Service.Post(() => cb?.Invoke(ResponseCode.kNIMResForbidden, null));
                        return;
                    }
                    string info = new JObject { ["room_id"] = roomId, ["account"] = account }.ToString(Formatting.None);
                    Service.Post(() => cb?.Invoke(ResponseCode.kNIMResSuccess, info));
                }
            }
        }
    }

    /// <summary>The state of the in-process service and its callback thread.</summary>
    internal static class Service
    {
        /// <summary>Guards the state below; callbacks are queued while it is held.</summary>
        internal static readonly object Sync = new object();

        /// <summary>The account logged in by ClientAPI.Login, or null.</summary>
        internal static string CurrentAccount;

        /// <summary>The members of each room, in the order they entered.</summary>
        internal static readonly Dictionary<long, List<NIMChatRoom.MemberInfo>> Rooms = new Dictionary<long, List<NIMChatRoom.MemberInfo>>();

        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();

        static Service()
        {
            new Thread(Run) { IsBackground = true, Name = "NIM callbacks" }.Start();
        }

        internal static void Post(Action callback)
        {
            Queue.Add(callback);
        }

        private static void Run()
        {
            foreach (var callback in Queue.GetConsumingEnumerable())
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    // A throwing handler must not stop the callbacks of everyone else.
                    Console.Error.WriteLine("NIM stand-in: a callback threw: " + e);
                }
            }
        }
    }
}

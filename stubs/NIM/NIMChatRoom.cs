// Stand-in for the NIM instant-messaging SDK (C# wrapper, namespace NIMChatRoom): plain in-process
// replacement of the chat rooms. A room exists once someone enters it; the members are the accounts
// that entered it in this process (see NIM.cs for the current account and the callback thread).
//
// One process has one set of static events, shared by every account logged in here. The real
// service calls each client back; here each event is raised once per happening, when at least one
// member would receive it:
// - ReceiveMessageHandler: once per message, when the room has a member other than the sender
//   (a client does not receive its own messages);
// - ReceiveNotificationHandler: MemberIn once per entry (the entrant receives it too),
//   MemberExit once per exit when members remain.
using System;
using System.Collections.Generic;
using System.Linq;
using NIM;
using Newtonsoft.Json.Linq;
using NimUtility.Json;

namespace NIMChatRoom
{
    public enum NIMChatRoomLoginStep
    {
        kNIMChatRoomLoginStepRoomAuthOver = 5,
    }

    public enum NIMChatRoomOnlineState
    {
        kNIMChatRoomOnlineStateOffline = 0,
        kNIMChatRoomOnlineStateOnline = 1,
        /// <summary>The same state under the name another SDK version gives it.</summary>
        Online = kNIMChatRoomOnlineStateOnline,
    }

    public enum NIMChatRoomNotificationType
    {
        kNIMChatRoomNotificationIdMemberIn = 312,
        kNIMChatRoomNotificationIdMemberExit = 313,
    }

    public enum NIMChatRoomMsgType
    {
        kNIMChatRoomMsgTypeText = 0,
    }

    public enum NIMChatRoomGetMemberType
    {
        /// <summary>Members with a fixed role; nobody has one in the stand-in.</summary>
        kNIMChatRoomGetMemberTypeSolid = 0,
        /// <summary>Members present because they entered: all members in the stand-in.</summary>
        kNIMChatRoomGetMemberTypeTemp = 1,
    }

    public delegate void ChatRoomLoginDelegate(NIMChatRoomLoginStep loginStep, ResponseCode errorCode, ChatRoomInfo roomInfo, MemberInfo memberInfo);

    public class ChatRoomInfo
    {
        public long RoomId { get; set; }
    }

    public class MemberInfo
    {
        public string MemberId { get; set; }
        public string Nick { get; set; }
        public string MemberIcon { get; set; }
        public NIMChatRoomOnlineState OnlineState { get; set; }

        internal MemberInfo Copy()
        {
            return (MemberInfo)MemberwiseClone();
        }
    }

    /// <summary>What enters the room with the member: its icon, and its nick (default: the account).</summary>
    public class LoginData
    {
        public string Icon { get; set; }
        public string Nick { get; set; }
    }

    /// <summary>The data of a notification: who entered or left.</summary>
    public class NotificationData
    {
        public string OperatorId { get; set; }
        public string OperatorNick { get; set; }
    }

    public class Notification
    {
        public NIMChatRoomNotificationType Type { get; set; }
        public NotificationData InnerData { get; set; }
    }

    public class Message
    {
        public long RoomId { get; set; }
        public NIMChatRoomMsgType MessageType { get; set; }
        public string MessageAttachment { get; set; }
        /// <summary>Given a new unique id by SendMessage when empty.</summary>
        public string ClientMsgId { get; set; }
        public JsonExtension Extension { get; set; }

        internal Message Copy()
        {
            return (Message)MemberwiseClone();
        }
    }

    public static class ChatRoomApi
    {
        public delegate void SendMessageDelegate(long roomId, ResponseCode code, Message message);
        public delegate void ReceiveMessageDelegate(long roomId, Message message);
        public delegate void ReceiveNotificationDelegate(long roomId, Notification notification);
        public delegate void QueryMembersResultDelegate(long roomId, ResponseCode code, MemberInfo[] members);

        public static event ChatRoomLoginDelegate LoginHandler;
        public static event SendMessageDelegate SendMessageHandler;
        public static event ReceiveMessageDelegate ReceiveMessageHandler;
        public static event ReceiveNotificationDelegate ReceiveNotificationHandler;

        /// <summary>Nothing to set up in process.</summary>
        public static void Init()
        {
        }

        /// <summary>
        /// Enters the room as the account of the login info (from NIM.Plugin.ChatRoom.RequestLoginInfo):
        /// LoginHandler gets kNIMChatRoomLoginStepRoomAuthOver, kNIMResSuccess, the room and the member,
        /// then the room gets a MemberIn notification (not when the account was in already).
        /// Login info that is malformed or for another room gives kNIMResParameterError.
        /// </summary>
        public static void Login(long roomId, string loginInfo, LoginData data = null)
        {
            string account = ReadAccount(roomId, loginInfo);
            var room = new ChatRoomInfo { RoomId = roomId };
            lock (Service.Sync)
            {
                if (account == null)
                {
                    Service.Post(() => LoginHandler?.Invoke(NIMChatRoomLoginStep.kNIMChatRoomLoginStepRoomAuthOver, ResponseCode.kNIMResParameterError, room, null));
                    return;
                }
                if (!Service.Rooms.TryGetValue(roomId, out var members))
                {
                    members = new List<MemberInfo>();
                    Service.Rooms.Add(roomId, members);
                }
                var member = members.Find(m => m.MemberId == account);
                bool entered = member == null;
                if (entered)
                {
                    member = new MemberInfo { MemberId = account, OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline };
                    members.Add(member);
                }
                member.Nick = string.IsNullOrEmpty(data?.Nick) ? account : data.Nick;
                member.MemberIcon = data?.Icon;
                var copy = member.Copy();
                Service.Post(() => LoginHandler?.Invoke(NIMChatRoomLoginStep.kNIMChatRoomLoginStepRoomAuthOver, ResponseCode.kNIMResSuccess, room, copy));
                if (entered)
                {
                    Notify(roomId, NIMChatRoomNotificationType.kNIMChatRoomNotificationIdMemberIn, member);
                }
            }
        }

        /// <summary>The current account leaves the room; the members left get a MemberExit notification.</summary>
        public static void Exit(long roomId)
        {
            lock (Service.Sync)
            {
                var member = Me(roomId);
                if (member == null)
                {
                    return;
                }
                var members = Service.Rooms[roomId];
                members.Remove(member);
                if (members.Count == 0)
                {
                    Service.Rooms.Remove(roomId);
                }
                else
                {
                    Notify(roomId, NIMChatRoomNotificationType.kNIMChatRoomNotificationIdMemberExit, member);
                }
            }
        }

        /// <summary>
        /// Sends as the current account. SendMessageHandler gets kNIMResSuccess and the message, and a
        /// copy (RoomId set to the room) goes to ReceiveMessageHandler once if the room has another
        /// member. kNIMResForbidden when the current account is not in the room;
        /// kNIMResParameterError for a null message.
        /// </summary>
        public static void SendMessage(long roomId, Message msg)
        {
            lock (Service.Sync)
            {
                if (msg == null)
                {
                    Service.Post(() => SendMessageHandler?.Invoke(roomId, ResponseCode.kNIMResParameterError, null));
                    return;
                }
                if (string.IsNullOrEmpty(msg.ClientMsgId))
                {
                    msg.ClientMsgId = Guid.NewGuid().ToString("N");
                }
                if (Me(roomId) == null)
                {
                    Service.Post(() => SendMessageHandler?.Invoke(roomId, ResponseCode.kNIMResForbidden, msg));
                    return;
                }
                var received = msg.Copy();
                received.RoomId = roomId;
                Service.Post(() => SendMessageHandler?.Invoke(roomId, ResponseCode.kNIMResSuccess, msg));
                if (Service.Rooms[roomId].Count > 1)
                {
                    Service.Post(() => ReceiveMessageHandler?.Invoke(roomId, received));
                }
            }
        }

        /// <summary>
        /// Calls back with copies of the room's members, online all, in the order they entered, at
        /// most limit; none for kNIMChatRoomGetMemberTypeSolid. The time offset is not used.
        /// kNIMResForbidden and null when the current account is not in the room.
        /// </summary>
        public static void QueryMembersOnline(long roomId, NIMChatRoomGetMemberType type, long timeOffset, int limit, QueryMembersResultDelegate cb)
        {
            lock (Service.Sync)
            {
                if (Me(roomId) == null)
                {
                    Service.Post(() => cb?.Invoke(roomId, ResponseCode.kNIMResForbidden, null));
                    return;
                }
                var members = type == NIMChatRoomGetMemberType.kNIMChatRoomGetMemberTypeTemp
                    ? Service.Rooms[roomId].Take(limit).Select(m => m.Copy()).ToArray()
                    : new MemberInfo[0];
                Service.Post(() => cb?.Invoke(roomId, ResponseCode.kNIMResSuccess, members));
            }
        }

        /// <summary>The current account's entry in the room, or null. Call with Service.Sync held.</summary>
        private static MemberInfo Me(long roomId)
        {
            string account = Service.CurrentAccount;
            return account != null && Service.Rooms.TryGetValue(roomId, out var members)
                ? members.Find(m => m.MemberId == account)
                : null;
        }

        private static void Notify(long roomId, NIMChatRoomNotificationType type, MemberInfo member)
        {
            var notification = new Notification
            {
                Type = type,
                InnerData = new NotificationData { OperatorId = member.MemberId, OperatorNick = member.Nick }
            };
            Service.Post(() => ReceiveNotificationHandler?.Invoke(roomId, notification));
        }

        /// <summary>The account of login info for this room, or null.</summary>
        private static string ReadAccount(long roomId, string loginInfo)
        {
            try
            {
                var info = JObject.Parse(loginInfo ?? "");
                string account = (long?)info["room_id"] == roomId ? (string)info["account"] : null;
                return string.IsNullOrEmpty(account) ? null : account;
            }
            catch (Exception e) when (e is Newtonsoft.Json.JsonException || e is ArgumentException || e is InvalidCastException)
            {
                return null;
            }
        }
    }
}

/*
 * Adapts the WelmeLia client callbacks of IClientListner into .NET events. Each on-method checks
 * for subscribers and, if there are any, copies the callback's data into this namespace's own
 * argument types, then raises the event on the same thread. Member presence is reduced to a join
 * or exit state.
 */
using System;
using System.Linq;
using WelmeLia;

namespace MelvoLor.Core.Helpers
{
    public class XmppClientListner : IClientListner
    {
        public event EventHandler Login;
        public void onLogin()
        {
            if (Login != null)
            {
                Login(this, EventArgs.Empty);
            }
        }

        public event EventHandler<DisconnectEventArgs> Disconnect;
        public void onDisconnect(int error)
        {
            if (Disconnect != null)
            {
                var evt = new DisconnectEventArgs();
                evt.Error = error;
                Disconnect(this, evt);
            }
        }

        public event EventHandler<RecvChatroomMessageEventArgs> RecvChatroomMessage;
        /// <summary>
        /// The parameter is qualified with WelmeLia because, inside this namespace, the unqualified
        /// ChatMessage names the local class below, which takes precedence over the using
        /// directive. The object created below is that local type.
        /// </summary>
        public void onRecvChatroomMessage(WelmeLia.ChatMessage message)
        {
           
            // Copies the four fields; nothing is built when no one subscribes.
            if (RecvChatroomMessage != null)
            {
                var evt = new RecvChatroomMessageEventArgs();
                evt.ChatMessage = new ChatMessage();
                evt.ChatMessage.From = message.from;
                evt.ChatMessage.To = message.to;
                evt.ChatMessage.SessionType = message.sessionType;
                evt.ChatMessage.Text = message.text;
                RecvChatroomMessage(this, evt);
            }
        }


        public event EventHandler<ChatroomMemberChangedEventArgs> ChatroomMemberChanged;
        public void onChatroomMemberChanged(string roomid, PresenceEvent presence)
        {
            if (ChatroomMemberChanged != null)
            {
                var evt = new ChatroomMemberChangedEventArgs();
                evt.RoomId = roomid;
                evt.Presence = new Presence();

                // Only two presence states map. Any other state throws ArgumentOutOfRangeException
                // back to the caller of the callback, and only when there is a subscriber, since
                // this switch sits inside the null test.
                switch (presence.state)
                {
                    case PresenceEvent.Presence.AvailableOnline:
                        evt.Presence.PresenceState = PresenceState.JoinChatroom;
                        break;
                    case PresenceEvent.Presence.Offline:
                        evt.Presence.PresenceState = PresenceState.ExitChatroom;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                evt.Presence.UserId = presence.userid;
                ChatroomMemberChanged(this, evt);
            }
        }
    }


    /// <summary>
    /// App-side copy of a chat message, independent of the WelmeLia type.
    /// </summary>
    public class ChatMessage
    {
        public String From { get; set; }
        public String To { get; set; }
        public Int32 SessionType { get; set; }
        public String Text { get; set; }
    }

    public class RecvChatroomMessageEventArgs : EventArgs
    {
        public ChatMessage ChatMessage { get; set; }
    }

    public class Presence
    {
        public String UserId { get; set; }
        public PresenceState PresenceState { get; set; }
    }

    public class ChatroomMemberChangedEventArgs : EventArgs
    {
        public Presence Presence { get; set; }
        public String RoomId { get; set; }
    }


    /// <summary>
    /// Error carries the integer code passed to onDisconnect, unchanged.
    /// </summary>
    public class DisconnectEventArgs : EventArgs
    {
        public Int32 Error { get; set; }
    }
}

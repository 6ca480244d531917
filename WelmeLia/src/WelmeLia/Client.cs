/*
 * Connects a native WelmeLia client to a managed IClientListner. Handlers are kept in delegate
 * fields and turned into function pointers that are written into a native callback table. When
 * native code calls them, they read native strings from raw memory into .NET strings and events
 * for the listener. setupDelegate has to run before buildCallbacks. The delegate fields must stay
 * set for as long as native code can call back. Dispose picks one of two release paths by the
 * disposing flag.
 */
using System;
using System.Text;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace WelmeLia
{
  public unsafe partial class Client: IDisposable
  {
    private delegate void OnConnectDelegate(
      void* client,
      int e);

    private delegate void OnRecvMessageDelegate(
      void* client,
      WelmeLiaMessage* message);

    private delegate void OnChatroomMemberChangedDelegate(
        void* client,
        std.basic_string* roomid,
        std.basic_string* from,
        int presence);

    private OnConnectDelegate _onLoginDelegate;     // Prevents handler from being GC
    /// <summary>
    /// Holds onDisconnect, not a connect handler; buildCallbacks puts it in the second slot of the
    /// table.
    /// </summary>
    private OnConnectDelegate _onConnectDelegate;   // Prevents handler from being GC
    private OnRecvMessageDelegate _onRecvMessageDelegate; // Prevents handler from being GC
    private OnRecvMessageDelegate _onRecvChatroomMessageDelegate; // Prevents handler from being GC
    private OnChatroomMemberChangedDelegate _onChatroomMemberChangedDelegate; // Prevents handler from being GC
    private WelmeLiaClient* _pimpl;
    private IClientListner _listener;

    private void onLogin(void* client, int e)
    {
      // Reading the field once into a local means the null check and the call see the same
      // listener even if _listener is replaced between them.
      IClientListner listener = _listener;
      if (listener != null)
      {
        listener.onLogin();
      }
    }

    private void onChatroomMemberChanged(void* client, std.basic_string* roomid, std.basic_string* member, int presence)
    {
      const int kPersenceOffline = 5;
      PresenceEvent presenceEvent;
      PresenceEvent.Presence state = default(PresenceEvent.Presence);
      // Only presence 0 (reported as joinRoom) and 5 (reported as exitRoom) reach the listener;
      // for example, presence 3 returns early and raises no event.
      if (presence != 0)
      {
        if (presence != kPersenceOffline)
        {
          return;
        }
        state = PresenceEvent.Presence.exitRoom;
      }
      else
      {
        state = PresenceEvent.Presence.joinRoom;
      }
      // Strings are decoded only when a listener exists, so an event nobody listens to copies
      // nothing.
      if (_listener != null)
      {
        presenceEvent = new PresenceEvent();
        presenceEvent.userid = decodeString(member);
        presenceEvent.state = state;
        _listener.onChatroomMemberChanged(decodeString(roomid), presenceEvent);
      }
    }

    private void setupDelegate()
    {
      // Must run before buildCallbacks, because GetFunctionPointerForDelegate throws on a null
      // delegate.
      _onLoginDelegate = onLogin;
      _onConnectDelegate = onDisconnect;
      _onRecvMessageDelegate = onRecvChatMessage;
      _onRecvChatroomMessageDelegate = onRecvChatroomMessage;
      _onChatroomMemberChangedDelegate = onChatroomMemberChanged;
    }

    private WelmeLiaClientCallbacks* buildCallbacks(WelmeLiaClientCallbacks* t)
    {
      // Fills six 4-byte slots of t in this order: login, disconnect, chat message, chatroom
      // message and member change, then writes 0 into the sixth slot.
      IntPtr functionPointer = IntPtr.Zero;
      functionPointer = Marshal.GetFunctionPointerForDelegate(_onLoginDelegate);
      *(int*)t = functionPointer.ToInt32();
      functionPointer = Marshal.GetFunctionPointerForDelegate(_onConnectDelegate);
      *(int*)((nint)t + 4) = functionPointer.ToInt32();
      functionPointer = Marshal.GetFunctionPointerForDelegate(_onRecvMessageDelegate);
      *(int*)((nint)t + 8) = functionPointer.ToInt32();
      functionPointer = Marshal.GetFunctionPointerForDelegate(_onRecvChatroomMessageDelegate);
      *(int*)((nint)t + 12) = functionPointer.ToInt32();
      functionPointer = Marshal.GetFunctionPointerForDelegate(_onChatroomMemberChangedDelegate);
      *(int*)((nint)t + 16) = functionPointer.ToInt32();
      *(int*)((nint)t + 20) = 0;
      return t;
    }

    private string decodeString(/*const std::string*/std.basic_string* utf8str)
    {
      byte[] byteArray;
      sbyte* strptr;
      // Reads the length at byte 16 and the capacity at byte 20 of the string object. With
      // capacity 16 or more, the characters are behind a pointer stored at byte 0; otherwise they
      // sit inline at the start of the object. For example, length 5 with capacity 15 copies 5
      // bytes straight from the object itself.
      uint len = *(uint*)((nint)utf8str + 16);
      byteArray = new byte[len];
      uint i = 0;
      if (0 < len)
      {
        std.basic_string* capacityPtr = (std.basic_string*)((nint)utf8str + 20);
        do
        {
          if (16 <= *(uint*)capacityPtr)
          {
            strptr = (sbyte*)*(int*)utf8str;
          }
          else
          {
            strptr = (sbyte*)utf8str;
          }
          byteArray[i] = (byte)*(strptr + i);
          i = i + 1;
        } while (i < *(uint*)((nint)utf8str + 16));
      }
      // The bytes are decoded as UTF-8 only after the whole copy, so a multi-byte character is
      // never split; length 0 yields an empty string.
      return new System.Text.UTF8Encoding().GetString(byteArray);
    }

    private ChatMessage castXmppMessage(WelmeLiaMessage* message)
    {
      ChatMessage chatMessage = new ChatMessage(ChatMessage.MessageType.xmlChat);
      // The three strings lie 24 bytes apart in the message (from at 4, to at 28, text at 52),
      // which is the span of the string layout that decodeString reads.
      chatMessage.text = decodeString((std.basic_string*)((nint)message + 52));
      chatMessage.to = decodeString((std.basic_string*)((nint)message + 28));
      chatMessage.from = decodeString((std.basic_string*)((nint)message + 4));
      return chatMessage;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Dispose() passes true; any other caller passing false takes the second branch, and each
      // branch hands off to its own release method.
      if (disposing)
      {
        releaseOnDispose();
      }
      else
      {
        releaseOnFinalize();
      }
    }

    public void Dispose()
    {
      Dispose(disposing: true);
      // Called after the explicit release so that the false path is not run later for the same
      // object.
      GC.SuppressFinalize(this);
    }
  }
}

/*
 * Wraps a native chat client handle. The constructor creates the handle. Each public method
 * encodes its strings as zero-terminated UTF-8, pins them and passes them with the handle to the
 * matching native function. Native events arrive in onDisconnect and onRecvChatroomMessage, which
 * forward them to the listener. Two release methods destroy and free the handle.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace WelmeLia
{
  public unsafe partial class Client
  {
    public Client(IClientListner listener, string ip, int port)
    {
      WelmeLiaClientCallbacks callbacks;
      _listener = listener;
      setupDelegate();
      // fixed pins the byte array, so the pointer stays valid for the native call; the pin ends
      // with the block.
      fixed (byte* ipPtr = encodeString(ip))
      {
        _pimpl = Native.WelmeLiaClient_create((sbyte*)ipPtr, port, buildCallbacks(&callbacks));
      }
    }

    ~Client()
    {
      Dispose(false);
    }

    public void login(string user, string password)
    {
      fixed (byte* userPtr = encodeString(user), passwordPtr = encodeString(password))
      {
        Native.WelmeLiaClient_login(_pimpl, (sbyte*)userPtr, (sbyte*)passwordPtr);
      }
    }

    public void logout()
    {
      Native.WelmeLiaClient_logout(_pimpl);
    }

    public void joinChatroom(string room)
    {
      fixed (byte* roomPtr = encodeString(room))
      {
        Native.WelmeLiaClient_joinChatroom(_pimpl, (sbyte*)roomPtr);
      }
    }

    public void exitChatroom(string room)
    {
      fixed (byte* roomPtr = encodeString(room))
      {
        Native.WelmeLiaClient_exitChatroom(_pimpl, (sbyte*)roomPtr);
      }
    }

    public void sendToChatroom(string room, string text)
    {
      fixed (byte* roomPtr = encodeString(room), textPtr = encodeString(text))
      {
        Native.WelmeLiaClient_sendToChatroom(_pimpl, (sbyte*)roomPtr, (sbyte*)textPtr);
      }
    }

    public void postCommandToChatroom(string room, string json)
    {
      fixed (byte* roomPtr = encodeString(room), jsonPtr = encodeString(json))
      {
        Native.WelmeLiaClient_postCommandToChatroom(_pimpl, (sbyte*)roomPtr, (sbyte*)jsonPtr);
      }
    }

    private void onDisconnect(void* client, int e)
    {
      // Read once into a local, so releaseOnDispose nulling the field between the check and the
      // call cannot cause a null dereference.
      IClientListner listener = _listener;
      if (listener != null)
      {
        listener.onDisconnect(e);
      }
    }

    private void onRecvChatMessage(void* client, WelmeLiaMessage* message)
    {
      // IClientListner has no method for one-to-one messages; they are dropped.
    }

    private void onRecvChatroomMessage(void* client, WelmeLiaMessage* message)
    {
      IClientListner listener = _listener;
      if (listener != null)
      {
        listener.onRecvChatroomMessage(castXmppMessage(message));
      }
    }

    /// <summary>
    /// A null str still works: null + "\0" is "\0", so the native side gets an empty string.
    /// </summary>
    private byte[] encodeString(string str)
    {
      // UTF-8 with a closing zero: the native side takes a const char*.
      return new System.Text.UTF8Encoding().GetBytes(str + "\0");
    }

    private void releaseOnDispose()
    {
      // Destruct runs the native destructor and operator_delete frees the memory; nulling _pimpl
      // afterwards makes a second release a no-op.
      if (_pimpl != null)
      {
        Native.WelmeLiaClient_destruct(_pimpl);
        Native.operator_delete(_pimpl);
        _pimpl = null;
      }
      _listener = null;
    }

    /// <summary>
    /// Unlike releaseOnDispose, this leaves _listener as it is.
    /// </summary>
    private void releaseOnFinalize()
    {
      if (_pimpl != null)
      {
        Native.WelmeLiaClient_destruct(_pimpl);
        Native.operator_delete(_pimpl);
        _pimpl = null;
      }
    }
  }
}

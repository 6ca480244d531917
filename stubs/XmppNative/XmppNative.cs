// Stand-in for the native XMPP client library behind WelmeLia: its value types in the x86 (MSVC)
// layout that 001's Client reads, and the functions the wrapper calls, as a chat server in this
// process. Pointers are 4 bytes (written with ToInt32), so it runs only in an x86 process.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using WelmeLia;

namespace std
{
  // std::string: inline buffer or pointer at +0, size at +16, capacity at +20.
  [StructLayout(LayoutKind.Sequential, Size = 24)]
  [NativeCppClass]
  public struct basic_string
  {
  }
}

namespace WelmeLia
{
  // std::string fields at +4 (from), +28 (to), +52 (text).
  [StructLayout(LayoutKind.Sequential, Size = 76)]
  [NativeCppClass]
  public struct WelmeLiaMessage
  {
  }

  [StructLayout(LayoutKind.Sequential, Size = 4)]
  [NativeCppClass]
  public struct WelmeLiaClient
  {
  }

  // onLogin, onDisconnect, onRecvMessage, onRecvChatroomMessage, onChatroomMemberChanged, 0.
  [StructLayout(LayoutKind.Sequential, Size = 24)]
  [NativeCppClass]
  public struct WelmeLiaClientCallbacks
  {
  }
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
public struct RAYSimpleBot
{
}

public static unsafe class Native
{
  private const int kPresenceJoin = 0;
  private const int kPresenceOffline = 5;

  private class Session
  {
    public IntPtr client;
    public string server;
    public string user;
    public byte[] callbacks = new byte[24];
    public List<string> rooms = new List<string>();
  }

  private static readonly object _lock = new object();
  private static readonly Dictionary<IntPtr, Session> _sessions = new Dictionary<IntPtr, Session>();
  private static readonly Dictionary<string, List<Session>> _rooms = new Dictionary<string, List<Session>>();

  public static WelmeLiaClient* WelmeLiaClient_create(sbyte* ip, int port, WelmeLiaClientCallbacks* callbacks)
  {
    Session session = new Session();
    session.client = Marshal.AllocHGlobal(sizeof(WelmeLiaClient));
    session.server = Marshal.PtrToStringUTF8((IntPtr)ip) + ":" + port;
    Marshal.Copy((IntPtr)callbacks, session.callbacks, 0, 24);
    lock (_lock)
    {
      _sessions[session.client] = session;
    }
    return (WelmeLiaClient*)session.client;
  }

  public static void WelmeLiaClient_login(WelmeLiaClient* client, sbyte* user, sbyte* password)
  {
    Session session = find(client);
    if (session == null || session.user != null)
    {
      return;
    }
    session.user = Marshal.PtrToStringUTF8((IntPtr)user);
    ((delegate* unmanaged<void*, int, void>)slot(session, 0))(client, 0);
  }

  public static void WelmeLiaClient_logout(WelmeLiaClient* client)
  {
    Session session = find(client);
    if (session == null || session.user == null)
    {
      return;
    }
    leaveAll(session, true);
    session.user = null;
    ((delegate* unmanaged<void*, int, void>)slot(session, 4))(client, 0);
  }

  public static void WelmeLiaClient_joinChatroom(WelmeLiaClient* client, sbyte* room)
  {
    Session session = find(client);
    string roomid = Marshal.PtrToStringUTF8((IntPtr)room);
    Session[] members;
    lock (_lock)
    {
      if (session == null || session.user == null || session.rooms.Contains(roomid))
      {
        return;
      }
      List<Session> list;
      if (!_rooms.TryGetValue(session.server + "/" + roomid, out list))
      {
        list = new List<Session>();
        _rooms[session.server + "/" + roomid] = list;
      }
      list.Add(session);
      session.rooms.Add(roomid);
      members = list.ToArray();
    }
    memberChanged(members, roomid, session.user, kPresenceJoin);
  }

  public static void WelmeLiaClient_exitChatroom(WelmeLiaClient* client, sbyte* room)
  {
    Session session = find(client);
    if (session != null)
    {
      leave(session, Marshal.PtrToStringUTF8((IntPtr)room), true);
    }
  }

  public static void WelmeLiaClient_sendToChatroom(WelmeLiaClient* client, sbyte* room, sbyte* text)
  {
    Session session = find(client);
    string roomid = Marshal.PtrToStringUTF8((IntPtr)room);
    Session[] members;
    lock (_lock)
    {
      if (session == null || !session.rooms.Contains(roomid))
      {
        return;
      }
      members = _rooms[session.server + "/" + roomid].ToArray();
    }
    WelmeLiaMessage* message = (WelmeLiaMessage*)Marshal.AllocHGlobal(sizeof(WelmeLiaMessage));
    new Span<byte>(message, sizeof(WelmeLiaMessage)).Clear();
    writeString((std.basic_string*)((nint)message + 4), session.user);
    writeString((std.basic_string*)((nint)message + 28), roomid);
    writeString((std.basic_string*)((nint)message + 52), Marshal.PtrToStringUTF8((IntPtr)text));
    foreach (Session member in members)
    {
      ((delegate* unmanaged<void*, WelmeLiaMessage*, void>)slot(member, 12))((void*)member.client, message);
    }
    freeString((std.basic_string*)((nint)message + 4));
    freeString((std.basic_string*)((nint)message + 28));
    freeString((std.basic_string*)((nint)message + 52));
    Marshal.FreeHGlobal((IntPtr)message);
  }

  public static void WelmeLiaClient_postCommandToChatroom(WelmeLiaClient* client, sbyte* room, sbyte* json)
  {
    // A command reaches the room as a message whose text is the JSON.
    WelmeLiaClient_sendToChatroom(client, room, json);
  }

  public static void WelmeLiaClient_destruct(WelmeLiaClient* client)
  {
    Session session = find(client);
    if (session == null)
    {
      return;
    }
    // The others in its rooms see it leave; the ended client is not called back.
    leaveAll(session, false);
    lock (_lock)
    {
      _sessions.Remove(session.client);
    }
  }

  public static void RAYSimpleBot_destruct(RAYSimpleBot* bot)
  {
  }

  public static void operator_delete(void* ptr)
  {
    // Releases with FreeHGlobal, so this stub only fits blocks from AllocHGlobal, such as the
    // client block that WelmeLiaClient_create returns; C++ operator delete instead returns memory
    // that operator new took from the C++ runtime's heap.
    Marshal.FreeHGlobal((IntPtr)ptr);
  }

  private static Session find(WelmeLiaClient* client)
  {
    Session session;
    lock (_lock)
    {
      _sessions.TryGetValue((IntPtr)client, out session);
    }
    return session;
  }

  // The callbacks table holds 4-byte function pointers (the wrapper's delegates, platform
  // calling convention).
  private static void* slot(Session session, int offset)
  {
    return (void*)new IntPtr(BitConverter.ToInt32(session.callbacks, offset));
  }

  private static void leaveAll(Session session, bool tellSelf)
  {
    string[] rooms;
    lock (_lock)
    {
      rooms = session.rooms.ToArray();
    }
    foreach (string roomid in rooms)
    {
      leave(session, roomid, tellSelf);
    }
  }

  private static void leave(Session session, string roomid, bool tellSelf)
  {
    List<Session> members;
    lock (_lock)
    {
      if (!session.rooms.Remove(roomid))
      {
        return;
      }
      List<Session> list = _rooms[session.server + "/" + roomid];
      members = new List<Session>(list);
      list.Remove(session);
      if (list.Count == 0)
      {
        _rooms.Remove(session.server + "/" + roomid);
      }
    }
    if (!tellSelf)
    {
      members.Remove(session);
    }
    memberChanged(members.ToArray(), roomid, session.user, kPresenceOffline);
  }

  private static void memberChanged(Session[] members, string roomid, string user, int presence)
  {
    std.basic_string* room = (std.basic_string*)Marshal.AllocHGlobal(sizeof(std.basic_string));
    std.basic_string* member = (std.basic_string*)Marshal.AllocHGlobal(sizeof(std.basic_string));
    writeString(room, roomid);
    writeString(member, user);
    foreach (Session session in members)
    {
      ((delegate* unmanaged<void*, std.basic_string*, std.basic_string*, int, void>)slot(session, 16))((void*)session.client, room, member, presence);
    }
    freeString(room);
    freeString(member);
    Marshal.FreeHGlobal((IntPtr)room);
    Marshal.FreeHGlobal((IntPtr)member);
  }

  private static void writeString(std.basic_string* str, string value)
  {
    byte[] bytes = new System.Text.UTF8Encoding().GetBytes(value ?? "");
    byte* buffer = (byte*)str;
    uint capacity = 15;
    if (bytes.Length >= 16)
    {
      // Too long for the inline buffer: the characters go on the heap, the pointer at +0.
      capacity = (uint)bytes.Length;
      buffer = (byte*)Marshal.AllocHGlobal(bytes.Length + 1);
      *(int*)str = ((IntPtr)buffer).ToInt32();
    }
    Marshal.Copy(bytes, 0, (IntPtr)buffer, bytes.Length);
    buffer[bytes.Length] = 0;
    *(uint*)((nint)str + 16) = (uint)bytes.Length;
    *(uint*)((nint)str + 20) = capacity;
  }

  private static void freeString(std.basic_string* str)
  {
    if (16 <= *(uint*)((nint)str + 20))
    {
      Marshal.FreeHGlobal(new IntPtr(*(int*)str));
    }
  }
}

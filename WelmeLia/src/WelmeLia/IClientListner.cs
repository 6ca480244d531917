/*
 * Callbacks a Client owner implements to hear of logins, disconnects, room messages and members.
 */
namespace WelmeLia
{
  public interface IClientListner
  {
    void onLogin();

    void onDisconnect(int error);

    void onRecvChatroomMessage(ChatMessage message);

    void onChatroomMemberChanged(string roomid, PresenceEvent presence);
  }
}

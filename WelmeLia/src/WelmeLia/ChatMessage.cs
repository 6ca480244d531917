/*
 * Holds one chat message as public fields: its kind, sender, receiver, text and session type.
 */
namespace WelmeLia
{
  public class ChatMessage
  {
    public enum MessageType
    {
      xmlChat
    }

    public MessageType type;
    public string from;
    public string to;
    public string text;
    public int sessionType;

    public ChatMessage(MessageType type)
    {
      this.type = type;
    }
  }
}

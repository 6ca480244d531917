namespace WelmeLia
{
  public class PresenceEvent
  {
    // Client sets joinRoom/exitRoom; 003's XmppClientListner reads AvailableOnline/Offline:
    // each pair names one state.
    public enum Presence
    {
      joinRoom,
      AvailableOnline = joinRoom,
      exitRoom,
      Offline = exitRoom
    }

    public string userid;
    public Presence state;
  }
}

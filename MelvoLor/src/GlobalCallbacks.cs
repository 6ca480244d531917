using NIM;

namespace MelvoLor
{
    /// <summary>
    /// The global callbacks of the NIM SDK: a dropped link and a kick-out are logged.
    /// </summary>
    public class GlobalCallbacks
    {
        public void Register()
        {
            ClientAPI.RegDisconnectedCb(OnDisconnected);
            ClientAPI.RegKickoutCb(OnKickout);
        }

        private void OnDisconnected()
        {
            GlobalMethods.LogError("云信连接断开");
        }

        private void OnKickout(NIMKickoutResult result)
        {
            GlobalMethods.LogInfo("云信账号在其他地方登录，被踢下线");
        }
    }
}

namespace MelvoLor.Core.Helpers
{
    /// <summary>
    /// 显示在线状态
    /// </summary>
    public enum PresenceState
    {
        /// <summary>
        /// 加入聊天室
        /// </summary>
        JoinChatroom,
        /// <summary>
        /// 退出聊天室
        /// </summary>
        ExitChatroom

    }
}

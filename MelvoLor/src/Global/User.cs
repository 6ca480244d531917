namespace MelvoLor.Global
{
    /// <summary>
    /// Settings of the signed-in user's IM session.
    /// </summary>
    public static class User
    {
        /// <summary>
        /// The extension passed with a chat-room login-info request (NIM.Plugin.ChatRoom.RequestLoginInfo);
        /// the setting "ChatRoomRequestURL" of the program's config file, empty by default, as the
        /// cloud lesson window passes it.
        /// </summary>
        public static string ChatRoomRequestURL => ServerRequestAndResponseConfigs.Setting("ChatRoomRequestURL", "");
    }
}

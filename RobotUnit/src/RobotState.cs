/*
 * Login status of a Robot; HandleLoginResult sets it to Login.
 */
namespace RobotUnit
{
    public enum RobotState
    {
        NotLogin,
        Login,
        JoinChatroom,
    }
}

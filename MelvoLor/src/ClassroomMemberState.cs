/*
 * Lists the states a classroom member can be in: none, hand raised, or authorized.
 */
namespace MelvoLor
{
    // 课堂成员状态
    public enum ClassroomMemberState : int
    {
        None = 0,
        Handup,
        Authorization,
    }
}

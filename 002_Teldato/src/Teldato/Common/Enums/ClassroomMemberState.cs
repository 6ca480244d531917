namespace Teldato.Common.Enums
{
    /// <summary>
    /// A member's current classroom action.
    /// </summary>
    public enum ClassroomMemberState
    {
        /// <summary>
        /// 无动作
        /// </summary>
        None=0,

        /// <summary>
        /// 举手
        /// </summary>
        Handup = 1,

        /// <summary>
        /// 授权
        /// </summary>
        Authorization = 2
    }

}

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
        Authorization = 2,

        // The same three states under the names the client's screens give them.
        NONE = None,
        NonHandup = None,
        Normal = None,
        不举手不可发言 = None,
        TURN_UP = Handup,
        举手中 = Handup,
        IN_CLASS = Authorization,
        Speaking = Authorization,
        发言中 = Authorization
    }

}

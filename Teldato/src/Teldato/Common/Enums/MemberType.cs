namespace Teldato.Common.Enums
{
    /// <summary>
    /// Role of a classroom member.
    /// </summary>
    public enum MemberType
    {

        /// <summary>
        /// 学生
        /// </summary>
        Student=0,

        /// <summary>
        /// 教师
        /// </summary>
        Teacher = 1   
    }

}

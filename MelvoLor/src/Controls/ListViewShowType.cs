namespace MelvoLor.Controls
{
    /// <summary>
    /// ListView显示类型
    /// </summary>
    enum ListViewShowType
    {
        /// <summary>
        /// 问题
        /// </summary>
        Question,

        /// <summary>
        /// 答案
        /// </summary>
        Answer,

        /// <summary>
        /// 编辑答案？
        /// </summary>
        EditAnswer
    }
}

namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// 课件描述信息
    /// </summary>
    public class TeacherFileInfo
    {
        /// <summary>
        /// Url
        /// </summary>
        public string PptFileUrl;
        /// <summary>
        /// 总页码数
        /// </summary>
        public int TotalPageNumber;
        /// <summary>
        /// 课件来源说明
        /// </summary>
        public string Source;
        /// <summary>
        /// 索引
        /// </summary>
        public int PptIndex;

        /// <summary>
        /// 浅复制
        /// </summary>
        /// <returns></returns>
        public TeacherFileInfo Clone()
        {
            // Builds a new instance with the same URL, page count and source. Later changes to the
            // copy's fields leave this one untouched.
            return new TeacherFileInfo
            {
                PptFileUrl = PptFileUrl,
                TotalPageNumber = TotalPageNumber,
                Source = Source
            };
        }
    }
}

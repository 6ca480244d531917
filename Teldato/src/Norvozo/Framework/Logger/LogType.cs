using System;

namespace Norvozo.Framework.Logger
{
    /// <summary>
    /// Where an appender writes its output.
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// 文件日志记录器
        /// </summary>
        File = 0x000,

        /// <summary>
        /// 控制台前台日志记录器
        /// </summary>
        Console = 0x001
    }
}

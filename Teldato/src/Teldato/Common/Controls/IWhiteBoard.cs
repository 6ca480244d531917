/*
 * Internal contract for a board that takes message data in through a single Input call.
 */
using Teldato.Common.Core.Types;

namespace Teldato.Common.Controls
{
    internal interface IWhiteBoard
    {
        /// <summary>
        /// 将消息放入黑板 
        /// </summary>
        /// <param name="jsonData"></param> 
        void Input(ReceiveAndSendMessageData jsonData);
    }
}

using Teldato.Common.Core.Types;
using Teldato.Common.Core;

namespace Teldato.Common.Controls
{
    /// <summary>
    /// One handler per remote message kind; each receives the remote pen agent that sent it.
    /// </summary>
    public interface IReceiveMessageHandler
    {
        void HandlePenDownMessage(PenAgent remotePenAgent, MouseReceiveMessageData data);
        void HandlePenMoveMessage(PenAgent remotePenAgent, MouseReceiveMessageData data);
        /// <summary>
        /// Pen down, move and up come in that order for a single remote stroke.
        /// </summary>
        void HandlePenUpMessage(PenAgent remotePenAgent, MouseReceiveMessageData data);
        /// <summary>
        /// 开始插入图片
        /// </summary>
        /// <param name="remotePenAgent"></param>
        /// <param name="data"></param>
        void HandleImageBeginMessage(PenAgent remotePenAgent, ImageOperationReceiveData data);
        /// <summary>
        /// 插入图片加载中
        /// </summary>
        /// <param name="remotePenAgent"></param>
        /// <param name="data"></param>
        void HandleImageLoadMessage(PenAgent remotePenAgent, ImageOperationReceiveData data);
        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="remotePenAgent"></param>
        /// <param name="data"></param>
        void HandleUploadImageMessage(PenAgent remotePenAgent, ImageOperationReceiveData data);
        /// <summary>
        /// 图片移动
        /// </summary>
        /// <param name="remotePenAgent"></param>
        /// <param name="data"></param>
        void HandleImageMoveMessage(PenAgent remotePenAgent, ImageOperationReceiveData data);
        /// <summary>
        /// 图片尺寸变动
        /// </summary>
        /// <param name="remotePenAgent"></param> 
        /// <param name="data"></param>
        void HandleImageResizeMessage(PenAgent remotePenAgent, ImageOperationReceiveData data);
        /// <summary>
        /// 完成图片插入
        /// </summary>
        /// <param name="remotePenAgent"></param>
        /// <param name="data"></param>
        void HandleImageEndMessage(PenAgent remotePenAgent, ImageOperationReceiveData data);
        /// <summary>
        /// 删除图片
        /// </summary>
        /// <param name="remotePenAgent"></param>
        /// <param name="data"></param>
        void HandleImageDeleteMessage(PenAgent remotePenAgent, ImageOperationReceiveData data);
        /// <summary>
        /// 插入新的页
        /// </summary>
        /// <param name="remotePenAgent"></param>
        /// <param name="data"></param>
        void HandleInsertNewPageMessage(PenAgent remotePenAgent, InserNewPageMessageReceiveData data);
        /// <summary>
        /// 翻页(与服务器同步)
        /// </summary>
        /// <param name="remotePenAgent"></param>
        /// <param name="data"></param>
        void HandleTurnPageMessage(PenAgent remotePenAgent, ChangePageNumberMessageReceiveData data);
        /// <summary>
        /// 课堂结束
        /// </summary>
        /// <param name="remotePenAgent"></param>
        void HandleClassIsOverMessage(PenAgent remotePenAgent);

        /// <summary>
        /// Adds an office document page image sent by a remote member.
        /// </summary>
        void HandleAddOfficeFileMessage(PenAgent remotePenAgent, AddOfficePictureMessageReceiveData data);
    }
}

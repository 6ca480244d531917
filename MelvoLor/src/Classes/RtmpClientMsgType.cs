namespace MelvoLor.Classes
{
    /// <summary>
    /// The numbers run on from 0 in declared order, so adding or reordering members changes every
    /// later value.
    /// </summary>
    public enum RtmpClientMsgType
    {
        em_RtmpClient_Connecct_Ok=0, //连接成功;
        em_RtmpClient_Connecct_Error, //连接失败
        em_RtmpClient_Socket_Error, //socket错误
        em_RtmpClient_Play_Ok, //play接收成功
        em_RtmpClient_Publish_Ok,  //publish发送成功
        em_RtmpClient_Play_Over,  //play接收结束
        em_RtmpClient_Play_Error, //play接收失败
        em_RtmpClient_Publish_Error, //publish发送失败
        em_RtmpClient_Video_Data,  //视频数据回调!
        em_RtmpClient_Audio_Data,  //音频数据回调!
        em_RtmpClient_Msg_Data,    //INMessage数据回调!
        em_RtmpClient_Net_Pending, //网络缓存不足，请重试!
        em_RtmpClient_Net_Can_Send,  //网络缓存不足恢复正常，可以发送下一帧数据！
    }
}

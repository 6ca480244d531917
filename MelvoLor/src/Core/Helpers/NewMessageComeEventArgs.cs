namespace MelvoLor.Core.Helpers
{
    /// <summary>
    /// 消息输出触发器
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void NewMessageComeEventHandler(object sender, NewMessageComeEventArgs e);
}

namespace MelvoLor.Controls
{
    /// <summary>
    /// 鼠标动作
    /// </summary>
    public enum MouseHandlingMode
    {
        /// <summary>
        /// 啥都不是，就跟路人似的
        /// </summary>
        None,

        /// <summary>
        /// 拖拽，等于干涉了，因为这时候起其他作用呢!
        /// </summary>
        DraggingRectangles,

        /// <summary>
        /// 平移
        /// </summary>
        Panning,

        /// <summary>
        /// 缩放？
        /// </summary>
        Zooming,

        /// <summary>
        /// 拖拽缩放
        /// </summary>
        DragZooming
    } ;
}

using System;
using System.Drawing;
namespace Teldato.Common.Enums
{
    /// <summary>
    /// Tool choice stored as bit flags.
    /// </summary>
    [Flags]
    public enum MouseSelectType
    {
        /// <summary>
        /// 箭头
        /// </summary>
        Arrow = 0x00,

        /// <summary>
        /// 无
        /// </summary>
        None = 0x00,

        /// <summary>
        /// 钢笔
        /// </summary>
        Pen = 0x01,

        /// <summary>
        /// 橡皮擦
        /// </summary>
        Cleaner = 0x02,
        

        /// <summary>
        /// 画笔-框选
        /// </summary>
        Selected = 0x04,

        /// <summary>
        /// 橡皮擦
        /// </summary>
        Delete = 0x08,
        


        /// <summary>
        /// 形状
        /// </summary>
        Shapes = ShapeLine + ShapePolyLine + ShapeRectangle + ShapeEllipse + ShapeCircle + ShapeSquare,

        /// <summary>
        /// 直线
        /// </summary>
        ShapeLine = 0x010,

        /// <summary>
        /// 折线
        /// </summary>
        ShapePolyLine = 0x020,

        /// <summary>
        /// 长方形
        /// </summary>
        ShapeRectangle = 0x40,

        /// <summary>
        /// 椭圆
        /// </summary>
        ShapeEllipse = 0x100,

        /// <summary>
        /// 圆形
        /// </summary>
        ShapeCircle = 0x200,

        /// <summary>
        /// 正方形
        /// </summary>
        ShapeSquare = 0x080,


        /// <summary>
        /// 实心形状
        /// </summary>
        FillShapes = ShapeFillRectangle + ShapeFillEllipse + ShapeFillCircle + ShapeFillSquare,

        /// <summary>
        /// 实心长方形
        /// </summary>
        ShapeFillRectangle = 0x1000,

        /// <summary>
        /// 实心椭圆
        /// </summary>
        ShapeFillEllipse = 0x4000,

        /// <summary>
        /// 实心圆形
        /// </summary>
        ShapeFillCircle = 0x8000,

        /// <summary>
        /// 实心正方形
        /// </summary>
        ShapeFillSquare = 0x2000,

        /// <summary>
        /// 教材课件
        /// </summary>
        Office = 0x10000000,

        /// <summary>
        /// 图片
        /// </summary>
        Picture = 0x20000000,

        /// <summary>
        /// 学生图片
        /// </summary>
        StudentPicture = 0x30000000,

        // The toolbox's names for the tools above.
        SketchSelect = Pen,
        EraserSelect = Cleaner,
        PicSelect = Picture,
        PPtSelect = Office,
        StudentImageSelect = StudentPicture,

    }
}

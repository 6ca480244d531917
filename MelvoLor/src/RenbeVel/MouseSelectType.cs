/*
 * Whiteboard tools as flags, where each tool and shape has its own bit and grouped masks can be
 * tested with bitwise AND.
 */
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace MelvoLor.RenbeVel
{
    /// <summary>
    /// 白板工具
    /// </summary>
    [Flags]
    public enum MouseSelectType
    {
        /// <summary>
        /// Arrow and None are zero, so HasFlag(Arrow) is true for every value.
        /// </summary>
        Arrow = 0x0000, //0000 0000 0000 箭头模式

        None = Arrow, //空白模式
        Cleaner = 0x0002, //橡皮模式
        Selected = 0x0004,//选择模式
        Delete = 0x0008,//删除模式
        Pen = 0x0001, //画笔模式

        Office = 0x10000000,//Office文档模式
        Picture = 0x20000000,//Picture图片模式
        /// <summary>
        /// Both document bits are set, not a separate bit.
        /// </summary>
        StudentPicture = Office | Picture,//Student用户上传的图片模式

        /// <summary>
        /// Covers 0x0010 through 0x0200, giving 0x03F0; FillShapes gives 0xF000.
        /// </summary>
        Shapes = ShapeLine | ShapePolyLine | ShapeRectangle | ShapeSquare | ShapeEllipse | ShapeCircle,
        FillShapes = ShapeFillRectangle | ShapeFillSquare | ShapeFillEllipse | ShapeFillCircle,
        ShapeLine = 0x0010,
        ShapePolyLine = 0x0020,
        ShapeRectangle = 0x0040,
        ShapeSquare = 0x0080,
        ShapeEllipse = 0x0100,
        ShapeCircle = 0x0200,
        ShapeFillRectangle = 0x1000,
        ShapeFillSquare = 0x2000,
        ShapeFillEllipse = 0x4000,
        ShapeFillCircle = 0x8000
    }
}

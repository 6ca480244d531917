/*
 * An ink stroke drawn as one straight segment from its first stylus point to its last, whatever
 * points lie between.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows;
using System.Windows.Input;

namespace Teldato.Common.Controls.Strokes
{
    public class LineStroke : Stroke
    {
        public LineStroke(StylusPointCollection pts)
            : base(pts)
        {
            this.StylusPoints = pts;
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            if (null == drawingContext) { throw new ArgumentNullException("drawingContext"); }
            if (null == drawingAttributes) { throw new ArgumentNullException("drawingAttributes"); }

            Point p1;
            Point p2;

            p1 = this.StylusPoints.First().ToPoint();
            p2 = this.StylusPoints.Last().ToPoint();
            SolidColorBrush brush = new SolidColorBrush(drawingAttributes.Color);
            brush.Freeze();
            // The line thickness is DrawingAttributes.Width, and the colour comes from a frozen
            // brush built from DrawingAttributes.Color.
            Pen pen = new Pen(brush, drawingAttributes.Width);

            drawingContext.DrawLine(pen, p1, p2);
        }
    }
}

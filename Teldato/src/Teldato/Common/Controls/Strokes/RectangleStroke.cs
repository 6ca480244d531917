/*
 * An ink stroke drawing the axis-aligned rectangle whose opposite corners are the first and last
 * stylus points. It is outlined, or filled with the stroke color when IsFill is set.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows;
using System.Windows.Input;

namespace Teldato.Common.Controls.Strokes
{
    public class RectangleStroke : Stroke
    {
        bool _isFill;

        public RectangleStroke(StylusPointCollection pts, bool isFill = false)
            : base(pts)
        {
            this.StylusPoints = pts;
            this.IsFill = isFill;
        }

        public bool IsFill
        {
            get { return _isFill; }
            set { _isFill = value; }
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            if (null == drawingContext) { throw new ArgumentNullException("drawingContext"); }
            if (null == drawingAttributes) { throw new ArgumentNullException("drawingAttributes"); }

            Point p1;
            Point p2;

            p1 = this.StylusPoints.First().ToPoint();
            p2 = this.StylusPoints.Last().ToPoint();

            // Min and max per axis let the corners come in any order. For example, p1 (5,2) and p2
            // (1,6) give a rectangle from (1,2) to (5,6), 4 wide and 4 high.
            StylusPoint minPt = new StylusPoint(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y));
            StylusPoint maxPt = new StylusPoint(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));

            SolidColorBrush brush = new SolidColorBrush(drawingAttributes.Color);
            brush.Freeze();
            // The outline thickness is DrawingAttributes.Width, and the same frozen brush also
            // fills the shape when IsFill is true.
            Pen pen = new Pen(brush, drawingAttributes.Width);

            if (IsFill)
            {
                drawingContext.DrawRectangle(brush, pen, new Rect(minPt.ToPoint(), maxPt.ToPoint()));
            }
            else
            {
                drawingContext.DrawRectangle(null, pen, new Rect(minPt.ToPoint(), maxPt.ToPoint()));
            }
        }
    }
}

/*
 * An ink stroke drawing a square anchored at the first stylus point and extending toward the last.
 * It is outlined, or filled with the stroke color when IsFill is set.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows;
using System.Windows.Input;

namespace Teldato.Common.Controls.Strokes
{
    public class SquareStroke : Stroke
    {
        bool _isFill;

        public SquareStroke(StylusPointCollection pts, bool isFill = false)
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


            SolidColorBrush brush = new SolidColorBrush(drawingAttributes.Color);
            brush.Freeze();
            Pen pen = new Pen(brush, drawingAttributes.Width);
            // The side is the shorter of the two drag distances, so the square fits inside the
            // dragged box.
            double len = Math.Min(Math.Abs(p2.X - p1.X), Math.Abs(p2.Y - p1.Y));
            Vector vector = new Vector(len, len);

            // The signs of the offset point the square toward p2's quadrant. For example, p1
            // (10,10) and p2 (4,17) give len 6 and vector (-6,6), so the square spans (4,10) to
            // (10,16). When either coordinate is equal, len is 0 and the sign has no effect.
            if (p2.X <= p1.X && p2.Y >= p1.Y) { vector = new Vector(-len, len); }
            else if (p2.X <= p1.X && p2.Y <= p1.Y) { vector = new Vector(-len, -len); }
            else if (p2.X >= p1.X && p2.Y >= p1.Y) { vector = new Vector(len, len); }
            else if (p2.X >= p1.X && p2.Y <= p1.Y) { vector = new Vector(len, -len); }

            if (IsFill)
            {
                // Rect(Point, Vector) spans from p1 to p1 plus the vector and normalises negative
                // offsets into a positive size.
                drawingContext.DrawRectangle(brush, pen, new Rect(new Point(p1.X, p1.Y), vector));
            }
            else
            {
                drawingContext.DrawRectangle(null, pen, new Rect(new Point(p1.X, p1.Y), vector));
            }
        }
    }
}

/*
 * An ink stroke that draws the axis-aligned ellipse inscribed in the box spanned by its first and
 * last stylus points. It is outlined, or filled with the stroke color when IsFill is set.
 * Intermediate points do not affect the shape.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows;
using System.Windows.Input;

namespace Teldato.Common.Controls.Strokes
{
    public class EllipseStroke : Stroke
    {     
        bool _isFill;

        public EllipseStroke(StylusPointCollection pts, bool isFill = false)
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

            StylusPoint pt1 = this.StylusPoints.First();
            StylusPoint pt2 = this.StylusPoints.Last();

            // Taking the min and max of each coordinate lets the two corners arrive in any order,
            // so dragging up or left works the same as down or right.
            StylusPoint minPt = new StylusPoint(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y));
            StylusPoint maxPt = new StylusPoint(Math.Max(pt1.X, pt2.X), Math.Max(pt1.Y, pt2.Y));


            // Example: points (1,5) and (7,1) give min (1,1) and max (7,5). That puts the centre
            // at (4,3), with horizontal radius 3 and vertical radius 2.
            Point point = new Point((minPt.X + maxPt.X) / 2, (minPt.Y + maxPt.Y) / 2);
            double rh = (maxPt.X - minPt.X) / 2;
            // This is max minus min, so rs is never negative; for the example above it is 2.
            double rs = (maxPt.Y - minPt.Y) / 2;


            SolidColorBrush brush = new SolidColorBrush(drawingAttributes.Color);
            brush.Freeze();
            // The pen thickness is DrawingAttributes.Width, and the frozen brush is shared by the
            // pen and the fill.
            Pen pen = new Pen(brush, drawingAttributes.Width);

            // Passing null as the fill draws only the outline.
            if (IsFill)
            {
                drawingContext.DrawEllipse(brush, pen, point, rh, rs);
            }
            else
            {
                drawingContext.DrawEllipse(null, pen, point, rh, rs);
            }
        }

    }

}

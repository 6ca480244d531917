/*
 * A custom WPF ink stroke that renders as a circle, either outlined or filled with the stroke
 * color. Only the first and last stylus points are used, as the two ends of a diameter. Any points
 * between them are ignored.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows;
using System.Windows.Input;

namespace Teldato.Common.Controls.Strokes
{
    public class CircleStroke : Stroke
    {
        bool _isFill;

        public CircleStroke(StylusPointCollection pts, bool isFill = false)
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
            StylusPoint pt1 = this.StylusPoints.First();
            StylusPoint pt2 = this.StylusPoints.Last();

            if (null == drawingContext) { throw new ArgumentNullException("drawingContext"); }
            if (null == drawingAttributes) { throw new ArgumentNullException("drawingAttributes"); }

            // The centre is the midpoint of the two points, and the radius is half their distance.
            // For example, (0,0) and (6,8) give centre (3,4), distance 10 and radius 5.
            Point point = new Point((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
            double r = Math.Sqrt(Math.Pow(pt1.X - pt2.X, 2) + Math.Pow(pt1.Y - pt2.Y, 2)) / 2;

            // One frozen brush serves as both the outline pen's brush and, when filled, the
            // interior.
            SolidColorBrush brush = new SolidColorBrush(drawingAttributes.Color);
            brush.Freeze();
            // The outline thickness comes from DrawingAttributes.Width.
            Pen pen = new Pen(brush, drawingAttributes.Width);

            // A null fill brush makes DrawEllipse stroke the outline only.
            if (IsFill)
            {
                drawingContext.DrawEllipse(brush, pen, point, r, r);
            }
            else
            {
                drawingContext.DrawEllipse(null, pen, point, r, r);
            }
        }
    }
}

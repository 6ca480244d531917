/*
 * A freehand ink stroke that smooths its stylus points into a chain of quadratic Bézier segments
 * and strokes them as one open path. It also strokes zero-radius ellipses at the start point and
 * at the path's end.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows;
using System.Windows.Input;

namespace Teldato.Common.Controls.Strokes
{
    public class PenStroke : Stroke
    {
        public PenStroke(StylusPointCollection pts)
            : base(pts)
        {
            this.StylusPoints = pts;
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            if (null == drawingContext) { throw new ArgumentNullException("drawingContext"); }
            if (null == drawingAttributes) { throw new ArgumentNullException("drawingAttributes"); }

            SolidColorBrush brush = new SolidColorBrush(drawingAttributes.Color);
            brush.Freeze();
            // Unlike the shape strokes, the pen thickness here comes from
            // DrawingAttributes.Height.
            Pen pen = new Pen(brush, drawingAttributes.Height);
            PathGeometry pathGeometry = new PathGeometry();
            PathFigure pathFigure = new PathFigure();

            pathFigure.IsClosed = false;

            drawingContext.DrawEllipse(Brushes.Transparent, pen,
                                       new Point(this.StylusPoints.First().X,
                                                 this.StylusPoints.First().Y), 0, 0);

            // Each segment uses a real point as its control point and ends at the midpoint to the
            // next point. The first pass adds a zero-length segment at the start. For example,
            // A(0,0), B(4,0), C(4,4) give ends A, (2,0) and (4,2), so the curve stops at (4,2),
            // not at C.
            Point previousPoint = pathFigure.StartPoint =
                new Point(this.StylusPoints[0].X, this.StylusPoints[0].Y);
            for (int i = 0; i < this.StylusPoints.Count; i++) {
                Point currentPoint = new Point(this.StylusPoints[i].X, this.StylusPoints[i].Y);
                Point centralPoint = new Point((previousPoint.X + currentPoint.X) / 2, (previousPoint.Y + currentPoint.Y) / 2);
                pathFigure.Segments.Add(new QuadraticBezierSegment(previousPoint, centralPoint, true));
                previousPoint = currentPoint;
            }

            // At least two points are needed to read the second-to-last index.
            if (this.StylusPoints.Count > 1) {
                StylusPoint last = this.StylusPoints[this.StylusPoints.Count - 1];
                StylusPoint secondTolast = this.StylusPoints[this.StylusPoints.Count - 2];

                // The path ends at the midpoint of the last two points, so the end ellipse sits
                // there. When the two points coincide, that midpoint is the last point itself.
                if (last == secondTolast) {
                    drawingContext.DrawEllipse(Brushes.Transparent, pen,
                        new Point(last.X, last.Y), 0, 0);
                }
                else {
                    Point point = new Point((last.X + secondTolast.X) / 2, (last.Y + secondTolast.Y) / 2);
                    drawingContext.DrawEllipse(Brushes.Transparent, pen, point, 0, 0);
                }
            }

            pathGeometry.Figures.Add(pathFigure);
            // The fill is transparent and the figure is open, so only the stroked curve shows.
            drawingContext.DrawGeometry(Brushes.Transparent, pen, pathGeometry);
        }
    }
}

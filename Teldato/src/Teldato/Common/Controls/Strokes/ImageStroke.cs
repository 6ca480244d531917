/*
 * An ink stroke that carries an image together with a tag and a URL string. It draws the image
 * stretched over the bounding box of all its stylus points. Top, Left, Width and Height are
 * recomputed on every read by scanning StylusPoints, so they always reflect the current points
 * rather than a cached box.
 */
using System;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows;
using System.Windows.Input;

namespace Teldato.Common.Controls.Strokes
{
    public class ImageStroke : Stroke
    {
        ImageSource _imageSource;
        private string _httpUrl;
        /// <summary>
        /// The setter of ViewTag is private, and in this class only the constructor assigns it.
        /// </summary>
        private string _viewTag;

        public ImageStroke(StylusPointCollection pts, ImageSource imageSource, string viewTag, string httpUrl)
            : base(pts)
        {
            this.StylusPoints = pts;
            this.ImageSource = imageSource;
            this.ViewTag = viewTag;
            this.HttpUrl = httpUrl;

        }


        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set { _imageSource = value; }
        }

        public string HttpUrl
        {
            get { return _httpUrl; }
            set { _httpUrl = value; }
        }

        public string ViewTag
        {
            get { return _viewTag; }
            private set { _viewTag = value; }
        }

        /// <summary>
        /// Top and Left are the smallest Y and X over all points.
        /// </summary>
        public double Top
        {
            get { return GetTheLeftTopPoint().Y; }
        }

        public double Left
        {
            get { return GetTheLeftTopPoint().X; }
        }

        /// <summary>
        /// Each read scans the points twice. For example, points (2,3), (10,1) and (6,7) give
        /// left-top (2,1) and right-bottom (10,7), so Width is 8 and Height is 6.
        /// </summary>
        public double Height
        {
            get
            {
                return GetTheRightBottomPoint().Y - GetTheLeftTopPoint().Y; ;
            }
        }

        public double Width
        {
            get
            {
                return GetTheRightBottomPoint().X - GetTheLeftTopPoint().X;
            }
        }

        /// <summary>
        /// X and Y are minimised independently, so the returned corner need not be one of the
        /// stylus points.
        /// </summary>
        private Point GetTheLeftTopPoint()
        {
            if (this.StylusPoints == null)
            {
                throw new ArgumentNullException("StylusPoints");
            }

            // Starts at double.MaxValue so any point replaces it; each coordinate keeps its own
            // smallest value.
            StylusPoint temp = new StylusPoint(double.MaxValue, double.MaxValue);

            foreach (StylusPoint item in this.StylusPoints)
            {
                if (item.X < temp.X)
                {
                    temp.X = item.X;
                }
                if (item.Y < temp.Y)
                {
                    temp.Y = item.Y;
                }
            }
            return temp.ToPoint();
        }

        /// <summary>
        /// This mirrors GetTheLeftTopPoint: it takes each coordinate's maximum independently to
        /// form the opposite corner of the bounding box.
        /// </summary>
        private Point GetTheRightBottomPoint()
        {
            if (this.StylusPoints == null)
            {
                throw new ArgumentNullException("StylusPoints");
            }

            // Starts at double.MinValue so any point replaces it; each coordinate keeps its own
            // largest value.
            StylusPoint temp = new StylusPoint(double.MinValue, double.MinValue);

            foreach (StylusPoint item in this.StylusPoints)
            {
                if (item.X > temp.X)
                {
                    temp.X = item.X;
                }
                if (item.Y > temp.Y)
                {
                    temp.Y = item.Y;
                }
            }
            return temp.ToPoint();
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            if (null == drawingContext)
            {
                throw new ArgumentNullException("drawingContext");
            }

            if (null == drawingAttributes)
            {
                throw new ArgumentNullException("drawingAttributes");
            }

            SolidColorBrush brush = new SolidColorBrush(drawingAttributes.Color);
            brush.Freeze();
            // Rect(Point, Point) spans both corners, and DrawImage stretches the image to fill
            // that box. The image's own aspect ratio is not kept.
            drawingContext.DrawImage(this.ImageSource, new Rect(this.GetTheLeftTopPoint(), this.GetTheRightBottomPoint()));
        }
    }
}

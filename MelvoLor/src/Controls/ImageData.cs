/*
 * Holds one picture and its rectangle in content coordinates. Only ImageSource raises a change
 * notification, so a binding sees a new picture but not a later change of X, Y, Width or Height.
 */
using System.Windows.Media;
using Teldato.Common.Core.MVVM;

namespace MelvoLor.Controls
{
    /// <summary>
    /// The picture shown by ImageViewerWindow and its place and size in content coordinates.
    /// </summary>
    public class ImageData : ObservableObject
    {
        private ImageSource _imageSource;

        public ImageData()
        {
        }

        public ImageData(double x, double y, double width, double height, ImageSource imageSource)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            // Writes the field directly, so constructing the object raises no ImageSource
            // notification.
            _imageSource = imageSource;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                RaisePropertyChanged("ImageSource");
            }
        }
    }
}

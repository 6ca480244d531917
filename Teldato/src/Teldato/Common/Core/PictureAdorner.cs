/*
 * Lays an image over an adorned element. The image is held in a VisualCollection and exposed
 * through VisualChildrenCount and GetVisualChild, so WPF can render it as the adorner's only
 * child. The AdornerImage setter replaces that child and asks for a new arrange pass.
 * ArrangeOverride then stretches the image over the adorner's desired size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Teldato.Common.Core
{
    public class PictureAdorner : Adorner
    {
        Image _adornerImage = null;

        VisualCollection _visualChildren = null;

        public Image AdornerImage
        {
            get { return _adornerImage; }
            set
            {
                // The old image is removed before the new one is added, so it stops being a visual
                // child of this adorner.
                _visualChildren.Remove(_adornerImage);
                _adornerImage = value;
                _visualChildren.Add(_adornerImage);
                InvalidateArrange();
            }
        }

        public PictureAdorner(UIElement adornedElement): base(adornedElement)
        {
            _adornerImage = new Image()
            {
                Stretch = Stretch.Fill,
            };

            _visualChildren = new VisualCollection(this);

            _visualChildren.Add(_adornerImage);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The size comes from the last measure pass. For example, a desired size of 200x100
            // places the image at (0,0,200,100), and Stretch.Fill fills that whole rectangle.
            double _width = this.DesiredSize.Width;
            double _height = this.DesiredSize.Height;

            _adornerImage.Arrange(new Rect(0, 0, _width, _height));

            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return _visualChildren.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }
    }
}

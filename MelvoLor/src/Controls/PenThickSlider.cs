/*
 * Slider subclass that adds a PenColor dependency property, defaulting to transparent, which this
 * class itself never reads. It also points its default style at a theme style keyed by its own
 * type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelvoLor.Controls
{
    public class PenThickSlider : Slider
    {
        public static readonly DependencyProperty PenColorProperty;

        static PenThickSlider()
        {
            PenColorProperty = DependencyProperty.Register("PenColor", typeof(Color),
                typeof(PenThickSlider),
                new PropertyMetadata(Colors.Transparent));
            // Without this override the control would keep using the plain Slider style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PenThickSlider),
                new FrameworkPropertyMetadata(typeof(PenThickSlider)));
        }

        public Color PenColor
        {
            get { return (Color) base.GetValue(PenColorProperty); }
            set { base.SetValue(PenColorProperty, value); }
        }
    }
}

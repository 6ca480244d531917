/*
 * Defines a Button whose four image slots and text are stored as dependency properties, so styles,
 * templates and bindings can set them. The class holds these values but picks none of them itself.
 * The static constructor points the control at a default style keyed by its own type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Teldato.Common.Controls
{
    public class ImageButton : Button
    {

        /// <summary>
        /// Nothing in this class switches between the normal, hover, down and disable images; it
        /// only stores them.
        /// </summary>
        public ImageSource ImgNormal //正常图片  
        {
            get { return (ImageSource)this.GetValue(ImgNormalProperty); }
            set { this.SetValue(ImgNormalProperty, value); }
        }

        public ImageSource ImgHover //鼠标放上去的图片
        {
            get { return (ImageSource)this.GetValue(ImgHoverProperty); }
            set { this.SetValue(ImgHoverProperty, value); }
        }

        public ImageSource ImgDown //按下去的图片
        {
            get { return (ImageSource)this.GetValue(ImgDownProperty); }
            set { this.SetValue(ImgDownProperty, value); }
        }

        public ImageSource ImgDisable //禁止点击图片
        {
            get { return (ImageSource)this.GetValue(ImgDisableProperty); }
            set { this.SetValue(ImgDisableProperty, value); }
        }

        /// <summary>
        /// Each image property is registered to ImageButton with a default of null, so an image
        /// left unset stays null unless a style supplies one.
        /// </summary>
        public static readonly DependencyProperty ImgNormalProperty = DependencyProperty.Register("ImgNormal", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null)); //正常图片
        public static readonly DependencyProperty ImgHoverProperty = DependencyProperty.Register("ImgHover", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null)); //鼠标放上去的图片
        public static readonly DependencyProperty ImgDownProperty = DependencyProperty.Register("ImgDown", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null)); //按下去的图片
        public static readonly DependencyProperty ImgDisableProperty = DependencyProperty.Register("ImgDisable", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null)); //禁止点击图片


       public string Text //文本内容  
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }
        /// <summary>
        /// Defaults to string.Empty rather than null, so reading Text on a fresh button gives an
        /// empty string.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ImageButton), new PropertyMetadata(string.Empty)); //文本内容


        static ImageButton()
        {
            // Without this override the button would keep Button's default style key and never
            // pick up a style written for ImageButton.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }
    }
}

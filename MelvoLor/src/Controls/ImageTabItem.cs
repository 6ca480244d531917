/*
 * Defines a TabItem that carries four image sources, named for normal, hover, pressed and disabled
 * states, plus an image width and height, all as dependency properties for a template to bind. The
 * static constructor points the default style key at this type, so WPF looks for a style keyed on
 * ImageTabItem in the theme resources instead of reusing the TabItem style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelvoLor.Controls
{
    public class ImageTabItem : TabItem
    {
        /// <summary>
        /// 图片高度
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof (double), typeof (ImageTabItem), new PropertyMetadata(0.0));
        /// <summary>
        /// 图片高度
        /// </summary>
        public double ImageHeight
        {
            // Both sizes default to 0.0 and the four image sources to null until they are set.
            get { return (double) GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// 图片宽度
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(ImageTabItem), new PropertyMetadata(0.0));

        /// <summary>
        /// 图片宽度
        /// </summary>
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// 正常状态下的图片
        /// </summary>
        public static readonly DependencyProperty ImgNormalProperty =
            DependencyProperty.Register("ImgNormal", typeof (ImageSource),
                typeof (ImageTabItem),new PropertyMetadata(null));

        /// <summary>
        /// 正常状态下的图片
        /// </summary>
        public ImageSource ImgNormal
        {
            get { return (ImageSource)GetValue(ImgNormalProperty); }
            set { SetValue(ImgNormalProperty, value); }
        }
        
        /// <summary>
        /// 鼠标悬浮状态下的图片
        /// </summary>
        public static readonly DependencyProperty ImgHoverProperty =
            DependencyProperty.Register("ImgHover", typeof (ImageSource),
                typeof (ImageTabItem),new PropertyMetadata(null));

        /// <summary>
        /// 鼠标悬浮状态下的图片
        /// </summary>
        public ImageSource ImgHover
        {
            get
            {
                // Bindings, styles and animations set the dependency property directly and bypass
                // these CLR wrappers. Any logic added to these getters or setters would therefore
                // not run for them.
                ImageSource temp=(ImageSource)GetValue(ImgHoverProperty);
                return temp;
            }
            set { SetValue(ImgHoverProperty, value); }
        }

        /// <summary>
        /// 鼠标按下状态下的图片
        /// </summary>
        public static readonly DependencyProperty ImgDownProperty =
            DependencyProperty.Register("ImgDown", typeof (ImageSource),
                typeof (ImageTabItem), new PropertyMetadata(null));

        /// <summary>
        /// 鼠标按下状态下的图片
        /// </summary>
        public ImageSource ImgDown
        {
            get
            {
                ImageSource temp = (ImageSource) GetValue(ImgDownProperty);
                return temp;
            }
            set { SetValue(ImgDownProperty, value); }
        }

        /// <summary>
        /// 禁止状态下的图片
        /// </summary>
        public static readonly DependencyProperty ImgDisableProperty =
            DependencyProperty.Register("ImgDisable", typeof (ImageSource),
                typeof (ImageTabItem), new PropertyMetadata(null));

        /// <summary>
        /// 禁止状态下的图片
        /// </summary>
        public ImageSource ImgDisable
        {
            get
            {
                ImageSource temp = (ImageSource) GetValue(ImgDisableProperty);
                return temp;
            }
            set { SetValue(ImgDisableProperty, value); }
        }

        static ImageTabItem()
        {
            // The static constructor runs before the first instance is created, so every
            // ImageTabItem resolves its style through this key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (ImageTabItem), new FrameworkPropertyMetadata(typeof (ImageTabItem)));
        }
    }
}

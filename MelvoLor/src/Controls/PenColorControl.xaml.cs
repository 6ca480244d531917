/*
 * Lets the user pick one of three pen colors by clicking one of three images, and marks the choice
 * by swapping image files. The mouse handlers set the SelectedPenColor dependency property. Its
 * change callback compares the new color with ColorBlue, ColorBlack and ColorRed, then loads the
 * selected-state image for the match and the plain image for the other two. Because the callback
 * runs only on an actual change, clicking the already selected color does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelvoLor.Controls
{
    /// <summary>
    /// PenColorControl.xaml 的交互逻辑
    /// </summary>
    public partial class PenColorControl : UserControl
    {
        /// <summary>
        /// Identifies the SelectedPenColor dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedPenColorProperty =
            DependencyProperty.Register("SelectedPenColor", typeof(Color),
                typeof(PenColorControl), new PropertyMetadata(new Color(), OnSelectedPenColorChanged));

        /// <summary>
        /// Each getter builds a fresh opaque Color. The callback matches by value equality with
        /// these, so a color with the same RGB but a different alpha will not match.
        /// </summary>
        public static Color ColorBlue
        {
            get { return Color.FromRgb(0, 0, 255); }
        }

        public static Color ColorBlack
        {
            get { return Color.FromRgb(0, 0, 0); }
        }

        public static Color ColorRed
        {
            get { return Color.FromRgb(255, 0, 0); }
        }

        public PenColorControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the SelectedPenColor property.
        /// </summary>
        public Color SelectedPenColor
        {
            get { return (Color) GetValue(SelectedPenColorProperty); }
            set { SetValue(SelectedPenColorProperty, value); }
        }

        /// <summary>
        /// Handles changes to the SelectedPenColor property.
        /// </summary>
        private static void OnSelectedPenColorChanged(DependencyObject d,
                                                      DependencyPropertyChangedEventArgs e)
        {
            PenColorControl target = d as PenColorControl;
            // NewValue is always a Color here because the property is registered with that type,
            // so the unbox cannot fail.
            Color colorNew = (Color) e.NewValue;
            if (target != null)
            {
                // A new converter is made on each change, and every branch decodes all three
                // images from pack URIs, so each selection reloads three files.
                ImageSourceConverter imageSourceConverter = new ImageSourceConverter();
                // With blue selected, the blue image switches to its selected-state file and the
                // other two revert to their plain files.
                if (colorNew == ColorBlue)
                {
                    target.ImageBlue.Source =
                        (ImageSource)
                            imageSourceConverter.ConvertFrom(
                                "pack://application:,,,/HoorayClient;component/Images/AnswerBoard/铅笔icon/蓝选中.png");
                    target.ImageBlack.Source =
                        (ImageSource)
                            imageSourceConverter.ConvertFrom(
                                "pack://application:,,,/HoorayClient;component/Images/AnswerBoard/铅笔icon/黑.png");
                    target.ImageRed.Source =
                        (ImageSource)
                            imageSourceConverter.ConvertFrom(
                                "pack://application:,,,/HoorayClient;component/Images/AnswerBoard/铅笔icon/红.png");

                }
                else if (colorNew == ColorBlack)
                {
                    // With black selected, the same pattern applies with the black image
                    // highlighted.
                    target.ImageBlue.Source =
                        (ImageSource)
                            imageSourceConverter.ConvertFrom(
                                "pack://application:,,,/HoorayClient;component/Images/AnswerBoard/铅笔icon/蓝.png");
                    target.ImageBlack.Source =
                        (ImageSource)
                            imageSourceConverter.ConvertFrom(
                                "pack://application:,,,/HoorayClient;component/Images/AnswerBoard/铅笔icon/黑选中.png");
                    target.ImageRed.Source =
                        (ImageSource)
                            imageSourceConverter.ConvertFrom(
                                "pack://application:,,,/HoorayClient;component/Images/AnswerBoard/铅笔icon/红.png");
                }
                else if (colorNew == ColorRed)
                {
                    // With red selected, only the red image uses its selected-state file.
                    target.ImageBlue.Source =
                        (ImageSource)
                            imageSourceConverter.ConvertFrom(
                                "pack://application:,,,/HoorayClient;component/Images/AnswerBoard/铅笔icon/蓝.png");
                    target.ImageBlack.Source =
                        (ImageSource)
                            imageSourceConverter.ConvertFrom(
                                "pack://application:,,,/HoorayClient;component/Images/AnswerBoard/铅笔icon/黑.png");
                    target.ImageRed.Source =
                        (ImageSource)
                            imageSourceConverter.ConvertFrom(
                                "pack://application:,,,/HoorayClient;component/Images/AnswerBoard/铅笔icon/红选中.png");
                }
                else
                {
                    // Any color equal to none of the three, such as one set from code, shows all
                    // three images unselected.
                    target.ImageBlue.Source =
                        (ImageSource)
                            imageSourceConverter.ConvertFrom(
                                "pack://application:,,,/HoorayClient;component/Images/AnswerBoard/铅笔icon/蓝.png");
                    target.ImageBlack.Source =
                        (ImageSource)
                            imageSourceConverter.ConvertFrom(
                                "pack://application:,,,/HoorayClient;component/Images/AnswerBoard/铅笔icon/黑.png");
                    target.ImageRed.Source =
                        (ImageSource)
                            imageSourceConverter.ConvertFrom(
                                "pack://application:,,,/HoorayClient;component/Images/AnswerBoard/铅笔icon/红.png");
                }
            }
        }

        /// <summary>
        /// Each handler only sets the property, and the image swap happens in
        /// OnSelectedPenColorChanged.
        /// </summary>
        private void ImageBlue_OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectedPenColor = ColorBlue;
        }

        private void ImageBlack_OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectedPenColor = ColorBlack;
        }

        private void ImageRed_OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectedPenColor = ColorRed;
        }
    }
}

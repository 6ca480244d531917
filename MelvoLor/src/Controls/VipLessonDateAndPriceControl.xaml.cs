/*
 * Exposes two string dependency properties, ShowVipDateString and PriceString, both defaulting to
 * null, so a VIP lesson's date and price text can be set or bound from XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelvoLor.Controls
{
    /// <summary>
    /// VipLessonDateAndPriceControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipLessonDateAndPriceControl : UserControl
    {
        public VipLessonDateAndPriceControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The registered name must match the CLR property name for XAML binding to find it.
        /// </summary>
        public static readonly DependencyProperty ShowVipDateStringProperty =
            DependencyProperty.Register("ShowVipDateString", typeof(string), typeof(VipLessonDateAndPriceControl),
                new PropertyMetadata(null));

        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue, because bindings set the dependency
        /// property directly and bypass any extra code placed here.
        /// </summary>
        public string ShowVipDateString
        {
            get { return (string) GetValue(ShowVipDateStringProperty); }
            set { SetValue(ShowVipDateStringProperty, value); }
        }

        public static readonly DependencyProperty PriceStringProperty =
            DependencyProperty.Register("PriceString", typeof(string), typeof(VipLessonDateAndPriceControl),
                new PropertyMetadata(null));

        public string PriceString
        {
            get { return (string) GetValue(PriceStringProperty); }
            set { SetValue(PriceStringProperty, value); }
        }
    }
}

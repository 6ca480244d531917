/*
 * Code-behind for a list view whose column widths are exposed as dependency properties so the XAML
 * can bind to them. When the list's items or its size change, the lesson-time column is resized to
 * fill the width that the serial-number column and a fixed margin leave over.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;

namespace MelvoLor.Controls
{
    /// <summary>
    /// VipClassSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipClassSettingControl : UserControl
    {
        /// <summary>
        /// Defaults for the three width properties, in device-independent units.
        /// </summary>
        private static double DefaultReservedColumnWidth = 60;
        private static double DefaultSerialNumColumnWidth = 150;
        private static double DefaultLessonTimeColumnWidth = 200;

        public static readonly DependencyProperty ReservedColumnWidthProperty = DependencyProperty.Register(
            "ReservedColumnWidth", typeof(double), typeof(VipClassSettingControl), new PropertyMetadata(DefaultReservedColumnWidth));

        /// <summary>
        /// The field name repeats Width, but the registered name is SerialNumColumnWidth, and that
        /// is the name bindings use.
        /// </summary>
        public static readonly DependencyProperty SerialNumColumnWidthWidthProperty = DependencyProperty.Register(
            "SerialNumColumnWidth", typeof(double), typeof(VipClassSettingControl), new PropertyMetadata(DefaultSerialNumColumnWidth));

        public static readonly DependencyProperty LessonTimeColumnWidthProperty = DependencyProperty.Register(
            "LessonTimeColumnWidth", typeof(double), typeof(VipClassSettingControl), new PropertyMetadata(DefaultLessonTimeColumnWidth));

        public VipClassSettingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Recomputes the column layout whenever the lesson collection raises a change.
        /// </summary>
        private void VipLessonCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateListViewLayout();
        }

        private void VipClassSettingListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateListViewLayout();
        }

        private void UpdateListViewLayout()
        {
            // The lesson-time column gets the width left after the serial-number column and a
            // 20-unit margin; a 500-wide list with the default 150 gives 330. ReservedColumnWidth
            // does not enter the sum.
            LessonTimeColumnWidth = VipClassSettingListView.ActualWidth - SerialNumColumnWidth - 20;
        }

        public double ReservedColumnWidth
        {
            get { return (double)GetValue(ReservedColumnWidthProperty); }
            set { SetValue(ReservedColumnWidthProperty, value); }
        }

        public double SerialNumColumnWidth
        {
            get { return (double)GetValue(SerialNumColumnWidthWidthProperty); }
            set { SetValue(SerialNumColumnWidthWidthProperty, value); }
        }

        public double LessonTimeColumnWidth
        {
            get { return (double)GetValue(LessonTimeColumnWidthProperty); }
            set { SetValue(LessonTimeColumnWidthProperty, value); }
        }


    }
}

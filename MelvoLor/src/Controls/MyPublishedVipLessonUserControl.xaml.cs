/*
 * Code-behind for a two-button switch that filters the published VIP lesson list by a string
 * status flag, "0" or "1". Each change of the flag asks HoorayClientViewModel to reload the list
 * for that status. It then enables only the button that switches to the other status.
 */
using System.Windows;
using System.Windows.Controls;
using Teldato.Common.Controls;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// MyPublishedVipLessonUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class MyPublishedVipLessonUserControl : UserControl
    {
        private static string _defaultClassStatusFlag = "0";
        /// <summary>
        /// Registered with the default "0", which the constructor's first load and Init depend on.
        /// </summary>
        public static readonly DependencyProperty ClassStatusFlagProperty =DependencyProperty.Register("ClassStatusFlag", typeof(string), typeof(MyPublishedVipLessonUserControl), new PropertyMetadata(_defaultClassStatusFlag));
        public MyPublishedVipLessonUserControl()
        {
            // Runs before InitializeComponent and before any value can be assigned from outside,
            // so the first load uses the flag's default.
            HoorayClientViewModel.Instance.UpdateVipLessonListFromStatus(ClassStatusFlag);
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            // Any flag other than "0" is treated like "1" here. Because this runs only in the
            // constructor, a later outside assignment to ClassStatusFlag does not update the
            // buttons.
            if (ClassStatusFlag == "0")
            {
                ClassWaitingBtn.IsEnabled = false;
                ClassOverBtn.IsEnabled = true;
            }
            else
            {
                ClassOverBtn.IsEnabled = false;
                ClassWaitingBtn.IsEnabled = true;
            }
        }


        public string ClassStatusFlag
        {
            get { return (string) GetValue(ClassStatusFlagProperty); }
            set { SetValue(ClassStatusFlagProperty, value); }
        }

        private void ClassOverBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // The guard skips the reload when the flag already holds the requested status.
            if (ClassStatusFlag != "1")
            {
                ClassStatusFlag = "1";
                HoorayClientViewModel.Instance.UpdateVipLessonListFromStatus(ClassStatusFlag);
                ClassOverBtn.IsEnabled = false;
                ClassWaitingBtn.IsEnabled = true;
            }
        }

        private void ClassWaitingBtn_OnClick(object sender, RoutedEventArgs e)
        {
            if (ClassStatusFlag != "0")
            {
                ClassStatusFlag = "0";
                HoorayClientViewModel.Instance.UpdateVipLessonListFromStatus(ClassStatusFlag);
                ClassOverBtn.IsEnabled = true;
                ClassWaitingBtn.IsEnabled = false;
            }
        }


    }
}

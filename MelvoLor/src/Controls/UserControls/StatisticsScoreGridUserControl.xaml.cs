/*
 * Code-behind for a statistics score grid that only loads its XAML layout and adds no behavior of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls.UserControls
{
    /// <summary>
    /// StatisticsScoreGridUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class StatisticsScoreGridUserControl : UserControl
    {
        public StatisticsScoreGridUserControl()
        {
            InitializeComponent();
        }


    }
}

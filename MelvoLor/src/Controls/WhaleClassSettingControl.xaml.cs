/*
 * Code-behind for a WPF user control whose content comes entirely from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using MelvoLor.Global;

namespace MelvoLor.Controls
{
    /// <summary>
    /// CloudClassSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class CloudClassSettingControl : UserControl
    {
        public CloudClassSettingControl()
        {
            // Builds the XAML element tree; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace Teldato.Common
{
    public class CustomControl1 : Control
    {
        /// <summary>
        /// Makes WPF look for a default theme style keyed to CustomControl1 rather than to Control.
        /// </summary>
        static CustomControl1()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomControl1), new FrameworkPropertyMetadata(typeof(CustomControl1)));
        }
    }
}

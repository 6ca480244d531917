/*
 * Title bar of the main window. Minimize and maximize only write the UserControlState dependency
 * property and never touch a window directly. Close asks for confirmation, logs out of NIM, saves
 * Configs and ends the process.
 */
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using Teldato.Common.Controls;
using NIM;
using System;
using System.Windows;
using System.Windows.Controls;


namespace MelvoLor.Controls.UserControls
{
    /// <summary>
    /// MainWindowTitleUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowTitleUserControl : UserControl
    {
        public MainWindowTitleUserControl()
        {
            InitializeComponent();
        }

        #region 属性
        /// <summary>
        /// Window state requested by the title buttons, defaulting to Normal. The buttons only set
        /// this property; the main window (View/HoorayClient.xaml) binds its WindowState to it.
        /// </summary>
        public static readonly DependencyProperty UserControlStateProperty = DependencyProperty.Register("UserControlState", typeof(WindowState), typeof(MainWindowTitleUserControl), new PropertyMetadata(WindowState.Normal));


        /// <summary>
        /// CLR wrapper only; WPF bindings call GetValue and SetValue directly, so logic placed in
        /// these accessors would be skipped.
        /// </summary>
        public WindowState UserControlState
        {
            get
            {
                return (WindowState)GetValue(UserControlStateProperty);
            }

            set
            {
                SetValue(UserControlStateProperty, value);
            }
        }
        #endregion

        #region 注销回调
        private void HandleLogoutResult(NIMLogoutResult result)
        {

        }
        #endregion
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Exit();
        }

        private void Exit()
        {
            // 确定关闭窗口，保存当前配置信息
            if (GlobalMethods.ShowDialog("确定要退出HoorayClient吗？", HoorayMessageBoxType.OK_CANCEL) == HoorayDialogResult.OK)
            {
                // Environment.Exit ends the process at once without the normal application
                // shutdown, so Configs must be saved before it.
                ClientAPI.Logout(NIMLogoutType.kNIMLogoutAppExit, HandleLogoutResult);

                Configs.Instance.Save(SystemConfigs.ConfigsFilePath);
                Environment.Exit(0);
            }

        }

        private void ButtonMaxWindow_Click(object sender, RoutedEventArgs e)
        {
            ImageButton button = sender as ImageButton;
            if (button != null)
            {
                // Toggles between Maximized and Normal; the tooltip names the state the next click
                // will give.
                if (this.UserControlState == WindowState.Maximized)
                {
                    this.UserControlState = WindowState.Normal;
                    button.ToolTip = "最大化";
                }
                else
                {
                    this.UserControlState = WindowState.Maximized;
                    button.ToolTip = "正常";
                }

            }

        }

        private void ButtonMinWindow_Click(object sender, RoutedEventArgs e)
        {
            // Only the state changes; the maximize button's tooltip is left as it was.
            this.UserControlState = WindowState.Minimized;
        }
    }
}

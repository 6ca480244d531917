/*
 * Dialog where the current user applies for authentication. The authentication button logs the
 * request with the current username, sends the application through RenbeVelExchange, then shows a
 * confirmation message box owned by this window. The title grid drags the window and the close
 * button closes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelvoLor
{
    /// <summary>
    /// AuthenticationDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AuthenticationDialog : Window
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AuthenticationDialog()
        {
            InitializeComponent();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void AuthenticationButton_Click(object sender, RoutedEventArgs e)
        {
            GlobalMethods.LogInfo("用户{0}申请进行认证",UserManager.Instance.CurrentUserDetailInfo.Username);
            RenbeVelExchange.Instance.ApplyForAuthentication();
            TeldatoMessageBox box = new TeldatoMessageBox();
            box.Owner = this;
            box.ShowDialog("申请认证成功，请等待启明课堂工作人员与您联系，谢谢您的支持！", RenbeVel.HoorayMessageBoxType.OK);
        }

        private void GridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Window.DragMove throws unless the left mouse button is down, so it is checked first.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}

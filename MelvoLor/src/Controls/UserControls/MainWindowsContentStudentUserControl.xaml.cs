/*
 * Student main-window content: shows the logged-in user's avatar, rating image and display name,
 * reloads the student lesson list when the tab changes, and handles the settings menu. Logout
 * signs out of NIM and RenbeVelExchange, clears the user's auto-login flag and saves Configs. It
 * then shuts the application down and relaunches the executable from the bin path on an STA thread
 * through reStart.
 */
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using Teldato.Common.Controls;
using NIM;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Threading;


namespace MelvoLor.Controls.UserControls
{
    /// <summary>
    /// MainWindowsContentStudentUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowsContentStudentUserControl : UserControl
    {
        public MainWindowsContentStudentUserControl()
        {
            InitializeComponent();

            // Init runs after InitializeComponent so the named elements it fills already exist.
            Init();
        }
        private void VipLessonPage_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source == this.VipLessonPage)
            {
                // Tab 0 requests the list with "0" and every other tab with "1", both with an
                // empty second argument.
                if (this.VipLessonPage.SelectedIndex == 0)
                {
                    HoorayClientViewModel.Instance.UpdateStudentLessonList("0", string.Empty);
                }
                else
                {
                    HoorayClientViewModel.Instance.UpdateStudentLessonList("1", string.Empty);
                }
            }
        }
        /// <summary>
        /// 初始化函数
        /// </summary>
        private void Init()
        {
            try
            {
                if (UserManager.Instance.CurrentLoginUser == null)
                {
                    return;
                }

                // A null or empty avatar falls back to the packaged default image; otherwise the
                // avatar is fetched at 50 by 50.
                if (string.IsNullOrEmpty(UserManager.Instance.CurrentUserDetailInfo.Avatar))
                {
                    UserPhoto.ImageSource = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/DefaultAvatar.jpg"));
                }
                else
                {
                    UserPhoto.ImageSource = UserManager.Instance.GetCurrentUserAvatar(50, 50);
                }

                UserRating.Source = UserManager.Instance.GetCurrentUserRating((int)UserRating.Width, (int)UserRating.Height);

                // The nickname is preferred, with the username as the fallback.
                UserDetailInfo userDetailInfo = UserManager.Instance.CurrentUserDetailInfo;
                if (string.IsNullOrEmpty(userDetailInfo.Nickname))
                {
                    TextBlockUserName.Text = userDetailInfo.Username;
                }
                else
                {
                    TextBlockUserName.Text = userDetailInfo.Nickname;
                }
            }
            catch (Exception err)
            {
                // Any failure is logged and swallowed, leaving the elements set so far.
                GlobalMethods.LogError("登录失败", err);
            }
        }

        #region 菜单栏事件（版本检测，关于，注销）
        private void LogoutMenuItem_OnClick(object sender, RoutedEventArgs e)
        {

            if (GlobalMethods.ShowDialog("确定要退出登录吗？", HoorayMessageBoxType.OK_CANCEL) == HoorayDialogResult.OK)
            {
                // Only after OK: logs out of NIM with the app-exit type and then out of
                // RenbeVelExchange.
                ClientAPI.Logout(NIMLogoutType.kNIMLogoutAppExit, HandleLogoutResult);
                RenbeVelExchange.Instance.Logout();

                UserDetailInfo loginedUser = UserManager.Instance.CurrentUserDetailInfo;

                // The null check guards the lookup, so a missing user skips the auto-login change
                // but still saves and restarts.
                if (loginedUser != null && Configs.Instance.LoginAdminCinfigs.ContainsKey(loginedUser.Username))
                {
                    var loginAdiminConfigs = Configs.Instance.LoginAdminCinfigs[loginedUser.Username];
                    loginAdiminConfigs.IsAutoLogin = false;
                }

                // 获得当前进程
                Process process = Process.GetCurrentProcess();
                // 获得当前进程程序名称，用于重启程序
                string processName = process.ProcessName;


                // Settings are written before Shutdown, so the cleared flag reaches the config
                // file.
                Configs.Instance.Save(SystemConfigs.ConfigsFilePath);


                // Shutdown is requested first; the relaunch thread starts afterwards, while this
                // instance is closing.
                Application.Current.Shutdown();

                Thread thread = new Thread(new ParameterizedThreadStart(reStart));
                thread.SetApartmentState(ApartmentState.STA);

                Object[] appName = { processName };
                thread.Start(appName);
            }

        }
        #region 注销回调
        private void HandleLogoutResult(NIMLogoutResult result)
        {

        }
        #endregion
        /// <summary>
        /// Expects an object array with exactly one element, the process name, and starts the bin
        /// path plus "\" plus that name plus ".exe". Any other argument does nothing.
        /// </summary>
        private void reStart(Object obj)
        {
            object[] vs = obj as object[];
            if (vs != null && vs.Length == 1)
            {
                String process = vs[0].ToString();
                String placeofFile = GlobalMethods.GetBinPath() + @"\" + process + ".exe";
                System.Diagnostics.Process.Start(placeofFile);
            }
        }

        private void VersionDetectionMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // Shows the product version read from the application's file version info.
            GlobalMethods.ShowDialog("当前版本是:" + GlobalMethods.GetCurrentApplicationVesion().ProductVersion + "。");
        }

        private void AboutMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            FileVersionInfo fileVersionInfo = GlobalMethods.GetCurrentApplicationVesion();
            string aboutInfo = "产品：" + fileVersionInfo.ProductName +
                "\r\n版本：" + fileVersionInfo.ProductVersion +
                "\r\n版权：" + fileVersionInfo.LegalCopyright +
                "\r\n公司：" + fileVersionInfo.CompanyName +
                "\r\n说明：" + fileVersionInfo.Comments;
            GlobalMethods.ShowDialog("关于 HoorayClient", aboutInfo);
        }

        #endregion


        private void SettingButton_Click(object sender, RoutedEventArgs e)
        {
            ImageButton button = sender as ImageButton;
            if (button != null)
            {
                // Opens the button's own context menu; a sender that is not an ImageButton is
                // ignored.
                button.ContextMenu.IsOpen = true;
            }
        }
    }
}

/*
 * Fills the teacher's main-window content with the logged-in user's avatar, rating image and
 * display name, and handles the settings menu, the lesson tab switches and the micro-lesson
 * window. User data comes from the UserManager singleton, settings from the Configs singleton, and
 * tab changes ask HoorayClientViewModel or the child lesson controls to reload their lists. Logout
 * signs out of NIM ClientAPI and RenbeVelExchange, clears the user's auto-login flag and saves
 * Configs. It then shuts the application down and launches a new copy of the executable on a
 * separate thread through reStart.
 */
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using Teldato.Common.Controls;
using NIM;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Threading;

namespace MelvoLor.Controls.UserControls
{
    /// <summary>
    /// MainWindowContentTeacherUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowContentTeacherUserControl : UserControl
    {
        public MainWindowContentTeacherUserControl()
        {
            InitializeComponent();

            // Init must run after InitializeComponent, because it writes into the named XAML
            // elements UserPhoto, UserRating and TextBlockUserName.
            Init();
        }

        /// <summary>
        /// 初始化函数
        /// </summary>
        private void Init()
        {
            try
            {
                // With no logged-in user, the elements keep whatever the XAML declares.
                if (UserManager.Instance.CurrentLoginUser == null)
                {
                    return;
                }

                UserDetailInfo userDetailInfo = UserManager.Instance.CurrentUserDetailInfo;

                // A null or empty avatar uses the image packaged in the application; otherwise the
                // user's avatar is fetched at 50 by 50.
                if (string.IsNullOrEmpty(UserManager.Instance.CurrentUserDetailInfo.Avatar))
                {
                    GlobalMethods.LogInfo("加载用户{0}头像，头像地址为null，加载默认地址：{1}", userDetailInfo.Username, "pack://application:,,,/HoorayClient;component/Images/DefaultAvatar.jpg");
                    UserPhoto.ImageSource = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/DefaultAvatar.jpg"));
                }
                else
                {
                    GlobalMethods.LogInfo("加载用户{0}头像，头像地址：{1}", userDetailInfo.Username, userDetailInfo.Avatar);
                    UserPhoto.ImageSource = UserManager.Instance.GetCurrentUserAvatar(50, 50);
                }


                GlobalMethods.LogInfo("加载用户{0}等级，等级图片地址：{1}", userDetailInfo.Username, userDetailInfo.Rating);
                // The rating image is requested at the element's own Width and Height, truncated
                // to int.
                UserRating.Source = UserManager.Instance.GetCurrentUserRating((int)UserRating.Width, (int)UserRating.Height);

                // The nickname is shown when set, and the username is the fallback.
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
                // Any failure is logged and swallowed, so items set before the failing step stay
                // set.
                GlobalMethods.LogError("MainWindowContentTeacherUserControl控件初始化失败", err);
            }
        }

        /// <summary>
        /// Relaunches the application on the restart thread. The argument must be an object array
        /// with exactly one element, the process name. For example, "MelvoLor" becomes the bin path
        /// plus "\MelvoLor.exe". Any other argument does nothing.
        /// </summary>
        private void reStart(Object obj)
        {
            object[] vs = obj as object[];
            if (vs != null && vs.Length == 1)
            {
                String process = vs[0].ToString();
                String placeofFile = GlobalMethods.GetBinPath() + @"\" + process + ".exe";
                GlobalMethods.LogInfo("重新启动程序，程序地址：{0}", placeofFile);
                System.Diagnostics.Process.Start(placeofFile);
            }
        }

        #region 注销回调
        /// <summary>
        /// Completion callback passed to ClientAPI.Logout; the result is ignored.
        /// </summary>
        private void HandleLogoutResult(NIMLogoutResult result)
        {

        }
        #endregion

        #region 菜单事件（版本检测，关于，注销）
        /// <summary>
        /// 版本检测菜单点击
        /// </summary>
        private void VersionDetectionMenuItem_OnClick(object sender, RoutedEventArgs e)
        {

            GlobalMethods.LogInfo("查看当前版本，版本号：{0}", GlobalMethods.GetCurrentApplicationVesion().ProductVersion);
            GlobalMethods.ShowDialog("当前版本是:" + GlobalMethods.GetCurrentApplicationVesion().ProductVersion + "。");
        }

        /// <summary>
        /// 关于菜单点击
        /// </summary>
        private void AboutMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            FileVersionInfo fileVersionInfo = GlobalMethods.GetCurrentApplicationVesion();
            string aboutInfo = "产品：" + fileVersionInfo.ProductName +
                "\r\n版本：" + fileVersionInfo.ProductVersion +
                "\r\n版权：" + fileVersionInfo.LegalCopyright +
                "\r\n公司：" + fileVersionInfo.CompanyName +
                "\r\n说明：" + fileVersionInfo.Comments;
            GlobalMethods.LogInfo("查看关于：{0}", "关于 HoorayClient" + aboutInfo);
            GlobalMethods.ShowDialog("关于 HoorayClient", aboutInfo);
        }
        /// <summary>
        /// 注销菜单点击
        /// </summary>
        private void LogoutMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // Only OK continues; Cancel leaves the session untouched.
            if (GlobalMethods.ShowDialog("确定要退出登录吗？", HoorayMessageBoxType.OK_CANCEL) == HoorayDialogResult.OK)
            {
                UserDetailInfo loginedUser = UserManager.Instance.CurrentUserDetailInfo;

                GlobalMethods.LogInfo("用户{0}注销，返回登陆界面", loginedUser.Username);


                // Logs out with the app-exit logout type; HandleLogoutResult receives the result.
                ClientAPI.Logout(NIMLogoutType.kNIMLogoutAppExit, HandleLogoutResult);
                RenbeVelExchange.Instance.Logout();

                GlobalMethods.LogInfo("用户{0}登出云信", loginedUser.Username);


                // Auto-login is switched off for this username in the in-memory settings, and the
                // Save call below writes it to the config file.
                if (loginedUser != null && Configs.Instance.LoginAdminCinfigs.ContainsKey(loginedUser.Username))
                {
                    var loginAdiminConfigs = Configs.Instance.LoginAdminCinfigs[loginedUser.Username];
                    loginAdiminConfigs.IsAutoLogin = false;
                }

                // 获得当前进程
                Process process = Process.GetCurrentProcess();
                // 获得当前进程程序名称，用于重启程序
                string processName = process.ProcessName;


                // 保存配置信息到文件夹
                Configs.Instance.Save(SystemConfigs.ConfigsFilePath);

                // Configs are saved before Shutdown, so the flag change and other settings reach
                // the file.
                GlobalMethods.LogInfo("用户{0}保存当前设置", loginedUser.Username);


                // 关闭当前进程上的所有窗口
                Application.Current.Shutdown();

                // 使用单独线程重启程序
                Thread thread = new Thread(new ParameterizedThreadStart(reStart));
                // The restart thread is set to STA before it starts.
                thread.SetApartmentState(ApartmentState.STA);
                // reStart only accepts a one-element array, so the name is wrapped here.
                Object[] appName = { processName };
                thread.Start(appName);
            }
        }
        #endregion

        private void SettingButton_Click(object sender, RoutedEventArgs e)
        {
            ImageButton button = sender as ImageButton;
            if (button != null)
            {
                // Opens the button's context menu on a normal click. A sender that is not an
                // ImageButton is ignored.
                button.ContextMenu.IsOpen = true;
            }
        }

        private void UserPhoto_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void MakeMicroLessonButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                GlobalMethods.LogInfo("用户{0}进入制作微课界面", UserManager.Instance.CurrentUserDetailInfo.Username);

                // Clears the current office selection before the micro-lesson window opens.
                Configs.Instance.SystemConfigs.CurrentOfficeSelect = "";
                MicroLessonWindow microLessonWindow = new MicroLessonWindow();
                // The new window is owned by the main window, which is hidden while the modal
                // dialog runs. ShowDialog blocks until the window closes, and the next line shows
                // the main window again.
                microLessonWindow.Owner = Application.Current.MainWindow;
                Application.Current.MainWindow.Hide();
                microLessonWindow.ShowDialog();
                Application.Current.MainWindow.Show();
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("ImgBtnRecordMicroLesson", new object[] { ex });
                // Shows the main window again on failure so it is not left hidden.
                Application.Current.MainWindow.Show();
            }

        }

        private void VipLessonPage_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors, so only changes raised by
            // VipLessonPage itself are handled.
            if (e.Source == this.VipLessonPage)
            {
                // The tab at index 2 loads lessons filtered by
                // MyPublishedVipLessonUserControl.ClassStatusFlag. Every other tab loads the list
                // for today, formatted as a zero-padded year-month-day string.
                if (this.VipLessonPage.SelectedIndex == 2)
                {
                    HoorayClientViewModel.Instance.UpdateVipLessonListFromStatus(MyPublishedVipLessonUserControl.ClassStatusFlag);
                }
                else
                {
                    DateTime dateTime = DateTime.Now;
                    HoorayClientViewModel.Instance.UpdateVipLessonList(dateTime.ToString("yyyy-MM-dd"));

                }
            }
        }

        /// <summary>
        /// 微课页面包含的子页面
        /// </summary>
        private void MicroLessonPage_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Again reacts only to MicroLessonPage's own selection. The drafts tab reloads the
            // draft box, the published tab reloads the published list, and other tabs do nothing.
            if (e.Source == this.MicroLessonPage)
            {
                if (DraftsBoxTabItem.IsSelected)
                {
                    MicroLessonDraftBoxUserControl.UpdateMicroLessonDraftBox();
                }
                else if (AlreadyPublishedLessonsTabItem.IsSelected)
                {
                    MyPublishedMicroLessonUserControl.UpdateMyPublishedMicroLessonsList(10, 0);
                }
            }



        }
    }
}

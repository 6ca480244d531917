/*
 * Runs the login screen and the hand-off to the main client. The constructor switches the working
 * directory, loads the saved configs, builds the XAML, subscribes to the login view model and
 * starts the NIM SDK; once loaded, the window fills in the saved user name, checks the server
 * version, which can close the window, and may log in automatically. The login result comes back
 * through the view model's LoginResult property change. It either sends a teacher without verified
 * subjects to the authentication dialog and then shuts down, or hides this window and shows the
 * main client modally. The password box is synced with the view model by hand in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using NIM;
using NimUtility;

namespace MelvoLor.View
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow
    {
        public LoginWindow()
        {
            GlobalMethods.LogInfo("程序启动=======================================");

            #region 工作目录切换到bin下

            // Changes the process-wide current directory to the bin folder before the configs are
            // loaded, so relative paths used from here on resolve against bin.
            System.IO.Directory.SetCurrentDirectory(GlobalMethods.GetBinPath());

            GlobalMethods.LogInfo("当前工作目录：" + System.IO.Directory.GetCurrentDirectory());

            #endregion

            #region 加载Configs.bin

            // Load is called on the existing instance, and its result, cast back to Configs,
            // replaces the shared instance that later code such as InitDialogControl reads.
            Configs.Instance =
                (Configs)(Configs.Instance.Load(SystemConfigs.ConfigsFilePath));

            #endregion

            #region 保存程序启动时间

            GlobalMethods.AppStartTime = DateTime.Now;

            #endregion

            #region WPF程序的exit事件绑定的推出函数

            Application.Current.Exit += Application_Exit;

            #endregion
            InitializeComponent();
            // The bindings select the saved account while InitializeComponent runs, before the
            // password box exists, so its password is filled in here.
            UserPasswordBox.Password = LoginViewModel.Instance.CurrentUser.UserPassword;

            #region 登录结果通知窗口

            LoginViewModel hoorayClientViewModel = LoginViewModel.Instance;
            if (hoorayClientViewModel != null)
            {
                // The window learns of login outcomes only through this subscription;
                // ViewModel_PropertyChanged filters for the LoginResult property.
                hoorayClientViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }

            #endregion

            GlobalMethods.LogInfo("初始化云信");
            NimConfig serverconfig = ConfigReader.GetServerConfig();
            // A failed SDK start is reported and logged but does not stop the window; the global
            // callbacks are still registered below.
            if (!ClientAPI.Init("NIMCSharp", null, serverconfig))
            {
                MessageBox.Show("NIM init failed!");
                GlobalMethods.LogError("云信初始化失败！");
            }
            GlobalMethods.LogInfo("注册云信全局回调函数");
            GlobalCallbacks _callbacks = new GlobalCallbacks();
            _callbacks.Register();
            // The rest of startup waits for Loaded so the controls exist before the version check
            // and any automatic login.
            Loaded += LoginWindow_Loaded;
        }

        #region 应用程序退出执行

        private void Application_Exit(object sender, ExitEventArgs e)
        {

        }

        #endregion

        #region 拖动窗口事件

        /// <summary>
        /// A left press anywhere on the window that reaches this override starts a drag; DragMove
        /// is only valid while the left button is down, hence the check.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        #endregion

        #region 窗口加载完成函数

        /// <summary>
        /// Fills the controls and runs the version check first, then starts an automatic login if
        /// the current account has it turned on.
        /// </summary>
        void LoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            GlobalMethods.LogInfo("登陆窗口加载成功");

            #region 初始化控件

            LoginViewModel loginViewModel = LoginViewModel.Instance;
            InitDialogControl();

            #endregion

            #region 自动登录

            if (loginViewModel != null && loginViewModel.CurrentUser.UserConfigAutoLogin)
            {
                GlobalMethods.LogInfo("开始自动登陆");
                loginViewModel.Login();
            }
            #endregion
        }

        #endregion

        /// <summary>
        /// 初始化控件的值
        /// </summary>
        private void InitDialogControl()
        {
            // The saved user name goes into the combo box only when at least one saved login
            // config exists and the name is not empty; if setting the text throws, the box is
            // cleared instead.
            if (Configs.Instance.LoginAdminCinfigs != null && Configs.Instance.LoginAdminCinfigs.Count > 0)
            {
                string currentUserName = Configs.Instance.SystemConfigs.CurrentUserName;
                if (!string.IsNullOrEmpty(currentUserName))
                {
                    try
                    {

                        UserNameComboBox.Text = currentUserName;
                    }
                    catch (Exception)
                    {
                        UserNameComboBox.Text = string.Empty;
                    }
                }
            }

            // Runs whether or not a user name was filled in.
            CheckVersion();
        }

        #region 检查版本

        /// <summary>
        /// Compares this program's ProductVersion with the version the server reports. A missing
        /// server answer or local version only shows a dialog and returns. When the local version
        /// is lower, the user is asked to upgrade. OK opens the download address and closes the
        /// window. Cancel also closes it, and a failure to open the address is logged and closes it
        /// too. Equal or higher versions leave the window open.
        /// </summary>
        private void CheckVersion()
        {
            GlobalMethods.LogInfo("检查最新版本信息...");
            VersionInfo vi = RenbeVelExchange.Instance.VersionDetection();
            if (vi == null || vi.VersionName == null)
            {
                GlobalMethods.ShowDialog("版本检测失败！");
                return;
            }
            else
            {
                GlobalMethods.LogInfo("最新版本：" + vi.VersionName);
            }


            //获得当前程序版本
            string cv = GlobalMethods.GetCurrentApplicationVesion().ProductVersion;
            // IsNullOrEmpty on the server version also stops an empty string that passed the null
            // check above.
            if (string.IsNullOrEmpty(cv) || string.IsNullOrEmpty(vi.VersionName))
            {
                GlobalMethods.ShowDialog("获得当前程序版本失败！");
                return;
            }
            else
            {
                GlobalMethods.LogInfo("当前版本：" + cv);
            }

            // The lowercased text is what both the comparison and the upgrade prompt use.
            cv = cv.ToLower();
            if (!IsBiggerOrSameVersion(cv, vi.VersionName))
            {
                string msg = string.Format("确定将现有版本\"{0}\"升级到版本\"{1}\"?", cv, vi.VersionName);
                var res = GlobalMethods.ShowDialog(msg, HoorayMessageBoxType.OK_CANCEL);
                if (res == HoorayDialogResult.OK)
                {
                    try
                    {
                        GlobalMethods.LogInfo("从{0}升级到{1}，下载地址：{2}", cv, vi.VersionName, "http://updates.example/" + vi.VersionUrl);
                        // UseShellExecute hands the address to the shell, which opens it with its
                        // default handler instead of trying to start it as a program file.
                        Process.Start(new ProcessStartInfo("http://updates.example/" + vi.VersionUrl) { UseShellExecute = true });
                        Close();
                    }
                    catch (Exception e)
                    {
                        GlobalMethods.LogError("版本下载失败", e);
                        Close();
                    }
                }
                else
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// 检查服务器版本与本地版本比较，判断是否要升级
        /// </summary>
        private bool IsBiggerOrSameVersion(string localVersion, string serverVersion)
        {
            try
            {
                // Compares dot-separated parts as integers from left to right and the first
                // differing part decides. Example: "1.10.0" against "1.9.5" gives 10 > 9, so true;
                // "1.2" against "1.2.1" treats the missing local part as 0 and gives false.
                if (localVersion == serverVersion)
                {
                    return true;
                }
                string[] local = localVersion.Split('.');
                string[] server = serverVersion.Split('.');

                // Walks the longer of the two part lists; a part missing on either side counts as
                // 0. A non-numeric part throws and ends in false, which brings up the upgrade prompt.
                int count = Math.Max(local.Length, server.Length);
                for (int i = 0; i < count; i++)
                {
                    int lV = i < local.Length ? int.Parse(local[i]) : 0;
                    int rV = i < server.Length ? int.Parse(server[i]) : 0;

                    if (lV > rV)
                    {
                        return true;
                    }

                    if (lV < rV)
                    {
                        return false;
                    }
                }
                // Every part matched, for example "1.2.0" against "1.2", where the missing server
                // part is 0, so the local version counts as the same.
                return true;
            }
            catch (Exception)
            {
                GlobalMethods.LogInfo("IsBiggerOrSameVersion");
                return false;
            }
        }

        #endregion

        #region ViewModel属性发生改变事件

        /// <summary>
        /// ViewModel属性发生改变事件
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only the LoginResult change is handled; other view model properties pass through
                // untouched.
                if (e.PropertyName == "LoginResult")
                {
                    LoginViewModel loginViewModel = LoginViewModel.Instance;
                    if (loginViewModel != null)
                    {
                        if (loginViewModel.LoginResult == LoginResult.Ok)
                        {
                            // Group "2" is treated as a teacher; a null VerifySubjectData and an
                            // empty verified subject list both lead to the authentication dialog
                            // instead of the main window.
                            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "2")
                            {
                                if (HoorayClientViewModel.Instance.VerifySubjectData != null)
                                {
                                    List<string> personVerifySubjects = Controls.AnswerAndQuestionUserControl.GetVerifySubjectsFromData(HoorayClientViewModel.Instance.VerifySubjectData);
                                    if (personVerifySubjects.Count == 0)
                                    {
                                        GlobalMethods.LogInfo("教师没有认证科目，进入认证窗口");
                                        AuthenticationDialog authenticationDialog = new AuthenticationDialog();
                                        // Hidden, not closed, before the modal dialog; ShowDialog
                                        // blocks here until the dialog closes, and the program
                                        // ends then.
                                        this.Hide();
                                        authenticationDialog.ShowDialog();
                                        Application.Current.Shutdown();
                                        return;
                                    }
                                }
                                else
                                {
                                    // Same path as above, for a teacher with no verification data
                                    // at all.
                                    GlobalMethods.LogInfo("教师没有认证科目，进入认证窗口");
                                    AuthenticationDialog authenticationDialog = new AuthenticationDialog();
                                    this.Hide();
                                    authenticationDialog.ShowDialog();
                                    Application.Current.Shutdown();
                                    return;
                                }
                            }

                            // Reached by every successful login except that of a teacher without
                            // verified subjects.
                            Norvozo.Framework.Logger.LogManager.AutoUploadDefaultLogFile();
                            GlobalMethods.LogInfo("登陆成功，进入主界面窗口");
                            HoorayClient hoorayClient = new HoorayClient();
                            this.Hide();
                            // ShowDialog blocks this handler while the main client is open; the
                            // login window stays hidden and is not closed.
                            hoorayClient.ShowDialog();
                        }
                        else
                        {
                            // Any result other than LoginResult.Ok is shown as a wrong user name
                            // or password message.
                            GlobalMethods.ShowDialog("登录失败，请检查用户名和密码！");
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                GlobalMethods.LogError("ViewModel_PropertyChanged", exp);
                // Errors anywhere in the hand-off, including in the HoorayClient constructor, end
                // the program once the user confirms with OK.
                if (GlobalMethods.ShowDialog("程序运行出错，请从官网下载最新版本，或重新运行。", HoorayMessageBoxType.OK) == HoorayDialogResult.OK)
                {
                    Application.Current.Shutdown();
                }
            }
        }

        #endregion

        #region 密码框改变时联动更改对话框

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so each change is
        /// copied into the view model's current user here.
        /// </summary>
        private void UserPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            #region 把UserPasswordBox中的值更新到LoginViewModel中

            LoginViewModel loginViewModel = LoginViewModel.Instance;
            if (loginViewModel != null)
            {
                loginViewModel.CurrentUser.UserPassword = UserPasswordBox.Password;
            }

            #endregion

            #region 修改UserPasswordBox背景值

            UpdateUserPasswordBoxBackground();

            #endregion
        }

        /// <summary>
        /// Shows the UserPasswordBoxBackground resource brush only while the box is empty and
        /// unfocused; typing or focusing switches to a transparent background.
        /// </summary>
        private void UpdateUserPasswordBoxBackground()
        {
            Brush userPasswordBoxBackground = FindResource("UserPasswordBoxBackground") as Brush;
            if (string.IsNullOrEmpty(UserPasswordBox.Password) && !UserPasswordBox.IsFocused)
            {
                UserPasswordBox.Background = userPasswordBoxBackground;
            }
            else
            {
                UserPasswordBox.Background = Brushes.Transparent;
            }
        }
        #endregion

        #region 用户名改变时联动更改对话框
        private void UserNameComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cBox = sender as ComboBox;
            LoginViewModel loginViewModel = LoginViewModel.Instance;
            if (cBox != null && loginViewModel != null)
            {
                if (cBox.SelectedItem != null)
                {
                    // The selected saved config becomes the current user; an item that is not a
                    // UserLoginConfigViewModel makes CurrentUser null and skips the password copy.
                    loginViewModel.CurrentUser = cBox.SelectedItem as UserLoginConfigViewModel;
                    if (loginViewModel.CurrentUser != null && UserPasswordBox != null)
                    {
                        // Setting Password raises PasswordChanged, which writes the same value
                        // back into CurrentUser and refreshes the background.
                        UserPasswordBox.Password = loginViewModel.CurrentUser.UserPassword;
                    }
                }
            }
        }
        #endregion

        #region 用户名CombBox或PassWordBox回车处理

        /// <summary>
        /// Return in the user name box moves focus to the password box; Return there starts the
        /// login.
        /// </summary>
        private void UserNameComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                UserPasswordBox.Focus();
            }
        }

        private void UserPasswordBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                LoginViewModel loginViewModel = LoginViewModel.Instance;
                if (loginViewModel != null)
                {
                    loginViewModel.Login();
                }
            }
        }

        #endregion

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            LoginViewModel loginViewModel = LoginViewModel.Instance;
            if (loginViewModel != null)
            {
                loginViewModel.Login();
            }
        }

        #region 关闭按钮

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region 自动登陆选框改变时对记住密码影响
        /// <summary>
        /// Checking automatic login also checks remember password; no handler here reverses that
        /// when it is unchecked.
        /// </summary>
        private void CheckBoxAutoLogin_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxRememberPassword.IsChecked = true;
        }
        #endregion

        #region 密码框得失焦时修改背景

        private void UserPasswordBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            UpdateUserPasswordBoxBackground();
        }

        private void UserPasswordBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            UpdateUserPasswordBoxBackground();
        }
        #endregion

        /// <summary>
        /// The button label follows its enabled state, showing the in-progress text whenever the
        /// button is disabled.
        /// </summary>
        private void LoginButton_OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (LoginButton.IsEnabled)
            {
                this.LoginButton.Text = "登  录";
            }
            else
            {
                this.LoginButton.Text = "登  录  中 ...";
            }
        }
    }
}

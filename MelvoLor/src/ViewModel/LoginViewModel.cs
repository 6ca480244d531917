using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using MelvoLor.RenbeVel;
using NIM;
using Teldato.Common.Core.MVVM;

namespace MelvoLor.ViewModel
{
    /// <summary>
    /// The login window's state: the saved accounts, the account being logged in, and the result
    /// of the last login, which the login window watches.
    /// </summary>
    public class LoginViewModel : ObservableObject
    {
        private static LoginViewModel _instance;

        private UserLoginConfigViewModel _currentUser;
        private LoginResult _loginResult = LoginResult.Failed;
        private bool _isLoginEnabled = true;

        /// <summary>
        /// Reads the saved accounts, so Configs must be loaded before the first use.
        /// </summary>
        private LoginViewModel()
        {
            SavedUsers = new ObservableCollection<UserLoginConfigViewModel>();
            foreach (LoginAdiminConfigs configs in Configs.Instance.LoginAdminCinfigs.Values)
            {
                SavedUsers.Add(new UserLoginConfigViewModel(configs));
            }
            string currentUserName = Configs.Instance.SystemConfigs.CurrentUserName;
            foreach (UserLoginConfigViewModel user in SavedUsers)
            {
                if (user.UserName == currentUserName)
                {
                    _currentUser = user;
                }
            }
            if (_currentUser == null)
            {
                _currentUser = new UserLoginConfigViewModel();
            }
        }

        public static LoginViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LoginViewModel();
                }
                return _instance;
            }
        }

        public ObservableCollection<UserLoginConfigViewModel> SavedUsers { get; private set; }

        public UserLoginConfigViewModel CurrentUser
        {
            get { return _currentUser; }
            set
            {
                _currentUser = value;
                RaisePropertyChanged("CurrentUser");
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every login, also when the result is the same as before.
        /// </summary>
        public LoginResult LoginResult
        {
            get { return _loginResult; }
            set
            {
                _loginResult = value;
                RaisePropertyChanged("LoginResult");
            }
        }

        /// <summary>
        /// False while a login runs; the login button is enabled by it.
        /// </summary>
        public bool IsLoginEnabled
        {
            get { return _isLoginEnabled; }
            set
            {
                _isLoginEnabled = value;
                RaisePropertyChanged("IsLoginEnabled");
            }
        }

        /// <summary>
        /// Logs CurrentUser in on a worker thread; the result is set on the caller's thread (the
        /// UI thread in the program).
        /// </summary>
        public void Login()
        {
            if (!IsLoginEnabled)
            {
                return;
            }
            IsLoginEnabled = false;
            SynchronizationContext context = SynchronizationContext.Current;
            Task.Run(() =>
            {
                LoginResult result = LoginToServer();
                SendOrPostCallback done = state =>
                {
                    IsLoginEnabled = true;
                    LoginResult = result;
                };
                if (context != null)
                {
                    context.Post(done, null);
                }
                else
                {
                    done(null);
                }
            });
        }

        /// <summary>
        /// The server login, then the IM login with the same account, then the account is kept
        /// as the check boxes say.
        /// </summary>
        private LoginResult LoginToServer()
        {
            UserLoginConfigViewModel user = CurrentUser;
            GlobalMethods.LogInfo("用户{0}开始登录", user.UserName);
            LoginResult result = RenbeVelExchange.Instance.Login(new UserLoginRequestInfo
            {
                GrantType = "password",
                Username = user.UserName,
                Password = user.UserPassword,
                AllowTeacherToLogin = "1",
                AllowStudentToLogin = "1"
            });
            if (result != LoginResult.Ok)
            {
                return result;
            }
            // The login window sends a teacher without verified subjects to the authentication
            // dialog, so a teacher's subjects are read before the result is set.
            if (UserManager.Instance.CurrentUserDetailInfo != null && UserManager.Instance.CurrentUserDetailInfo.GroupId == "2")
            {
                HoorayClientViewModel.Instance.UpdateVerifySubjectData();
            }
            LoginToIm(user.UserName, UserManager.Instance.CurrentLoginUser.AccessToken);
            SaveUser(user);
            return result;
        }

        /// <summary>
        /// Waits up to 10 s for the IM login; a failure is logged and the program goes on.
        /// </summary>
        private static void LoginToIm(string account, string token)
        {
            ManualResetEventSlim loggedIn = new ManualResetEventSlim();
            {
                ClientAPI.Login(ServerRequestAndResponseConfigs.Setting("NimAppKey", "melvolor"), account, token, loginResult =>
                {
                    if (loginResult.LoginStep == NIMLoginStep.kNIMLoginStepLogin)
                    {
                        if (loginResult.Code != ResponseCode.kNIMResSuccess)
                        {
                            GlobalMethods.LogError("用户{0}登录云信失败：{1}", account, loginResult.Code);
                        }
                        loggedIn.Set();
                    }
                });
                if (!loggedIn.Wait(TimeSpan.FromSeconds(10)))
                {
                    GlobalMethods.LogError("用户{0}登录云信超时", account);
                }
            }
        }

        private void SaveUser(UserLoginConfigViewModel user)
        {
            Configs.Instance.LoginAdminCinfigs[user.UserName] = user.ToConfigs();
            Configs.Instance.SystemConfigs.CurrentUserName = user.UserName;
            Configs.Instance.Save(SystemConfigs.ConfigsFilePath);
        }
    }
}

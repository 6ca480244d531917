using Teldato.Common.Core.MVVM;

namespace MelvoLor.ViewModel
{
    /// <summary>
    /// One account of the login window: what is typed or picked, and what is kept for it.
    /// </summary>
    public class UserLoginConfigViewModel : ObservableObject
    {
        private string _userName;
        private string _userPassword;
        private bool _userConfigRememberPassword;
        private bool _userConfigAutoLogin;

        public UserLoginConfigViewModel()
        {
        }

        public UserLoginConfigViewModel(LoginAdiminConfigs configs)
        {
            _userName = configs.UserName;
            _userPassword = configs.Password;
            _userConfigRememberPassword = configs.IsRememberPassword;
            _userConfigAutoLogin = configs.IsAutoLogin;
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public string UserPassword
        {
            get { return _userPassword; }
            set
            {
                _userPassword = value;
                RaisePropertyChanged("UserPassword");
            }
        }

        public bool UserConfigRememberPassword
        {
            get { return _userConfigRememberPassword; }
            set
            {
                _userConfigRememberPassword = value;
                RaisePropertyChanged("UserConfigRememberPassword");
            }
        }

        public bool UserConfigAutoLogin
        {
            get { return _userConfigAutoLogin; }
            set
            {
                _userConfigAutoLogin = value;
                RaisePropertyChanged("UserConfigAutoLogin");
            }
        }

        /// <summary>
        /// What is kept in Configs for this account; the password only when it is remembered.
        /// </summary>
        public LoginAdiminConfigs ToConfigs()
        {
            return new LoginAdiminConfigs
            {
                UserName = UserName,
                Password = UserConfigRememberPassword ? UserPassword : null,
                IsRememberPassword = UserConfigRememberPassword,
                IsAutoLogin = UserConfigAutoLogin
            };
        }

        /// <summary>
        /// The saved accounts list shows the user name.
        /// </summary>
        public override string ToString()
        {
            return UserName;
        }
    }
}

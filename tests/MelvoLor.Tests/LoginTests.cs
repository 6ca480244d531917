/*
 * Runs the login window's view model end to end. Each test points the settings file at a new temp
 * path and replaces Configs.Instance. It then logs in through LoginViewModel, waits for its
 * LoginResult change and reads the saved settings back from disk. Together the tests cover what a
 * good login keeps, a wrong password writing no file, logout ending the session and clearing
 * auto-login, and defaults from a missing file.
 */
using System;
using System.IO;
using System.Threading;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using Xunit;

namespace MelvoLor.Tests
{
    [Collection(ServerCollection.Name)]
    public class LoginTests
    {
        public LoginTests()
        {
            // A fresh path per test, set before Configs.Instance is replaced, keeps one test's
            // saved accounts out of the next; the file does not exist until a login saves it.
            SystemConfigs.ConfigsFilePath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Configs.bin");
            Configs.Instance = new Configs();
        }

        private static LoginResult LoginAs(string name, string password, bool autoLogin)
        {
            LoginViewModel viewModel = LoginViewModel.Instance;
            // One flag sets both remember-password and auto-login, so passing true also keeps the
            // password in the saved settings.
            viewModel.CurrentUser = new UserLoginConfigViewModel
            {
                UserName = name,
                UserPassword = password,
                UserConfigRememberPassword = autoLogin,
                UserConfigAutoLogin = autoLogin
            };
            using (var done = new ManualResetEventSlim())
            {
                System.ComponentModel.PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (e.PropertyName == "LoginResult")
                    {
                        done.Set();
                    }
                };
                // Login completes in the background and reports through PropertyChanged for
                // LoginResult; the handler is attached before Login so the change cannot be
                // missed, and up to 20 seconds are allowed.
                viewModel.PropertyChanged += handler;
                viewModel.Login();
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
                // Detached again because LoginViewModel is a singleton that outlives this call.
                viewModel.PropertyChanged -= handler;
            }
            return viewModel.LoginResult;
        }

        [Fact]
        public void Login_KeepsTheAccountWithItsAutoLoginFlag()
        {
            Assert.Equal(LoginResult.Ok, LoginAs("student", "student123", true));

            Assert.Equal("1", UserManager.Instance.CurrentUserDetailInfo.GroupId);
            // Loaded through a new Configs, so the checks see what reached the file and not the
            // in-memory instance.
            var saved = (Configs)new Configs().Load(SystemConfigs.ConfigsFilePath);
            Assert.Equal("student", saved.SystemConfigs.CurrentUserName);
            Assert.True(saved.LoginAdminCinfigs["student"].IsAutoLogin);
            Assert.Equal("student123", saved.LoginAdminCinfigs["student"].Password);
        }

        [Fact]
        public void Login_OfATeacher_ReadsTheVerifiedSubjectsTheLoginWindowChecks()
        {
            Assert.Equal(LoginResult.Ok, LoginAs("teacher", "teacher123", false));

            Assert.NotEmpty(HoorayClientViewModel.Instance.VerifySubjectData);
            var saved = (Configs)new Configs().Load(SystemConfigs.ConfigsFilePath);
            // Without remember-password the account is kept but its password is not.
            Assert.Null(saved.LoginAdminCinfigs["teacher"].Password);
        }

        [Fact]
        public void Login_WithAWrongPassword_FailsAndKeepsNothing()
        {
            Assert.Equal(LoginResult.Failed, LoginAs("student", "wrong", true));

            Assert.False(File.Exists(SystemConfigs.ConfigsFilePath));
        }

        [Fact]
        public void Logout_EndsTheServerSessionAndTurnsAutoLoginOffInTheSavedSettings()
        {
            Assert.Equal(LoginResult.Ok, LoginAs("teacher", "teacher123", true));

            // What the settings menu's logout does before it restarts the program.
            RenbeVelExchange.Instance.Logout();
            Configs.Instance.LoginAdminCinfigs["teacher"].IsAutoLogin = false;
            Configs.Instance.Save(SystemConfigs.ConfigsFilePath);

            Assert.Null(RenbeVelExchange.Instance.GetCurrentUserDetailInfo());
            var saved = (Configs)new Configs().Load(SystemConfigs.ConfigsFilePath);
            Assert.False(saved.LoginAdminCinfigs["teacher"].IsAutoLogin);
        }

        [Fact]
        public void Load_OfAMissingFile_GivesTheDefaults()
        {
            var loaded = (Configs)Configs.Instance.Load(SystemConfigs.ConfigsFilePath);

            // Loading a missing file returns the very instance it was called on, holding its
            // default values.
            Assert.Same(Configs.Instance, loaded);
            Assert.Equal(@"\UserData\Videos", loaded.SystemConfigs.VideoDefaultDirectory);
        }
    }
}

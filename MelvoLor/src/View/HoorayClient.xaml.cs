/*
 * Hosts the main client window after login: it makes itself the application's main window, builds
 * its XAML, applies a full-screen adjustment, and fills its root presenter with the student or
 * teacher content picked by the current user's group id.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using MelvoLor.Controls.UserControls;
using MelvoLor.RenbeVel;
using System.Windows;
using MelvoLor.ViewModel;

namespace MelvoLor.View
{
    /// <summary>
    /// HoorayClient.xaml 的交互逻辑
    /// </summary>
    public partial class HoorayClient
    {
        public HoorayClient()
        {
            // Set before InitializeComponent, so anything reading Application.Current.MainWindow
            // from here on gets this window rather than the login window.
            Application.Current.MainWindow = this;
            #region WPF初始化
            InitializeComponent();
            #endregion
            FullScreenManager.RepairWpfWindowFullScreenBehavior(this);
            InitUserType(HoorayClientViewModel.Instance.CurrentUserDetailInfo.GroupId);
        }

        #region 拖动窗口事件

        private void GridTitle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        #endregion

        #region 设置老师或学生界面
        /// <summary>
        /// Group "1" loads the student content and "2" the teacher content; any other id, null
        /// included, matches no case and leaves the presenter empty.
        /// </summary>
        private void InitUserType(string groupId)
        {
            switch (groupId)
            {
                case "1":
                    GlobalMethods.LogInfo("用户{0}是学生，加载学生界面", UserManager.Instance.CurrentUserDetailInfo.Username);
                    MainWindowsContentStudentUserControl mainWindowsContentStudent = new MainWindowsContentStudentUserControl();
                    // Only the new control's inner Content is placed in the presenter; the control
                    // object itself stays a local.
                    this.RootContentPresenter.Content = mainWindowsContentStudent.Content;
                    break;
                case "2":
                    GlobalMethods.LogInfo("用户{0}是老师，加载老师界面", UserManager.Instance.CurrentUserDetailInfo.Username);
                    MainWindowContentTeacherUserControl mainWindowContentTeacher = new MainWindowContentTeacherUserControl();
                    this.RootContentPresenter.Content = mainWindowContentTeacher.Content;
                    break;
            }
        }
        #endregion

    }
}

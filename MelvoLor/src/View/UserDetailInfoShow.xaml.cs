/*
 * Shows one user's details in a window: the info object becomes the DataContext for the XAML
 * bindings, and the code behind sets the password safety label, the avatar and the rating image,
 * with buttons for closing, minimizing and dragging by the title.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MelvoLor.RenbeVel;

namespace MelvoLor.View
{
    /// <summary>
    /// UserDetailInfoShow.xaml 的交互逻辑
    /// </summary>
    public partial class UserDetailInfoShow
    {
        private UserDetailInfo _userDetailInfo;

        public UserDetailInfoShow(UserDetailInfo userDetailInfo)
        {
            // Null is rejected before the XAML is built, so InitDialog always receives an info
            // object.
            if (userDetailInfo == null)
            {
                throw new ArgumentNullException("userDetailInfo");
            }

            InitializeComponent();
            _userDetailInfo = userDetailInfo;
            DataContext = userDetailInfo;
            InitDialog();
        }

        private void InitDialog()
        {

            if (_userDetailInfo == null)
            {
                Close();
                return;
            }

            #region 确定用户的安全级别

            // Levels "1", "2" and "3" show low, medium and high, with low in red; any other value
            // leaves the label as the XAML defines it.
            switch (_userDetailInfo.PasswordSafetyLevel)
            {
                case "1":
                    this.LabelUserSecuratyRating.Content = "低";
                    this.LabelUserSecuratyRating.Foreground = Brushes.Red;
                    break;
                case "2":
                    this.LabelUserSecuratyRating.Content = "中";
                    break;
                case "3":
                    this.LabelUserSecuratyRating.Content = "高";
                    break;
            }

            #endregion

            #region 确定用户的头像和评级信息

            // Image sizes come from the Width and Height declared on the Image controls, truncated
            // to whole pixels.
            UserPhoto.Source = UserManager.Instance.GetUserAvatarByAvatarString(_userDetailInfo.Avatar, (int)UserPhoto.Width, (int)UserPhoto.Height);
            UserRating.Source = UserManager.Instance.GetUserRatingByUserRatingString(_userDetailInfo.Rating, (int)UserRating.Width, (int)UserRating.Height);

            #endregion
        }

        #region 关闭按钮
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

        private void TitleGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void ButtonMinWindow_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
    }
}

/*
 * Shows one classroom member as a nickname and a state button whose images follow the
 * ClassroomMemberState dependency property. UserNameString is the key into
 * HoorayClientViewModel.Instance.StudentInfos. On Loaded the control looks up the nickname there,
 * falling back to the user name, and subscribes to the view model's PropertyChanged to refresh the
 * nickname when StudentInfos changes. State changes reach UpdateButtonState through the property's
 * change callback. Clicks on the button are re-raised as StateButtonClick for the host.
 */
using System;
using MelvoLor.ViewModel;
using MelvoLor.Helper;
using System.ComponentModel;
using Teldato.Common.Enums;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelvoLor.Controls.WhiteBoard
{
    /// <summary>
    /// CommonClassroomMemberUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class CommonClassroomMemberUserControl : UserControl
    {
        /// <summary>
        /// Holds an ImageSource, null by default.
        /// </summary>
        public static readonly DependencyProperty UserAvatarStringProperty =
            DependencyProperty.Register("UserAvatarString", typeof(ImageSource), typeof(CommonClassroomMemberUserControl), new PropertyMetadata(null));

        public static readonly DependencyProperty UserNameStringProperty =
            DependencyProperty.Register("UserNameString", typeof(string), typeof(CommonClassroomMemberUserControl), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to IN_CLASS. The callback fires only on a change, so the images for the default
        /// value are applied by the Loaded handler instead.
        /// </summary>
        public static readonly DependencyProperty ClassroomMemberStateProperty =
            DependencyProperty.Register("ClassroomMemberState", typeof(ClassroomMemberState), typeof(CommonClassroomMemberUserControl), new PropertyMetadata(ClassroomMemberState.IN_CLASS, OnClassroomStateChanged));

        public CommonClassroomMemberUserControl()
        {
            InitializeComponent();

            // Lookup and subscription wait for Loaded, by which point properties set in markup or
            // through bindings have their values.
            Loaded += CommonClassroomMemberUserControl_Loaded;
        }

        public ImageSource UserAvatarString
        {
            get { return (ImageSource)GetValue(UserAvatarStringProperty); }
            set { SetValue(UserAvatarStringProperty, value); }
        }

        public string UserNameString
        {
            get { return (string)GetValue(UserNameStringProperty); }
            set { SetValue(UserNameStringProperty, value); }
        }

        public ClassroomMemberState ClassroomMemberState
        {
            get { return (ClassroomMemberState)GetValue(ClassroomMemberStateProperty); }
            set { SetValue(ClassroomMemberStateProperty, value); }
        }

        private void CommonClassroomMemberUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies images for the current state, including the default, which raised no change
            // callback.
            UpdateButtonState();

            // Subscribing to the shared view model keeps the nickname in step with later
            // StudentInfos updates.
            HoorayClientViewModel.Instance.PropertyChanged +=
                 new PropertyChangedEventHandler(Instance_PropertyChanged);

            // The user name is the dictionary key. With no entry or an empty nickname, the user
            // name itself is shown.
            if (HoorayClientViewModel.Instance.StudentInfos.ContainsKey(UserNameString))
            {
                var nickname = HoorayClientViewModel.Instance.StudentInfos[UserNameString].Nickname;

                if (!string.IsNullOrEmpty(nickname))
                {
                    NicknameTextBlock.Text = nickname;
                }
                else
                {
                    NicknameTextBlock.Text = UserNameString;
                }
            }
            else
            {
                NicknameTextBlock.Text = UserNameString;
            }
            
        }

        private static void OnClassroomStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // d is the instance whose property changed, and the cast guards the call on it.
            var commonClassroomMemberUserControl = d as CommonClassroomMemberUserControl;
            if (commonClassroomMemberUserControl != null)
            {
                commonClassroomMemberUserControl.UpdateButtonState();
            }
        }

        void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a notification naming StudentInfos triggers a refresh. Unlike Loaded, when this
            // user has no entry the current text is left as it is.
            if (e.PropertyName == "StudentInfos")
            {
                if (HoorayClientViewModel.Instance.StudentInfos.ContainsKey(UserNameString))
                {
                    var nickname = HoorayClientViewModel.Instance.StudentInfos[UserNameString].Nickname;
                    if (!string.IsNullOrEmpty(nickname))
                    {
                        NicknameTextBlock.Text = nickname;   
                    }
                    else
                    {
                        NicknameTextBlock.Text = UserNameString;
                    }
                    
                }
                

            }
        }

        public void UpdateButtonState()
        {
            // Each state sets all four button images. IN_CLASS uses one icon for every image,
            // while NONE and TURN_UP use a separate press image for the down state.
            switch (ClassroomMemberState)
            {
                case ClassroomMemberState.NONE:
                    {
                        StateButton.ImgNormal = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/点名button_nor.png"));
                        StateButton.ImgHover = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/点名button_nor.png"));
                        StateButton.ImgDown = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/点名button_press.png"));
                        StateButton.ImgDisable = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/点名button_nor.png"));
                    }
                    break;
                case ClassroomMemberState.TURN_UP:
                    {
                        StateButton.ImgNormal = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/举手button_nor.png"));
                        StateButton.ImgHover = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/举手button_nor.png"));
                        StateButton.ImgDown = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/举手button_press.png"));
                        StateButton.ImgDisable = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/举手button_nor.png"));
                    }
                    break;
                case ClassroomMemberState.IN_CLASS:
                    {
                        StateButton.ImgNormal = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/发言中icon.png"));
                        StateButton.ImgHover = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/发言中icon.png"));
                        StateButton.ImgDown = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/发言中icon.png"));
                        StateButton.ImgDisable = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/发言中icon.png"));
                    }
                    break;
                default:
                    // Any enum value outside these three throws, including when this runs from the
                    // property's change callback during SetValue.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public event EventHandler StateButtonClick;

        private void StateButton_OnClick(object sender, RoutedEventArgs e)
        {
            // With no subscribers the click does nothing. Otherwise the control itself is passed
            // as the sender.
            if (StateButtonClick != null)
            {
                StateButtonClick(this, EventArgs.Empty);
            }
        }
    }
}

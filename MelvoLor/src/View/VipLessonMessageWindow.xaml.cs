/*
 * Shows the message thread of one reservation and lets the user post to it. On load the window
 * asks HoorayClientViewModel to refresh the list for the reservation id. After each refresh
 * completes, it scrolls the list view to its last item. Sending posts the trimmed text through
 * RenbeVelExchange and, on success, clears the box and refreshes again. Users in group "2" get a
 * read-only view with the input area hidden. VipLessonMessageInfoWrapper turns a dialogue entry
 * into a bindable item and marks whether the current user wrote it.
 */
using System;
using Teldato.Common.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;

namespace MelvoLor.View
{
    /// <summary>
    /// VipLessonMessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VipLessonMessageWindow
    {
        private string _reserveId;

        public VipLessonMessageWindow(string reserveId)
        {
            _reserveId = reserveId;
            InitializeComponent();
        }
        private void ButtonClose_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        private void SendMessageButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Text is trimmed first, so a message of only spaces counts as empty and is not sent;
            // a missing reservation id also sends nothing.
            string content = MessagesContentTextBox.Text.Trim();
            if (string.IsNullOrEmpty(_reserveId))
            {
                return;
            }
            if (string.IsNullOrEmpty(content))
            {
                return;
            }
            // The box is cleared and the list refreshed only when the server call succeeds, so
            // text that failed to send stays in the box.
            if (RenbeVelExchange.Instance.SetVipLessonMessage(_reserveId, content))
            {
                MessagesContentTextBox.Text = "";
                HoorayClientViewModel.Instance.UpdateVipLessonMessagesList(_reserveId);
            }
        }
        private void MessageWindowTitleGrid_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }

        private void VipLessonMessageWindow_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(_reserveId))
            {
                HoorayClientViewModel.Instance.UpdateVipLessonMessagesList(_reserveId);
                // Each later completion of a list refresh scrolls the view to the newest message.
                HoorayClientViewModel.Instance.UpdateVipLessonMessagesListCompleted += UpdateVipLessonMessagesListCompleted;
            }

            // Group "2" users only read the thread: the input box, send button, name text block
            // and background grid are collapsed.
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "2")
            {
                MessagesContentTextBox.Visibility = System.Windows.Visibility.Collapsed;
                SendMessageButton.Visibility = System.Windows.Visibility.Collapsed;
                MessageNameTextblock.Visibility = System.Windows.Visibility.Collapsed;
                BackgroundGrid.Visibility = System.Windows.Visibility.Collapsed;
                
            }
        }

        private void UpdateVipLessonMessagesListCompleted(object sender, EventArgs e)
        {
            // Returning on an empty list avoids indexing item -1; otherwise the last item, at
            // count - 1, is scrolled into view.
            int count = VipLessonMessagesListView.Items.Count;
            if (count == 0)
            {
                return;
            }
            this.VipLessonMessagesListView.ScrollIntoView(this.VipLessonMessagesListView.Items[count - 1]);
        }

        private void MessagesContentTextBox_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Return sends the message by reusing the click handler; KeyEventArgs is a
                // RoutedEventArgs, so it can be passed on.
                SendMessageButton_OnClick(sender, e);
            }
        }
    }
    /// <summary>
    /// Bindable copy of one dialogue entry; each property setter raises PropertyChanged only when
    /// the value actually changes.
    /// </summary>
    public class VipLessonMessageInfoWrapper : Teldato.Common.Core.MVVM.ObservableObject
    {
        private MessageOwner _messageOwner;
        public MessageOwner MessageOwner
        {
            get { return _messageOwner; }
            set
            {
                if (_messageOwner != value)
                {
                    _messageOwner = value;
                    RaisePropertyChanged("MessageOwner");
                }
            }
        }
        /// <summary>
        /// Values are copied through the property setters, and the constructor reads the current
        /// user, so UserManager must already hold the logged-in user's details.
        /// </summary>
        public VipLessonMessageInfoWrapper(VIPLessonMessageDialogueInfo vipLessonMessageDiaogueInfo)
        {
            UserId = vipLessonMessageDiaogueInfo.UserId;
            UserName = vipLessonMessageDiaogueInfo.UserName;
             Avatar = vipLessonMessageDiaogueInfo.Avatar;
             Content = vipLessonMessageDiaogueInfo.Content;
             CreatedAt = vipLessonMessageDiaogueInfo.CreatedAt;
            // Ownership is decided by comparing user names, not ids: an entry whose UserName
            // equals the current user's Username is Me, any other is Others.
            if (UserName == UserManager.Instance.CurrentUserDetailInfo.Username)
            {
                MessageOwner = MessageOwner.Me;
            }
            else
            {
                MessageOwner = MessageOwner.Others;
            }
        }

        private string _userId;
        public string UserId
        {
            get { return _userId; }
            set
            {
                if (_userId != value)
                {
                    _userId = value;
                    RaisePropertyChanged("UserId");
                }
            }
        }

        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    RaisePropertyChanged("UserName");
                }
            }
        }
        private string _avatar;
        public string Avatar
        {
            get { return _avatar; }
            set
            {
                if (_avatar != value)
                {
                    _avatar = value;
                    RaisePropertyChanged("Avatar");
                }
            }
        }
        private string _content;
        public string Content
        {
            get { return _content; }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    RaisePropertyChanged("Content");
                }
            }
        }
        private string _createdAt;
        public string CreatedAt
        {
            get { return _createdAt; }
            set
            {
                if (_createdAt != value)
                {
                    _createdAt = value;
                    RaisePropertyChanged("CreatedAt");
                }
            }
        }
    }
}

/*
 * Window tied to an AnswerBoard parent that lists classroom members and mirrors the parent's
 * speaking state. On Loaded it binds three list views to the parent's ClassroomManager collections
 * and copies CouldSpeak into IsEnabled. After that, the parent's CouldSpeakChanged and
 * Students.CollectionChanged events keep IsEnabled and the member-count texts current.
 * ListViewShow feeds chat-room member updates into ClassroomManager, adding online members and
 * removing the rest, and the context-menu handlers pass a member name to the parent's
 * authorization methods. SetNewMessage and ListViewShow run their work on the UI dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using MelvoLor.Classes;
using MelvoLor.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.View;
using NIMChatRoom;

namespace MelvoLor.View
{
    /// <summary>
    /// ShowGroupMemberWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShowGroupMemberWindow : Window
    {
        private AnswerBoard _parent;

        private string _teacherName;

        public ShowGroupMemberWindow(AnswerBoard parent, string teacherName)
        {
            // _parent must be non-null, because the handlers in this class dereference it.
            _parent = parent;
            Loaded += ShowGroupMemberWindow_Loaded;
            _teacherName = teacherName;
            InitializeComponent();
        }

        private void ShowGroupMemberWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Disabling a window disables all of its child controls, so while CouldSpeak is false
            // the whole member list is inert.
            if (_parent.CouldSpeak)
            {
                IsEnabled = true;
            }
            else
            {
                IsEnabled = false;
            }
           
            // The collections are assigned by reference, so the views show later changes to them
            // whenever the collections raise change notifications.
            AuthorizationChatMembersListView.ItemsSource = _parent.ClassroomManager.AuthorizationStudents;
            HandupChatMembersListView.ItemsSource = _parent.ClassroomManager.HandupStudents;
            NonHandupChatMembersListView.ItemsSource = _parent.ClassroomManager.NonHandupStudents;

            _parent.CouldSpeakChanged += Parent_CouldSpeakChanged;
            _parent.ClassroomManager.Students.CollectionChanged += Students_CollectionChanged;
            // Owner must be set before the window loads, or this line throws
            // NullReferenceException. A total of 275 units is subtracted, so an owner 800 high
            // gives a MaxHeight of 525.
            ScrollViewerMember.MaxHeight = Owner.ActualHeight - 65 - 160 - 50;
        }

        void Students_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            // Runs only when Students changes, so both texts keep their initial content until the
            // first add or remove. Each change writes the current Count, for example 3 after a
            // third student is added.
            ClassroomMemberNumber.Text = _parent.ClassroomManager.Students.Count.ToString();
            ClassroomMemberCountTextBlock.Text = _parent.ClassroomManager.Students.Count.ToString() + "人";
        }

        private void Parent_CouldSpeakChanged(object sender, EventArgs e)
        {
            if (_parent.CouldSpeak)
            {
                IsEnabled = true;
            }
            else
            {
                IsEnabled = false;
            }
        }

        private void ShowGroupMemberWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The teacher controls are filled from the current user only when that user's GroupId
            // is "2"; otherwise GroupMemberWindow is collapsed.
            if(UserManager.Instance.CurrentUserDetailInfo.GroupId == "2")
            {
                TeacherLevelImage.Source = UserManager.Instance.GetCurrentUserRating(32, 18);
                TeacherAvatar.ImageSource = UserManager.Instance.GetCurrentUserAvatar(50, 50);
                TeacherNameTextBlock.Text = _teacherName; 
            }
            else
            {
                GroupMemberWindow.Visibility = Visibility.Collapsed;
            }

            if(_parent.AnswerBoardMode == AnswerBoardMode.CloudLesson)
            {
                // A course id other than "0" selects LessonDetailInfoWrapper; otherwise
                // VipLessonDetailInfoWrapper is used. Casting through object lets as compile
                // whatever VipLessonDetail's declared type is. If the runtime type does not match,
                // as yields null and the course name stays unchanged.
                if(_parent.VipLessonDetail.GetCourseId() != "0")
                {
                    var lessonDetail = (object)_parent.VipLessonDetail as LessonDetailInfoWrapper;
                    if (lessonDetail != null)
                        CourseNameTextBlock.Text = lessonDetail.CourseName;
                }
                else
                {
                    var vipLessonDetail = (object)_parent.VipLessonDetail as VipLessonDetailInfoWrapper;
                    if (vipLessonDetail != null)
                        CourseNameTextBlock.Text = vipLessonDetail.SubjectName;
                }
            }

        }

        private void ButtonMinWindow_Click(object sender, RoutedEventArgs e)
        {
            // Each panel flips from its own current state, so the three stay in step only if they
            // start in the same state. The SetNewMessage call then clears both message texts.
            ScrollViewerMember.Visibility = ScrollViewerMember.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;

            ClassroomDetailInfo.Visibility = ClassroomDetailInfo.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            ClassroomTitlePanel.Visibility = ClassroomTitlePanel.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;

            SetNewMessage(string.Empty);
        }
 

        private void ShowGroupMemberWindow_OnClosed(object sender, EventArgs e)
        {

        }

        public void SetNewMessage(string newMessage)
        {
            
            // Dispatcher.Invoke is synchronous, so a caller on any thread waits until both texts
            // are set.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                NewMessageText1.Text = newMessage;
                NewMessageText2.Text = newMessage;
            }));
        }

        public void ListViewShow(MemberInfo[] members)
        {
            // Background priority lets pending normal-priority work run first, but Invoke still
            // blocks the caller until the loop finishes. A null array does nothing.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    if (members != null)
                    {
                        foreach (var memberInfo in members)
                        {
                            if (memberInfo.OnlineState == NIMChatRoomOnlineState.Online)
                            {
                                var memberInfoListViewItem = new ListViewItem(); 
                                memberInfoListViewItem.Content = memberInfo.Nick + "(在线)";

                                if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "2"
                                    && memberInfo.Nick != UserManager.Instance.CurrentUserDetailInfo.Username)
                                {
                                    var contextMenu = new ContextMenu();
                                    var muteMenuItem = new MenuItem();
                                    muteMenuItem.Header = "停止发言";
                                    muteMenuItem.Click += MuteMenuItem_OnClick;
                                    contextMenu.Items.Add(muteMenuItem);
                                    var unmuteMenuItem = new MenuItem();
                                    unmuteMenuItem.Header = "允许发言";
                                    unmuteMenuItem.Click += UnmuteMenuItem_OnClick;
                                    contextMenu.Items.Add(unmuteMenuItem);
                                    memberInfoListViewItem.ContextMenu = contextMenu;
                                }

                                memberInfoListViewItem.DataContext = memberInfo.Nick;

                                // The current user's own nick is never added. A null or empty
                                // MemberIcon is replaced by a default icon address, so a member
                                // whose icon is "" is added with that default.
                                if (UserManager.Instance.CurrentUserDetailInfo.Username != memberInfo.Nick)
                                    if (string.IsNullOrEmpty(memberInfo.MemberIcon))
                                        _parent.ClassroomManager.AddStudent(memberInfo.Nick, "http://system.example/defualt_person.png");
                                    else
                                    {
                                        _parent.ClassroomManager.AddStudent(memberInfo.Nick, memberInfo.MemberIcon);
                                    }
                            }
                            else
                            {
                                // Any state other than Online removes the member by nick.
                                _parent.ClassroomManager.RemoveStudent(memberInfo.Nick);
                            }
                        }
                    }
                }));
        }

        private void MuteMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // The menu item's DataContext is read as the member name; if DataContext is null,
            // ToString throws NullReferenceException.
            var item = sender as MenuItem;
            if (item != null)
            {
                _parent.StopAuthorizationStudent( item.DataContext.ToString());
            }
        }

        private void UnmuteMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            if (item != null)
            {
                _parent.SetAuthorizationStudent(item.DataContext.ToString());
            }
        }
    }
}

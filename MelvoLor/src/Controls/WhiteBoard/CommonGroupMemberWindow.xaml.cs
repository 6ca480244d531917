/*
 * Runs a classroom member panel for a whiteboard lesson: a teacher header, a course name and three
 * student lists bound to collections kept by the parent whiteboard's ClassroomManager. The
 * constructor stores the parent and the lesson detail, and the load handlers then bind the lists,
 * mirror the parent's enabled state, track the student count and fill the header. Whether the
 * current user's group id is "2" decides if the header shows that user's own avatar and rating or
 * data taken from the lesson detail wrapper. Chat room member updates arrive through ListViewShow,
 * which adds online students to the ClassroomManager and removes offline ones. Member buttons and
 * context menus grant or revoke speaking rights through the parent's SetAuthorizationStudent and
 * StopAuthorizationStudent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Teldato.Common;
using Teldato.Common.Controls;
using Teldato.Common.Core;
using Teldato.Common.Enums;
using NIMChatRoom;

namespace MelvoLor.Controls.WhiteBoard
{
    /// <summary>
    /// CommonGroupMemberWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CommonGroupMemberWindow
    {

        #region Private Member

        /// <summary>
        /// Source of the ClassroomManager collections, the enabled state this window copies, and
        /// the authorization calls made for students; it is assigned once in the constructor.
        /// </summary>
        private Teldato.Common.Controls.WhiteBoard _parent;
        /// <summary>
        /// Read once in the constructor, so a teacher name changed later on the lesson detail is
        /// not shown here.
        /// </summary>
        private readonly string _teacherName;
        #endregion

        #region Public Properties
        private IVipLessonDetail _vipLessonDetail;
        /// <summary>
        /// The load handler casts this value to several wrapper types to choose the header and
        /// course text, so its runtime type decides what is displayed.
        /// </summary>
        public IVipLessonDetail VipLessonDetail
        {
            get { return _vipLessonDetail; }
            set { _vipLessonDetail = value; }
        }

        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="CommonGroupMemberWindow"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="vipLessonDetail">The vip lesson detail.</param>
        public CommonGroupMemberWindow(Teldato.Common.Controls.WhiteBoard parent, IVipLessonDetail vipLessonDetail)
        {
            VipLessonDetail = vipLessonDetail;
            _parent = parent;
            Loaded += ShowGroupMemberWindow_Loaded;
            
            // The lesson detail is used before InitializeComponent, so a null vipLessonDetail
            // throws here and the window is never built.
            _teacherName = vipLessonDetail.GetTeacherName();
            InitializeComponent();
        }

        #region Events
        /// <summary>
        /// Handles the Loaded event of the ShowGroupMemberWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ShowGroupMemberWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Copies the parent's enabled state at load time; after this, _parent_IsEnabledChanged
            // keeps the two in step.
            if (_parent.IsEnabled)
            {
                IsEnabled = true;
            }
            else
            {
                IsEnabled = false;
            }
            // The lists show the manager's collections directly, so AddStudent and RemoveStudent
            // calls made elsewhere update the lists without further code here.
            AuthorizationChatMembersListView.ItemsSource = _parent.ClassroomManager.AuthorizationStudents;
            HandupChatMembersListView.ItemsSource = _parent.ClassroomManager.HandupStudents;
            NonHandupChatMembersListView.ItemsSource = _parent.ClassroomManager.NonHandupStudents;
            // These subscriptions are made inside the load handler, so they are added again each
            // time Loaded fires.
            _parent.IsEnabledChanged += _parent_IsEnabledChanged;
            _parent.ClassroomManager.Students.CollectionChanged += Students_CollectionChanged;
            // Needs Owner to be set before the window loads. The scroll area gets the owner's
            // height minus 275 pixels in total, e.g. an owner 800 pixels high gives a maximum
            // height of 525.
            ScrollViewerMember.MaxHeight = Owner.ActualHeight - 65 - 160 - 50;
        }

        /// <summary>
        /// Handles the IsEnabledChanged event of the _parent control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void _parent_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any change to the parent's IsEnabled is copied here, so the panel is disabled
            // whenever the whiteboard is.
            if (_parent.IsEnabled)
            {
                IsEnabled = true;
            }
            else
            {
                IsEnabled = false;
            }
        }

        /// <summary>
        /// Handles the CollectionChanged event of the Students control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        void Students_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Both labels are rewritten from the full count on every change, e.g. three students
            // give "3" and "3人", whatever the kind of change was.
            ClassroomMemberNumber.Text = _parent.ClassroomManager.Students.Count.ToString();
            ClassroomMemberCountTextBlock.Text = _parent.ClassroomManager.Students.Count + "人";
        }

        /// <summary>
        /// Handles the OnLoaded event of the CommonGroupMemberWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CommonGroupMemberWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Group id "2" takes the current user as the teacher and shows that user's own rating
            // image (32×18) and avatar (50×50).
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId=="2")
            {
                TeacherLevelImage.Source = UserManager.Instance.GetCurrentUserRating(32, 18);
                TeacherAvatar.ImageSource = UserManager.Instance.GetCurrentUserAvatar(50, 50);
                TeacherNameTextBlock.Text = _teacherName;
            }
            else
            {
                // Otherwise the window is collapsed, and the header is filled only when the lesson
                // detail is a VipStudentPrepareToLessonDetailInfoWrapper.
                Visibility = Visibility.Collapsed;
                var vipStudentPrepareToLessonDetailInfoWrapper = VipLessonDetail as VipStudentPrepareToLessonDetailInfoWrapper;
                if (vipStudentPrepareToLessonDetailInfoWrapper != null)
                {
                    // The Uri constructor throws on a malformed avatar string; the catch then
                    // falls back to the default avatar instead of failing the load.
                    try
                    {
                        if (string.IsNullOrEmpty(vipStudentPrepareToLessonDetailInfoWrapper.TeacherAvatar))
                        {
                            TeacherAvatar.ImageSource =
                                new BitmapImage(new Uri("http://files.example/defualt_person.png"));
                        }
                        else
                        {
                            // The avatar value is appended to a fixed base address, with a query
                            // that asks for a 50×50 image.
                            TeacherAvatar.ImageSource =
                                new BitmapImage(
                                    new Uri("http://files.example/" + vipStudentPrepareToLessonDetailInfoWrapper.TeacherAvatar +
                                        "?imageView2/2/w/50/h/50"));
                        }
                    }
                    catch (Exception)
                    {
                        TeacherAvatar.ImageSource =
                                new BitmapImage(new Uri("http://files.example/defualt_person.png"));
                    }

                    // A rating outside "1" to "10" makes GetRating return null, which leaves the
                    // rating image empty.
                    TeacherLevelImage.Source = GetRating(vipStudentPrepareToLessonDetailInfoWrapper.Rating);
                }
                // The name is set even when the cast fails, so the name can appear without an
                // avatar or rating.
                TeacherNameTextBlock.Text = _teacherName;
            }
            // A course id other than "0" takes its text from one of two wrapper types, and id "0"
            // takes it from VipLessonDetailInfoWrapper. If no cast matches, the course name is
            // left unchanged.
            if (VipLessonDetail.GetCourseId() != "0")
            {
                var lessonDetailInfoWrapper = VipLessonDetail as LessonDetailInfoWrapper;
                if (lessonDetailInfoWrapper != null)
                {
                    CourseNameTextBlock.Text = lessonDetailInfoWrapper.CourseName;
                }
                var vipStudentPrepareToLessonDetailInfoWrapper =
                   VipLessonDetail as VipStudentPrepareToLessonDetailInfoWrapper;
                // Runs after the LessonDetailInfoWrapper check, so if both casts succeed the
                // subject name replaces the course name.
                if (vipStudentPrepareToLessonDetailInfoWrapper != null)
                {
                    CourseNameTextBlock.Text = vipStudentPrepareToLessonDetailInfoWrapper.SubjectName;

                }
            }
            else
            {
                var vipLessonDetailInfoWrapper = VipLessonDetail as VipLessonDetailInfoWrapper;
                if (vipLessonDetailInfoWrapper != null) CourseNameTextBlock.Text = vipLessonDetailInfoWrapper.SubjectName;
                
            }
        }

        /// <summary>
        /// Maps rating strings "1" through "10" to level images packed in the application's
        /// resources. Any other value, including null, falls to default and returns null.
        /// </summary>
        private BitmapImage GetRating(string rating)
        {
            switch (rating)
            {
                case "1":
                    return new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/等级/icon_vip_church_teacher_img_v1_bg.png"));
                case "2":
                    return new BitmapImage(new Uri(
                       "pack://application:,,,/HoorayClient;component/Images/等级/icon_vip_church_teacher_img_v2_bg.png"));
                case "3":
                    return new BitmapImage(new Uri(
                       "pack://application:,,,/HoorayClient;component/Images/等级/icon_vip_church_teacher_img_v3_bg.png"));
                case "4":
                    return new BitmapImage(new Uri(
                       "pack://application:,,,/HoorayClient;component/Images/等级/icon_vip_church_teacher_img_v4_bg.png"));
                case "5":
                    return new BitmapImage(new Uri(
                       "pack://application:,,,/HoorayClient;component/Images/等级/icon_vip_church_teacher_img_v5_bg.png"));
                case "6":
                    return new BitmapImage(new Uri(
                       "pack://application:,,,/HoorayClient;component/Images/等级/icon_vip_church_teacher_img_v6_bg.png"));
                case "7":
                    return new BitmapImage(new Uri(
                       "pack://application:,,,/HoorayClient;component/Images/等级/icon_vip_church_teacher_img_v7_bg.png"));
                case "8":
                    return new BitmapImage(new Uri(
                       "pack://application:,,,/HoorayClient;component/Images/等级/icon_vip_church_teacher_img_v8_bg.png"));
                case "9":
                    return new BitmapImage(new Uri(
                       "pack://application:,,,/HoorayClient;component/Images/等级/icon_vip_church_teacher_img_v9_bg.png"));
                case "10":
                    return new BitmapImage(new Uri(
                       "pack://application:,,,/HoorayClient;component/Images/等级/icon_vip_church_teacher_img_v10_bg.png"));
                default:
                    return null;
            }
        }
        /// <summary>
        /// Each of the three panels is toggled on its own, so they only stay in step if they start
        /// in the same visibility state.
        /// </summary>
        private void ButtonMinWindow_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewerMember.Visibility = ScrollViewerMember.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            ClassroomDetailInfo.Visibility = ClassroomDetailInfo.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            ClassroomTitlePanel.Visibility = ClassroomTitlePanel.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            // Collapsing or expanding the panel also clears any pending new-message text.
            SetNewMessage(string.Empty);
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Handles the OnClosed event of the CommonGroupMemberWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CommonGroupMemberWindow_OnClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets the new message.
        /// </summary>
        /// <param name="newMessage">The new message.</param>
        public void SetNewMessage(string newMessage)
        {
            // Invoke is synchronous, so a caller on another thread waits until both text blocks
            // are updated on the UI thread.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                NewMessageText1.Text = newMessage;
                NewMessageText2.Text = newMessage;
            }));
        }

        /// <summary>
        /// Lists the view show.
        /// </summary>
        /// <param name="members">The members.</param>
        public void ListViewShow(NIMChatRoom.MemberInfo[] members)
        {
            // Runs on the UI thread at Background priority, and the caller blocks until the whole
            // member array has been processed.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                // A null array does nothing; an empty array also changes nothing.
                if ((members != null)) 
                    foreach (var t in members)
                    {
                        // Online members other than the current user are added to the
                        // ClassroomManager, and any other state removes that nick from it.
                        if ((NIMChatRoomOnlineState)t.OnlineState == NIMChatRoomOnlineState.Online)
                        {
                            var listViewItem = new ListViewItem { Content = t.Nick + "(在线)" };
                            // Mute and unmute menu items are built only when the current user is
                            // in group "2" and the member is someone else.
                            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "2" &&
                                t.Nick != UserManager.Instance.CurrentUserDetailInfo.Username)
                            {
                                var contextMenu = new ContextMenu();

                                var mute = new MenuItem
                                {
                                    Header = "停止发言"
                                };
                                mute.Click += MuteMenuItem_OnClick;
                                contextMenu.Items.Add(mute);


                                var unmute = new MenuItem
                                {
                                    Header = "允许发言"
                                };
                                unmute.Click += UnmuteMenuItem_OnClick;
                                contextMenu.Items.Add(unmute);
                                listViewItem.ContextMenu = contextMenu;
                            }

                            // The nick is stored as the item's DataContext because the menu
                            // handlers read the user name back through DataContext.ToString().
                            listViewItem.DataContext = t.Nick;
                            if (UserManager.Instance.CurrentUserDetailInfo.Username != t.Nick)
                            {
                                if (string.IsNullOrEmpty(t.MemberIcon))
                                {
                                    // A member with an empty icon is added with the default avatar
                                    // address, so every added student has an image.
                                    _parent.ClassroomManager.AddStudent(t.Nick, "http://files.example/defualt_person.png");
                                }
                                else
                                {
                                    _parent.ClassroomManager.AddStudent(t.Nick, t.MemberIcon);
                                }
                            }
                        }
                        else
                        {
                            _parent.ClassroomManager.RemoveStudent(t.Nick);
                        }
                    }
            }));
        }

        private void MuteMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // A null DataContext on the menu item would throw here before anything is sent to
                // the parent.
                _parent.StopAuthorizationStudent(menuItem.DataContext.ToString());
            }
        }

        private void UnmuteMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                _parent.SetAuthorizationStudent(menuItem.DataContext.ToString());
            }
        }

        /// <summary>
        /// The clicked member's state decides the action: NonHandup and Handup both grant speaking
        /// rights and Authorization revokes them. Any other state throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void CommonClassroomMemberUserControl_OnStateButtonClick(object sender, EventArgs e)
        {
            var memberControl = sender as CommonClassroomMemberUserControl;
            if (memberControl != null && memberControl.DataContext != null)
            {
                // Does nothing unless the control's DataContext is a ClassroomMemberInfo; the user
                // name itself is read from the control, not from this info object.
                var memberInfo = memberControl.DataContext as ClassroomMemberInfo;
                if (memberInfo != null)
                {
                    switch (memberInfo.ClassroomMemberState)
                    {
                        case ClassroomMemberState.NonHandup:
                            _parent.SetAuthorizationStudent(memberControl.UserNameString);
                            break;
                        case ClassroomMemberState.Handup:
                            _parent.SetAuthorizationStudent(memberControl.UserNameString);
                            break;
                        case ClassroomMemberState.Authorization:
                            _parent.StopAuthorizationStudent(memberControl.UserNameString);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }
        #endregion
    }
}

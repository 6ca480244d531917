/*
 * A floating tool window that drives a shared whiteboard. Each menu item switches the board's
 * mouse select type, adds a page, or brings in a picture, an office file or a student image, and
 * the hand-up item toggles the user's hand state through the board. The constructor picks which
 * items show and the window height from the answer-board mode and the current user's group. After
 * load, every menu item except the hand-up follows the board's IsEnabled. In the cloud-lesson
 * hand-up case, the hand-up icon follows the board's ClassroomMemberState. Dragging the title bar
 * moves the window and then clamps it inside its owner.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Teldato.Common;
using Teldato.Common.Enums;
using MelvoLor.RenbeVel;

namespace MelvoLor.Controls.WhiteBoard
{
    /// <summary>
    /// CommonPenTypeToolbox.xaml 的交互逻辑
    /// </summary>
    public partial class CommonPenTypeToolbox
    {
        /// <summary>
        /// The board that every handler acts on; it is also the DataContext, so any bindings in the
        /// window's markup resolve against it.
        /// </summary>
        private Teldato.Common.Controls.WhiteBoard _whiteBoard = null;

        /// <summary>
        /// vipLessonDetail is read only in CloudLesson mode for group "1"; passing null there
        /// leaves the hand-up item's visibility untouched and its icon untracked.
        /// </summary>
        public CommonPenTypeToolbox(Teldato.Common.Controls.WhiteBoard whiteBoard, AnswerBoardMode whiteBoardMode, IVipLessonDetail vipLessonDetail=null)
        {
            _whiteBoard = whiteBoard;
            // Set before InitializeComponent, so the board is already the data context when the
            // markup's elements are created.
            DataContext = whiteBoard;
            // The load handler calls UpdateIsEnabled first and only then subscribes to
            // IsEnabledChanged, so a change made before load is still picked up.
            Loaded += PenTypeToolbox_Loaded;
            InitializeComponent();

            // Any mode not listed keeps every item and the height from the markup.
            switch (whiteBoardMode)
            {
                // QuestionAnswer and MicroLesson do the same thing: they hide the add-page
                // separator and the student-image button and set the height to 310.
                case AnswerBoardMode.QuestionAnswer:
                    AddNewPageSeparator.Visibility = Visibility.Collapsed;
                    AddStudentImageButton.Visibility = Visibility.Collapsed;
                    Height = 310;
                    break;
                case AnswerBoardMode.MicroLesson:
                    AddNewPageSeparator.Visibility = Visibility.Collapsed;
                    AddStudentImageButton.Visibility = Visibility.Collapsed;
                    Height = 310;
                    break;
                case RenbeVel.AnswerBoardMode.CloudLesson:
                    // Only group "1" in CloudLesson trims the menu, hiding the page, eraser,
                    // student-image and office-file items and dropping the height to 200; other
                    // groups in this mode get the full menu.
                    if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "1")
                    {
                        AddNewPageMenuItem.Visibility = Visibility.Collapsed;
                        AddNewPageSeparator.Visibility = Visibility.Collapsed;
                        EraserMenuItem.Visibility = Visibility.Collapsed;
                        EraserSeparator.Visibility = Visibility.Collapsed;
                        AddStudentImageButton.Visibility = Visibility.Collapsed;
                        AddOfficeFileMenuItem.Visibility = Visibility.Collapsed;
                        Height = 200;
                        // With a course id other than "0", the hand-up item is shown and the
                        // height grows by 34 (from 200 to 234) to make room for it. From then on
                        // its icon tracks the board's member state.
                        if (vipLessonDetail != null&&vipLessonDetail.GetCourseId()!="0")
                        {
                            HandupMenuItem.Visibility=Visibility.Visible;
                            Height = 234;
                            _whiteBoard.ClassroomMemberStateChanged += _parent_ClassroomMemberStateChanged;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Enables or disables the whole menu at once, apart from the per-item IsEnabled that
        /// UpdateIsEnabled sets; a disabled menu also disables its children, the hand-up item
        /// included.
        /// </summary>
        public void SetCouldSpeak(bool couldSpeak)
        {
            MainMenu.IsEnabled = couldSpeak;
        }

        private void PenTypeToolbox_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateIsEnabled();

            _whiteBoard.IsEnabledChanged += Parent_CouldSpeakChanged;
        }

        /// <summary>
        /// Named for speaking rights, but it is wired to the board's IsEnabledChanged, so the menu's
        /// items mirror the board's IsEnabled; the hand-up stays clickable, to ask for speaking.
        /// </summary>
        private void Parent_CouldSpeakChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateIsEnabled();
        }

        /// <summary>
        /// Runs on load and on each change of the board's IsEnabled. Items are cast to UIElement,
        /// so every entry in MainMenu.Items must be an element rather than a data item, or the loop
        /// throws.
        /// </summary>
        private void UpdateIsEnabled()
        {
            foreach (UIElement item in MainMenu.Items)
            {
                item.IsEnabled = _whiteBoard.IsEnabled || item == HandupMenuItem;
            }
        }

        /// <summary>
        /// Maps each of the three states to its icon and throws on any other value. The same
        /// mapping is in the board-driven handler below, so an icon change must be made in both
        /// places.
        /// </summary>
        public void SetClassroomMemberState(ClassroomMemberState state)
        {
            switch (state)
            {
                case ClassroomMemberState.不举手不可发言:
                    HandupMenuItemHeaderImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/举手.png"));
                    break;
                case ClassroomMemberState.举手中:
                    HandupMenuItemHeaderImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/举手中.png"));
                    break;
                case ClassroomMemberState.发言中:
                    HandupMenuItemHeaderImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/发言中.png"));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Subscribed only in the cloud-lesson group "1" case with a course id. It reads the state
        /// from the board rather than from the event args, so the icon shows the board's current
        /// value.
        /// </summary>
        void _parent_ClassroomMemberStateChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var state = _whiteBoard.ClassroomMemberState;

            switch (state)
            {
                case ClassroomMemberState.不举手不可发言:
                    HandupMenuItemHeaderImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/举手.png"));
                    break;
                case ClassroomMemberState.举手中:
                    HandupMenuItemHeaderImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/举手中.png"));
                    break;
                case ClassroomMemberState.发言中:
                    HandupMenuItemHeaderImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/发言中.png"));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Toggles the hand: 不举手不可发言 calls Handup and 举手中 calls Unhandup. This method doesn't set
        /// the icon; the icon changes only when the board raises its state change.
        /// </summary>
        private void HandupMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (_whiteBoard != null)
            {
                var state = _whiteBoard.ClassroomMemberState;

                switch (state)
                {
                    case ClassroomMemberState.不举手不可发言:
                        _whiteBoard.Handup();
                        break;
                    case ClassroomMemberState.举手中:
                        _whiteBoard.Unhandup();
                        break;
                    // While the state is 发言中, a click does nothing.
                    case ClassroomMemberState.发言中:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

        }
   
        /// <summary>
        /// The select type is written only when it differs, and the file dialog opens either way.
        /// </summary>
        private void AddPictureMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // 选择图片
            if (_whiteBoard.SelectType != MouseSelectType.PicSelect)
            {
                    _whiteBoard.SelectType = MouseSelectType.PicSelect;
            }
            SelectPictureToLoad();
        }

        private void SelectPictureToLoad()
        {
            // A WinForms dialog is used here. ShowDialog blocks this handler until the user closes
            // it, and any result other than OK ends the method with nothing loaded.
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "图片文件|*.jpg;*.png;*.jpeg;*.bmp";
            dlg.Multiselect = false;
            var result = dlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)//成功选择文件
            {
                // A thumbnail is made from the chosen file with argument 100 and its path is
                // returned. The upload name is a fresh GUID plus that thumbnail's extension (a
                // GUID followed by ".png", for example), so picking the same file twice gives two
                // distinct names.
                var thumbnailPath = Teldato.Common.Core.Helpers.CompressPictureHelper.GetPicThumbnail(dlg.FileName, 100);
                var thumbnailName = Guid.NewGuid().ToString() + System.IO.Path.GetExtension(thumbnailPath);
                UserDetailInfo info = UserManager.Instance.CurrentUserDetailInfo;
                // Group "2" loads the thumbnail, with the send flag taken from ShouldSendMessage.
                // Every other group uploads the original file instead, under the thumbnail-derived
                // name, always with the flag true.
                if (info.GroupId == "2")
                {
                    if (_whiteBoard.ShouldSendMessage())
                    {
                        _whiteBoard.TeacherLoadPicture(thumbnailPath, thumbnailName, true);
                    }
                    else
                    {
                        _whiteBoard.TeacherLoadPicture(thumbnailPath, thumbnailName, false);
                    }
                }
                else
                {
                    _whiteBoard.StudentUploadPicture(dlg.FileName, thumbnailName, true);
                }
            }
        }

        /// <summary>
        /// The select type is set without the check used for pictures, and the picker window is
        /// modal. A selection reaches LoadTeacherFileByKey through TeacherFileSelected while the
        /// picker is open.
        /// </summary>
        private void AddOfficeFileMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // 插入office文档             
            _whiteBoard.SelectType = MouseSelectType.PPtSelect;

            var window = new OfficePicture();
            // Setting Owner lets CenterOwner place the picker over the window that owns this
            // toolbox.
            window.Owner = this.Owner;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The handler is added to a new window on each click, so each dialog has exactly one
            // subscription.
            window.TeacherFileSelectedHandler += TeacherFileSelected;
            window.ShowDialog();
        }

        private void TeacherFileSelected(object sender, TeacherFileSelectedEventArgs e)
        {
            LoadTeacherFileByKey(e.Key);
        }

        /// <summary>
        /// Looks up the file info by key and builds a TeacherFileInfo for the board. The first
        /// recognised source gets a CDN URL built from the items key, and the second gets a URL
        /// under the PDF root built from the id.
        /// </summary>
        private void LoadTeacherFileByKey(string key)
        {    
            var ret=RenbeVelExchange.Instance.GetCurTeacherFilesInfo(key);
            var fileInfo = new Teldato.Common.Core.Types.TeacherFileInfo();

            if (ret.Source=="qiniu")
            {
                fileInfo.Source = ret.Source;
                fileInfo.PptFileUrl = "http://teacher-files.cdn.example/" + ret.ItemsKey;
            }
            else if (ret.Source=="ownserver")
            {
                fileInfo.Source = ret.Source;
                fileInfo.PptFileUrl= ServerRequestAndResponseConfigs.NewPdfFilesRootURL + "/teacher-pdfs/image-from-pdf/" + ret.Id;
            }
            else
            {
                // An unrecognised source is only logged, leaving Source and PptFileUrl unset; the
                // page count is still parsed and the file is still passed to the board.
                GlobalMethods.LogError("添加ppt时，接口返回值错误");
            }
            // Int32.Parse throws on a null or non-numeric TotalPageNumber, and then
            // LoadTeacherFile is not reached.
            fileInfo.TotalPageNumber = Int32.Parse(ret.TotalPageNumber);
            _whiteBoard.LoadTeacherFile(fileInfo);
        }
   

        private void AddNewPageMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            _whiteBoard.AddNewPage();
        }

        /// <summary>
        /// Hooked to the tunnelling preview event, so the select type changes as soon as the button
        /// goes down, before the item's own click handling.
        /// </summary>
        private void EraserMenuItem_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _whiteBoard.SelectType = MouseSelectType.EraserSelect;
        }

        private void ChangePenMenuItem_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _whiteBoard.SelectType = MouseSelectType.SketchSelect;
        }

        /// <summary>
        /// DragMove works only while the left button is held, hence the check. It returns when the
        /// button is released, so the clamp runs once, on the final position.
        /// </summary>
        private void GridTitle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
                KeepInOwnerRect();
            }
        }

        /// <summary>
        /// As with pictures, the select type is written only when it changes. The modal dialog
        /// lists the board's StudentImageList.
        /// </summary>
        private void AddStudentImageButton_Click(object sender, RoutedEventArgs e)
        {
            // 选择学生图片
            if (_whiteBoard.SelectType != MouseSelectType.StudentImageSelect)
            {
                _whiteBoard.SelectType = MouseSelectType.StudentImageSelect;
            }
            StudentImageDialog dialog = new StudentImageDialog(_whiteBoard.StudentImageList);
            dialog.StudentImageSelectedEventHandler += Dialog_StudentImageSelectedEventHandler;
            dialog.ShowDialog();
        }

        /// <summary>
        /// The selected key is used as the source path for the thumbnail. The result is always
        /// loaded with the send flag true, whatever the user's group.
        /// </summary>
        private void Dialog_StudentImageSelectedEventHandler(object sender, StudentImageSelectedEventArgs e)
        {
            var thumbnailPath = Teldato.Common.Core.Helpers.CompressPictureHelper.GetPicThumbnail(e.Key, 100);
            var thumbnailName = Guid.NewGuid().ToString() + System.IO.Path.GetExtension(thumbnailPath);
            _whiteBoard.TeacherLoadPicture(thumbnailPath, thumbnailName, true);
        }


        /// <summary>
        /// Pulls the window back so it sits at least 2 units inside every edge of its owner; when
        /// there is no owner, nothing moves.
        /// </summary>
        public void KeepInOwnerRect()
        {
            if (Owner != null)
            {
                if (this.Left < this.Owner.Left + 2)
                {
                    this.Left = this.Owner.Left + 2;
                }
                // Example: an owner at Left 100 with Width 800 and a toolbox of Width 60 at Left
                // 850 gives 910 > 898, so Left becomes 100 + 800 - 60 - 2 = 838. The left check
                // runs first, so a toolbox wider than its owner ends up placed by this right-edge
                // rule.
                if (this.Left + this.Width > this.Owner.Left + this.Owner.Width - 2)
                {
                    this.Left = this.Owner.Left + this.Owner.Width - this.Width - 2;
                }
                if (this.Top < this.Owner.Top + 2)
                {
                    this.Top = this.Owner.Top + 2;
                }
                if (this.Top + this.Height > this.Owner.Top + this.Owner.Height - 2)
                {
                    this.Top = this.Owner.Top + this.Owner.Height - this.Height - 2;
                }
            }
        }
    }
}

/*
 * Fills a read-only comment summary window from one of two optional records, chosen by the current
 * user's GroupId: the comment record when it is "1", the student record when it is "2". Each
 * branch copies the comment text, label and judge time into the XAML controls, and maps the score
 * string to one of three icons. After construction the window can only be closed or dragged. Any
 * failure while filling is logged and swallowed, so the window can still open partly filled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Teldato.Common;


namespace MelvoLor
{
    /// <summary>
    /// VipStudentCommentCompleteDilaog.xaml 的交互逻辑
    /// </summary>
    public partial class VipStudentCommentCompleteDilaog : Window
    {
        /// <summary>
        /// Pack URIs into another assembly's component resources. Each score case loads the same
        /// file into every image state.
        /// </summary>
        private const string NormalIconUriString = "pack://application:,,,/HoorayClient;component/Images/Student/EvaluationNormalIcon.png";
        private const string GoodIconUriString = "pack://application:,,,/HoorayClient;component/Images/Student/EvaluationGoodIcon.png";
        private const string NiceIconUriString = "pack://application:,,,/HoorayClient;component/Images/Student/EvaluationNiceIcon.png";

        
        /// <summary>
        /// Both parameters are optional and independent. GroupId cannot be both "1" and "2", so at
        /// most one branch runs. If the matching record is null, or GroupId is any other value, the
        /// controls keep their XAML defaults.
        /// </summary>
        public VipStudentCommentCompleteDilaog(RenbeVel.VIPLessonCommentInfo vipLessonCommentInfo = null,RenbeVel.VIPLessonStudentInfo vipLessonStudentInfo=null)
        {
            InitializeComponent();
            // Height follows the content, so a long comment makes the window taller while its
            // width stays as declared.
            this.SizeToContent = SizeToContent.Height;
            try
            {
                if (vipLessonCommentInfo != null && UserManager.Instance.CurrentUserDetailInfo.GroupId == "1")
                {
                    //重温界面的"老师点评信息"-- 学生进入

                    this.CommentUserPath.Visibility = System.Windows.Visibility.Collapsed; 
                    this.CommentCompleteContent.Text = vipLessonCommentInfo.Comment;
                    this.CommentScoreText.Content = vipLessonCommentInfo.Label;
                    // JudgeAt is a date value here. It is formatted with the current culture's 'f'
                    // pattern (long date plus short time), and the first returned string is used.
                    // The other branch shows its JudgeAt string unchanged.
                    String time = vipLessonCommentInfo.JudgeAt.GetDateTimeFormats('f')[0];
                    this.CommentJudgeTime.Content = time;
                    // A score other than "0", "1" or "2" matches no case and leaves the image
                    // control's XAML icons and tooltip untouched. All four image states get the
                    // same bitmap, so the icon does not change on hover or press.
                    switch (vipLessonCommentInfo.Score)
                    {
                        case "0":         //一般
                            this.CommentScoreImg.ToolTip = "一般";
                            this.CommentScoreImg.ImgNormal = new BitmapImage(new Uri(NormalIconUriString));
                            this.CommentScoreImg.ImgDisable = new BitmapImage(new Uri(NormalIconUriString));
                            this.CommentScoreImg.ImgDown = new BitmapImage(new Uri(NormalIconUriString));
                            this.CommentScoreImg.ImgHover = new BitmapImage(new Uri(NormalIconUriString));
                            break;
                        case "1":          //很好
                            this.CommentScoreImg.ToolTip = "很好";
                            this.CommentScoreImg.ImgNormal = new BitmapImage(new Uri(GoodIconUriString));
                            this.CommentScoreImg.ImgDisable = new BitmapImage(new Uri(GoodIconUriString));
                            this.CommentScoreImg.ImgDown = new BitmapImage(new Uri(GoodIconUriString));
                            this.CommentScoreImg.ImgHover = new BitmapImage(new Uri(GoodIconUriString));
                            break;
                        case "2":         //非常好
                            this.CommentScoreImg.ToolTip = "非常好";
                            this.CommentScoreImg.ImgNormal = new BitmapImage(new Uri(NiceIconUriString));
                            this.CommentScoreImg.ImgDisable = new BitmapImage(new Uri(NiceIconUriString));
                            this.CommentScoreImg.ImgDown = new BitmapImage(new Uri(NiceIconUriString));
                            this.CommentScoreImg.ImgHover = new BitmapImage(new Uri(NiceIconUriString));
                            break;
                    }
                }
                // The avatar and user name are set only in this branch, and CommentUserPath stays
                // visible; the other branch collapses it. The avatar is requested from UserManager
                // at 50 by 50.
                if (vipLessonStudentInfo != null && UserManager.Instance.CurrentUserDetailInfo.GroupId == "2")
                {
                    //重温界面的"学生评价信息"-- 老师进入
                    this.CommentUserAvatar.ImageSource = UserManager.Instance.GetUserAvatarByAvatarString(vipLessonStudentInfo.Avatar, 50, 50);
                    this.CommentUserName.Content = vipLessonStudentInfo.Username;
                    this.CommentCompleteContent.Text = vipLessonStudentInfo.Comment;
                    this.CommentScoreText.Content = vipLessonStudentInfo.Label;
                    // Shown exactly as received, with no date formatting, unlike the first branch.
                    string time = vipLessonStudentInfo.JudgeAt;
                    this.CommentJudgeTime.Content = time;
                    switch (vipLessonStudentInfo.Score)
                    {
                        case "0": //一般
                            this.CommentScoreImg.ToolTip = "一般";
                            this.CommentScoreImg.ImgNormal = new BitmapImage(new Uri(NormalIconUriString));
                            this.CommentScoreImg.ImgDisable = new BitmapImage(new Uri(NormalIconUriString));
                            this.CommentScoreImg.ImgDown = new BitmapImage(new Uri(NormalIconUriString));
                            this.CommentScoreImg.ImgHover = new BitmapImage(new Uri(NormalIconUriString));
                            break;
                        case "1": //很好
                            this.CommentScoreImg.ToolTip = "很好";
                            this.CommentScoreImg.ImgNormal = new BitmapImage(new Uri(GoodIconUriString));
                            this.CommentScoreImg.ImgDisable = new BitmapImage(new Uri(GoodIconUriString));
                            this.CommentScoreImg.ImgDown = new BitmapImage(new Uri(GoodIconUriString));
                            this.CommentScoreImg.ImgHover = new BitmapImage(new Uri(GoodIconUriString));
                            break;
                        case "2": //非常好
                            this.CommentScoreImg.ToolTip = "非常好";
                            this.CommentScoreImg.ImgNormal = new BitmapImage(new Uri(NiceIconUriString));
                            this.CommentScoreImg.ImgDisable = new BitmapImage(new Uri(NiceIconUriString));
                            this.CommentScoreImg.ImgDown = new BitmapImage(new Uri(NiceIconUriString));
                            this.CommentScoreImg.ImgHover = new BitmapImage(new Uri(NiceIconUriString));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors such as a null CurrentUserDetailInfo or a failed image load end here. The
                // constructor still returns normally, and the window shows whatever was set before
                // the failure.
                GlobalMethods.LogError("VipStudentCommentCompleteDilaog", ex);
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void GridImageOrTextTitle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so this check guards the call.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}

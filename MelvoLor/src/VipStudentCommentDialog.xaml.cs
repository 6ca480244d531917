/*
 * Collects a score and free text for one reservation and posts them to the server. The chosen
 * score is kept in _commentState; both the label mouse handlers and the button click handlers set
 * it, then call UpdateCommentState to recolor the three labels. BtnOk_Click maps the state to a
 * score string, refuses blank text, and sends the request through RenbeVelExchange. On success it
 * refreshes the lesson list and closes. A key handler caps the text length.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Teldato.Common;
using MelvoLor.ViewModel;

namespace MelvoLor
{
    /// <summary>
    /// VipStudentCommentDialog.xaml 的交互逻辑
    /// </summary>
    public partial class VipStudentCommentDialog : Window
    {
        /// <summary>
        /// Starts at the enum's default value. The constructor calls UpdateCommentState, which
        /// throws ArgumentOutOfRangeException unless that default is Nice, Good or Normal.
        /// </summary>
        private RenbeVel.CommentState _commentState;
        /// <summary>
        /// The reservation id passed in; it is sent as the request Id.
        /// </summary>
        private string _reserveId;

        public VipStudentCommentDialog(string reserveId)
        {
            this.InitializeComponent();
            this._reserveId = reserveId;
            UpdateCommentState();
        }



        /// <summary>
        /// 拖动界面
        /// </summary>
        private void GridImageOrTextTitle_OnMouseLeftButtonDown(
            System.Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string commentType;
                // Nice, Good and Normal become "2", "1" and "0"; any other state sends an empty
                // score.
                switch (_commentState)
                {
                    case RenbeVel.CommentState.Nice:
                        commentType = "2";
                        break;
                    case RenbeVel.CommentState.Good:
                        commentType = "1";
                        break;
                    case RenbeVel.CommentState.Normal:
                        commentType = "0";
                        break;
                    default:
                        commentType = string.Empty;
                        break;
                }
                // Blank or whitespace-only text is rejected here, but the untrimmed text is what
                // gets sent.
                if (this.TextBoxMicroLessonContent.Text.Trim() == "")
                {
                    GlobalMethods.ShowDialog("请输入评价内容！");
                    return;
                }
                RenbeVel.SetVipLessonCommentRequestInfo setCommentInfo = new RenbeVel.SetVipLessonCommentRequestInfo()
                {
                    Id = this._reserveId,
                    Comment = this.TextBoxMicroLessonContent.Text,
                    Score = commentType
                };
                // A false result means the submission was rejected. The dialog then stays open
                // with the text intact, so the user can send it again.
                bool isSuccess = RenbeVelExchange.Instance.SetVipLessonComment(setCommentInfo);
                if (isSuccess)
                {
                    GlobalMethods.ShowDialog("感谢您的评价！");
                    //点评课程后需要刷新当前课程对应 "重温界面 与 我的课表界面"  的状态
                    HoorayClientViewModel.Instance.UpdateStudentLessonList("1", String.Empty);
                    // Closes only after the list refresh call has returned.
                    this.Close();
                }
                else
                {
                    GlobalMethods.ShowDialog("提交评价失败，请重新尝试提交");
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including any from the submit call, are only logged. The user sees
                // no message and the dialog stays open.
                GlobalMethods.LogError("BtnOk_Click", ex);
            }
        }



        /// <summary>
        /// 关闭
        /// </summary>
        private void ButtonClose_Click(
            System.Object sender, System.Windows.RoutedEventArgs e)
        {

            this.Close();

        }

        /// <summary>
        /// The label mouse handlers here and the button click handlers below do the same thing, so
        /// either control selects a score.
        /// </summary>
        private void VeryNice_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._commentState = RenbeVel.CommentState.Nice;
            UpdateCommentState();
        }

        private void Good_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._commentState = RenbeVel.CommentState.Good;
            UpdateCommentState();
        }

        private void Normal_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._commentState = RenbeVel.CommentState.Normal;
            UpdateCommentState();
        }

        /// <summary>
        /// Paints the selected label green (22, 186, 92) and the other two gray (74, 74, 74). Every
        /// branch sets all three labels, so no earlier highlight survives.
        /// </summary>
        private void UpdateCommentState()
        {
            switch (this._commentState)
            {
                case RenbeVel.CommentState.Nice:
                    this.NiceLabel.Foreground =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 22, 186, 92));
                    this.GoodLabel.Foreground =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 74, 74, 74));
                    this.NormLabel.Foreground =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 74, 74, 74));
                    break;
                case RenbeVel.CommentState.Good:
                    this.GoodLabel.Foreground =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 22, 186, 92));
                    this.NiceLabel.Foreground =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 74, 74, 74));
                    this.NormLabel.Foreground =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 74, 74, 74));
                    break;
                case RenbeVel.CommentState.Normal:
                    this.NormLabel.Foreground =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 22, 186, 92));
                    this.NiceLabel.Foreground =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 74, 74, 74));
                    this.GoodLabel.Foreground =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 74, 74, 74));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void EvaluationNiceSelect_Click(object sender, RoutedEventArgs e)
        {
            this._commentState = RenbeVel.CommentState.Nice;
            UpdateCommentState();
        }

        private void EvaluationGoodSelect_Click(object sender, RoutedEventArgs e)
        {
            this._commentState = RenbeVel.CommentState.Good;
            UpdateCommentState();
        }

        private void EvaluationNormalSelect_Click(object sender, RoutedEventArgs e)
        {
            this._commentState = RenbeVel.CommentState.Normal;
            UpdateCommentState();
        }

        /// <summary>
        /// Ensures the background repaint happens only once, on the first key press.
        /// </summary>
        private bool firstKeyDown = true;
        private void TextBoxMicroLessonContent_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (firstKeyDown)
            {
                //输入文字背景要重画
                this.TextBoxMicroLessonContent.Background = new SolidColorBrush(Colors.WhiteSmoke);
                firstKeyDown = false;
            }

            // PreviewKeyDown fires before the key is applied, so this is the length before the
            // key, counted in UTF-16 units. At 200 characters one more key goes through, giving
            // 201; from then on every key except Back is blocked.
            int wordsCount = this.TextBoxMicroLessonContent.Text.Length;

            if (e.Key != Key.Back && wordsCount > 200)
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }
    }
}

/*
 * Shows the details of one question and its answer in a dialog and lets the user act on it. The
 * constructor hands an AnswerInfoWrapper to InitDialog, which stores it as the DataContext, loads
 * the avatars, question image and voice clip, and then shows or hides parts of the window
 * according to QuestionState and QuestionSolvedState. The click handlers read the stored wrapper
 * later: they open the answer window, play the answer video, show the image full size or post a
 * message. Posting a message fetches the question again and replaces the stored wrapper.
 */
using System;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MelvoLor.Controls;
using MelvoLor.RenbeVel;
using Teldato.Common.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelvoLor
{
    /// <summary>
    /// ShowAnswerDetailDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ShowAnswerDetailDialog : Window
    {
        #region 属性

        /// <summary>
        /// Holds the asker's avatar as a ready ImageSource, not a URI; InitDialog fills it from the
        /// published head string at 50 by 50.
        /// </summary>
        public static readonly DependencyProperty AskQuestionUserHeadImageUriProperty =
            DependencyProperty.Register("AskQuestionUserHeadImageUri", typeof (ImageSource),
                typeof (ShowAnswerDetailDialog), new PropertyMetadata(default(ImageSource)));

        public ImageSource AskQuestionUserHeadImageUri
        {
            get { return (ImageSource)GetValue(AskQuestionUserHeadImageUriProperty); }
            set { SetValue(AskQuestionUserHeadImageUriProperty, value); }
        }

        /// <summary>
        /// Filled only in the solved state, from the answer head string at the same 50 by 50 size.
        /// </summary>
        public static readonly DependencyProperty AnswerQuestionUserHeadImageUriProperty =
            DependencyProperty.Register("AnswerQuestionUserHeadImageUri", typeof (ImageSource),
                typeof (ShowAnswerDetailDialog), new PropertyMetadata(default(ImageSource)));

        public ImageSource AnswerQuestionUserHeadImageUri
        {
            get { return (ImageSource) GetValue(AnswerQuestionUserHeadImageUriProperty); }
            set { SetValue(AnswerQuestionUserHeadImageUriProperty, value); }
        }

        private AnswerInfoWrapper _localAnswerInfo;

        /// <summary>
        /// Set only when the first attachment has an image URL; QuestionImage_OnMouseDown checks it
        /// before opening the full-size viewer.
        /// </summary>
        public string QuestionImageUriString { get; set; }

        /// <summary>
        /// Reads through LocalAnswerInfo, so it needs InitDialog to have stored a wrapper first.
        /// </summary>
        public string QuestionID
        {
            get { return LocalAnswerInfo.QuestionId; }
        }



        /// <summary>
        /// Replaced after a message is posted; the DataContext keeps the wrapper that InitDialog
        /// assigned.
        /// </summary>
        public AnswerInfoWrapper LocalAnswerInfo
        {
            get { return _localAnswerInfo; }
            set { _localAnswerInfo = value; }
        }

        #endregion

        #region 构造函数
        public ShowAnswerDetailDialog(AnswerInfoWrapper answerInfoWrapper)
        {
            SoundPlayer.StopPlayAudio();
            InitializeComponent();

            InitDialog(answerInfoWrapper);
            
        }
        
        /// <summary>
        /// Works in two passes. QuestionState decides which answer controls appear, and
        /// QuestionSolvedState then decides whether the student's rating and comment are shown. A
        /// null wrapper closes the window and skips all setup. Any QuestionState outside the three
        /// cases throws out of the constructor.
        /// </summary>
        public void InitDialog(AnswerInfoWrapper answerInfoWrapper)
        {
            LocalAnswerInfo = answerInfoWrapper;

            // Set before the null check, so bindings in the markup already see the wrapper, or
            // null.
            DataContext = LocalAnswerInfo;

            if (LocalAnswerInfo == null)
            {
                Close();
                return;
            }

            AskQuestionUserHeadImageUri = UserManager.Instance.GetUserAvatarByAvatarString(LocalAnswerInfo.PublishedHead, 50, 50);

            // Only the first attachment is used; any further entries are ignored.
            if (LocalAnswerInfo.AttachInfo!=null && LocalAnswerInfo.AttachInfo.Count>0)
            {

                if (!string.IsNullOrEmpty(LocalAnswerInfo.AttachInfo[0].ImgUrl))
                {
                    QuestionImageUriString = LocalAnswerInfo.AttachInfo[0].ImgUrl;
                     
                    // Loads the image at up to 600 by 600 with uniform stretch and keeps only its
                    // Source for the existing QuestionImage control.
                    QuestionImage.Source = RenbeVelExchange.Instance.GetImage( QuestionImageUriString, 600, 600, Stretch.Uniform).Source;
                }
                if (!string.IsNullOrEmpty(LocalAnswerInfo.AttachInfo[0].VoiceURL))
                {
                    SoundPlayer.VoiceLength = LocalAnswerInfo.AttachInfo[0].VoiceLength;
                    // The voice control stays hidden from the markup unless there is a voice URL.
                    SoundPlayer.VoiceUri = new Uri(LocalAnswerInfo.AttachInfo[0].VoiceURL);
                    SoundPlayer.Visibility = Visibility.Visible;
                }
            }

            switch (LocalAnswerInfo.QuestionState)
            {
                // Unsolved questions show no answer section and keep the answer button enabled for
                // taking the question.
                case QuestionState.QuestionUnsolved:
                    AnswerInfoGrid.Visibility = Visibility.Collapsed;
                    break;
                // Solved questions hide the answer button and show the answerer's avatar, an
                // optional video button and the message area.
                case QuestionState.QuestionSolved:
                    AnswerThisQuestionButton.Visibility = Visibility.Collapsed;
                    AnswerInfoGrid.Visibility = Visibility.Visible;
                    AnswerQuestionUserHeadImageUri =
                        UserManager.Instance.GetUserAvatarByAvatarString(LocalAnswerInfo.AnswerHead, 50, 50);
                       
                    if (!string.IsNullOrEmpty(LocalAnswerInfo.AnswerAttachInfo.VideoURL))
                    {
                        WatchAnswerVideoButton.Visibility = Visibility.Visible;
                    }

                    //如果老师还没追问
                    if (string.IsNullOrEmpty(LocalAnswerInfo.TeacherAppendAnswer))
                    {
                         
                        AppendMesgBtn.Visibility = Visibility.Visible;  
                        AppendMesgTxtBlock.IsReadOnly = false; 
                        MyMesgTitle.Content = "留言";
                    }
                    else
                    {
                        AppendMesgTxtBlock.Text = LocalAnswerInfo.TeacherAppendAnswer; 
                    }
                    
                    break;
                // A question still being solved relabels the button for continuing the answer and
                // marks the question as in progress.
                case QuestionState.QuestionSolving:

                    AnswerThisQuestionButton.Text = "继续解答";
                    AnswerThisQuestionButton.ToolTip = "继续解答";
                    LabelQuestionSolving.Visibility = Visibility.Visible;
                    AnswerInfoGrid.Visibility = Visibility.Collapsed;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // This switch has no default, so other solved states leave StudnetEvaluatingContent as
            // the markup sets it.
            switch (LocalAnswerInfo.QuestionSolvedState)
            {
                    case QuestionSolvedState.QuestionSolved:
                    case QuestionSolvedState.QuestionConfirmed:
                    StudnetEvaluatingContent.Visibility= Visibility.Collapsed;
                    break;
                case QuestionSolvedState.QuestionCommented:
                    StudnetEvaluatingContent.Visibility = Visibility.Visible;
                    // This reads from the parameter, which is the same object as LocalAnswerInfo
                    // at this point.
                    StudentCommentText.Text = answerInfoWrapper.Content;
                    
                    int temp;
                    // A Rating that does not parse leaves temp at 0, so all five stars use the
                    // second image while the label still shows the raw Rating text.
                    int.TryParse(LocalAnswerInfo.Rating, out temp);
                    LableShowScore.Content = LocalAnswerInfo.Rating+"分";
                    // Always adds five stars. Stars with an index below the rating use the first
                    // image, so a Rating of "3" gives three of the first image (i = 0, 1, 2) and
                    // two of the second.
                    for (int i = 0; i < 5; i++)
                    {
                        var image = new Image();
                        image.Height = 20;
                        image.Width = 20;
                        if (temp > i)
                        {
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/Star_nor Copy.png",UriKind.Absolute));
                        }
                        else
                        {
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/Star_nor Copy 2.png",UriKind.Absolute));
                        }
                        CommentStars.Children.Add(image);
                    }
                    break;
            }
            
        }

        #endregion
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Stops any playing voice clip so it does not keep sounding after the dialog is gone.
            SoundPlayer.StopPlayAudio();
            Close();
        }

        private void QuestionImage_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(QuestionImageUriString))
            {
                var uri = new Uri(QuestionImageUriString);
               ImageViewerWindow.ShowImage(new BitmapImage(uri));
            }
        }

        /// <summary>
        /// Unsolved questions are claimed on the server first. A code of 200 opens the answer
        /// window; any other reply or a null reply only shows a message, and the dialog closes in
        /// every case. Solving questions open the answer window with no server call. Solved
        /// questions do nothing.
        /// </summary>
        private void AnswerThisQuestionButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (LocalAnswerInfo.QuestionState)
                {
                    case QuestionState.QuestionUnsolved:
                    {
                        var r = new AnswerTheQuestionRequestion
                        {
                            OrderId = LocalAnswerInfo.OrderId,
                            QuestionId = LocalAnswerInfo.QuestionId
                        };

                        var serverResponse = RenbeVelExchange.Instance.AnswerTheQuestion(r);

                        if (serverResponse != null)
                        {

                            if (serverResponse.Code == 200)
                            {
                                Configs.Instance.SystemConfigs.CurrentOfficeSelect = "";
                                var answerWindow = new QuestionAnswerWindow(LocalAnswerInfo);
                                // The main window is hidden while the modal answer window is open
                                // and shown again after ShowDialog returns.
                                answerWindow.Owner = Application.Current.MainWindow;
                                Application.Current.MainWindow.Hide();
                                answerWindow.ShowDialog();
                                Application.Current.MainWindow.Show();
                            }
                            else
                            {
                                GlobalMethods.ShowDialog(serverResponse.Message, HoorayMessageBoxType.OK);
                            }
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("解答失败", HoorayMessageBoxType.OK);
                        }

                        Close();
                    }
                        break;
                    case QuestionState.QuestionSolved:
                        break;
                    case QuestionState.QuestionSolving:
                        Configs.Instance.SystemConfigs.CurrentOfficeSelect = "";
                        var aw = new QuestionAnswerWindow(LocalAnswerInfo);
                        aw.Owner = Application.Current.MainWindow;
                        Application.Current.MainWindow.Hide();
                        aw.ShowDialog();
                        Application.Current.MainWindow.Show();

                        Close();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the sender's DataContext, which relies on the sender
                // being an ImageButton.
                GlobalMethods.LogInfo("stateBtn_Click", ex, ((ImageButton)sender).DataContext);
            }
        }

        private void WatchAnswerVideoButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var b = sender as ImageButton;
                if (b != null)
                {
                     
                    // The wrapper comes from the button's DataContext, which inherits the window's
                    // DataContext from InitDialog unless the markup sets its own.
                    var answerInfoWrapper = b.DataContext as AnswerInfoWrapper;
                    if (answerInfoWrapper != null && answerInfoWrapper.AnswerHasViedo)
                    {
                        HoorayMediaPlayer.Instance.Play(answerInfoWrapper.AnswerAttachInfo.VideoURL);
                    }

                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogInfo("stateBtn_Click", ex, ((ImageButton)sender).DataContext);
            }

        }

        private void GridImageOrTextTitle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be held down, so the handler checks the button
            // state first.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// A message must have 1 to 140 characters after trimming. After the server accepts it, the
        /// question is fetched again so the stored wrapper holds the saved message, and the text
        /// box is locked to read-only. If the fetch returns null, the controls stay editable.
        /// </summary>
        private void AppendMesgBtn_OnClick(object sender, RoutedEventArgs e)
        {
            var mesg = AppendMesgTxtBlock.Text.Trim();
            if (mesg.Length > 140)
            {
                GlobalMethods.ShowDialog("提示", "请不要超出140字数!");
            }
            else if (mesg.Length == 0)
            {
                GlobalMethods.ShowDialog("提示", "请输入留言!");
            }
            else
            { 
                var req=new PostAnswerRequestion(){QuestionId = this.LocalAnswerInfo.QuestionId,  QuestionAnswer = mesg, PostType =  "3" };
                var success = RenbeVelExchange.Instance.PostMyAnswerInfo(req);
                if (success)
                {
                    // QuestionId is a string here and is parsed to int for the detail request.
                    var questionInfo = RenbeVelExchange.Instance.GetQuestionDetailInfo(int.Parse(LocalAnswerInfo.QuestionId));
                    if (questionInfo != null)
                    { 
                        var wrapper = new AnswerInfoWrapper(questionInfo);
                        LocalAnswerInfo = wrapper;
                        AppendMesgBtn.Visibility = Visibility.Collapsed; 
                        AppendMesgTxtBlock.IsReadOnly = true; 
                        MyMesgTitle.Content = "我的留言:";
                        
                    }
                }
                else
                {
                    GlobalMethods.ShowDialog(" 提交留言失败！");
                }
            } 
        }
    }
}

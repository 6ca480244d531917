/*
 * Displays one question as text, an optional picture and an optional voice clip, driven by five
 * string dependency properties. Each change callback reacts only to a non-empty new value: text
 * makes the text block visible, an image URL loads a picture and caps the text height, a voice URL
 * is handed to the embedded SoundPlayer, and a positive voice length is formatted and makes that
 * player visible. Clearing a property to null or empty leaves the earlier visual state in place. A
 * left click opens a modal detail dialog when the control's DataContext is an AnswerInfoWrapper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MelvoLor.Controls
{
    /// <summary>
    /// QuestionContent.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionContent : UserControl
    {
        /// <summary>
        /// QuestionId has no change callback; it is only stored for bindings or code that read it.
        /// </summary>
        public static readonly DependencyProperty QuestionIdProperty = DependencyProperty.Register("QuestionId", typeof(string), typeof(QuestionContent), new PropertyMetadata(null));

        public static readonly DependencyProperty ContentTextProperty =
           DependencyProperty.Register("ContentText", typeof(string), typeof(QuestionContent), new PropertyMetadata(null, new PropertyChangedCallback(OnContentTextChanged)));

        public static readonly DependencyProperty ImageUrlProperty =
              DependencyProperty.Register("ImageUrl", typeof(string), typeof(QuestionContent), new PropertyMetadata(null, new PropertyChangedCallback(OnImageUrlChanged)));

        public static readonly DependencyProperty VoiceUrlProperty =
            DependencyProperty.Register("VoiceUrl", typeof(string), typeof(QuestionContent), new PropertyMetadata(null, new PropertyChangedCallback(OnVoiceUrlChanged)));

        public static readonly DependencyProperty VoiceLengthProperty =
            DependencyProperty.Register("VoiceLength", typeof(string), typeof(QuestionContent), new PropertyMetadata(null, new PropertyChangedCallback(OnVoiceLengthChanged)));
        
        public QuestionContent()
        {
            InitializeComponent();

            // Text that does not fit is cut at a character boundary with an ellipsis, which takes
            // effect once an image limits MaxHeight to 30.
            TextBlockContent.TextTrimming = TextTrimming.CharacterEllipsis;
        }

        public string QuestionId
        {
            get { return (string)GetValue(QuestionIdProperty); }
            set { SetValue(QuestionIdProperty, value); }
        }

        public string ContentText
        {
            get { return (string)GetValue(ContentTextProperty); }
            set { SetValue(ContentTextProperty, value); }
        }

        private static void OnContentTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            QuestionContent questionContentControl = d as QuestionContent;
            string content = e.NewValue as string;
            if (questionContentControl != null && !string.IsNullOrEmpty(content))
            {
                questionContentControl.TextBlockContent.Visibility = Visibility.Visible;
            }
        }

        public string ImageUrl
        {
            get { return (string)GetValue(ImageUrlProperty); }
            set { SetValue(ImageUrlProperty, value); }
        }

        private static void OnImageUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            QuestionContent questionContentControl = d as QuestionContent;
            string url = e.NewValue as string;
            if (questionContentControl != null && !string.IsNullOrEmpty(url))
            {
                // The image is requested at 400 by 400 with UniformToFill and only its Source is
                // kept; the text block is then limited to 30 device-independent units of height.
                ImageSource source = RenbeVelExchange.Instance.GetImage(url, 400, 400, Stretch.UniformToFill).Source;
                questionContentControl.ImagePicture.Source = source;
                questionContentControl.TextBlockContent.MaxHeight = 30;
            }
        }

        public string VoiceUrl
        {
            get { return (string)GetValue(VoiceUrlProperty); }
            set { SetValue(VoiceUrlProperty, value); }
        }

        private static void OnVoiceUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            QuestionContent questionContentControl = d as QuestionContent;
            string url = e.NewValue as string;
            if (questionContentControl != null && !string.IsNullOrEmpty(url))
            {
                // new Uri requires an absolute URI string and throws UriFormatException otherwise;
                // playback starts only when the player itself is clicked.
                questionContentControl.SoundPlayer.VoiceUri = new Uri(url);
            }
        }

        public string VoiceLength
        {
            get { return (string)GetValue(VoiceLengthProperty); }
            set { SetValue(VoiceLengthProperty, value); }
        }

        private static void OnVoiceLengthChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs e)
        {
            QuestionContent d = dObj as QuestionContent;
            string voieLength = e.NewValue as string;
            if (d != null && !string.IsNullOrEmpty(voieLength))
            {
                int length;
                // Non-numeric, zero or negative lengths leave the player hidden.
                if (int.TryParse(voieLength, out length) && length > 0)
                {
                    // Under a minute the raw string is shown, so 45 stays 45; from 60 up it
                    // becomes minutes'seconds without zero padding, so 75 gives 1'15 and 65 gives
                    // 1'5.
                    if (length < 60)
                    {
                        d.SoundPlayer.VoiceLength = voieLength;
                    }
                    else
                    {
                        d.SoundPlayer.VoiceLength = length/60 + "'"+ length%60;
                    }
                    // The player becomes visible only through a valid length, not through setting
                    // VoiceUrl.
                    d.SoundPlayer.Visibility = Visibility.Visible;
                }
            }
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            QuestionContent senderQuestionContent = sender as QuestionContent;
            if (senderQuestionContent != null)
            {
                AnswerInfoWrapper answerInfoWrapper = senderQuestionContent.DataContext as AnswerInfoWrapper;
                if (answerInfoWrapper != null)
                {
                    // The dialog is owned by the main window and shown modally, so this handler
                    // returns only after it closes.
                    ShowAnswerDetailDialog showAnswerDetailDialog = new ShowAnswerDetailDialog(answerInfoWrapper) { Owner = Application.Current.MainWindow };
                    showAnswerDetailDialog.ShowDialog();
                }
            }
        }
    }
}

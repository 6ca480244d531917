/*
 * Lays out one entry of an answer list bound to an AnswerInfoWrapper and handles its buttons. The
 * QuestionState read when the DataContext is set decides which panel shows: unsolved or
 * in-progress questions offer continuing or giving up, and solved ones offer the answer video. The
 * video button and the continue button both route through AnswerQuestion, which reads the state
 * again to either open the answering window or play the video. Giving up asks for confirmation,
 * calls RenbeVelExchange.Instance.GiveUpMyAnswers, reports the remaining give-up count and reloads
 * the answer list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
namespace MelvoLor.Controls
{
    public partial class WatchAnswerColumnItemControl
    {
        public WatchAnswerColumnItemControl()
        {
            InitializeComponent();
            DataContextChanged += WatchAnswerColumnItemControl_DataContextChanged;
        }

        private void WatchAnswerColumnItemControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // e.NewValue is the context just set; any value that is not an AnswerInfoWrapper
            // leaves the panels unchanged.
            var answerInfoWrapper = e.NewValue as AnswerInfoWrapper;
            if (answerInfoWrapper != null)
            {
                switch (answerInfoWrapper.QuestionState)
                {
                    case QuestionState.QuestionUnsolved:
                    case QuestionState.QuestionSolving:
                        AnswerQuestionPanel.Visibility= Visibility.Hidden;
                        AnswerQuestionContinuePanel.Visibility = Visibility.Visible;
                        break;
                    case QuestionState.QuestionSolved:
                        AnswerQuestionPanel.Visibility = Visibility.Visible;
                        AnswerQuestionContinuePanel.Visibility = Visibility.Hidden;
                        // The video button is enabled only when the answer has a video, matching
                        // the check in AnswerQuestion.
                        WatchAnswerVideoButton.IsEnabled = answerInfoWrapper.AnswerHasViedo;
                        break;
                    default:
                        // Any other QuestionState throws here, inside the event handler, and this
                        // method does not catch it.
                        throw new ArgumentOutOfRangeException();
                }
            }            
        }

        private void WatchAnswerVideoButton_OnClick(object sender, RoutedEventArgs e)
        {
            var answerInfoWrapper = DataContext as AnswerInfoWrapper;
            if (answerInfoWrapper != null)
            {
                AnswerQuestion(answerInfoWrapper);
            }
        }

        private void AnswerQuestionContinueBtn_OnClick(object sender, RoutedEventArgs e)
        {
            var answerInfoWrapper = DataContext as AnswerInfoWrapper;
            if (answerInfoWrapper != null)
            {
                AnswerQuestion(answerInfoWrapper);
            }
        }

        private void GiveUpQuestionBtn_OnClick(object sender, RoutedEventArgs e)
        {
            var answerInfoWrapper = DataContext as AnswerInfoWrapper;
            if (answerInfoWrapper == null) return;
            var assureName = GlobalMethods.ShowDialog("确定放弃此题目?", HoorayMessageBoxType.OK_CANCEL);
            // Only a dialog result of 0 continues; any other result cancels the give-up.
            if (assureName != 0) return;
            var answerTheQuestionRequestion = new AnswerTheQuestionRequestion() { OrderId = answerInfoWrapper.OrderId, QuestionId = answerInfoWrapper.QuestionId };
            var questionGiveupInfo = RenbeVelExchange.Instance.GiveUpMyAnswers(answerTheQuestionRequestion);
            if (questionGiveupInfo != null)
            {
                // int.Parse throws if Residue_Times is null or not an integer, and this method
                // does not catch it.
                var residoTimes = int.Parse(questionGiveupInfo.Residue_Times);
                GlobalMethods.ShowDialog("当日剩余放弃解答次数为 " + residoTimes);
                // Reloads the answer list with MyQuestionStatus.All and 0 once the give-up call
                // has returned a result.
                HoorayClientViewModel.Instance.UpdateMyAnswerList(MyQuestionStatus.All, 0);
            }
            else
            {
                // A null result counts as failure, and the only action is this message.
                GlobalMethods.ShowDialog("放弃解题失败", HoorayMessageBoxType.OK);
            }
        }

        /// <summary>
        /// 解答题目
        /// </summary>
        private void AnswerQuestion(AnswerInfoWrapper answerInfoWrapper)
        {
            try
            {
                switch (answerInfoWrapper.QuestionState)
                {
                    case QuestionState.QuestionUnsolved:
                    case QuestionState.QuestionSolving:
                        // CurrentOfficeSelect is cleared before the answering window opens.
                        Configs.Instance.SystemConfigs.CurrentOfficeSelect = "";
                        var window = new QuestionAnswerWindow(answerInfoWrapper);
                        Application.Current.MainWindow.Hide();
                        // ShowDialog blocks until QuestionAnswerWindow closes, so the main window
                        // stays hidden for the whole answering session and is shown again
                        // afterwards.
                        window.ShowDialog();
                        Application.Current.MainWindow.Show();
                        break;
                    case QuestionState.QuestionSolved:
                        // A solved question with no video does nothing.
                        if (answerInfoWrapper.AnswerHasViedo)
                        {
                            HoorayMediaPlayer.Instance.Play(answerInfoWrapper.AnswerAttachInfo.VideoURL);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("VersionDetectionMenuItem_OnClick", ex);
                GlobalMethods.LogInfo("stateBtn_Click", ex, answerInfoWrapper);
            }
        }
    }
}

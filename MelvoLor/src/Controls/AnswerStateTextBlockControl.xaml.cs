/*
 * Shows whether an answer's question is finished. Each time the control's DataContext changes to
 * an AnswerInfoWrapper, its QuestionState sets the text and color of AnswerStateTextBlock.
 */
using MelvoLor.RenbeVel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MelvoLor.Controls
{
    /// <summary>
    /// AnswerStateTextBlockControl.xaml 的交互逻辑
    /// </summary>
    public partial class AnswerStateTextBlockControl : UserControl
    {
        public AnswerStateTextBlockControl()
        {
            InitializeComponent();
            DataContextChanged += AnswerStateTextBlockControl_DataContextChanged;
        }

        private void AnswerStateTextBlockControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is null or of another type leaves the current text and color as
            // they were.
            var newValue = e.NewValue as AnswerInfoWrapper;
            if (newValue != null)
            {
                switch (newValue.QuestionState)
                {
                    // Unsolved and solving both count as unfinished and show red, and only
                    // QuestionSolved shows green.
                    case QuestionState.QuestionUnsolved:
                    case QuestionState.QuestionSolving:
                        AnswerStateTextBlock.Text = "未完成";
                        AnswerStateTextBlock.Foreground = Brushes.Red;
                        break;
                    case QuestionState.QuestionSolved:
                        AnswerStateTextBlock.Text = "已完成";
                        AnswerStateTextBlock.Foreground = Brushes.Green;
                        break;
                    // Any QuestionState value not listed above throws ArgumentOutOfRangeException
                    // out of the DataContextChanged handler.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}

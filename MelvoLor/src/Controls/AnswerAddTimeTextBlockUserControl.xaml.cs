/*
 * Shows a text block whose content depends on the question state of an AnswerInfoWrapper
 * DataContext. Unsolved and solving questions show a fixed "being answered" text, and solved
 * questions show wrapper.AnswerAddTime. The text is set only when the DataContext object changes,
 * not when the wrapper's state changes later.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MelvoLor.RenbeVel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// AnswerAddTimeTextBlockUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class AnswerAddTimeTextBlockUserControl : UserControl
    {
        public AnswerAddTimeTextBlockUserControl()
        {
            InitializeComponent();
            DataContextChanged += AnswerStateTextBlockControl_DataContextChanged;
        }

        private void AnswerStateTextBlockControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext, or one that is not an AnswerInfoWrapper, leaves the current text
            // unchanged.
            AnswerInfoWrapper wrapper = e.NewValue as AnswerInfoWrapper;
            if (wrapper != null)
                switch (wrapper.QuestionState)
                {
                        //Unsolved，Solving，Solved
                    case QuestionState.QuestionUnsolved:
                    // Unsolved falls through to Solving, so both show the same text.
                    case QuestionState.QuestionSolving:
                        AnswerAddTimeTextBlock.Text = "正在解答";
                        break;
                    case QuestionState.QuestionSolved:
                        AnswerAddTimeTextBlock.Text = wrapper.AnswerAddTime;
                        break;
                    default:
                        // Any QuestionState other than these three throws.
                        throw new ArgumentOutOfRangeException();
                }
        }
    }
}

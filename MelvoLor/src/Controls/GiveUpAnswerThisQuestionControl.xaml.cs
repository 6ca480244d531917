/*
 * Code-behind for a control that shows one answered question, held as an AnswerInfoWrapper in its
 * DataContext, and lets the user delete it or give it up. Each time the DataContext changes, the
 * question state decides whether the delete button is shown. Both button handlers ask for
 * confirmation, call RenbeVelExchange and report the outcome in a dialog. On success they reload
 * the answer list through HoorayClientViewModel with MyQuestionStatus.All and 0. Two static
 * helpers walk the visual tree upward to find ancestors of a given type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Teldato.Common.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// GiveUpAnswerThisQuestionControl.xaml 的交互逻辑
    /// </summary>
    public partial class GiveUpAnswerThisQuestionControl : UserControl
    {
        public GiveUpAnswerThisQuestionControl()
        {
            InitializeComponent();

            // The handler is attached after InitializeComponent so DeleteButton exists when it
            // first runs.
            this.DataContextChanged += WatchAnswerColumnItemControl_DataContextChanged;
        }

        void WatchAnswerColumnItemControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is null or of another type leaves the button visibility
            // unchanged.
            var newItem = e.NewValue as AnswerInfoWrapper;
            if (newItem != null)
            {
                // Delete is offered only once the question is solved, and unsolved or solving
                // questions hide it; any other state value throws ArgumentOutOfRangeException.
                switch (newItem.QuestionState)
                {
                    case QuestionState.QuestionUnsolved:
                    case QuestionState.QuestionSolving:
                        DeleteButton.Visibility = Visibility.Collapsed;
                        break;
                    case QuestionState.QuestionSolved:
                        DeleteButton.Visibility = Visibility.Visible;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void DeleteButton_OnClick(object sender, RoutedEventArgs e)
        {
            // DataContext is read at click time, so the handler acts on whatever item the control
            // currently shows.
            var itemWaticing = DataContext as AnswerInfoWrapper;
            if (itemWaticing != null)
            {
                if (GlobalMethods.ShowDialog("确定删除此题目?", HoorayMessageBoxType.OK_CANCEL) == HoorayDialogResult.OK)
                {


                    // DeleteMyAnswers takes a list of ids; here the list holds just this
                    // question's id.
                    var idList = new List<string>();
                    idList.Add(itemWaticing.QuestionId);
                    if (RenbeVelExchange.Instance.DeleteMyAnswers(idList) == false)
                    {
                        GlobalMethods.ShowDialog("删除我的回答失败！");
                    }
                    else
                    {
                        GlobalMethods.ShowDialog("删除我的回答成功！");
                        // The list is reloaded only after a successful delete, so a failure leaves
                        // the displayed list as it was.
                        HoorayClientViewModel.Instance.UpdateMyAnswerList(MyQuestionStatus.All, 0);
                    }
                }
            }
        }

        private void GiveUpAnswerThisQuestionButton_OnClick(object sender, RoutedEventArgs e)
        {
            AnswerInfoWrapper itemRecommend = DataContext as AnswerInfoWrapper;
            if (itemRecommend != null)
            {
                if (GlobalMethods.ShowDialog("确定放弃此题目?", HoorayMessageBoxType.OK_CANCEL) ==HoorayDialogResult.OK)
                {
                    // The give-up request identifies the question by both its order id and its
                    // question id.
                    var model = new AnswerTheQuestionRequestion();
                    model.OrderId = itemRecommend.OrderId;
                    model.QuestionId = itemRecommend.QuestionId;
                    QuestionGiveupInfo result = RenbeVelExchange.Instance.GiveUpMyAnswers(model);
                    if (result != null)
                    {
                        // Residue_Times and ExceedMax arrive as strings. Int32.Parse throws if
                        // either is null or not an integer. For Residue_Times "3" and ExceedMax
                        // "2", the dialog reports 2 times given up and 3 remaining.
                        int tempCount = Int32.Parse(result.Residue_Times);
                        int tempExceeMax = Int32.Parse(result.ExceedMax);
                        GlobalMethods.ShowDialog("您已放弃次数为" + tempExceeMax + "次\n" + "您的剩余放弃次数为" + tempCount + "次");
                        HoorayClientViewModel.Instance.UpdateMyAnswerList(MyQuestionStatus.All, 0);
                    }
                    else
                    {
                        // A null result counts as failure, and the list is not reloaded.
                        GlobalMethods.ShowDialog("放弃解题失败", HoorayMessageBoxType.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the nearest ancestor of type T by recursing one parent at a time until a match
        /// or the root. Returns null when no ancestor of type T exists.
        /// </summary>
        public static T FindFirstVisualParent<T>(DependencyObject obj) where T : DependencyObject
        {
            // Any exception, for example from GetParent on an object that is not a Visual or
            // Visual3D, is logged, shown in a message box and turned into a null result.
            try
            {
                DependencyObject p = VisualTreeHelper.GetParent(obj);
                if (p != null)
                {
                    var check = p as T;
                    if (check != null)
                        return check;
                    else
                    {
                        return FindFirstVisualParent<T>(p);
                    }
                }

                return null;

            }
            catch (Exception e)
            {
                GlobalMethods.LogError(@"VersionDetectionMenuItem_OnClick", e);
                MessageBox.Show(e.Message);
            }
            return null;
        }

        /// <summary>
        /// Collects ancestors of type T starting at the immediate parent and stops at the first
        /// parent that is not T. A non-T parent therefore yields an empty list even if T appears
        /// higher up, and the nearest ancestor comes first.
        /// </summary>
        public static List<T> FindVisualParent<T>(DependencyObject obj) where T : DependencyObject
        {
            try
            {
                List<T> objects = new List<T>();

                DependencyObject p = VisualTreeHelper.GetParent(obj);
                if (p != null && p is T)
                {
                    objects.Add((T) p);

                    // The recursive call returns null only when it caught an exception, hence the
                    // check.
                    List<T> parentItems = FindVisualParent<T>(p);
                    if (parentItems != null)
                    {
                        objects.AddRange(parentItems);
                    }
                }
                return objects;
            }
            catch (Exception e)
            {
                GlobalMethods.LogError(@"VersionDetectionMenuItem_OnClick", e);
                MessageBox.Show(e.Message);
            }

            // Reached only after an exception, so callers get null rather than an empty list in
            // that case.
            return null;
        }

    }
}

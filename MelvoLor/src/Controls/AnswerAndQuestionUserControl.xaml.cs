/*
 * Code-behind for a WPF control that lets the user browse questions by subject and stage, or list
 * their own answers filtered as solved or unsolved, with paging. The constructor subscribes to the
 * shared HoorayClientViewModel singleton and asks it to load subject data. Each time
 * VerifySubjectData changes, the subject list is rebuilt from that JSON array. Choosing a subject
 * fills the stage combo box and resets paging. UpdateDataContext turns the current subject and
 * stage names into ids and asks the view model for a page of questions or answers. The
 * ListViewShowType and MyAnswerStatus dependency properties switch modes and trigger a reload, and
 * the width properties size the list columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Teldato.Common.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using Newtonsoft.Json.Linq;

namespace MelvoLor.Controls
{
    /// <summary>
    /// AnswerAndQuestionUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class AnswerAndQuestionUserControl : UserControl
    {
        public AnswerAndQuestionUserControl()
        {
            // The handler is attached to the app-wide singleton before the loads below are
            // requested, so that the VerifySubjectData change they raise reaches this control.
            HoorayClientViewModel.Instance.PropertyChanged +=
                new System.ComponentModel.PropertyChangedEventHandler(Instance_PropertyChanged);

            // These calls only ask the view model to refresh its data; the subject list is filled
            // later, in Instance_PropertyChanged, when VerifySubjectData is raised.
            HoorayClientViewModel.Instance.UpdateSubject();
            HoorayClientViewModel.Instance.UpdateVerifySubjectData();

            InitializeComponent();
        }

        void Instance_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only VerifySubjectData is handled; changes to any other view-model property are
            // ignored here.
            if (e.PropertyName == "VerifySubjectData")
            {
                SubjectListView.ItemsSource = GetVerifySubjectsFromData(HoorayClientViewModel.Instance.VerifySubjectData);
            }
        }

        /// <summary>
        /// Returns each element's subject.subject_name in array order, e.g.
        /// [{"subject":{"subject_name":"Math"}}] gives ["Math"]. A null array gives an empty list,
        /// and every element must contain subject.subject_name.
        /// </summary>
        public static List<string> GetVerifySubjectsFromData(JArray array)
        {
            List<string> subjectList = new List<string>();
            if (array == null)
            {
                return subjectList;
            }

            foreach (var item in array)
            {
                subjectList.Add(item["subject"]["subject_name"].ToString());
            }
            return subjectList;
        }
        
        /// <summary>
        /// Only the first element whose subject name matches is used, because of the break, so
        /// later elements with the same name add no stages. If that element's "stage" is missing or
        /// is not an array, the result is empty.
        /// </summary>
        private List<string> GetStagesBySubjectNameFromData(JArray array,string subjectName)
        {
            List<string> stageList = new List<string>();
            foreach (var item in array)
            {
                if (item["subject"]["subject_name"].ToString()==subjectName)
                {
                    JArray stages = item["stage"] as JArray;
                    if (stages!=null)
                    {
                        foreach (var stage in stages)
                        {
                            stageList.Add(stage["stage_name"].ToString());
                        }
                    }
                    break;
                }
            }
            return stageList;
        }

        /// <summary>
        /// Gives the subject_id of the first element whose subject_name equals subjectName. It
        /// returns an empty string when the array is null or nothing matches, and that empty id is
        /// then passed on to the question query.
        /// </summary>
        private string GetSubjectIdBySubjectNameFromData(JArray array, string subjectName)
        {
            string subid = string.Empty;
            if (array == null)
            {
                return subid;
            }
            foreach (var item in array)
            {
                if (item["subject"]["subject_name"].ToString() == subjectName)
                {
                   return item["subject"]["subject_id"].ToString();
                }
            }
            return subid;
        }

        /// <summary>
        /// Every element whose subject name matches is searched, with no break, and the first stage
        /// in it whose name matches gives the stage_id. A null array or no match returns an empty
        /// string.
        /// </summary>
        private string GetStageIdFromData(JArray array,string subjectName, string stageName)
        {
            string sid = string.Empty;
            if (array == null)
            {
                return sid;
            }
            foreach (var item in array)
            {
                if (item["subject"]["subject_name"].ToString() == subjectName)
                {
                    JArray stages = item["stage"] as JArray;
                    if (stages!=null)
                    {
                        foreach (var stage in stages)
                        {
                            if (stage["stage_name"].ToString()==stageName)
                            {
                                return stage["stage_id"].ToString();
                            }
                        }
                    }
                }
            }
            return sid;
        }

        /// <summary>
        /// Reloads the list for the current mode: it rebinds the pager's total to the page count
        /// for that mode, empties the view-model list, then requests the pager's current page. The
        /// binding paths have no Source, so they resolve against the control's inherited
        /// DataContext.
        /// </summary>
        public void UpdateDataContext()
        {
            switch (ListViewShowType)
            {
                case ListViewShowType.Question:
                    Binding questionBinding = new Binding("Instance.QuestionListPageCount");
                    BindingOperations.SetBinding(PageNavigationControl, PageNavigationControl.TotalPageNumberProperty, questionBinding);

                    // The stage and subject names come from the view model, which
                    // SubjectListView_OnSelectionChanged and SubjectLevelComb_SelectionChanged
                    // keep up to date, and are then mapped to ids with the stored JSON.
                    string stageName = HoorayClientViewModel.Instance.CurrentStage;
                    string subjectName = HoorayClientViewModel.Instance.CurrentSubject;
                    string subjectId = GetSubjectIdBySubjectNameFromData(HoorayClientViewModel.Instance.VerifySubjectData, subjectName);
                    string stageId = GetStageIdFromData(HoorayClientViewModel.Instance.VerifySubjectData, subjectName, stageName);
                    // The question list is emptied before the view model is asked for the new
                    // page.
                    HoorayClientViewModel.Instance.QuestionList.Clear();
                    HoorayClientViewModel.Instance.UpdateVerifyQuestionList(subjectId, stageId,PageNavigationControl.CurrentPageNumber);
                    break;
                // The Answer and EditAnswer modes load the same data filtered by MyAnswerStatus.
                // They differ only in which list views OnListViewShowTypeChanged shows.
                case ListViewShowType.Answer:
                case ListViewShowType.EditAnswer:
                    Binding answerBinding = new Binding("Instance.MyAnswerListPageCount");
                    BindingOperations.SetBinding(PageNavigationControl, PageNavigationControl.TotalPageNumberProperty, answerBinding);

                    HoorayClientViewModel.Instance.MyAnswerList.Clear();
                    HoorayClientViewModel.Instance.UpdateMyAnswerList(MyAnswerStatus, PageNavigationControl.CurrentPageNumber);
                   break;
                default:
                    // Reached only by a ListViewShowType value outside the three handled cases,
                    // such as an out-of-range cast integer.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The property is registered as "MyAnswerStatus" and defaults to All. WPF calls the change
        /// callback only when the value really changes, so setting the status it already has does
        /// not reload.
        /// </summary>
        public static readonly DependencyProperty MyAnswerShowTypeProperty = DependencyProperty.Register(
            "MyAnswerStatus", typeof(MyQuestionStatus), typeof(AnswerAndQuestionUserControl), new PropertyMetadata(MyQuestionStatus.All, OnMyAnswerShowTypeChanged));

        private static void OnMyAnswerShowTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnswerAndQuestionUserControl control = d as AnswerAndQuestionUserControl;
            if (control != null)
            {
                control.UpdateDataContext();
            }
        }

        public MyQuestionStatus MyAnswerStatus
        {
            get { return (MyQuestionStatus)GetValue(MyAnswerShowTypeProperty); }
            set { SetValue(MyAnswerShowTypeProperty, value); }
        }

        /// <summary>
        /// Defaults to Question. As with the status property, the callback runs only on a real
        /// change, so setting the current mode again does not reload or change visibility.
        /// </summary>
        public static readonly DependencyProperty ListViewShowTypeProperty = DependencyProperty.Register(
            "ListViewShowType", typeof(ListViewShowType), typeof(AnswerAndQuestionUserControl), new PropertyMetadata(ListViewShowType.Question, OnListViewShowTypeChanged));

        private static void OnListViewShowTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnswerAndQuestionUserControl control = d as AnswerAndQuestionUserControl;
            // NewValue is always a ListViewShowType, because the property is registered with that
            // type, so the cast is done before the null check on the control.
            ListViewShowType type = (ListViewShowType) e.NewValue;
            if (control != null)
            {
                switch (type)
                {
                    case ListViewShowType.Question:
                        control.QuestionsListView.Visibility = Visibility.Visible;
                        control.MyAnswersListView.Visibility = Visibility.Collapsed;
                        break;
                    case ListViewShowType.Answer:
                        control.QuestionsListView.Visibility = Visibility.Collapsed;
                        control.MyAnswersListView.Visibility = Visibility.Visible;
                        break;
                    // In edit mode both named list views are collapsed.
                    case ListViewShowType.EditAnswer:
                        control.QuestionsListView.Visibility = Visibility.Collapsed;
                        control.MyAnswersListView.Visibility = Visibility.Collapsed;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                // Visibility is set before the reload, and every mode change causes exactly one
                // UpdateDataContext from here.
                control.UpdateDataContext();
            }
        }

        /// <summary>
        /// This wrapper has no access modifier, so it is private. Mode changes made in this class
        /// go through it and so reach OnListViewShowTypeChanged.
        /// </summary>
        ListViewShowType ListViewShowType
        {
            get { return (ListViewShowType)GetValue(ListViewShowTypeProperty); }
            set { SetValue(ListViewShowTypeProperty, value); }
        }

        /// <summary>
        /// Picking a subject always returns the control to question mode. The filter buttons are
        /// re-enabled so either answer filter can be chosen again.
        /// </summary>
        private void SubjectListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListViewShowType = ListViewShowType.Question;
            BtnUnsolvedAnswers.IsEnabled = true;
            BtnSolvedAnswers.IsEnabled = true;
            ListView subjectListView = sender as ListView;
            if (subjectListView != null)
            {
                // The index is -1 when the answer filter buttons clear the selection; the stages
                // and paging are then left alone.
                if (subjectListView.SelectedIndex != -1)
                {
                    // The stages are looked up by the view model's CurrentSubject rather than by
                    // the sender's selected item, so the two must agree when this handler runs.
                    string subjectName = HoorayClientViewModel.Instance.CurrentSubject;
                    SubjectStageComb.ItemsSource = GetStagesBySubjectNameFromData(HoorayClientViewModel.Instance.VerifySubjectData, subjectName);
                    // The first stage is preselected and stored as CurrentStage, so
                    // UpdateDataContext has a stage name to resolve. A subject with no stages
                    // leaves CurrentStage as it was.
                    if (SubjectStageComb.Items.Count > 0)
                    {
                        SubjectStageComb.SelectedIndex = 0;
                        HoorayClientViewModel.Instance.CurrentStage = SubjectStageComb.SelectedItem.ToString();
                    }

                    // A new subject always starts on the first page.
                    PageNavigationControl.CurrentPageNumber = 1;
                }
            }
        }

        /// <summary>
        /// Plays the clicked row's video, taken from the button's DataContext, only when that
        /// answer reports that it has one. Any exception is logged with the row data instead of
        /// being passed on.
        /// </summary>
        private void WatchAnswerVideoButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ImageButton imageBtn = sender as ImageButton;
                if (imageBtn != null)
                {
                    AnswerInfoWrapper answer = imageBtn.DataContext as AnswerInfoWrapper;
                    if (answer!=null && answer.AnswerHasViedo)
                    {
                        HoorayMediaPlayer.Instance.Play(answer.AnswerAttachInfo.VideoURL);
                    }
                }
            }
            catch (Exception exception)
            {
                GlobalMethods.LogInfo("stateBtn_Click", exception, (sender as ImageButton).DataContext);
            }
        }

        private void BtnUnsolvedQuestions_OnClick(object sender, RoutedEventArgs e)
        {
        }

        private void BtnMyAnswers_OnClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Leaving edit mode switches back to Answer mode, which shows the answers list again and
        /// reloads it.
        /// </summary>
        private void BtnEditComplete_OnClick(object sender, RoutedEventArgs e)
        {
            ListViewShowType = ListViewShowType.Answer;
        }

        /// <summary>
        /// Edit mode keeps the current status filter and page, and reloads through the mode-change
        /// callback.
        /// </summary>
        private void BtnEdit_OnClick(object sender, RoutedEventArgs e)
        {
            ListViewShowType = ListViewShowType.EditAnswer;
        }

        /// <summary>
        /// A null selection, for example while the stage ItemsSource is being replaced, is ignored,
        /// so no reload runs without a stage.
        /// </summary>
        private void SubjectLevelComb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SubjectStageComb.SelectedItem!=null)
            {
                HoorayClientViewModel.Instance.CurrentStage = SubjectStageComb.SelectedItem.ToString();
                UpdateDataContext();
            }
        }

        private void RefreshButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Reloads the current mode and page without changing any filter.
            UpdateDataContext();
        }

        /// <summary>
        /// Sends an answer request for the row's order and question. With code 200 it opens the
        /// answer window as a modal dialog. Any other code shows the server's message, and a null
        /// response shows a fixed failure message.
        /// </summary>
        private void AnswerTheQuestionButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ImageButton btn = sender as ImageButton;
                if (btn != null)
                {
                    AnswerInfoWrapper answer = btn.DataContext as AnswerInfoWrapper;
                    if (answer != null)
                    {
                        AnswerTheQuestionRequestion answerTheQuestionRequestion = new AnswerTheQuestionRequestion();

                        answerTheQuestionRequestion.OrderId = answer.OrderId;
                        answerTheQuestionRequestion.QuestionId = answer.QuestionId;

                        var response = RenbeVelExchange.Instance.AnswerTheQuestion(answerTheQuestionRequestion);
                        if (response != null)
                        {
                            if (response.Code == 200)
                            {
                                // CurrentOfficeSelect is cleared before the answer window is
                                // created.
                                Configs.Instance.SystemConfigs
                                    .CurrentOfficeSelect = "";
                                QuestionAnswerWindow win = new QuestionAnswerWindow(answer);
                                // The owner is set to the main window before that window is
                                // hidden. ShowDialog blocks until the answer window closes, and
                                // only then is the main window shown again.
                                win.Owner = Application.Current.MainWindow;
                                Application.Current.MainWindow.Hide();
                                win.ShowDialog();
                                Application.Current.MainWindow.Show();
                            }
                            else
                            {
                                GlobalMethods.ShowDialog(response.Message, HoorayMessageBoxType.OK);
                            }


                        }
                        else
                        {
                            GlobalMethods.ShowDialog("解答失败", HoorayMessageBoxType.OK);
                        }


                        // The list is reloaded after every request, whether it succeeded or
                        // failed, so the rows match the server state.
                        UpdateDataContext();
                    }
                }
            }
            catch (Exception exception)
            {
                GlobalMethods.LogInfo("stateBtn_Click", exception, (sender as ImageButton).DataContext);
            }
        }

        /// <summary>
        /// Collects the QuestionId of every row whose IsSelected is set and deletes them in one
        /// call. Every item in MyAnswersListView is used as an AnswerInfoWrapper.
        /// </summary>
        private void BtnDelete_OnClick(object sender, RoutedEventArgs e)
        {
            List<string> lstQuestionId = new List<string>();
            foreach (var item in MyAnswersListView.Items)
            {
                var anwser = item as AnswerInfoWrapper;
                string questionId = anwser.QuestionId;
                if (anwser.IsSelected)
                {
                    lstQuestionId.Add(questionId);
                }
            }

            // When nothing is selected, no request is sent and no reload is done; only a prompt is
            // shown.
            if (lstQuestionId.Count != 0)
            {
                if (!RenbeVelExchange.Instance.DeleteMyAnswers(lstQuestionId))
                {
                    GlobalMethods.ShowDialog("删除我的回答失败！");
                }
                else
                {
                    GlobalMethods.ShowDialog("删除我的回答成功！");
                }
                // The list is reloaded whether the delete succeeded or failed.
                UpdateDataContext();
            }
            else
            {
                GlobalMethods.ShowDialog("请先选中一个我的回答");
            }
        }

        private void PageNavigationControl_OnCurrentPageNumberChanged(object sender, EventArgs e)
        {
            // Changing the page only requests that page in the current mode; the subject, stage
            // and status stay as they are.
            UpdateDataContext();
        }


        /// <summary>
        /// Starting widths for the column width properties below. The two content widths start at 0
        /// because the size-change handlers work them out from the list width.
        /// </summary>
        private static double DefaultQuestionGradeColumnWidth = 80;
        private static double DefaultQuestionContentColumnWidth = 0;
        private static double DefaultAnswerContentColumnWidth = 0;
        private static double DefaultQuestionAskerUserColumnWidth = 90;
        private static double DefaultAnswerTimeColumnWidth = 120;
        private static double DefaultCheckAnswerColumnWidth = 85;
        private static double DefaultEditColumnWidth = 65;
        private static double DefaultRefreshColumnWidth = 85;

        public static readonly DependencyProperty RefreshColumnWidthProperty = DependencyProperty.Register(
            "RefreshColumnWidth", typeof(double), typeof(AnswerAndQuestionUserControl), new PropertyMetadata(DefaultRefreshColumnWidth));
        public double RefreshColumnWidth
        {
            get { return (double)GetValue(RefreshColumnWidthProperty); }
            set { SetValue(RefreshColumnWidthProperty, value); }
        }

        public static readonly DependencyProperty QuestionGradeColumnWidthProperty = DependencyProperty.Register(
            "QuestionGradeColumnWidth", typeof(double), typeof(AnswerAndQuestionUserControl), new PropertyMetadata(DefaultQuestionGradeColumnWidth));
        public double QuestionGradeColumnWidth
        {
            get { return (double)GetValue(QuestionGradeColumnWidthProperty); }
            set { SetValue(QuestionGradeColumnWidthProperty, value); }
        }

        public static readonly DependencyProperty AnswerContentColumnWidthProperty = DependencyProperty.Register(
            "AnswerContentColumnWidth", typeof(double), typeof(AnswerAndQuestionUserControl), new PropertyMetadata(DefaultAnswerContentColumnWidth));
        public double AnswerContentColumnWidth
        {
            get { return (double)GetValue(AnswerContentColumnWidthProperty); }
            set { SetValue(AnswerContentColumnWidthProperty, value); }
        }

        public static readonly DependencyProperty QuestionContentColumnWidthProperty = DependencyProperty.Register(
            "QuestionContentColumnWidth", typeof(double), typeof(AnswerAndQuestionUserControl), new PropertyMetadata(DefaultQuestionContentColumnWidth));
        public double QuestionContentColumnWidth
        {
            get { return (double)GetValue(QuestionContentColumnWidthProperty); }
            set { SetValue(QuestionContentColumnWidthProperty, value); }
        }

        public static readonly DependencyProperty AskerUserColumnWidthProperty = DependencyProperty.Register(
            "AskerUserColumnWidth", typeof(double), typeof(AnswerAndQuestionUserControl), new PropertyMetadata(DefaultQuestionAskerUserColumnWidth));
        public double AskerUserColumnWidth
        {
            get { return (double)GetValue(AskerUserColumnWidthProperty); }
            set { SetValue(AskerUserColumnWidthProperty, value); }
        }

        public static readonly DependencyProperty AnswerTimeColumnWidthProperty = DependencyProperty.Register(
            "AnswerTimeColumnWidth", typeof(double), typeof(AnswerAndQuestionUserControl), new PropertyMetadata(DefaultAnswerTimeColumnWidth));
        public double AnswerTimeColumnWidth
        {
            get { return (double)GetValue(AnswerTimeColumnWidthProperty); }
            set { SetValue(AnswerTimeColumnWidthProperty, value); }
        }

        public static readonly DependencyProperty CheckAnswerColumnWidthProperty = DependencyProperty.Register(
            "CheckAnswerColumnWidth", typeof(double), typeof(AnswerAndQuestionUserControl), new PropertyMetadata(DefaultCheckAnswerColumnWidth));
        public double CheckAnswerColumnWidth
        {
            get { return (double)GetValue(CheckAnswerColumnWidthProperty); }
            set { SetValue(CheckAnswerColumnWidthProperty, value); }
        }

        public static readonly DependencyProperty EditColumnWidthProperty = DependencyProperty.Register(
            "EditColumnWidth", typeof(double), typeof(AnswerAndQuestionUserControl), new PropertyMetadata(DefaultEditColumnWidth));
        public double EditColumnWidth
        {
            get { return (double)GetValue(EditColumnWidthProperty); }
            set { SetValue(EditColumnWidthProperty, value); }
        }

        private void QuestionsListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The question content column gets the width left after the fixed columns and 90 more.
            // With default widths and ActualWidth 1000, that is 1000 - 80 - 90 - 120 - 85 - 90 =
            // 535. The value is not clamped, so a narrow list can give a negative width.
            QuestionContentColumnWidth = QuestionsListView.ActualWidth - QuestionGradeColumnWidth - AskerUserColumnWidth - AnswerTimeColumnWidth - RefreshColumnWidth - 90;
        }

        private void MyAnswersListView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The same calculation for the answers list, which also subtracts the check and edit
            // columns and another 10. With default widths and ActualWidth 1000, that is 1000 - 80
            // - 90 - 120 - 85 - 65 - 90 - 10 = 460.
            AnswerContentColumnWidth = MyAnswersListView.ActualWidth - QuestionGradeColumnWidth - AskerUserColumnWidth - AnswerTimeColumnWidth - CheckAnswerColumnWidth - EditColumnWidth - 90 - 1 * 10;
        }

        private void EditMyAnswersListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

       

        /// <summary>
        /// The IsEnabled check means that choosing the filter already in effect does nothing.
        /// </summary>
        private void BtnUnsolvedAnswers_OnClick(object sender, RoutedEventArgs e)
        {
            if (BtnUnsolvedAnswers.IsEnabled)
            {
                // The subject selection is cleared first. If this raises the subject selection
                // handler, its switch to question mode and its re-enabling of both buttons are
                // overwritten by the lines that follow.
                SubjectListView.SelectedIndex = -1;
                ListViewShowType = ListViewShowType.Answer;
                BtnUnsolvedAnswers.IsEnabled = false;
                BtnSolvedAnswers.IsEnabled = true;
                // The status is set after the mode, so its change callback reloads in Answer mode.
                // If only the mode changed, the mode callback has already reloaded.
                MyAnswerStatus = MyQuestionStatus.Unsolved;
            }
        }

        private void BtnSolvedAnswers_OnClick(object sender, RoutedEventArgs e)
        {
            if (BtnSolvedAnswers.IsEnabled)
            {
                // Mirrors the unsolved handler: clear the subject, enter Answer mode, disable only
                // this button, then set the status to Solved.
                SubjectListView.SelectedIndex = -1;
                ListViewShowType = ListViewShowType.Answer;
                BtnUnsolvedAnswers.IsEnabled = true;
                BtnSolvedAnswers.IsEnabled = false;
                MyAnswerStatus = MyQuestionStatus.Solved;
            }
        }
    }
}

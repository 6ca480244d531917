/*
 * This code backs a WPF panel where a teacher publishes a cloud lesson, and where a cloud course
 * chosen from a list can be given another lesson. On load, Init fills the stage and subject radio
 * buttons from HoorayClientViewModel.Instance.TopTeacherStageSubjects and resets the price to 40.
 * The price box, date picker, time combo and custom-time spinners each write into private fields
 * as they change. PublishBtn_OnClick re-reads the price, date and time, checks them, and builds a
 * PublishCloudLessonRequestInfo from those fields for
 * RenbeVelExchange.Instance.PublishCloudLessonInfo. Five dependency properties carry column
 * widths, with static defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Teldato.Common.Controls;
using MelvoLor.Controls.UserControls.CloudLessonSettingPage;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using Newtonsoft.Json.Linq;
using Xceed.Wpf.Toolkit;

namespace MelvoLor.Controls
{
    /// <summary>
    /// CloudLessonControl.xaml 的交互逻辑
    /// </summary>
    public partial class CloudLessonControl : UserControl
    {
        /// <summary>
        /// Last price parsed from PriceTextBox; every price handler re-parses the text into this
        /// field first, so a failed parse leaves it at 0.
        /// </summary>
        private int _price;
        /// <summary>
        /// 课程名称
        /// </summary>
        private string _courseName;
        /// <summary>
        /// 阶段ID
        /// </summary>
        private string _stageId;
        /// <summary>
        /// 科目ID
        /// </summary>
        private string _subjectId;
        /// <summary>
        /// 阶段名称
        /// </summary>
        private string _stageName;
        /// <summary>
        /// 科目名称
        /// </summary>
        private string _subjectName;
        /// <summary>
        /// 课程简介
        /// </summary>
        private string _desc;
        /// <summary>
        /// 开始时间
        /// </summary>
        private string _begainTime;

        /// <summary>
        /// 停止时间
        /// </summary>
        private string _endTime;

        /// <summary>
        /// 日期
        /// </summary>
        private string _date;

        /// <summary>
        /// 云讲堂页面信息类
        /// </summary>
        private CloudClassInfo _cloudClassInfo;

        /// <summary>
        /// 教师身份-科目集合
        /// </summary>
        private List<TopTeacherSubjectInfo> _topTeacherSubjectInfos;

        /// <summary>
        /// 自定义时间开课的小时数
        /// </summary>
        private int _customDefineHour;

        /// <summary>
        /// 自定义时间开课的分钟数
        /// </summary>
        private int _cusetomDefineMin;

        /// <summary>
        /// 自定义时长
        /// </summary>
        private int _cusetomDefineLength;
      
        /// <summary>
        /// 是否开启自定义时间的标志位
        /// </summary>
        private bool _customDefineTimeFlag = false;
        /// <summary>
        /// The view model's teacher stage/subject data is refreshed before the XAML is built, and
        /// Init reads it later, once Loaded fires.
        /// </summary>
        public CloudLessonControl()
        {
            HoorayClientViewModel.Instance.UpdateTopTeacherSubject();
            InitializeComponent();
        }
        /// <summary>
        /// 设置开课小时数时触发的予以逻辑操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HourNumDefine_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A null NewValue (cleared spinner) keeps the previous hour; PublishBtn_OnClick
            // formats this field as two digits.
            if (e.NewValue != null) _customDefineHour = (int)e.NewValue;
        }
        /// <summary>
        /// 设置开课分钟数时触发的予以逻辑操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MinNumDefine_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Same rule as the hour: null keeps the old minute value.
            if (e.NewValue != null) _cusetomDefineMin = (int)e.NewValue;
        }

        /// <summary>
        /// 设置自定义时长时触发的逻辑操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LengthNumDefine_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // This length is sent as EndTime when custom time is on, in place of the fixed 45.
            if (e.NewValue != null) _cusetomDefineLength = (int)e.NewValue;
        }

        /// <summary>
        /// Adds 10 to the parsed price, then rejects results that are not multiples of 10. For
        /// example, text "50" gives 60 and is shown; text "55" gives 65, the dialog shows and the
        /// text stays "55"; unparsable text parses to 0 and becomes "10".
        /// </summary>
        private void AddPriceButton_OnClick(object sender, RoutedEventArgs e)
        {
            int.TryParse(PriceTextBox.Text.Trim(), out _price);
            _price += 10;
            if (_price % 10 != 0)
            {
                GlobalMethods.ShowDialog("哇哇豆只能为10的整数倍，请重新输入！");
                return;
            }
            PriceTextBox.Text = _price.ToString();
        }

        //减少价格数值
        private void MinusPriceButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Stops at 40, the same floor PublishBtn_OnClick enforces. For example, "50" becomes
            // "40", "40" or lower is left as is, and "45" shows the multiple-of-10 dialog without
            // changing.
            int.TryParse(PriceTextBox.Text.Trim(), out _price);
            if (_price <= 40)
            {
                return;
            }
            if (_price % 10 != 0)
            {
                GlobalMethods.ShowDialog("哇哇豆只能为10的整数倍，请重新输入！");
                return;
            }
            _price -= 10;
            PriceTextBox.Text = _price.ToString();
        }
        //粘贴只能粘贴数字
        private void PriceTextBox_OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            // Only string clipboard data can be pasted, and only when every character is a digit;
            // any other format cancels the paste.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                var pastedText = (String)e.DataObject.GetData(typeof(String));
                if (!IsNumberic(pastedText))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }
        //判断是否是数字
        public static bool IsNumberic(string _string)
        {
            // Null or empty is not numeric, so an empty paste or empty text input is refused.
            if (string.IsNullOrEmpty(_string))
                return false;
            foreach (char c in _string)
            {
                // Char.IsDigit accepts any Unicode decimal digit, not only 0-9.
                if (!Char.IsDigit(c))
                    return false;
            }
            return true;
        }
        //禁止输入空格
        private void PriceTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // In a WPF TextBox, space does not come through PreviewTextInput, so it has to be
            // blocked on key down.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void PriceTextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops any typed text that is not all digits; the box then
            // only grows by digits, though deleting text can still leave it empty.
            e.Handled = !IsNumberic(e.Text);
        }

        private void CloudLessonControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Init runs before SelectedDate is set, so it takes _date from DisplayDate. Setting
            // SelectedDate afterwards gives PublishBtn_OnClick a concrete date to read. Loaded can
            // fire again if the control is re-added to the tree, and Init then resets the price to
            // 40.
            Init();
            DatePickerDate.SelectedDate = DateTime.Today;
        }

        /// <summary>
        /// 增加课程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddLesson_OnClick(object sender, RoutedEventArgs e)
        {
            // The dialog is modal and gets the course built in
            // CloudClassSettingControl_OnSelectionChanged. AddLessonButton is disabled while that
            // course is null.
            var addCloudLessonDialog = new AddCloudLessonDialog(_cloudClassInfo);
            addCloudLessonDialog.ShowDialog();
        }

        /// <summary>
        /// The cloud course of the lesson chosen in the list is the one AddLesson_OnClick adds a
        /// lesson to; a VIP lesson (course "0") or no choice leaves the add button disabled.
        /// </summary>
        private void CloudClassSettingControl_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly added item counts. A change that only removes items leaves
            // AddedItems empty, so it clears the course.
            var lesson = e.AddedItems.Count > 0 ? e.AddedItems[0] as LessonDetailInfoWrapper : null;
            _cloudClassInfo = lesson == null || lesson.CourseId == "0"
                ? null
                : new CloudClassInfo
                {
                    Id = lesson.CourseId,
                    Price = lesson.Price.ToString(),
                    StageGid = lesson.StageGid,
                    StageName = lesson.ShowStageName,
                    SubjectGid = lesson.SubjectGid,
                    SubjectName = lesson.ShowSubjectName
                };
            AddLessonButton.IsEnabled = _cloudClassInfo != null;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // 40 is the lowest price the publish check allows.
            _price = 40;
            PriceTextBox.Text = _price.ToString();
            // SetTime leaves the begin/end fields unchanged when the combo text has no '~'.
            SetTime(ComBoxTime.Text);
            //日期默认设置为今日
            _date = DatePickerDate.DisplayDate.ToString("yyyy-MM-dd");
            var stageIdTemp = 0;
            //初始化教师时给予身份初始化
            var topTeacherStageSubjects = HoorayClientViewModel.Instance.TopTeacherStageSubjects;
            // Where is evaluated lazily against the captured stageIdTemp, so each entry is
            // compared with the highest StageId taken so far. With StageIds 2, 1, 3 it takes 2,
            // skips 1, takes 3, ending on the entry with the largest StageId. If every StageId is
            // 0 or less, nothing is set.
            foreach (var stageSubjectInfo in topTeacherStageSubjects.Where(
                stageSubjectInfo => stageSubjectInfo.StageId > stageIdTemp))
            {
                stageIdTemp = stageSubjectInfo.StageId;
                _topTeacherSubjectInfos = stageSubjectInfo.Subjects;
                _stageName = stageSubjectInfo.StageName;
                _stageId = stageIdTemp.ToString();
            }

            // With no stage found, both radio groups keep their XAML state and subjects are not
            // filled.
            if (_stageName == null) return;
            //拥有科目和身份标志有所不同。
            switch (_stageName)
            {
                // A stage name is replaced by its first grade, so _stageName holds a grade while
                // _stageId still holds the stage's numeric id. Senior ("高中") and junior ("初中")
                // stages show three grades and hide buttons 4-6.
                case "高中":
                    _stageName = "高一";
                    RadioButton1.Content = "高一";
                    RadioButton1.IsChecked = true;

                    RadioButton2.Content = "高二";
                    RadioButton3.Content = "高三";
                    RadioButton4.Visibility = Visibility.Hidden;
                    RadioButton5.Visibility = Visibility.Hidden;
                    RadioButton6.Visibility = Visibility.Hidden;
                    break;
                case "初中":
                    _stageName = "初一";
                    RadioButton1.Content = "初一";
                    RadioButton1.IsChecked = true;

                    RadioButton2.Content = "初二";
                    RadioButton3.Content = "初三";
                    RadioButton4.Visibility = Visibility.Hidden;
                    RadioButton5.Visibility = Visibility.Hidden;
                    RadioButton6.Visibility = Visibility.Hidden;
                    break;
                // Primary ("小学") uses all six grade buttons.
                case "小学":
                    _stageName = "一年级";
                    RadioButton1.Content = "一年级";
                    RadioButton1.IsChecked = true;

                    RadioButton2.Content = "二年级";
                    RadioButton3.Content = "三年级";
                    RadioButton4.Content = "四年级";
                    RadioButton5.Content = "五年级";
                    RadioButton6.Content = "六年级";
                    break;
                default:

                    // An unrecognised stage name hides every grade button and leaves _stageName as
                    // the stage name.
                    RadioButton1.Visibility = Visibility.Hidden;
                    RadioButton2.Visibility = Visibility.Hidden;
                    RadioButton3.Visibility = Visibility.Hidden;
                    RadioButton4.Visibility = Visibility.Hidden;
                    RadioButton5.Visibility = Visibility.Hidden;
                    RadioButton6.Visibility = Visibility.Hidden;
                    break;
            }

            // Subjects come from the same entry the loop chose; null means no entry was chosen.
            if (_topTeacherSubjectInfos == null) return;
            // RadioButton7-12 show up to six subjects in list order, with unused buttons hidden
            // and the first one checked. Any list longer than six shows only the first six.
            switch (_topTeacherSubjectInfos.Count)
            {
                case 0:
                    RadioButton7.Visibility = Visibility.Hidden;
                    RadioButton8.Visibility = Visibility.Hidden;
                    RadioButton9.Visibility = Visibility.Hidden;
                    RadioButton10.Visibility = Visibility.Hidden;
                    RadioButton11.Visibility = Visibility.Hidden;
                    RadioButton12.Visibility = Visibility.Hidden;
                    break;
                case 1:
                    RadioButton7.Content = _topTeacherSubjectInfos[0].SubjectName;
                    RadioButton8.Visibility = Visibility.Hidden;
                    RadioButton9.Visibility = Visibility.Hidden;
                    RadioButton10.Visibility = Visibility.Hidden;
                    RadioButton11.Visibility = Visibility.Hidden;
                    RadioButton12.Visibility = Visibility.Hidden;
                    RadioButton7.IsChecked = true;
                    break;
                case 2:
                    RadioButton7.Content = _topTeacherSubjectInfos[0].SubjectName;
                    RadioButton8.Content = _topTeacherSubjectInfos[1].SubjectName;
                    RadioButton9.Visibility = Visibility.Hidden;
                    RadioButton10.Visibility = Visibility.Hidden;
                    RadioButton11.Visibility = Visibility.Hidden;
                    RadioButton12.Visibility = Visibility.Hidden;
                    RadioButton7.IsChecked = true;
                    break;
                case 3:
                    RadioButton7.Content = _topTeacherSubjectInfos[0].SubjectName;
                    RadioButton8.Content = _topTeacherSubjectInfos[1].SubjectName;
                    RadioButton9.Content = _topTeacherSubjectInfos[2].SubjectName;
                    RadioButton10.Visibility = Visibility.Hidden;
                    RadioButton11.Visibility = Visibility.Hidden;
                    RadioButton12.Visibility = Visibility.Hidden;
                    RadioButton7.IsChecked = true;
                    break;
                case 4:
                    RadioButton7.Content = _topTeacherSubjectInfos[0].SubjectName;
                    RadioButton8.Content = _topTeacherSubjectInfos[1].SubjectName;
                    RadioButton9.Content = _topTeacherSubjectInfos[2].SubjectName;
                    RadioButton10.Content = _topTeacherSubjectInfos[3].SubjectName;
                    RadioButton11.Visibility = Visibility.Hidden;
                    RadioButton12.Visibility = Visibility.Hidden;
                    RadioButton7.IsChecked = true;
                    break;
                case 5:
                    RadioButton7.Content = _topTeacherSubjectInfos[0].SubjectName;
                    RadioButton8.Content = _topTeacherSubjectInfos[1].SubjectName;
                    RadioButton9.Content = _topTeacherSubjectInfos[2].SubjectName;
                    RadioButton10.Content = _topTeacherSubjectInfos[3].SubjectName;
                    RadioButton11.Content = _topTeacherSubjectInfos[4].SubjectName;
                    RadioButton12.Visibility = Visibility.Hidden;
                    RadioButton7.IsChecked = true;
                    break;
                case 6:
                    RadioButton7.Content = _topTeacherSubjectInfos[0].SubjectName;
                    RadioButton8.Content = _topTeacherSubjectInfos[1].SubjectName;
                    RadioButton9.Content = _topTeacherSubjectInfos[2].SubjectName;
                    RadioButton10.Content = _topTeacherSubjectInfos[3].SubjectName;
                    RadioButton11.Content = _topTeacherSubjectInfos[4].SubjectName;
                    RadioButton12.Content = _topTeacherSubjectInfos[5].SubjectName;
                    RadioButton7.IsChecked = true;
                    break;
                default:
                    RadioButton7.Content = _topTeacherSubjectInfos[0].SubjectName;
                    RadioButton8.Content = _topTeacherSubjectInfos[1].SubjectName;
                    RadioButton9.Content = _topTeacherSubjectInfos[2].SubjectName;
                    RadioButton10.Content = _topTeacherSubjectInfos[3].SubjectName;
                    RadioButton11.Content = _topTeacherSubjectInfos[4].SubjectName;
                    RadioButton12.Content = _topTeacherSubjectInfos[5].SubjectName;
                    RadioButton7.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// 获取阶段和科目ID
        /// </summary>
        /// <returns>获取阶段和科目Id</returns>
        private bool CurrentStage_Subject()
        {
            // Both ids come from VerifySubjectData, and the stage is searched only inside the
            // matching subject's stage list. A grade name that exists only under another subject
            // gives an empty stage id and a false result.
            _stageId = GetCurrentStageId(HoorayClientViewModel.Instance.VerifySubjectData, _subjectName, _stageName);
            _subjectId = GetCurrentSubjectId(HoorayClientViewModel.Instance.VerifySubjectData, _subjectName);
            return !(string.IsNullOrEmpty(_stageId) || string.IsNullOrEmpty(_subjectId));
        }

        /// <summary>
        /// 获取阶段ID
        /// </summary>
        /// <param name="array">用于比较的数据</param>
        /// <param name="subjectName">判断的科目</param>
        /// <param name="stageName">判断的阶段</param>
        /// <returns>stageId</returns>
        private string GetCurrentStageId(JArray array, string subjectName, string stageName)
        {
            // Empty string is the "not found" result, which CurrentStage_Subject treats as
            // failure.
            var id = string.Empty;
            foreach (var array1 in array)
            {
                // Entries are compared by subject_name and then stage_name, and the first match in
                // array order wins.
                if (array1["subject"]["subject_name"].ToString() != subjectName) continue;
                var js = array1["stage"] as JArray;
                if (js == null) continue;
                foreach (var stage in js)
                {
                    if (stage["stage_name"].ToString() != stageName) continue;
                    return stage["stage_id"].ToString();
                }
            }
            return id;
        }

        /// <summary>
        /// 获取科目ID
        /// </summary>
        /// <param name="array">用于比较的数据</param>
        /// <param name="subjectName">进行比较的目标</param>
        /// <returns>科目ID</returns>
        private string GetCurrentSubjectId(JArray array, string subjectName)
        {
            var id = string.Empty;
            // The first entry whose subject_name matches supplies the id; with no match the result
            // is empty.
            foreach (var array1 in array)
            {
                if (array1["subject"]["subject_name"].ToString() != subjectName) continue;
                return array1["subject"]["subject_id"].ToString();
            }
            return id;
        }

        /// <summary>
        /// 获取阶段信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioBtnStageChecked(object sender, RoutedEventArgs e)
        {
            // e.Source is used rather than sender, so the checked button itself supplies the grade
            // name.
            var radioButton = e.Source as RadioButton;
            if (radioButton == null) return;
            _stageName = radioButton.Content.ToString();
        }


        private void RadioBtnSubjectChecked(object sender, RoutedEventArgs e)
        {
            var radioButton = e.Source as RadioButton;
            if (radioButton == null) return;
            // The subject id is looked up at once, but the stage id is not; _stageId keeps
            // whatever Init set.
            _subjectName = radioButton.Content.ToString();
            _subjectId = GetCurrentSubjectId(HoorayClientViewModel.Instance.VerifySubjectData, _subjectName);
        }

        private void PublishBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // The price is re-parsed here because the text can be edited without the add/minus
            // buttons. An unparsable price becomes 0 and fails the 40 floor.
            int.TryParse(PriceTextBox.Text.Trim(), out _price);
            if (_price < 40)
            {
                GlobalMethods.ShowDialog(string.Format("哇哇豆不能低于{0},请重新输入!", 40));
                return;
            }
            if (_price % 10 != 0)
            {
                GlobalMethods.ShowDialog("哇哇豆只能为10的整数倍，请重新输入！");
                return;
            }
            // The date, time and text fields are refreshed just before sending, so their change
            // handlers are not the only source.
            if (DatePickerDate.SelectedDate != null) _date = DatePickerDate.SelectedDate.Value.ToString("yyyy-MM-dd");
            SetTime(ComBoxTime.Text);
            _courseName = CloudLessonNameTxt.Text.Trim();
            _desc = LessonIntroductionTxtBox.Text.Trim();

            // Stage and subject names come from the radio buttons, and the course name is
            // required; the description may be empty.
            if (string.IsNullOrEmpty(_stageName)||string.IsNullOrEmpty(_subjectName)
                ||string.IsNullOrEmpty(_courseName))
            {
                GlobalMethods.ShowDialog("请将信息填写完整！!");
                return;
            }
            string begainTime = null;
            int endTime;
            // With custom time on, hour 9 and minute 5 give "09:05" and EndTime is the chosen
            // length. Otherwise BeginTime is the combo's start plus ":00", e.g. "08:00:00", and
            // EndTime is 45.
            if (_customDefineTimeFlag)
            {
                 begainTime = _customDefineHour.ToString("00") + ":" + _cusetomDefineMin.ToString("00");
                 endTime = _cusetomDefineLength;
            }
            else
            {
                 begainTime = _begainTime;
                 endTime = 45;
            }
            // _stageId and _subjectId are sent as they stand from Init and the subject radio
            // handler; they are not checked for empty here.
            var publishCloudLessonRequestInfo = new PublishCloudLessonRequestInfo
            {
                StageGid = _stageId,
                StageName = _stageName,
                SubjectGid = _subjectId,
                SubjectName = _subjectName,
                Name = _courseName,
                Price = _price,
                Desc = _desc,
                Date = _date,
                BeginTime = begainTime,
                EndTime = endTime,
                Limit = ServerRequestAndResponseConfigs.LimitNumberCloudLesson,
                Status = "1"
            };
            string errMsg;
            // On failure errMsg is shown as the error. On success the same out value is shown as
            // the confirmation text.
            var isSuccess = RenbeVelExchange.Instance.PublishCloudLessonInfo(publishCloudLessonRequestInfo, out errMsg);
            if (!isSuccess)
            {
                GlobalMethods.ShowDialog(errMsg);
                return;
            }
            GlobalMethods.ShowDialog("提示",errMsg,HoorayMessageBoxType.OK);
            // Only the name, description and price are reset after success; date, time, stage and
            // subject keep their values for the next lesson.
            CloudLessonNameTxt.Text = "";
            LessonIntroductionTxtBox.Text = "";
            _price = 40;
            PriceTextBox.Text = _price.ToString();

        }

        /// <summary>
        /// 设置开课时间
        /// </summary>
        /// <param name="timeString"></param>
        private void SetTime(string timeString)
        {
            // Text like "08:00~08:45" gives _begainTime "08:00:00" and _endTime "08:45:00". Text
            // without '~' leaves both fields as they were, and only the first two '~'-separated
            // parts are used.
            if (!timeString.Contains('~')) return;
            _begainTime = timeString.Split('~')[0] + ":00";
            _endTime = timeString.Split('~')[1] + ":00";
        }

        /// <summary>
        /// Column widths are dependency properties so XAML can bind them; all five follow the same
        /// GetValue/SetValue pattern.
        /// </summary>
        public double SerialNumColumnWidth
        {
            get { return (double)GetValue(SerialNumColumnWidthProperty); }
            set { SetValue(SerialNumColumnWidthProperty, value); }
        }

        public double LessonNameColumnWidth
        {
            get { return (double)GetValue(LessonNameColumnWidthProperty); }
            set { SetValue(LessonNameColumnWidthProperty, value); }
        }

        public double LessonDateColumnWidth
        {
            get { return (double)GetValue(LessonDateColumnWidthProperty); }
            set { SetValue(LessonDateColumnWidthProperty, value); }
        }

        public double LessonTimeColumnWidth
        {
            get { return (double)GetValue(LessonTimeColumnWidthProperty); }
            set { SetValue(LessonTimeColumnWidthProperty, value); }
        }

        public double DeleteColumnWidth
        {
            get { return (double)GetValue(DeleteColumnWidthProperty); }
            set { SetValue(DeleteColumnWidthProperty, value); }
        }

        /// <summary>
        /// These static defaults must stay above the DependencyProperty fields. C# runs static
        /// initializers in textual order, so moving them below would register the properties with
        /// 0.
        /// </summary>
        private static double DefaultSerialNumColumnWidth = 60;
        private static double DefaultLessonNameColumnWidth = 100;
        private static double DefaultDeleteColumnWidth = 40;
        private static double DefaultLessonTimeColumnWidth = 120;
        private static double DefaultLessonDateColumnWidth = 100;

        /// <summary>
        /// Registered with the 60 default; the other four properties use 100, 100, 120 and 40 in
        /// the same way.
        /// </summary>
        public static readonly DependencyProperty SerialNumColumnWidthProperty =
            DependencyProperty.Register("SerialNumColumnWidth", typeof(double), typeof(CloudLessonControl),
                                        new PropertyMetadata(DefaultSerialNumColumnWidth));

        public static readonly DependencyProperty LessonNameColumnWidthProperty =
            DependencyProperty.Register("LessonNameColumnWidth", typeof(double), typeof(CloudLessonControl),
                                        new PropertyMetadata(DefaultLessonNameColumnWidth));

        public static readonly DependencyProperty LessonDateColumnWidthProperty =
            DependencyProperty.Register("LessonDateColumnWidth", typeof(double), typeof(CloudLessonControl),
                                        new PropertyMetadata(DefaultLessonDateColumnWidth));

        public static readonly DependencyProperty LessonTimeColumnWidthProperty =
            DependencyProperty.Register("LessonTimeColumnWidth", typeof(double), typeof(CloudLessonControl),
                                        new PropertyMetadata(DefaultLessonTimeColumnWidth));

        public static readonly DependencyProperty DeleteColumnWidthProperty =
            DependencyProperty.Register("DeleteColumnWidth", typeof(double), typeof(CloudLessonControl),
                                        new PropertyMetadata(DefaultDeleteColumnWidth));

        private void ComBoxTime_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the begin/end fields in step with the combo; PublishBtn_OnClick calls SetTime
            // again before sending.
            SetTime(ComBoxTime.Text);
        }

        /// <summary>
        /// 设置日期
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DatePickerDate_OnSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared picker (null) keeps the last date.
            if (DatePickerDate.SelectedDate != null) _date = DatePickerDate.SelectedDate.Value.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Custom time replaces the preset combo, and PublishBtn_OnClick checks the flag to pick
        /// the begin time and length.
        /// </summary>
        private void TimeDefineCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ComBoxTime.Visibility = Visibility.Hidden;
            _customDefineTimeFlag = true;
            CustomDefineTimeStackPanel.Visibility = Visibility.Visible;
        }

        private void TimeDefineCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Turning custom time off goes back to the combo's preset times with a fixed 45
            // length, and the spinner values are kept for the next time it is turned on.
            ComBoxTime.Visibility = Visibility.Visible;
            _customDefineTimeFlag = false;
            CustomDefineTimeStackPanel.Visibility = Visibility.Hidden;
        }
    }
}

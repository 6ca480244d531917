/*
 * Collects a micro-lesson's name, grade, subject, description, price and an .mp4 file path,
 * validates them, and passes them to PublishMicroLessonHelper. Each field has a Check method that
 * shows or collapses its own error panel. These checks run live from the change handlers once the
 * control is loaded, and all together from CheckAllInput when the publish button is clicked. The
 * price box is kept to digits by filtering typed text, pasted data and the space key. After a
 * publish call the form is reset so another lesson can be entered.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelvoLor.Helper;

namespace MelvoLor.Controls
{
    /// <summary>
    /// PublishMicroLessonUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PublishMicroLessonUserControl : UserControl
    {
        /// <summary>
        /// Holds the last path picked in the browse dialog. The same text is shown in
        /// TextBlockFilePath, which is what validation and publishing read.
        /// </summary>
        private string _currentSelectVideoFilePath;

        public PublishMicroLessonUserControl()
        {
            InitializeComponent();
            // 年级和科目列表 (the subjects follow the chosen grade through the XAML binding)
            MicroLessonsManager.Instance.GetMicroLessonGrades();
            // Grades are requested from the manager before its MicroLessonGrades collection is
            // bound as the grade list.
            ComboBoxMicroLessonGrades.ItemsSource = MicroLessonsManager.Instance.MicroLessonGrades;
        }

        private void ImageButtonBrowse_OnClick(object sender, RoutedEventArgs e)
        {
            var of = new System.Windows.Forms.OpenFileDialog { Filter = @"视频文件|*.mp4", Multiselect = false };
            var dr = of.ShowDialog();
            // Cancelling or closing the dialog leaves the previous path and text unchanged.
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                _currentSelectVideoFilePath = of.FileName;
                TextBlockFilePath.Text = _currentSelectVideoFilePath;
            }
        }

        private void PublishMicroLessonButton_OnClick(object sender, RoutedEventArgs e)
        {
            // When this fails, CheckAllInput has already shown the error panel of every invalid
            // field, so the failing branch adds nothing more.
            var isInputValid = CheckAllInput();
            if (!isInputValid)
            {
                
            }
            else if (string.IsNullOrEmpty(TextBlockFilePath.Text.Trim()) && string.IsNullOrEmpty(TextBoxMicroLessonName.Text.Trim()) && string.IsNullOrEmpty(ComboBoxMicroLessonSubjects.Text) && string.IsNullOrEmpty(ComboBoxMicroLessonGrades.Text))
            {
                // This prompt is for when path, name, subject and grade are all empty. Otherwise
                // the branches below report the first missing field in the order name, grade,
                // subject, file.
                GlobalMethods.ShowDialog("请填写信息后再提交！");
            }
            else if (string.IsNullOrEmpty(TextBoxMicroLessonName.Text.Trim()))
            {
                GlobalMethods.ShowDialog("请输入微课名称！");
            }
            else if (string.IsNullOrEmpty(ComboBoxMicroLessonGrades.Text))
            {
                GlobalMethods.ShowDialog("请选择年级！");
            }
            else if (string.IsNullOrEmpty(ComboBoxMicroLessonSubjects.Text))
            {
                GlobalMethods.ShowDialog("请选择科目！");
            }
            else if (string.IsNullOrEmpty(TextBlockFilePath.Text.Trim()))
            {
                GlobalMethods.ShowDialog("请选择微课文件！");
            }
            else
            {
                var price = 0;
                // The price is parsed again here because the Check method only reports validity.
                // For example, "15" gives 15, while an empty box or a value beyond the int range
                // fails and shows a prompt.
                var isPriceValid = int.TryParse(PriceTextBox.Text, out price);
                if (!isPriceValid)
                {
                    GlobalMethods.ShowDialog("请输入价格！");
                }
                else
                {
                    // The control's owning window is passed along with the trimmed values. The
                    // description is the one field that is never checked and may be empty.
                    var parentWindow = Window.GetWindow(this);
                    var helper = new PublishMicroLessonHelper();
                    helper.PublishMicroLesson(parentWindow, TextBlockFilePath.Text.Trim(), TextBoxMicroLessonName.Text.Trim(),
                        ComboBoxMicroLessonGrades.Text, ComboBoxMicroLessonSubjects.Text, TextBoxMicroLessonContent.Text.Trim(),price, true, false);
                    // Since the control is loaded, these resets raise the TextChanged and
                    // SelectionChanged handlers, which re-run the matching checks.
                    TextBoxMicroLessonName.Text = "";
                    TextBlockFilePath.Text = "";
                    ComboBoxMicroLessonGrades.SelectedValue = null;
                    ComboBoxMicroLessonSubjects.SelectedValue = null;
                    TextBoxMicroLessonContent.Text = "";
                    // The price box is restored to "2" rather than cleared.
                    PriceTextBox.Text = "2";
                }
            }
        }

        private void PriceTextBox_OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            // Only string data can be pasted. Any other format is cancelled, and so is an empty
            // string or one with a non-digit: "30" pastes, while "3.5" or "-3" does not.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var text = (string)e.DataObject.GetData(typeof(string));
                if (!IsNumberic(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Returns true only for a non-empty string in which every char passes char.IsDigit, which
        /// accepts any Unicode decimal digit, not just 0-9. For example, "42" is true, while "" and
        /// "4 2" are false.
        /// </summary>
        public static bool IsNumberic(string _string)
        {
            if (string.IsNullOrEmpty(_string))
                return false;
            foreach (var Char in _string)
            {
                if (!char.IsDigit(Char))
                    return false;
            }
            return true;
        }

        private void PriceTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked here because WPF does not deliver it through PreviewTextInput, so
            // the digit filter below would not see it.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void PriceTextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the input handled drops it, so only digit text reaches the box.
            e.Handled = !IsNumberic(e.Text);
        }

        private bool CheckAllInput()
        {
            // Each check runs in its own statement before the results are combined, so every error
            // panel gets updated. Inside one && expression the first failure would skip the
            // remaining checks.
            var bl1 = CheckMicroLessonGrade();
            var bl2 = CheckMicroLessonName();
            var bl3 = CheckMicroLessonPath();
            var bl4 = CheckMicroLessonPrice();
            var bl5 = CheckMicroLessonSubject();
            return bl1 && bl2 && bl3 && bl4 && bl5;
        }

        /// <summary>
        /// 验证微课名称
        /// </summary>
        private bool CheckMicroLessonName()
        {
            if (string.IsNullOrEmpty(TextBoxMicroLessonName.Text.Trim()))
            {
                MicroLessonNameErrorPanel.Visibility = Visibility.Visible;
                return false;
            }
            else
            {
                MicroLessonNameErrorPanel.Visibility = Visibility.Collapsed;
                return true;
            }
        }

        private bool CheckMicroLessonGrade()
        {
            // An index of -1 means no grade is selected.
            if (ComboBoxMicroLessonGrades.SelectedIndex == -1)
            {
                MicroLessonGradeErrorPanel.Visibility = Visibility.Visible;
                return false;
            }
            else
            {
                MicroLessonGradeErrorPanel.Visibility = Visibility.Collapsed;
                return true;
            }
        }

        private bool CheckMicroLessonSubject()
        {
            if (ComboBoxMicroLessonSubjects.SelectedIndex == -1)
            {
                MicroLessonSubjectErrorPanel.Visibility = Visibility.Visible;
                return false;
            }
            else
            {
                MicroLessonSubjectErrorPanel.Visibility = Visibility.Collapsed;
                return true;
            }
        }

        private bool CheckMicroLessonPrice()
        {
            var price = 0;
            // Any text that int.TryParse rejects shows the price error, such as an empty box or a
            // number above int.MaxValue.
            var isPriceValid = int.TryParse(PriceTextBox.Text, out price);
            if (!isPriceValid)
            {
                MicroLessonPriceErrorPanel.Visibility = Visibility.Visible;
                return false;
            }
            else
            {
                MicroLessonPriceErrorPanel.Visibility = Visibility.Collapsed;
                return true;
            }
        }

        private bool CheckMicroLessonPath()
        {
            // The displayed path is read rather than the field, so only what TextBlockFilePath
            // shows counts.
            if (string.IsNullOrEmpty(TextBlockFilePath.Text.Trim()))
            {
                MicroLessonPathErrorPanel.Visibility = Visibility.Visible;
                return false;
            }
            else
            {
                MicroLessonPathErrorPanel.Visibility = Visibility.Collapsed;
                return true;
            }
        }

        private void TextBoxMicroLessonName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Skipped before the control is loaded, so changes made during setup don't show error
            // panels on an untouched form.
            if (IsLoaded)
            {
                CheckMicroLessonName();
            }
        }

        private void ComboBoxMicroLessonGrades_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsLoaded)
            {
                CheckMicroLessonGrade();
            }
        }

        private void ComboBoxMicroLessonSubjects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsLoaded)
            {
                CheckMicroLessonSubject();
            }
        }

        private void PriceTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsLoaded)
            {
                CheckMicroLessonPrice();
            }
        }
    }
}

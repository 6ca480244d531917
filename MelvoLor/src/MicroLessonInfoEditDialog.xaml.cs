/*
 * Collects the name, grade, subject, description, price and visibility of a micro lesson for a
 * recorded video file and hands them to PublishMicroLessonHelper. The grade list comes from
 * MicroLessonsManager when the dialog is built. Publishing checks the fields, starts the helper,
 * clears the form and closes the dialog at once, and the helper's later UploadComplete is passed
 * on as this dialog's own event. Closing or cancelling only shows a notice that the lesson goes to
 * drafts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelvoLor.Helper;

namespace MelvoLor
{
    using System.Linq;

    /// <summary>
    /// MicroLessonInfoEditDialog.xaml 的交互逻辑
    /// </summary>
    public partial class MicroLessonInfoEditDialog : Window
    {
        private string _videoFileFullPath; //视频文件路径
        public event EventHandler UploadComplete;
        public MicroLessonInfoEditDialog(string videoFileFullPath)
        {
            InitializeComponent();
            // 年级和科目列表 (the subjects follow the chosen grade through the XAML binding)
            MicroLessonsManager.Instance.GetMicroLessonGrades();
            ComboBoxMicroLessonGrades.ItemsSource = MicroLessonsManager.Instance.MicroLessonGrades;
            _videoFileFullPath = videoFileFullPath;
        }

        private void ImageButtonPublish_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only when all three fields are blank does the general prompt appear; otherwise the
            // first missing field in the order name, grade, subject is reported.
            if (string.IsNullOrEmpty(TextBoxMicroLessonName.Text.Trim()) && string.IsNullOrEmpty(ComboBoxMicroLessonSubjects.Text) && string.IsNullOrEmpty(ComboBoxMicroLessonGrades.Text))
            {
                GlobalMethods.ShowDialog("请填写信息后再提交！");
                return;
            }
            else if (string.IsNullOrEmpty(TextBoxMicroLessonName.Text.Trim()))
            {
                GlobalMethods.ShowDialog("请输入微课名称！");
                return;
            }
            else if (string.IsNullOrEmpty(ComboBoxMicroLessonGrades.Text))
            {
                GlobalMethods.ShowDialog("请选择年级！");
                return;
            }
            else if (string.IsNullOrEmpty(ComboBoxMicroLessonSubjects.Text))
            {
                GlobalMethods.ShowDialog("请选择科目！");
                return;
            }
            int price;
            // Typing is limited to digits, so a price such as "05" parses to 5, while an empty box
            // fails here.
            if (!int.TryParse(this.PriceTextBox.Text, out price))
            {
                GlobalMethods.ShowDialog("请输入价格！");
                return;
            }
            // Zero is rejected, so "0" or "000" brings the re-enter prompt.
            if (price == 0)
            {
                GlobalMethods.ShowDialog("请重新输入价格！");
                return;
            }
            bool isPublic = false;
            // Any option text other than this one publishes the lesson as not public.
            if (PublicComboBox.Text == "公开")
            {
                isPublic = true;
            }
            PublishMicroLessonHelper helper = new PublishMicroLessonHelper();
            helper.UploadComplete += Helper_UploadComplete;
            helper.PublishMicroLesson(this, _videoFileFullPath, TextBoxMicroLessonName.Text.Trim(),
                 ComboBoxMicroLessonGrades.Text, ComboBoxMicroLessonSubjects.Text,
                 TextBoxMicroLessonContent.Text.Trim(),
                 price, isPublic, true); //emoji表情需要特殊处理
            // The form is reset to its defaults, including a price of 2, before closing, while the
            // upload carries on in the helper.
            TextBoxMicroLessonName.Text = "";
            ComboBoxMicroLessonGrades.SelectedValue = null;
            ComboBoxMicroLessonSubjects.SelectedValue = null;
            TextBoxMicroLessonContent.Text = "";
            PriceTextBox.Text = "2";
            PublicComboBox.SelectedIndex = 0;
            Close();
        }

        private void Helper_UploadComplete(object sender, EventArgs e)
        {
            if (UploadComplete != null)
            {
                UploadComplete(this, EventArgs.Empty);
            }
            // Detaching after completion drops the helper's link to this handler, so the event is
            // passed on once per publish.
            PublishMicroLessonHelper helper = sender as PublishMicroLessonHelper;
            if (helper != null) helper.UploadComplete -= Helper_UploadComplete;
        }

        private void ButtonClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GlobalMethods.ShowDialog("发布取消,该课程会保存到草稿箱！");
            Close();
        }

        private void ImageButtonCancel_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            GlobalMethods.ShowDialog("发布取消,该课程会保存到草稿箱！");
            Close();
        }

        private void GridTitle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }



        private void PriceTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Spaces arrive as key presses rather than as text input, so they are blocked here in
            // addition to the digit filter.
            if (e.Key == Key.Space) e.Handled = true;  //屏蔽空格键
        }

        public static bool IsNumberic(string _string)
        {
            // True only for a non-empty string whose every character is a decimal digit, which
            // char.IsDigit also finds in non-ASCII scripts.
            return !string.IsNullOrEmpty(_string) && _string.All(char.IsDigit);
        }

        private void PriceTextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsNumberic(e.Text); //只能输入数字
        }

    }
}

using System.Windows;
using System.Windows.Input;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// The teacher's lesson settings (a name and a price each): new VIP time slots take their
    /// price from them, and SettingVipLessonUserControl opens no slot dialog while there is none.
    /// </summary>
    public partial class VipLessonPriceSettingWindows : Window
    {
        public VipLessonPriceSettingWindows()
        {
            HoorayClientViewModel.Instance.UpdateVipLessonListForPriceFromTeacherId();
            InitializeComponent();
        }

        private void GridTitle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnSave_OnClick(object sender, RoutedEventArgs e)
        {
            int price;
            if (string.IsNullOrWhiteSpace(NameTextBox.Text) || !int.TryParse(PriceTextBox.Text.Trim(), out price) || price <= 0)
            {
                GlobalMethods.ShowDialog("请填写名称和正确的价格！");
                return;
            }
            RenbeVelExchange.Instance.SaveCloudClassInfo(new SaveClassSettingRequestInfo
            {
                Name = NameTextBox.Text.Trim(),
                Price = price
            });
            HoorayClientViewModel.Instance.UpdateVipLessonListForPriceFromTeacherId();
            NameTextBox.Text = "";
            PriceTextBox.Text = "";
        }

        /// <summary>
        /// The delete request is sent in the background, so the row leaves the list here rather
        /// than by reloading it.
        /// </summary>
        private void DeleteButton_OnClick(object sender, RoutedEventArgs e)
        {
            var setting = ((FrameworkElement)sender).DataContext as VipLessonSettingDetailInfo;
            if (setting == null ||
                GlobalMethods.ShowDialog("确定删除该价格设置？", HoorayMessageBoxType.OK_CANCEL) != HoorayDialogResult.OK)
            {
                return;
            }
            RenbeVelExchange.Instance.DeleteVipLessonSettingInfo(new DeleteVIPLessonRequestInfo { Id = setting.Id });
            HoorayClientViewModel.Instance.VipLessonListForPrice.Remove(setting);
        }
    }
}

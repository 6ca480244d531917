/*
 * Code-behind for a screen that edits the VIP lessons of one calendar day. The price list is
 * loaded once at construction. The lesson list is reloaded through HoorayClientViewModel for each
 * date picked in MonthCalendar, keyed by a yyyy-MM-dd string. Publishing walks
 * VipLessonListWrappers, sends a delete or set request for each changed lesson, sums up the counts
 * in one dialog and reloads the day. Other buttons open dialogs owned by the main window for
 * adding a lesson and for setting prices; adding requires a date that is not in the past and at
 * least one price entry.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Samples.KMoore.WPFSamples.DateControls;
using MelvoLor.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// SettingVipLessonUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class SettingVipLessonUserControl : UserControl
    {
        public SettingVipLessonUserControl()
        {
            // Price data is requested before InitializeComponent. The add-lesson button later
            // refuses to open its dialog while VipLessonListForPrice is empty.
            HoorayClientViewModel.Instance.UpdateVipLessonListForPriceFromTeacherId();
            InitializeComponent();

        }

        private void MonthCalendar_OnDateSelectionChanged(object sender, DateSelectionChangedEventArgs e)
        {
            MonthCalendar monthCalendar = sender as MonthCalendar;
            // A cleared selection triggers no reload, leaving the previous day's list in place.
            if (monthCalendar != null && monthCalendar.SelectedDate.HasValue)
            {
                DateTime selectedDateTime = monthCalendar.SelectedDate.Value;
                // Dates go to the view model as yyyy-MM-dd strings, the same form
                // PublishButton_Click uses for its reload.
                HoorayClientViewModel.Instance.UpdateVipLessonList(selectedDateTime.ToString("yyyy-MM-dd"));
            }
        }

        private void PublishButton_Click(object sender, RoutedEventArgs e)
        {
            // Falls back to today when nothing is selected. The chosen date is used for every set
            // request, the dialog text and the final reload.
            DateTime today = DateTime.Today;

            if (MonthCalendar.SelectedDate != null)
            {
                today = (DateTime)MonthCalendar.SelectedDate;
            }

            var vipLessonList = HoorayClientViewModel.Instance.VipLessonListWrappers;
            int newOkCount = 0;
            int newFailCount = 0;
            int deleteOkCount = 0;


            foreach (var vipLessonListWrapper in vipLessonList)
            {
                // Lessons with Num above zero are left out entirely, neither deleted nor updated.
                if (vipLessonListWrapper.Num > 0)
                {
                    continue;
                }

                DeleteVIPLessonRequestInfo deleteVIPLessonRequestInfo = new DeleteVIPLessonRequestInfo();
                // Deletion needs both an Id and the IsDelete mark. A lesson marked for deletion
                // without an Id goes to the set branch instead if it is also edited.
                if (vipLessonListWrapper.Id != null && vipLessonListWrapper.IsDelete)
                {
                    deleteVIPLessonRequestInfo.Id = vipLessonListWrapper.Id;
                    RenbeVelExchange.Instance.DeleteVipLessonInfo(deleteVIPLessonRequestInfo);
                    // The count rises once for each delete request sent.
                    deleteOkCount++;
                }
                else if (vipLessonListWrapper.IsEdited)
                {
                    SetVIPLessonRequestInfo directVIPLessonInfo = new SetVIPLessonRequestInfo();
                    TimeSpan beginTimeSpan = vipLessonListWrapper.BeginTime;
                    TimeSpan endTimeSpan = vipLessonListWrapper.EndTime;
                    directVIPLessonInfo.Limit = vipLessonListWrapper.Limit;

                    // An Id is copied only when it parses to a positive number, so other lessons
                    // are sent without one. Int32.Parse throws on a non-numeric Id, which ends the
                    // loop and the handler.
                    if (vipLessonListWrapper.Id != null && Int32.Parse(vipLessonListWrapper.Id) > 0)
                    {
                        directVIPLessonInfo.Id = vipLessonListWrapper.Id;

                    }
                    directVIPLessonInfo.Date = today.Date.ToString("yyyy-MM-dd");
                    // The format hh\:mm\:ss gives zero-padded hours, minutes and seconds without
                    // the days component; 9 h 5 min becomes 09:05:00.
                    directVIPLessonInfo.BeginTime = beginTimeSpan.ToString(@"hh\:mm\:ss");
                    directVIPLessonInfo.EndTime = endTimeSpan.ToString(@"hh\:mm\:ss");
                    directVIPLessonInfo.Price = vipLessonListWrapper.Price;
                    // Each set request that returns false counts as a failure, which the dialog
                    // text ties to clashing start times.
                    if (RenbeVelExchange.Instance.DirectSetVipLessonInfo(directVIPLessonInfo))
                    {
                        newOkCount++;
                    }
                    else
                    {
                        newFailCount++;
                    }
                }
            }

            // MM月dd日 prints month and day zero-padded around the literal characters 月 and 日.
            string strDate = today.ToString("MM月dd日");
            string strDialog = string.Empty;


            // No dialog appears when nothing was published, failed or deleted.
            if (newOkCount > 0 || deleteOkCount > 0 || newFailCount > 0)
            {
                // The message takes one of three shapes: publish and delete results together,
                // publish results only, or delete results only. For example, 2 successes, 1
                // failure and 1 delete give three lines (2 published, 1 failed, 1 deleted), with
                // the date only on the first.
                if ((newOkCount > 0 || newFailCount > 0) && deleteOkCount > 0)
                {
                    strDialog = strDate + " " + newOkCount + " 节VIP课程发布成功!" + System.Environment.NewLine;
                    if (newFailCount > 0)
                    {
                        strDialog += newFailCount + " 节VIP课程发布失败!（请检查开课时间是否冲突）" +
                                     System.Environment.NewLine;
                    }
                    strDialog += deleteOkCount + " 节VIP课程删除成功!";
                }

                else if (newOkCount > 0 || newFailCount > 0)
                {
                    strDialog = strDate + " " + newOkCount + " 节VIP课程发布成功!" +
                        System.Environment.NewLine;
                    if (newFailCount > 0)
                    {
                        strDialog += newFailCount + " 节VIP课程发布失败!（请检查开课时间是否冲突）";
                    }
                }
                else if (deleteOkCount > 0)
                {
                    strDialog = strDate + " " + deleteOkCount + " 节VIP课程删除成功!";

                }
                GlobalMethods.ShowDialog(strDialog);
            }



            // The day is reloaded whether or not any request was sent.
            HoorayClientViewModel.Instance.UpdateVipLessonList(today.ToString("yyyy-MM-dd"));
        }

        private void SettingVipLessonUserControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Selects today so that publishing and adding act on the current day until another
            // date is picked.
            MonthCalendar.SelectedDate = DateTime.Today;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            if (MonthCalendar.SelectedDate.HasValue)
            {
                var timeNow = DateTime.Now;
                // Only the date parts are compared, so today is allowed and any earlier day is
                // refused.
                if (MonthCalendar.SelectedDate.Value.Date >= timeNow.Date)
                {
                    if (HoorayClientViewModel.Instance.VipLessonListForPrice.Count <= 0)
                    {
                        GlobalMethods.ShowDialog("请先设置课程价格！");
                        return;
                    }

                    // The dialog receives only the date part of the selection.
                    var addVipLessonDialog = new AddVipLessonDialog(MonthCalendar.SelectedDate.Value.Date)
                                                 {
                                                     Owner = Application.Current.MainWindow
                                                 };
                    // ShowDialog blocks until the add-lesson dialog is closed.
                    addVipLessonDialog.ShowDialog();

                }
                else
                {
                    GlobalMethods.ShowDialog("请选择正确的日期！");
                }
            }
        }

       

        private void BtnPriceSetting_Click(object sender, RoutedEventArgs e)
        {
            // Opened modally with the main window as owner, like the add-lesson dialog.
            var vipLessonPriceSettingWindows = new VipLessonPriceSettingWindows()
                                                   {
                                                       Owner = Application.Current.MainWindow
                                                   };
            vipLessonPriceSettingWindows.ShowDialog();
        }

    }
}

/*
 * Lists the user's published micro lessons through the shared HoorayClientViewModel instance, ten
 * per page, with a combo box that switches the item picture size, double-click playback of a
 * lesson's video URL and a two-step edit mode for deleting lessons. Loading is delegated to the
 * view model, so this control only asks it for a page; the first page is requested only while the
 * view model reports that no load has completed. Edit mode is tracked solely by the edit button's
 * text, which toggles between the edit and delete labels, and list items are found by walking the
 * visual tree.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using System.Windows;

namespace MelvoLor.Controls
{
    /// <summary>
    /// MyPublishedMicroLessonUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class MyPublishedMicroLessonUserControl : UserControl
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public MyPublishedMicroLessonUserControl()
        {
            InitializeComponent();

            // Because the view model is a shared instance, a later copy of this control skips the
            // initial load once the completion flag is set.
            if (!HoorayClientViewModel.Instance.IsMyPublishedMicroLessonsListUpdateComplete) // 第一次加载时更新第一页数据
            {
                UpdateMyPublishedMicroLessonsList(10, 0);
            }
        }

        /// <summary>
        /// pageSize and page go straight to the view model; every caller in this control passes 10
        /// as the page size.
        /// </summary>
        public void UpdateMyPublishedMicroLessonsList(int pageSize = 10, int page = 0)
        {
            HoorayClientViewModel.Instance.UpdateMyPublishedMicroLessonsList(pageSize, page);
        }

        /// <summary>
        /// 选择图片大小方式时更改控件大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                // Compares the selected value's text against the three size labels, and any other
                // value leaves the size unchanged; an item must be selected here, since ToString
                // is called on SelectedValue.
                if (comboBox.SelectedValue.ToString() == "大图标")
                {
                    MicroLessonItemImageSize.SetPictureSize(this.MicroLessonListBox,MicroVideoViewType.Big);
                }
                else if (comboBox.SelectedValue.ToString() == "中等图标")
                {
                    MicroLessonItemImageSize.SetPictureSize(this.MicroLessonListBox, MicroVideoViewType.Middle);
                }
                else if (comboBox.SelectedValue.ToString() == "小图标")
                {
                    MicroLessonItemImageSize.SetPictureSize(this.MicroLessonListBox, MicroVideoViewType.Small);
                }
            }
        }

        /// <summary>
        /// 当前页码改变时，再去获取下一页的数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageNavigationControl_OnCurrentPageNumberChanged(object sender, System.EventArgs e)
        {
            // The navigation control's current page number is passed unchanged as the page
            // argument, so its numbering has to match what the view model expects.
            UpdateMyPublishedMicroLessonsList(10, PageNavigationControl.CurrentPageNumber);
        }

        /// <summary>
        /// 编辑按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditMicroLessonButton_OnClick(object sender, RoutedEventArgs e)
        {
            // First click shows a checkbox on every MicroLessonListBoxItem currently in the visual
            // tree and relabels the button; the second click collects the checked ids and deletes
            // them.
            if (EditMicroLessonButton.Text == "编辑")
            {
                EditMicroLessonButton.Text = "删除";

                var result = FindVisualChildren<MicroLessonListBoxItem>(this.MicroLessonListBox);
                foreach (var item in result)
                {
                    item.CheckBoxVisibility = System.Windows.Visibility.Visible;
                }
            }
            else if (EditMicroLessonButton.Text == "删除")
            {
                // Checked state is read from the visual tree, so only items present in it can be
                // included.
                List<string> microLessonIdList = new List<string>();
                EditMicroLessonButton.Text = "编辑";
                var result = FindVisualChildren<MicroLessonListBoxItem>(this.MicroLessonListBox);
                foreach (var item in result)
                {
                    if (item.IsCheckBoxSelected)
                    {
                        microLessonIdList.Add(item.MicroLessonId);
                    }
                }
                if (microLessonIdList.Count > 0)
                {
                    // All checked ids go in one call; on success the current page is reloaded, on
                    // failure only a message is shown, and in both cases the button is already
                    // back to its edit label.
                    if (RenbeVelExchange.Instance.DeleteMicroLessons(microLessonIdList))
                    {
                        GlobalMethods.ShowDialog("删除微课成功！");
                        //删除成功后重新加载当前页数据
                        UpdateMyPublishedMicroLessonsList(10, PageNavigationControl.CurrentPageNumber);
                    }
                    else
                    {
                        GlobalMethods.ShowDialog("删除微课失败！");
                    }
                    
                }
                else
                {
                    // With nothing checked, the second click simply leaves edit mode by hiding the
                    // checkboxes again.
                    foreach (var item in result)
                    {
                        item.CheckBoxVisibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// 在指定容器内查询具有制定特性的子节点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        private IEnumerable<T> FindVisualChildren<T>(DependencyObject obj) where T : DependencyObject
        {
            // Depth-first walk: a child of type T is yielded and its own children are not
            // searched, any other child is searched recursively, and results are produced lazily
            // as the caller enumerates.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                    yield return (T)child;
                else
                {
                    var childOfChildren = FindVisualChildren<T>(child);
                    if (childOfChildren != null)
                    {
                        foreach (T subChild in childOfChildren)
                            yield return subChild;
                    }
                }
            }
        }

        /// <summary>
        /// listView选中后点击进行视频播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MicroLessonListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Plays the lesson's VideoUrl directly; a double-click with no selected
            // MicroLessonsInfo is ignored.
            var microLessonsInfo = this.MicroLessonListBox.SelectedItem as MicroLessonsInfo;
            if (microLessonsInfo != null)
            {
                HoorayMediaPlayer.Instance.Play(microLessonsInfo.VideoUrl);
            }
        }
    }
}

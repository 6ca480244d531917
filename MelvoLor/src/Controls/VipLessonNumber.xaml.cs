/*
 * Shows the bound lesson's one-based position in the shared VipLessonListWrappers list, followed
 * by a dot, so the third item shows "3.". The number is recomputed whenever the DataContext
 * changes or that list changes, so inserts and removals renumber every row.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using MelvoLor.ViewModel;
namespace MelvoLor.Controls
{
    /// <summary>
    /// VipLessonNumber.xaml 的交互逻辑
    /// </summary>
    public partial class VipLessonNumber
    {
        public VipLessonNumber()
        {
            InitializeComponent();
            // The subscription is made on the shared singleton's list, once per control instance.
            HoorayClientViewModel.Instance.VipLessonListWrappers.CollectionChanged += VipLessonListWrappers_CollectionChanged;
            DataContextChanged += VipLessonNumber_DataContextChanged;
        }

        private void VipLessonNumber_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateNumberTextBlockText();
        }

        private void UpdateNumberTextBlockText()
        {
            var wrapper = DataContext as VipLessonDetailInfoWrapper;
            if (wrapper != null)
            {
                // If IndexOf returns -1 for a wrapper that is not in the list, the text becomes
                // "0.".
                NumberTextBlock.Text = (HoorayClientViewModel.Instance.VipLessonListWrappers.IndexOf(wrapper) + 1) + ".";
            }
        }

        private void VipLessonListWrappers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateNumberTextBlockText();
        }
    }
}

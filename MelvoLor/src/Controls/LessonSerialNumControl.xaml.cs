/*
 * Shows the one-based position of its LessonDetailInfoWrapper in
 * HoorayClientViewModel.Instance.LessonListWrappers, for example "3." for the third item. The
 * number is recomputed on load, on DataContext change and on every change to that collection. The
 * handler is attached in the constructor and again on Loaded, and detached on Unloaded. Detaching
 * keeps the long-lived shared collection from holding unloaded controls alive.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// LessonSerialNumControl.xaml 的交互逻辑
    /// </summary>
    public partial class LessonSerialNumControl : UserControl
    {
        public LessonSerialNumControl()
        {
            InitializeComponent();
            HoorayClientViewModel.Instance.LessonListWrappers.CollectionChanged +=
                LessonListWrappers_CollectionChanged;
            DataContextChanged += LessonNumber_DataContextChanged;
            Loaded += LessonSerialNumControl_Loaded;
            Unloaded += LessonSerialNumControl_Unloaded;
        }

        private void LessonSerialNumControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding leaves exactly one subscription when the control is loaded
            // again after the constructor's or an earlier Loaded subscription.
            HoorayClientViewModel.Instance.LessonListWrappers.CollectionChanged -=
                LessonListWrappers_CollectionChanged;
            HoorayClientViewModel.Instance.LessonListWrappers.CollectionChanged +=
                LessonListWrappers_CollectionChanged;
            UpdateNumberTextBlockText();
        }

        private void LessonSerialNumControl_Unloaded(object sender, RoutedEventArgs e)
        {
            HoorayClientViewModel.Instance.LessonListWrappers.CollectionChanged -=
                LessonListWrappers_CollectionChanged;
        }

        private void LessonNumber_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateNumberTextBlockText();
        }

        private void UpdateNumberTextBlockText()
        {
            LessonDetailInfoWrapper item = DataContext as LessonDetailInfoWrapper;
            if (item != null)
            {
                // IndexOf returns -1 for an item not in the list, which displays "0.". A
                // DataContext that is not a LessonDetailInfoWrapper leaves the text unchanged.
                NumberTextBlock.Text =
                    (HoorayClientViewModel.Instance.LessonListWrappers.IndexOf(item) + 1) + ".";
            }
        }

        private void LessonListWrappers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateNumberTextBlockText();
        }
    }
}

/*
 * Code-behind for a draggable window that lists image keys and reports the one the user
 * double-clicks. The collection passed in becomes the DataContext before InitializeComponent, so
 * the XAML bindings see it from the start. A pick raises StudentImageSelectedEventHandler with the
 * key wrapped in StudentImageSelectedEventArgs and then closes the window.
 */
using MelvoLor.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Qiniu.RS;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Collections.Concurrent;
using Teldato.Common.Controls;

namespace MelvoLor.Controls
{
    /// <summary>
    /// StudentImageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class StudentImageDialog : Window
    {
        public event EventHandler<StudentImageSelectedEventArgs> StudentImageSelectedEventHandler;
        public StudentImageDialog(ObservableCollection<string> imageList)
        {
            this.DataContext = imageList;
            InitializeComponent();
        }

        private void ImageListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with no selection or on an empty string does nothing, and the window
            // stays open.
            var item = ImageListBox.SelectedItem as String;

            if (!string.IsNullOrEmpty(item))
            {
                // With no subscriber the window still closes, and the pick goes unreported.
                if (StudentImageSelectedEventHandler != null)
                {
                    StudentImageSelectedEventHandler.Invoke(this, new StudentImageSelectedEventArgs(item));
                }
                this.Close();
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {

            this.Close();
        }

        private void GridTitle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left mouse button to be down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }

    /// <summary>
    /// Carries the chosen image string in Key to the subscriber.
    /// </summary>
    public class StudentImageSelectedEventArgs : EventArgs
    {
        public StudentImageSelectedEventArgs(string key)
        {
            Key = key;
        }

        public string Key { get; set; }
    }

}

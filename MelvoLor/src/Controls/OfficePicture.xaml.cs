/*
 * Opens as a window listing the teacher's files. The Loaded handler requests every page of the
 * list in turn and shows the result. A double click on a file passes its id through
 * TeacherFileSelectedHandler and closes the window. The requests are made one after another inside
 * Loaded, so the list is filled only after the last page returns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using MelvoLor.RenbeVel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// Lists the teacher's documents; a double click raises TeacherFileSelectedHandler with the
    /// document's id and closes the window.
    /// </summary>
    public partial class OfficePicture : Window
    {
        public event EventHandler<TeacherFileSelectedEventArgs> TeacherFileSelectedHandler;

        public OfficePicture()
        {
            InitializeComponent();
        }

        private void OfficePicture_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Every page of the list, one request per page.
            var files = new List<TeacherFilesInfo>();
            // The call without a page number gives the first page, whose PageCount says how many
            // pages there are.
            var page = RenbeVelExchange.Instance.GetTeacherFilesListInfo();
            int pageCount;
            if (page != null)
            {
                files.AddRange(page.TeacherFiles);
                // If PageCount is not a number, TryParse leaves 0, the loop does not run and only
                // the first page is listed.
                int.TryParse(page.PageCount, out pageCount);
                // Starts at 2 because page 1 is already in the list.
                for (int i = 2; i <= pageCount; i++)
                {
                    page = RenbeVelExchange.Instance.GetTeacherFilesListInfo(i);
                    if (page == null)
                    {
                        // A failed page ends the loop, and the pages already read stay in the
                        // list.
                        break;
                    }
                    files.AddRange(page.TeacherFiles);
                }
            }
            // Also set when the first request fails, which leaves an empty list.
            TeacherFilesListBox.ItemsSource = files;
        }

        private void TeacherFilesListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var file = TeacherFilesListBox.SelectedItem as TeacherFilesInfo;
            // A double click with nothing selected does nothing and leaves the window open.
            if (file != null)
            {
                if (TeacherFileSelectedHandler != null)
                {
                    TeacherFileSelectedHandler(this, new TeacherFileSelectedEventArgs(file.Id));
                }
                // The window closes after raising the event, whether or not anyone subscribed.
                Close();
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void GridTitle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove must be called only while the left button is down.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}

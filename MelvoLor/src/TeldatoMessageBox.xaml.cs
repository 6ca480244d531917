/*
 * Shows a modal title-and-message box and returns the button that closed it. The result starts as
 * CANCEL, and only the OK handler changes it, so closing by Cancel or any other way reports
 * CANCEL.
 */
using System.Windows;
using MelvoLor.RenbeVel;

namespace MelvoLor
{
    /// <summary>
    /// The program's message box: a title, a message and OK, or OK and Cancel.
    /// </summary>
    public partial class TeldatoMessageBox : Window
    {
        private HoorayDialogResult _result = HoorayDialogResult.CANCEL;

        public TeldatoMessageBox()
        {
            InitializeComponent();
        }

        public HoorayDialogResult ShowDialog(string msg, HoorayMessageBoxType type)
        {
            return ShowDialog(string.Empty, msg, type);
        }

        public HoorayDialogResult ShowDialog(string title, string msg, HoorayMessageBoxType type)
        {
            TitleTextBlock.Text = title;
            MessageTextBlock.Text = msg;
            // Every type other than OK_CANCEL hides Cancel, leaving OK alone.
            CancelButton.Visibility = type == HoorayMessageBoxType.OK_CANCEL ? Visibility.Visible : Visibility.Collapsed;
            // Blocks until a handler calls Close, so the _result read next is the one that handler
            // set.
            ShowDialog();
            return _result;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            _result = HoorayDialogResult.OK;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

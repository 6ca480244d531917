using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using Teldato.Common.Core.Helpers;

namespace MelvoLor
{
    /// <summary>
    /// One window for every upload in progress (UploadManagerViewModel.QiniuList), each with its
    /// name and progress bar. Closing only hides it; it hides itself when the last upload ends.
    /// </summary>
    public partial class MultiProgressWindow : Window
    {
        private static MultiProgressWindow _instance;

        private MultiProgressWindow()
        {
            InitializeComponent();
            UploadManagerViewModel.Instance.QiniuList.CollectionChanged += QiniuList_CollectionChanged;
        }

        public static MultiProgressWindow Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MultiProgressWindow();
                }
                return _instance;
            }
        }

        private void QiniuList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (UploadManagerViewModel.Instance.QiniuList.Count == 0)
            {
                Hide();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}

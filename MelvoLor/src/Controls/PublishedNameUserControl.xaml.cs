/*
 * Code-behind that fills a name text block from the AnswerInfoWrapper in the DataContext whenever
 * the DataContext changes, showing the publisher's nickname or falling back to the username.
 */
using System.Windows;
using System.Windows.Controls;
using Teldato.Common.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// PublishedNameUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PublishedNameUserControl : UserControl
    {
        public PublishedNameUserControl()
        {
            InitializeComponent();

            this.DataContextChanged += PublishedNameUserControl_DataContextChanged;


        }

        void PublishedNameUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If the new DataContext is not an AnswerInfoWrapper, the text keeps its previous
            // value.
            var newItem = this.DataContext as AnswerInfoWrapper;
            if (newItem != null)
            {
                // An empty nickname counts as missing, the same as null.
                if (string.IsNullOrEmpty(newItem.PublishedNickname))
                {
                    UserNameTextBlock.Text = newItem.PublishedUsername;
                }
                else
                {
                    UserNameTextBlock.Text = newItem.PublishedNickname;
                }
            }

        }
    }
}

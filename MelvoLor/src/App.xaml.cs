namespace MelvoLor
{
    using System.Windows;

    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The whiteboard uploads inserted pictures to the program's ask bucket and shares them by
        /// its address.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            Teldato.Common.Controls.WhiteBoardPage.BucketAsk = QiniuConfigs.BucketAsk;
            Teldato.Common.Controls.WhiteBoardPage.PrefixAskURL = QiniuConfigs.PrefixAskURL;
            base.OnStartup(e);
        }
    }
}

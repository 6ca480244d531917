/*
 * Plays a media address in a single reusable window that hosts a Windows Media Player control.
 * Callers reach the window through Instance and call Play, which resets the player, loads the
 * address, starts playback and shows the window. Closing the window is cancelled and turned into
 * hide plus stop, so the same instance and its control live on for the next Play.
 */
using System;
using System.Windows;
using AxWMPLib;

namespace MelvoLor
{
    /// <summary>
    /// HoorayMediaPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class HoorayMediaPlayer : Window
    {
        //单例模式
        private static HoorayMediaPlayer _instance = new HoorayMediaPlayer();
        private HoorayMediaPlayer()
        {
            InitializeComponent();
        }
        public static HoorayMediaPlayer Instance
        {
            get
            {
                // The static field is filled when the class is first used, so this branch only
                // matters if the field is later cleared.
                if (_instance == null)
                {

                    _instance = new HoorayMediaPlayer();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="strURL"></param>
        public void Play(string strURL)
        {
            InitMediaPlayer(strURL);
        }
        private void InitMediaPlayer(string strURL)
        {
            // Stops any earlier playback before the new address is loaded.
            AxWmp.Ctlcontrols.stop();
            AxWmp.uiMode = "full"; //是否显示播放器控制面板,默认全显示
            AxWmp.settings.setMode("loop", false);//文件是否循环播放 默认不循环
            AxWmp.stretchToFit = true;
            AxWmp.enableContextMenu = true;
            AxWmp.ClickEvent += player_ClickEvent;
            AxWmp.URL = strURL;
            AxWmp.Ctlcontrols.play();
            this.Show();
        }
        /// <summary>
        /// 窗体最大化时切换为正常大小
        /// </summary>
        private void SwitchToNormalScreen()
        {
            this.WindowStyle = WindowStyle.SingleBorderWindow;
            this.WindowState = WindowState.Normal;
        }

        private void player_ClickEvent(object sender, _WMPOCXEvents_ClickEvent e)
        {
            SwitchToNormalScreen();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.AxWmp.Ctlcontrols.stop();
            this.AxWmp.close();
        }

        private void HoorayMediaPlayer_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window alive for reuse; Window_Closed runs only for closes that
            // are not cancelled.
            e.Cancel = true;
            Hide();
            this.AxWmp.Ctlcontrols.stop();
        }
    }
}

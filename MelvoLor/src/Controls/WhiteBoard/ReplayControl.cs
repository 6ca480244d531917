/*
 * Plays a replay's recorded audio in a small window and keeps it in step with the replay run by
 * the parent AnswerBoard. When the media element loads, it opens the parent's audio path. When the
 * media opens, it sets the slider maximum and the parent's audio length, then starts a half-second
 * timer that refreshes the time text and slider. A slider jump of more than five seconds pauses
 * the audio and asks the parent to seek. The parent's DragCompleted event then resumes playback.
 * The pause button toggles the parent replay and the audio together, and it reads the current
 * state from its own caption text.
 */
using MelvoLor.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace MelvoLor.Controls.WhiteBoard
{
    /// <summary>
    /// ReplayControlWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReplayControlWindow : Window
    {
        private AnswerBoard _parent;
        public ReplayControlWindow(AnswerBoard parent)
        {
            InitializeComponent();
            _parent = parent;
            // The handler marshals its work onto the UI thread through the dispatcher before
            // touching controls.
            _parent.ReplayInstance.DragCompleted += ReplayInstance_DragCompleted;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            AudioLengthTextBlock.Text = AudioMediaElement.Position.ToString(@"hh\:mm\:ss") + "/" + _parent.AudioTimeSpan.ToString(@"hh\:mm\:ss");
            //进度条滑动
            ReplayProgressSlider.Value = AudioMediaElement.Position.TotalSeconds;
        }

        private void AudioMediaElement_OnMediaOpened(object sender, RoutedEventArgs e)
        {
            //进度条滑动
            ReplayProgressSlider.Maximum = AudioMediaElement.NaturalDuration.HasTimeSpan ? AudioMediaElement.NaturalDuration.TimeSpan.TotalSeconds : 0;
            //获取音频长度
            _parent.AudioTimeSpan = AudioMediaElement.NaturalDuration.HasTimeSpan ? AudioMediaElement.NaturalDuration.TimeSpan : TimeSpan.Zero;
            // Stopping and then playing again restarts the audio from position zero once the
            // duration is known.
            AudioMediaElement.Stop();
            //监听时间
            DispatcherTimer timer = new DispatcherTimer(); //设置定时器   
            // Every 500 ms the tick writes the position into the slider, which raises ValueChanged
            // with a change of about half a second.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            timer.Tick += new EventHandler(Timer_Tick); //设置定时器触发的事件     
            timer.Start();
            AudioMediaElement.Play();
        }

        private void AudioMediaElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            AudioMediaElement.Source = new Uri(_parent.AudioPath);
            AudioMediaElement.Play();
        }

        private void ReplaySlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Console.WriteLine(e.NewValue);
            // Truncates to whole seconds, so a slider value of 42.7 seeks to 42 s.
            var ss = new TimeSpan(0, 0, 0, (int)e.NewValue);
            // Ordinary timer progress, such as 10.0 to 10.5, stays under the threshold, while a
            // user drag from 10 to 40 exceeds it and triggers a seek.
            if (Math.Abs(e.NewValue - e.OldValue) > 5)
            {
                ReplayPauseButton.IsEnabled = false;
                ReplayPauseButton.Content = "正在恢复...";
                AudioMediaElement.Pause();
                // The button stays disabled with the restoring caption until the parent raises
                // DragCompleted.
                _parent.DragTo(ss);
            }
        }

        private void ReplayInstance_DragCompleted(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(
                   System.Windows.Threading.DispatcherPriority.Normal,
                   new Action(
                         delegate()
                         {
                             ReplayPauseButton.IsEnabled = true;
                             ReplayPauseButton.Content = "暂停";
                             AudioMediaElement.Play();
                         }));
        }

        private void ReplayPauseButton_OnClick(object sender, RoutedEventArgs e)
        {
            _parent.ReplayPause();
            // Captions must match these exact strings; while it shows the restoring text neither
            // branch runs, yet the parent was still paused.
            if (ReplayPauseButton.Content.ToString() == "暂停")
            {
                ReplayPauseButton.Content = "开始";
                AudioMediaElement.Pause();
            }
            else if (ReplayPauseButton.Content.ToString() == "开始")
            {
                ReplayPauseButton.Content = "暂停";
                AudioMediaElement.Play();
            }
        }
    }

    /// <summary>
    /// Converts a TimeSpan to seconds for binding, so 1 min 30 s becomes 90.
    /// </summary>
    public class ProgressConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((TimeSpan)value).TotalSeconds;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The back conversion expects a double, such as a slider value.
            return TimeSpan.FromSeconds((double)value);
        }
        #endregion
    }
}

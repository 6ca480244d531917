/*
 * Plays short audio clips through one MediaElement shared by every SoundPlayer instance, so only
 * one clip sounds at a time. A static reference remembers which instance last started playback,
 * letting PlayAudio and StopPlayAudio turn off that instance's animated speaker icon when another
 * clip starts or playback is stopped from outside. Clicking the same instance while its clip is in
 * progress stops it instead of restarting. A click does nothing until VoiceUri is set.
 */
using Teldato.Common.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelvoLor.Controls
{
    /// <summary>
    /// 用于播放声音文件的播放器
    /// </summary>
    public partial class SoundPlayer : UserControl
    {
        /// <summary>
        /// Manual load and unload behavior means the shared element plays and stops only through
        /// explicit Play and Close calls.
        /// </summary>
        private static MediaElement _player = new MediaElement()
        {
            LoadedBehavior = MediaState.Manual,
            UnloadedBehavior = MediaState.Manual
        };

        public static readonly DependencyProperty VoiceLengthProperty =
            DependencyProperty.Register("VoiceLength", typeof(string), typeof(SoundPlayer), new PropertyMetadata(null));

        public SoundPlayer()
        {
            InitializeComponent();
            // Each instance adds a handler to the shared static element while it is loaded and
            // removes it when unloaded. When a clip ends, every loaded player stops its own animation.
            _player.MediaEnded += _player_MediaEnded;
            Loaded += (s, e) =>
            {
                _player.MediaEnded -= _player_MediaEnded;
                _player.MediaEnded += _player_MediaEnded;
            };
            Unloaded += (s, e) => _player.MediaEnded -= _player_MediaEnded;
        }

        private void _player_MediaEnded(object sender, RoutedEventArgs e)
        {
            MediaElement player = sender as MediaElement;
            if (player != null)
            {
                // 播放完成后把喇叭图标恢复
                GifImage.IsSupportAnimation = false;
            }
        }

        /// <summary>
        /// Points to the instance that last started a clip and is not cleared on stop, so a later
        /// reset may target an icon that is already still.
        /// </summary>
        private static SoundPlayer _lastSoundPlayer;
        private Uri _voiceUri;
        /// <summary>
        /// A plain property, not a dependency property, so it cannot be a binding target;
        /// QuestionContent assigns it in code.
        /// </summary>
        public Uri VoiceUri
        {
            get { return _voiceUri; }
            set { _voiceUri = value; }
        }

        public string VoiceLength
        {
            get { return (string)GetValue(VoiceLengthProperty); }
            set { SetValue(VoiceLengthProperty, value); }
        }

        private void ImgBtnSoundBackground_OnClick(object sender, RoutedEventArgs e)
        {
            PlayAudio();
        }

        /// <summary>
        /// 外部停止播放声音的方法
        /// 停止时，如果是正在播放的是播放器 A 触发的播放，那么停止我们会希望让 A 的喇叭停止播放符合预期
        /// </summary>
        public static void StopPlayAudio()
        {
            if (_lastSoundPlayer != null)
            {
                _lastSoundPlayer.GifImage.IsSupportAnimation = false;
            }
            // Close stops playback and releases the media, so the next PlayAudio starts from the
            // beginning.
            _player.Close();
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public void PlayAudio()
        {
            if (VoiceUri == null)
            {
                return;
            } 

            if (_lastSoundPlayer != null)
            {
                // 声音源切换，把上一个声音控件放话都关闭，确保当前播放器独占声音喇叭
                _lastSoundPlayer.GifImage.IsSupportAnimation = false;
            }

            // 先把当前播放器声音喇叭恢复为静止状态
            GifImage.IsSupportAnimation = false;

            // 如果当前播放器正在播放同一个声音，再次点击则停止播放
            if (_lastSoundPlayer == this && _player.Position > TimeSpan.Zero && _player.Position < _player.NaturalDuration && _player.Source == VoiceUri)
            {
                // Position lies strictly between zero and the clip length only while a clip is in
                // progress, so a second click on the same instance and URI mid-clip stops it and
                // leaves the icon still.
                _player.Close();
                return;
            }

            // Closing before changing Source resets the shared element from whichever instance
            // used it last.
            _player.Close();
            _player.Source = VoiceUri;
            _player.Play();
            GifImage.IsSupportAnimation = true;

            // Recorded last, so the next click on any instance knows whose icon to reset.
            _lastSoundPlayer = this;
        }

        private void SoundPlayer_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Stops shared playback when this instance unloads after any clip has progressed, even
            // if another instance started that clip.
            if (_player.Position > TimeSpan.Zero)
            {
                _player.Close();
            }
        }
    }
}

/*
 * Plays a multi-frame GIF by animating the Image's own Source through the frames of its decoder.
 * Each change of IsSupportAnimation first removes any running Source animation. It then starts a
 * looping key-frame animation when animation is on and the Source is a BitmapFrame whose decoder
 * has two or more frames.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace MelvoLor.Controls
{
    /// <summary>
    /// An Image that plays the frames of a GIF Source while IsSupportAnimation is true and shows
    /// the Source as set (its first frame) otherwise.
    /// </summary>
    public class GifImage : Image
    {
        /// <summary>
        /// Every frame gets this fixed time, whatever delay the GIF stores, so a five-frame GIF
        /// repeats every 500 ms.
        /// </summary>
        private static readonly TimeSpan FrameTime = TimeSpan.FromMilliseconds(100);

        public static readonly DependencyProperty IsSupportAnimationProperty = DependencyProperty.Register(
            "IsSupportAnimation", typeof(bool), typeof(GifImage), new PropertyMetadata(false, OnIsSupportAnimationChanged));

        public bool IsSupportAnimation
        {
            get { return (bool)GetValue(IsSupportAnimationProperty); }
            set { SetValue(IsSupportAnimationProperty, value); }
        }

        /// <summary>
        /// Only a change of IsSupportAnimation rebuilds the animation here; setting a new Source
        /// does not pass through this callback.
        /// </summary>
        private static void OnIsSupportAnimationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GifImage)d).UpdateAnimation();
        }

        private void UpdateAnimation()
        {
            // Clearing first means that turning the flag off, or a Source that cannot animate,
            // leaves the base Source showing.
            BeginAnimation(SourceProperty, null);
            // Read after the clear, so this is the base Source and not a frame that the earlier
            // animation had put in its place.
            BitmapFrame frame = Source as BitmapFrame;
            if (!IsSupportAnimation || frame == null || frame.Decoder == null || frame.Decoder.Frames.Count < 2)
            {
                return;
            }

            var animation = new ObjectAnimationUsingKeyFrames { RepeatBehavior = RepeatBehavior.Forever };
            TimeSpan time = TimeSpan.Zero;
            foreach (BitmapFrame f in frame.Decoder.Frames)
            {
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(f, KeyTime.FromTimeSpan(time)));
                // Frame i starts at i × 100 ms; with three frames the keys are at 0, 100 and 200
                // and the duration is 300, so the last frame also gets 100 ms before the loop
                // restarts.
                time += FrameTime;
            }
            animation.Duration = time;
            BeginAnimation(SourceProperty, animation);
        }
    }
}

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MelvoLor.RenbeVel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// 微课展示的大小类别
    /// </summary>
    public class MicroLessonItemImageSize : DependencyObject
    {
        /// <summary>
        /// 依赖属性PictureSize
        /// </summary>
        public static readonly DependencyProperty PictureSizeProperty =
            DependencyProperty.RegisterAttached("PictureSize", typeof (MicroVideoViewType),
                typeof (MicroLessonItemImageSize), 
                new FrameworkPropertyMetadata(MicroVideoViewType.Small, FrameworkPropertyMetadataOptions.Inherits, OnPictureSizeChanged));

        /// <summary>
        /// 图片改变的时候会自动触发的方法
        /// </summary>
        internal static void OnPictureSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MicroLessonListBoxItem tmpItem = d as MicroLessonListBoxItem;
            if (tmpItem != null)
            {
                // The size is set on the list and inherited by its items. This needs the
                // DataContext already set; an item whose data arrives later applies its size from
                // its DataContext handler.
                MicroLessonsInfo temp = tmpItem.DataContext as MicroLessonsInfo;
                if (temp != null)
                {
                    // Each case sets the item size and then loads the matching image, or the
                    // placeholder when that image path is empty.
                    switch ((MicroVideoViewType) e.NewValue)
                    {
                        case MicroVideoViewType.Big://大图
                            tmpItem.ImageHeight = MicroLessonConfigs.VideoBigViewHeight;
                            tmpItem.ImageWidth = MicroLessonConfigs.VideoBigViewWidth;
                            // 设置图片
                            if (string.IsNullOrEmpty(temp.VideoBigImage))
                            {
                                tmpItem.MicroLessonImageSource =
                                    new BitmapImage(
                                        new Uri(
                                            "pack://application:,,,/HoorayClient;component/Images/VideoNull.png"));
                            }
                            else
                            {
                                tmpItem.MicroLessonImageSource =
                                    RenbeVelExchange.Instance.GetImage(temp.VideoBigImage,
                                        MicroLessonConfigs.VideoBigViewWidth, MicroLessonConfigs.VideoBigViewHeight,
                                        Stretch.UniformToFill).Source;
                            }
                            break;
                        case MicroVideoViewType.Middle://中图
                            tmpItem.ImageHeight = MicroLessonConfigs.VideoMiddleViewHeight;
                            tmpItem.ImageWidth = MicroLessonConfigs.VideoMiddleViewWidth;
                            // 设置图片
                            if (string.IsNullOrEmpty(temp.VideoMiddleImage))
                            {
                                tmpItem.MicroLessonImageSource =
                                    new BitmapImage(
                                        new Uri(
                                            "pack://application:,,,/HoorayClient;component/Images/VideoNull.png"));
                            }
                            else
                            {
                                tmpItem.MicroLessonImageSource =
                                    RenbeVelExchange.Instance.GetImage(temp.VideoMiddleImage,
                                        MicroLessonConfigs.VideoMiddleViewWidth, MicroLessonConfigs.VideoMiddleViewHeight,
                                        Stretch.UniformToFill).Source;
                            }
                            break;
                        case MicroVideoViewType.Small://小图
                            tmpItem.ImageHeight = MicroLessonConfigs.VideoSmallViewHeight;
                            tmpItem.ImageWidth = MicroLessonConfigs.VideoSmallViewWidth;
                            // 设置图片
                            if (string.IsNullOrEmpty(temp.VideoSmallImage))
                            {
                                tmpItem.MicroLessonImageSource =
                                new BitmapImage(
                                    new Uri(
                                        "pack://application:,,,/HoorayClient;component/Images/VideoNull.png"));
                            }
                            else
                            {
                                tmpItem.MicroLessonImageSource =
                                    RenbeVelExchange.Instance.GetImage(temp.VideoSmallImage,
                                        MicroLessonConfigs.VideoSmallViewWidth, MicroLessonConfigs.VideoSmallViewHeight,
                                        Stretch.UniformToFill).Source;
                            }
                            break;
                        default:
                            // Any enum value outside Big, Middle and Small throws from the
                            // property-changed callback.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }

        /// <summary>
        /// SetPictureSize
        /// </summary>
        public static void SetPictureSize(DependencyObject element, MicroVideoViewType value)
        {
            element.SetValue(PictureSizeProperty, value);
        }
        /// <summary>
        /// GetPictureSize
        /// </summary>
        public static MicroVideoViewType GetPictureSize(DependencyObject element)
        {
            return (MicroVideoViewType) element.GetValue(PictureSizeProperty);
        }
    }
}

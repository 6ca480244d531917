/*
 * Defines the container that MicroLessonListBox creates for each item. Its dependency properties
 * hold an id, name, video URL, play count, thumbnail, image size and check box state for the
 * item's style to bind. When the item's DataContext becomes a MicroLessonsInfo, the handler copies
 * those fields across and then chooses a thumbnail. If the attached
 * MicroLessonItemImageSize.PictureSize is not Small, it replays that size change so the size
 * handler loads the matching image. Otherwise it loads the small image, or a packaged placeholder
 * when there is none.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MelvoLor.RenbeVel;

namespace MelvoLor.Controls
{
    public class MicroLessonListBoxItem :ListBoxItem
    {
        /// <summary>
        /// 图片宽度
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth",typeof (double),typeof (MicroLessonListBoxItem),new PropertyMetadata((double)MicroLessonConfigs.VideoSmallViewWidth));
        /// <summary>
        /// 图片宽度
        /// </summary>
        public double ImageWidth
        {
            // Width and height default to MicroLessonConfigs.VideoSmallViewWidth and
            // VideoSmallViewHeight, the same sizes the small thumbnail is requested at below.
            get
            {
                return (double) GetValue(ImageWidthProperty);
            }
            set
            {
                SetValue(ImageWidthProperty,value);
            }
        }
        /// <summary>
        /// 图片高度
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight",typeof (double),typeof (MicroLessonListBoxItem),new PropertyMetadata((double)MicroLessonConfigs.VideoSmallViewHeight));

        /// <summary>
        /// 图片高度
        /// </summary>
        public double ImageHeight
        {
            get
            {
                return (double)GetValue(ImageHeightProperty);
            }
            set
            {
                SetValue(ImageHeightProperty, value);
            }
        }

        /// <summary>
        /// 微课名称
        /// </summary>
        public static readonly DependencyProperty MicroLessonNameProperty =
            DependencyProperty.Register("MicroLessonName", typeof(string), typeof(MicroLessonListBoxItem), new PropertyMetadata(null));

        /// <summary>
        /// 微课名称
        /// </summary>
        public string MicroLessonName
        {
            get
            {
                return (string)GetValue(MicroLessonNameProperty);
            }
            set
            {
                SetValue(MicroLessonNameProperty, value);
            }
        }

        /// <summary>
        /// 是否显示选择的CheckBox
        /// </summary>
        public static readonly DependencyProperty CheckBoxVisibilityProperty =
            DependencyProperty.Register("CheckBoxVisibility", typeof (Visibility), typeof (MicroLessonListBoxItem), new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// 是否显示选择的CheckBox
        /// </summary>
        public Visibility CheckBoxVisibility
        {
            // The check box is Collapsed by default, and nothing in this class changes it.
            get
            {
                return (Visibility)GetValue(CheckBoxVisibilityProperty);
            }
            set
            {
                SetValue(CheckBoxVisibilityProperty, value);
            }
        }

        /// <summary>
        /// 微课播放次数
        /// </summary>
        public static readonly DependencyProperty PlayTimesProperty =
            DependencyProperty.Register("PlayTimes", typeof (string), typeof (MicroLessonListBoxItem), new PropertyMetadata(null));
        /// <summary>
        /// 微课播放次数
        /// </summary>
        public string PlayTimes
        {
            get
            {
                return (string)GetValue(PlayTimesProperty);
            }
            set
            {
                SetValue(PlayTimesProperty, value);
            }
        }

        /// <summary>
        /// 微课视频截图
        /// </summary>
        public static readonly DependencyProperty MicroLessonImageSourceProperty =
            DependencyProperty.Register("MicroLessonImageSource", typeof (ImageSource), typeof (MicroLessonListBoxItem), new PropertyMetadata(null));
        /// <summary>
        /// 微课视频截图
        /// </summary>
        public ImageSource MicroLessonImageSource
        {
            get
            {
                return (ImageSource)GetValue(MicroLessonImageSourceProperty);
            }
            set
            {
                SetValue(MicroLessonImageSourceProperty, value);
            }
        }

        /// <summary>
        /// 微课视频的URL
        /// </summary>
        public static readonly DependencyProperty VideoUrlProperty =
            DependencyProperty.Register("VideoUrl", typeof (string), typeof (MicroLessonListBoxItem), new PropertyMetadata(null));

        /// <summary>
        /// 微课视频的URL
        /// </summary>
        public string VideoUrl
        {
            get
            {
                return (string)GetValue(VideoUrlProperty);
            }
            set
            {
                SetValue(VideoUrlProperty,value);
            }
        }

        /// <summary>
        /// 是否选中CheckBox
        /// </summary>
        public static readonly DependencyProperty IsCheckBoxSelectedProperty =
            DependencyProperty.Register("IsCheckBoxSelected", typeof (bool), typeof (MicroLessonListBoxItem), new PropertyMetadata(false));

        /// <summary>
        /// 是否选中CheckBox
        /// </summary>
        public bool IsCheckBoxSelected
        {
            // This defaults to false and is separate from ListBoxItem.IsSelected; nothing here
            // links the two.
            get
            {
                return (bool) GetValue(IsCheckBoxSelectedProperty);
            }
            set
            {
                SetValue(IsCheckBoxSelectedProperty,value);
            }
        }

        /// <summary>
        /// 微课Id
        /// </summary>
        public static readonly DependencyProperty MicroLessonIdProperty =
            DependencyProperty.Register("MicroLessonId", typeof(string), typeof(MicroLessonListBoxItem), new PropertyMetadata(null));

        /// <summary>
        /// 微课Id
        /// </summary>
        public string MicroLessonId
        {
            get
            {
                return (string)GetValue(MicroLessonIdProperty);
            }
            set
            {
                SetValue(MicroLessonIdProperty, value);
            }
        }

        /// <summary>
        /// As with ImageTabItem, this makes WPF look up a style keyed on MicroLessonListBoxItem
        /// rather than the ListBoxItem style.
        /// </summary>
        static MicroLessonListBoxItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MicroLessonListBoxItem), new FrameworkPropertyMetadata(typeof(MicroLessonListBoxItem)));
        }

        public MicroLessonListBoxItem()
        {
            // The handler is subscribed in the constructor, so it also runs when the ListBox first
            // assigns the item's DataContext while preparing the container.
            DataContextChanged += MicroLessonListBoxItem_DataContextChanged;
        }

        /// <summary>
        /// 上下文发生变化的时候
        /// </summary>
        private void MicroLessonListBoxItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is not a MicroLessonsInfo, including null, skips the block, so
            // every property keeps its previous value.
            MicroLessonsInfo tmp = e.NewValue as MicroLessonsInfo;
            if (tmp != null)
            {
                MicroLessonId = tmp.Id;
                MicroLessonName = tmp.Name;
                VideoUrl = tmp.VideoUrl;
                PlayTimes = tmp.ViewNumbers;
                // 设置图片
                // A bigger size chosen before the data arrived is applied now, with its own image.
                MicroVideoViewType size = MicroLessonItemImageSize.GetPictureSize(this);
                if (size != MicroVideoViewType.Small)
                {
                    // This builds event args with Small as the old value and the current size as
                    // the new one, then calls the handler directly. PictureSize itself is not set
                    // again, and the image for that size is left to that handler.
                    MicroLessonItemImageSize.OnPictureSizeChanged(this, new DependencyPropertyChangedEventArgs(MicroLessonItemImageSize.PictureSizeProperty, MicroVideoViewType.Small, size));
                }
                else if (string.IsNullOrEmpty(tmp.VideoSmallImage))
                {
                    // An empty or null VideoSmallImage shows VideoNull.png from the application
                    // package, and no image is requested.
                    MicroLessonImageSource =
                        new BitmapImage(
                            new Uri(
                                "pack://application:,,,/HoorayClient;component/Images/VideoNull.png"));
                }
                else
                {
                    // The small image is requested at the configured small view size with
                    // UniformToFill stretch, and only the Source of the returned object is kept.
                    MicroLessonImageSource =
                        RenbeVelExchange.Instance.GetImage(tmp.VideoSmallImage,
                            MicroLessonConfigs.VideoSmallViewWidth, MicroLessonConfigs.VideoSmallViewHeight,
                            Stretch.UniformToFill).Source;
                }
            }
        }
    }
}

/*
 * Displays one VIP lesson message, taking its time and text from the data context. Whenever
 * DataContext changes to a VipLessonMessageInfoWrapper, the handler copies CreatedAt and Content
 * into two string dependency properties. This control's code never assigns the image property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelvoLor.Controls.UserControls
{
    /// <summary>
    /// VipCourseMessagesUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class VipCourseMessagesUserControl : UserControl
    {
        public VipCourseMessagesUserControl()
        {
            InitializeComponent();
            // Every later DataContext change, including the first assignment after construction,
            // copies the message fields again.
            DataContextChanged += VipCourseMessagesUserControl_DataContextChanged;
        }

        private void VipCourseMessagesUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           // Any other context type, or null, leaves the time and content shown before unchanged.
           var wrapper= e.NewValue as View.VipLessonMessageInfoWrapper;
            if (wrapper != null)
            {
                StringMessageTime = wrapper.CreatedAt;
                StringMessageContent = wrapper.Content;
            }
        }


        /// <summary>
        /// Message time text exactly as CreatedAt provides it; null until a wrapper arrives.
        /// </summary>
        public string StringMessageTime
        {
            get { return (string) GetValue(StringMessageTimeProperty); }
            set { SetValue(StringMessageTimeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for StringMessageTime.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty StringMessageTimeProperty =
            DependencyProperty.Register("StringMessageTime", typeof (string), typeof (VipCourseMessagesUserControl),
                new PropertyMetadata(null));


        /// <summary>
        /// Message body text from the wrapper's Content; null until a wrapper arrives.
        /// </summary>
        public string StringMessageContent
        {
            get { return (string) GetValue(StringMessageContentProperty); }
            set { SetValue(StringMessageContentProperty, value); }
        }

        // Using a DependencyProperty as the backing store for StringMessageContent.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty StringMessageContentProperty =
            DependencyProperty.Register("StringMessageContent", typeof (string), typeof (VipCourseMessagesUserControl),
                new PropertyMetadata(null));

        //对方发送的图片的uri
        public ImageSource SendMessageUserImageUri
        {
            // Image of the message sender, according to the comment above; it defaults to null and
            // nothing in this control sets it.
            get { return (ImageSource) GetValue(SendMessageUserImageUriProperty); }
            set { SetValue(SendMessageUserImageUriProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SendMessageUserImageUri.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SendMessageUserImageUriProperty =
            DependencyProperty.Register("SendMessageUserImageUri", typeof (ImageSource),
                typeof (VipCourseMessagesUserControl),
                new PropertyMetadata(null));

        private void VipCourseMessagesUserControl_OnLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}

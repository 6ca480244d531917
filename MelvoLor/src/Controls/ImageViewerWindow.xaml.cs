/*
 * Shows one bitmap in a zoomable, pannable window that is opened through the static ShowImage,
 * which closes the window it opened before. ShowImage waits for a BitmapImage that is still
 * downloading. It then sizes the window to the image plus a margin, capped by the primary screen,
 * and shows it. Mouse handlers move a shared mode field from None to Panning, Zooming or
 * DragZooming on press and back to None on release. The wheel, the commands and the overview thumb
 * drive ZoomAndPanControl directly. Public properties raise PropertyChanged for content size,
 * offset and scale, and the rotate and save commands work on the image held in _imageData.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Win32;
using Point = System.Windows.Point;

namespace MelvoLor.Controls
{
    /// <summary>
    /// ImageViewerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageViewerWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Private, so windows come only from ShowImage. It skips InitializeComponent, which
        /// InnerShowImage calls after _imageData holds the image, so the XAML loads only once an
        /// image is ready to show.
        /// </summary>
        private ImageViewerWindow()
        {

        }

        /// <summary>
        /// Press position in ZoomAndPanControl coordinates, used only for the 10-unit drag
        /// threshold that turns Zooming into DragZooming.
        /// </summary>
        private Point _origZoomAndPanControlMouseDownPoint;
        /// <summary>
        /// Press position in content coordinates. Panning offsets, the click-zoom center and one
        /// corner of the drag rectangle are all measured from it.
        /// </summary>
        private Point _origContentMouseDownPoint;
        /// <summary>
        /// Button that started the current gesture, which MouseUp reads to choose between zooming
        /// in and zooming out.
        /// </summary>
        private System.Windows.Input.MouseButton _mouseButtonDown;
        /// <summary>
        /// None between gestures. Any other mode means the mouse was captured at press time and
        /// MouseUp will release it and reset this to None.
        /// </summary>
        private MouseHandlingMode _mouseHandlingMode = MouseHandlingMode.None;

        /// <summary>
        /// View rectangle and scale saved before a fit, 100% or drag zoom so that
        /// JumpBackToPrevZoom can restore them. _prevZoomRectSet enables that command and is
        /// cleared after one jump.
        /// </summary>
        private Rect _prevZoomRect;
        private double _prevZoomScale;
        private bool _prevZoomRectSet;

        /// <summary>
        /// The one viewer that ShowImage opened last, which the next ShowImage call closes before
        /// building a new window.
        /// </summary>
        private static ImageViewerWindow _instance;
        /// <summary>
        /// Bitmap still downloading for the latest ShowImage call. Its handler is detached if
        /// ShowImage runs again first, so an older download cannot fill the newer window.
        /// </summary>
        private static BitmapImage _pendingBitmap;
        private ImageData _imageData = new ImageData();
        private double _contentScale = 1;
        private double _contentOffsetX, _contentOffsetY;
        /// <summary>
        /// Panning and thumb dragging clamp offsets to ContentWidth - ContentViewportWidth and to
        /// the matching height difference.
        /// </summary>
        private double _contentWidth, _contentHeight, _contentViewportWidth, _contentViewportHeight;

        /// <summary>
        /// 显示图片
        /// </summary>
        /// <param name="imageSource"></param>
        public static void ShowImage(ImageSource imageSource)
        {
            // On a system whose major OS version is below 6, the call shows nothing.
            if (Environment.OSVersion.Version.Major < 6)
            {
                return;
            }
            // Only BitmapImage sources are shown, and null or any other ImageSource type returns
            // silently.
            BitmapImage bitmap = imageSource as BitmapImage;
            if (bitmap == null) return;
            // The earlier window is closed and any handler still waiting on an earlier download is
            // unhooked before the new window is created.
            if (_instance != null) _instance.Close();
            if (_pendingBitmap != null) _pendingBitmap.DownloadCompleted -= Bitmap_DownloadCompleted;
            _pendingBitmap = null;
            _instance = new ImageViewerWindow();
            // While the bitmap is downloading, showing is deferred to DownloadCompleted, since
            // InnerShowImage sizes the window from the pixel dimensions.
            if (bitmap.IsDownloading)
            {
                _pendingBitmap = bitmap;
                bitmap.DownloadCompleted += Bitmap_DownloadCompleted;
            }
            else
            {
                InnerShowImage(bitmap);
            }
        }

        /// <summary>
        /// Shows the finished bitmap in whichever window _instance holds now, then unhooks itself
        /// so that each ShowImage shows its image once.
        /// </summary>
        private static void Bitmap_DownloadCompleted(object sender, EventArgs e)
        {
            BitmapImage bitmap = sender as BitmapImage;
            if (bitmap == null) return;
            InnerShowImage(bitmap);
            bitmap.DownloadCompleted -= Bitmap_DownloadCompleted;
        }

        /// <summary>
        /// Loads the XAML, sizes the window to the image plus 100 on each axis, and caps each axis
        /// at the primary screen size minus 200. Example: a 1000x3000 image on a 1920x1080 screen
        /// gives width 1100 and height 880, so fixedSize is set and the image is fitted after Show.
        /// </summary>
        private static void InnerShowImage(ImageSource imageSource)
        {
            var img = imageSource as BitmapImage;
            if (img != null)
            {
                _instance._imageData = new ImageData(0, 0, img.PixelWidth, img.PixelHeight, imageSource);
                _instance.InitializeComponent();
                FullScreenManager.RepairWpfWindowFullScreenBehavior(_instance);
                bool fixedSize = false;
                if (SystemParameters.PrimaryScreenHeight - 200 < _instance._imageData.Height + 100)
                {
                    _instance.Height = SystemParameters.PrimaryScreenHeight - 200;
                    fixedSize = true;
                }
                else
                {
                    _instance.Height = _instance._imageData.Height + 100;
                }

                if (SystemParameters.PrimaryScreenWidth - 200 < _instance._imageData.Width + 100)
                {
                    _instance.Width = SystemParameters.PrimaryScreenWidth - 200;
                    fixedSize = true;
                }
                else
                {
                    _instance.Width = _instance._imageData.Width + 100;
                }
                _instance.Show();
                // Fitting happens only when a cap was hit, because an uncapped window already
                // holds the whole image plus the margin at scale 1.
                if (fixedSize)
                    _instance.ZoomAndPanControl.ZoomToFit();
            }
        }

        /// <summary>
        /// On load, ExpandContent publishes the image size as ContentWidth and ContentHeight for
        /// the panning clamps.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ExpandContent();
        }

        /// <summary>
        /// Bounds the single ImageData item, starting from a zero-size Rect at the origin, and adds
        /// the absolute value of any negative X or Y to the item. Example: an item at X -50 with
        /// width 800 gives a union from -50 to 750, so ContentWidth is 800 and X becomes 0. A
        /// positive X of 30 instead widens the union to 830, because the origin stays inside it.
        /// </summary>
        private void ExpandContent()
        {
            double minX = 0;
            double minY = 0;

            Rect contentRect = new Rect(0, 0, 0, 0);

            // Calculate the minimum X and Y and the total content area
            ImageData child = this.ImageData;
            if (child.X < minX)
                minX = child.X;

            if (child.Y < minY)
                minY = child.Y;

            contentRect.Union(new Rect(child.X, child.Y, child.Width, child.Height));

            // Adjust all of the children by the minimum X and Y values so the new minimum
            // top left of the bounding box of all of the items is 0,0.
            minX = Math.Abs(minX);
            minY = Math.Abs(minY);

            child.X += minX;
            child.Y += minY;

            // Apply the content size to the ZoomAndPanControl's content
            ContentWidth = contentRect.Width;
            ContentHeight = contentRect.Height;
        }

        /// <summary>
        /// Gives ContentToShow keyboard focus and records the button and both press points for
        /// MouseMove and MouseUp. Shift with the left or right button starts Zooming. A plain left
        /// press on the Image starts Panning only when the extent exceeds the viewport on some
        /// axis, so an image that already fits cannot be dragged.
        /// </summary>
        private void zoomAndPanControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ContentToShow.Focus();
            Keyboard.Focus(ContentToShow);

            _mouseButtonDown = e.ChangedButton;
            _origZoomAndPanControlMouseDownPoint = e.GetPosition(this.ZoomAndPanControl);
            _origContentMouseDownPoint = e.GetPosition(ContentToShow);

            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0 &&
                    (e.ChangedButton == System.Windows.Input.MouseButton.Left ||
                     e.ChangedButton == System.Windows.Input.MouseButton.Right))
            {
                // Shift + left- or right-down initiates zooming mode.
                _mouseHandlingMode = MouseHandlingMode.Zooming;
            }
            else if (_mouseButtonDown == System.Windows.Input.MouseButton.Left)
            {
                // The exact type must match, so presses on a subclass of Image or on other
                // elements inside the content never start panning.
                if (e.Source.GetType() == typeof(System.Windows.Controls.Image))
                {
                    // Just a plain old left-down initiates panning mode.
                    if (this.ZoomAndPanControl.ExtentHeight > this.ZoomAndPanControl.ViewportHeight ||
                        this.ZoomAndPanControl.ExtentWidth > this.ZoomAndPanControl.ViewportWidth)
                    {
                        _mouseHandlingMode = MouseHandlingMode.Panning;
                    }
                }
            }

            // With no mode started, the event stays unhandled and nothing is captured.
            if (_mouseHandlingMode != MouseHandlingMode.None)
            {
                // Capture the mouse so that we eventually receive the mouse up event.
                this.ZoomAndPanControl.CaptureMouse();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Ends the gesture. A Zooming press that never passed the drag threshold becomes one zoom
        /// step about the press point, DragZooming applies the drawn rectangle, and Panning simply
        /// stops. In all three cases the capture is released and the mode goes back to None.
        /// </summary>
        private void zoomAndPanControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_mouseHandlingMode != MouseHandlingMode.None)
            {
                if (_mouseHandlingMode == MouseHandlingMode.Zooming)
                {
                    if (_mouseButtonDown == System.Windows.Input.MouseButton.Left)
                    {
                        // Shift + left-click zooms in on the content.
                        ZoomIn(_origContentMouseDownPoint);
                    }
                    else if (_mouseButtonDown == System.Windows.Input.MouseButton.Right)
                    {
                        // Shift + right-click zooms out from the content.
                        ZoomOut(_origContentMouseDownPoint);
                    }
                }
                else if (_mouseHandlingMode == MouseHandlingMode.DragZooming)
                {
                    // When drag-zooming has finished we zoom in on the rectangle that was highlighted by the user.
                    ApplyDragZoomRect();
                }

                this.ZoomAndPanControl.ReleaseMouseCapture();
                _mouseHandlingMode = MouseHandlingMode.None;
                e.Handled = true;
            }
        }

        private void zoomAndPanControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseHandlingMode == MouseHandlingMode.Panning)
            {
                //
                // The user is left-dragging the mouse.
                // Pan the viewport by the appropriate amount.
                //
                Point curContentMousePoint = e.GetPosition(ContentToShow);
                // Both points come from ContentToShow, so the offset is in content units. Example:
                // ContentOffsetX 100 and a 20-unit drag to the right give a new offset of 80.
                Vector dragOffset = curContentMousePoint - _origContentMouseDownPoint;

                double newContentOffsetX = this.ZoomAndPanControl.ContentOffsetX - dragOffset.X;
                double newContentOffsetY = this.ZoomAndPanControl.ContentOffsetY - dragOffset.Y;

                // Prevent the panning from exceeding the top, left corner of the content
                newContentOffsetX = Math.Max(0, newContentOffsetX);
                newContentOffsetY = Math.Max(0, newContentOffsetY);

                // Prevent the panning from exceeding the bottom, right corner of the content
                newContentOffsetX = Math.Min(newContentOffsetX, ContentWidth - ContentViewportWidth);
                newContentOffsetY = Math.Min(newContentOffsetY, ContentHeight - ContentViewportHeight);

                // Update the view offset
                this.ZoomAndPanControl.ContentOffsetX = newContentOffsetX;
                this.ZoomAndPanControl.ContentOffsetY = newContentOffsetY;

                e.Handled = true;
            }
            else if (_mouseHandlingMode == MouseHandlingMode.Zooming)
            {
                Point curZoomAndPanControlMousePoint = e.GetPosition(this.ZoomAndPanControl);
                Vector dragOffset = curZoomAndPanControlMousePoint - _origZoomAndPanControlMouseDownPoint;
                // Each axis is checked separately in control units: a horizontal move of 11
                // switches to DragZooming, while a move of 8 on both axes does not. Shift with the
                // right button never becomes a drag zoom.
                double dragThreshold = 10;
                if (_mouseButtonDown == System.Windows.Input.MouseButton.Left &&
                    (Math.Abs(dragOffset.X) > dragThreshold ||
                     Math.Abs(dragOffset.Y) > dragThreshold))
                {
                    //
                    // When Shift + left-down zooming mode and the user drags beyond the drag threshold,
                    // initiate drag zooming mode where the user can drag out a rectangle to select the area
                    // to zoom in on.
                    //
                    _mouseHandlingMode = MouseHandlingMode.DragZooming;
                    Point curContentMousePoint = e.GetPosition(ContentToShow);
                    InitDragZoomRect(_origContentMouseDownPoint, curContentMousePoint);
                }

                e.Handled = true;
            }
            else if (_mouseHandlingMode == MouseHandlingMode.DragZooming)
            {
                //
                // When in drag zooming mode continously update the position of the rectangle
                // that the user is dragging out.
                //
                Point curContentMousePoint = e.GetPosition(ContentToShow);
                // The rectangle is redrawn from the fixed press corner to the current pointer on
                // every move.
                SetDragZoomRect(_origContentMouseDownPoint, curContentMousePoint);

                e.Handled = true;
            }
        }

        private void zoomAndPanControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marked handled before the delta is checked, so even a zero delta stops here. Any
            // positive delta zooms in one 0.1 step about the pointer, and any negative delta zooms
            // out one step.
            e.Handled = true;

            if (e.Delta > 0)
            {
                Point curContentMousePoint = e.GetPosition(ContentToShow);
                ZoomIn(curContentMousePoint);
            }
            else if (e.Delta < 0)
            {
                Point curContentMousePoint = e.GetPosition(ContentToShow);
                ZoomOut(curContentMousePoint);
            }
        }

        private void ZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Command zooms center on the control's ContentZoomFocus point instead of on the
            // pointer.
            ZoomIn(new Point(this.ZoomAndPanControl.ContentZoomFocusX, this.ZoomAndPanControl.ContentZoomFocusY));
        }

        private void ZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ZoomOut(new Point(this.ZoomAndPanControl.ContentZoomFocusX, this.ZoomAndPanControl.ContentZoomFocusY));
        }

        private void JumpBackToPrevZoom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            JumpBackToPrevZoom();
        }

        private void JumpBackToPrevZoom_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only between a SavePrevZoomRect call and the one jump that consumes it.
            e.CanExecute = _prevZoomRectSet;
        }

        private void Fill_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The current view is recorded first, so the fit can be undone with
            // JumpBackToPrevZoom.
            SavePrevZoomRect();
            this.ZoomAndPanControl.AnimatedScaleToFit();
        }

        private void FullScreen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggles between maximized and normal, then swaps the tooltip and the four button
            // state images to match the new state. Maximized shows the quit-full-screen images and
            // "exit full screen", and normal shows the full-screen images and "full screen".
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                FullScreenButton.ToolTip = "全屏显示";
                FullScreenButton.ImgNormal = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/ImageViewer/full_screen_nor.png"));
                FullScreenButton.ImgHover = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/ImageViewer/full_screen_press.png"));
                FullScreenButton.ImgDown = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/ImageViewer/full_screen_press.png"));
                FullScreenButton.ImgDisable = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/ImageViewer/full_screen_dis.png"));
            }
            else
            {
                WindowState = WindowState.Maximized;
                FullScreenButton.ToolTip = "退出全屏";
                FullScreenButton.ImgNormal = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/ImageViewer/quit_screen_nor.png"));
                FullScreenButton.ImgHover = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/ImageViewer/quit_screen_press.png"));
                FullScreenButton.ImgDown = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/ImageViewer/quit_screen_press.png"));
                FullScreenButton.ImgDisable = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/ImageViewer/quit_screen_dis.png"));
            }
        }

        private void Image_Save(object sender, ExecutedRoutedEventArgs e)
        {
            // Encodes the current ImageSource, which already includes any rotation, as a
            // single-frame PNG. Cancelling the dialog writes nothing, and FileMode.Create
            // overwrites an existing file of the same name.
            BitmapEncoder encoder = new PngBitmapEncoder();
            var source = _instance._imageData.ImageSource as BitmapSource;
            if (source != null)
            {
                var dialog = new SaveFileDialog();
                // The dialog suggests the name "picture" with the .png extension.
                dialog.FileName = "picture";
                dialog.DefaultExt = ".png";
                dialog.Filter = "图片 (.png)|*.png";
                var result = dialog.ShowDialog();
                if (result == true)
                {
                    string strSavePath = dialog.FileName;
                    FileStream fileStream = new FileStream(strSavePath, FileMode.Create, FileAccess.ReadWrite);
                    encoder.Frames.Add(BitmapFrame.Create(source));
                    encoder.Save(fileStream);
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Frees the GDI bitmap handle that ChangeBitmapToImageSource gets from GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// Copies the pixels into a GDI+ bitmap, rotates it 90 degrees clockwise, converts it back
        /// and swaps the stored width and height. Example: a 400x300 source becomes a 300x400
        /// ImageData.
        /// </summary>
        private void Image_Rotate90(object sender, ExecutedRoutedEventArgs e)
        {
            var source = _instance._imageData.ImageSource as BitmapSource;
            if (source != null)
            {
                using (Bitmap bmp = new Bitmap(source.PixelWidth, source.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb))
                {
                    // Pbgra32 and Format32bppPArgb share one premultiplied byte layout, so
                    // CopyPixels writes straight into the locked buffer of Height times Stride
                    // bytes.
                    System.Drawing.Imaging.BitmapData data = bmp.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bmp.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    // Source转换为Bitmap  
                    new FormatConvertedBitmap(source, PixelFormats.Pbgra32, null, 0).CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
                    bmp.UnlockBits(data);
                    bmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    _instance._imageData.ImageSource = ChangeBitmapToImageSource(bmp);
                    _instance._imageData.Height = source.PixelWidth;
                    _instance._imageData.Width = source.PixelHeight;
                    // Republishes ContentWidth and ContentHeight from the swapped dimensions so
                    // that the panning clamps match the rotated image.
                    ExpandContent();
                }
                // UpdateLayout lets the control measure the new content before ZoomToFit uses its
                // size.
                this.ZoomAndPanControl.UpdateLayout();
                this.ZoomAndPanControl.ZoomToFit();
            }
        }

        /// <summary>
        /// Goes from a GDI+ Bitmap to a WPF BitmapSource through an HBITMAP, then deletes the
        /// handle. A failed delete throws a Win32Exception, which carries the last Win32 error
        /// recorded through SetLastError.
        /// </summary>
        public static ImageSource ChangeBitmapToImageSource(Bitmap bitmap)
        {
            IntPtr hBitmap = bitmap.GetHbitmap();
            var tmpSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()); 
            if (!DeleteObject(hBitmap)) 
            { 
                throw new System.ComponentModel.Win32Exception(); 
            }
            return tmpSource; 
        }

        private void OneHundredPercent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Records the current view, then animates to scale 1.0, which is 100%.
            SavePrevZoomRect();
            this.ZoomAndPanControl.AnimatedZoomTo(1.0);
        }

        private void JumpBackToPrevZoom()
        {
            // Restores the saved scale and view rectangle, then clears the flag so the command
            // stays disabled until the next save.
            this.ZoomAndPanControl.AnimatedZoomTo(_prevZoomScale, _prevZoomRect);
            ClearPrevZoomRect();
        }

        //
        // Zoom out by a single zoom step, centered at given position.
        //
        private void ZoomOut(Point contentZoomCenter)
        {
            // The scale changes by a fixed 0.1 and not by a factor, so 1.0 becomes 0.9 and 0.2
            // becomes 0.1.
            this.ZoomAndPanControl.ZoomAboutPoint(this.ZoomAndPanControl.ContentScale - 0.1, contentZoomCenter);
            // The overview is hidden only once the extent is smaller than the viewport on both
            // axes.
            if (this.ZoomAndPanControl.ExtentHeight < this.ZoomAndPanControl.ViewportHeight &&
                        this.ZoomAndPanControl.ExtentWidth < this.ZoomAndPanControl.ViewportWidth)
            {
                Overview.Visibility = Visibility.Hidden;
            }
        }

        //
        // Zoom in by a single zoom step, centered at the given position.
        //
        private void ZoomIn(Point contentZoomCenter)
        {
            this.ZoomAndPanControl.ZoomAboutPoint(this.ZoomAndPanControl.ContentScale + 0.1, contentZoomCenter);
            // The overview comes back as soon as either axis overflows the viewport.
            if (this.ZoomAndPanControl.ExtentHeight > this.ZoomAndPanControl.ViewportHeight ||
                            this.ZoomAndPanControl.ExtentWidth > this.ZoomAndPanControl.ViewportWidth)
            {
                Overview.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Positions the rectangle before the canvas becomes visible. Opacity is set back to 0.5
        /// because FadeOutDragZoomRect animated it toward 0.
        /// </summary>
        private void InitDragZoomRect(Point pt1, Point pt2)
        {
            SetDragZoomRect(pt1, pt2);

            DragZoomCanvas.Visibility = Visibility.Visible;
            DragZoomBorder.Opacity = 0.5;
        }

        /// <summary>
        /// Turns two corners given in any order into a top-left corner with a non-negative size.
        /// Example: (50,80) and (20,100) give x 20, y 80, width 30 and height 20.
        /// </summary>
        private void SetDragZoomRect(Point pt1, Point pt2)
        {
            double x, y, width, height;

            //
            // Compute rect
            //
            if (pt2.X < pt1.X)
            {
                x = pt2.X;
                width = pt1.X - pt2.X;
            }
            else
            {
                x = pt1.X;
                width = pt2.X - pt1.X;
            }

            if (pt2.Y < pt1.Y)
            {
                y = pt2.Y;
                height = pt1.Y - pt2.Y;
            }
            else
            {
                y = pt1.Y;
                height = pt2.Y - pt1.Y;
            }

            //
            // Update border rectangle.
            // 
            Canvas.SetLeft(DragZoomBorder, x);
            Canvas.SetTop(DragZoomBorder, y);
            DragZoomBorder.Width = width;
            DragZoomBorder.Height = height;
        }

        /// <summary>
        /// Reads the rectangle back from DragZoomBorder's canvas position and size, which are in
        /// content coordinates because both corners came from ContentToShow.
        /// </summary>
        private void ApplyDragZoomRect()
        {
            //
            // Record the previous zoom level, so that we can jump back to it.
            //
            SavePrevZoomRect();

            //
            // Retrieve the rectangle that the user dragged out and zoom in on it.
            //
            double contentX = Canvas.GetLeft(DragZoomBorder);
            double contentY = Canvas.GetTop(DragZoomBorder);
            double contentWidth = DragZoomBorder.Width;
            double contentHeight = DragZoomBorder.Height;
            this.ZoomAndPanControl.AnimatedZoomTo(new Rect(contentX, contentY, contentWidth, contentHeight));

            FadeOutDragZoomRect();
        }

        private void FadeOutDragZoomRect()
        {
            // The canvas is collapsed only in the completion callback, once the opacity animation
            // toward 0 has finished.
            AnimationHelper.StartAnimation(DragZoomBorder, OpacityProperty, 0.0, 0.1, delegate
            {
                DragZoomCanvas.Visibility = Visibility.Collapsed;
            });
        }

        private void SavePrevZoomRect()
        {
            // Stores the visible region in content coordinates, as the offset plus the viewport
            // size, together with the scale.
            _prevZoomRect = new Rect(
                this.ZoomAndPanControl.ContentOffsetX,
                this.ZoomAndPanControl.ContentOffsetY,
                this.ZoomAndPanControl.ContentViewportWidth,
                this.ZoomAndPanControl.ContentViewportHeight);
            _prevZoomScale = this.ZoomAndPanControl.ContentScale;
            _prevZoomRectSet = true;
        }

        private void ClearPrevZoomRect()
        {
            _prevZoomRectSet = false;
        }

        private void zoomAndPanControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click without Shift snaps, so a Shift double-click is left to the
            // Shift zoom handling in MouseDown and MouseUp.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0)
            {
                Point doubleClickPoint = e.GetPosition(ContentToShow);
                this.ZoomAndPanControl.AnimatedSnapTo(doubleClickPoint);
            }
        }

        private void overview_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Overview.ScaleToFit();
        }

        private void overviewZoomRectThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Moves the overview thumb by the drag delta, clamped as panning is. The floor is 0
            // and the ceiling is the content size minus the viewport size, and the ceiling wins
            // when that difference is negative.
            double x = Math.Min(
                Math.Max(0, Canvas.GetLeft(OverviewZoomRectThumb) + e.HorizontalChange),
                ContentWidth - ContentViewportWidth);

            Canvas.SetLeft(OverviewZoomRectThumb, x);

            double y = Math.Min(
                Math.Max(0, Canvas.GetTop(OverviewZoomRectThumb) + e.VerticalChange),
                ContentHeight - ContentViewportHeight);

            Canvas.SetTop(OverviewZoomRectThumb, y);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove needs the left button held, so the window moves with the mouse only while
            // it is still pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        public ImageData ImageData
        {
            get { return _imageData; }
            set
            {
                // Listeners are notified only through this setter, and InnerShowImage assigns
                // _imageData directly.
                _imageData = value;
                OnPropertyChanged("ImageData");
            }
        }

        public double ContentScale
        {
            get { return _contentScale; }
            set
            {
                _contentScale = value;
                OnPropertyChanged("ContentScale");
            }
        }

        public double ContentOffsetX
        {
            get { return _contentOffsetX; }
            set
            {
                _contentOffsetX = value;
                OnPropertyChanged("ContentOffsetX");
            }
        }

        public double ContentOffsetY
        {
            get { return _contentOffsetY; }
            set
            {
                _contentOffsetY = value;
                OnPropertyChanged("ContentOffsetY");
            }
        }

        public double ContentWidth
        {
            get { return _contentWidth; }
            set
            {
                _contentWidth = value;
                OnPropertyChanged("ContentWidth");
            }
        }

        public double ContentHeight
        {
            get { return _contentHeight; }
            set
            {
                _contentHeight = value;
                OnPropertyChanged("ContentHeight");
            }
        }

        public double ContentViewportWidth
        {
            get { return _contentViewportWidth; }
            set
            {
                _contentViewportWidth = value;
                OnPropertyChanged("ContentViewportWidth");
            }
        }

        public double ContentViewportHeight
        {
            get { return _contentViewportHeight; }
            set
            {
                _contentViewportHeight = value;
                OnPropertyChanged("ContentViewportHeight");
            }
        }

        private void OnPropertyChanged(string name)
        {
            // Raises PropertyChanged with the given name, which must match the property name
            // exactly for listeners to pick up the change.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes only this window, and a later ShowImage builds a fresh one.
            Close();
        }
    }
}

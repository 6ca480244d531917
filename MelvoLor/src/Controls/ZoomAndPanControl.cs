/*
 * Measures its content at unlimited size, keeps that size as the unscaled extent and arranges the
 * content at that size. The content is drawn through one render transform built from the offsets
 * and the scale. A change of ContentScale, which is clamped to 0.01–10, or of either offset
 * updates that transform and recomputes the viewport and focus properties; arranging does the same
 * for a new size. The zoom methods set or animate only ContentScale, ContentOffsetX and
 * ContentOffsetY. The animated ones go through AnimationHelper, so each property ends holding a
 * plain value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelvoLor.Controls
{
    /// <summary>
    /// Shows its content at its own size, scaled by ContentScale and shifted so that the content
    /// point (ContentOffsetX, ContentOffsetY) is at the top left of the viewport. ContentViewport*
    /// is the visible part in content units; ContentZoomFocus* is its centre, about which the
    /// unanimated zoom steps of the viewer zoom.
    /// </summary>
    public class ZoomAndPanControl : ContentControl
    {
        /// <summary>
        /// The coercion and FitScale both clamp to these bounds, so a requested 0.001 becomes 0.01
        /// and 25 becomes 10.
        /// </summary>
        private const double MinContentScale = 0.01;
        private const double MaxContentScale = 10.0;
        /// <summary>
        /// In seconds; all three property animations use it, so they start and end together.
        /// </summary>
        private const double AnimationDuration = 0.4;

        public static readonly DependencyProperty ContentScaleProperty = DependencyProperty.Register(
            "ContentScale", typeof(double), typeof(ZoomAndPanControl),
            new FrameworkPropertyMetadata(1.0, OnContentScaleChanged, CoerceContentScale));

        public static readonly DependencyProperty ContentOffsetXProperty = DependencyProperty.Register(
            "ContentOffsetX", typeof(double), typeof(ZoomAndPanControl),
            new FrameworkPropertyMetadata(0.0, OnContentOffsetChanged));

        public static readonly DependencyProperty ContentOffsetYProperty = DependencyProperty.Register(
            "ContentOffsetY", typeof(double), typeof(ZoomAndPanControl),
            new FrameworkPropertyMetadata(0.0, OnContentOffsetChanged));

        /// <summary>
        /// UpdateContentViewport overwrites this and the three properties below on every change of
        /// scale or offset and on every arrange, so a value set from outside does not last.
        /// </summary>
        public static readonly DependencyProperty ContentViewportWidthProperty = DependencyProperty.Register(
            "ContentViewportWidth", typeof(double), typeof(ZoomAndPanControl), new FrameworkPropertyMetadata(0.0));

        public static readonly DependencyProperty ContentViewportHeightProperty = DependencyProperty.Register(
            "ContentViewportHeight", typeof(double), typeof(ZoomAndPanControl), new FrameworkPropertyMetadata(0.0));

        public static readonly DependencyProperty ContentZoomFocusXProperty = DependencyProperty.Register(
            "ContentZoomFocusX", typeof(double), typeof(ZoomAndPanControl), new FrameworkPropertyMetadata(0.0));

        public static readonly DependencyProperty ContentZoomFocusYProperty = DependencyProperty.Register(
            "ContentZoomFocusY", typeof(double), typeof(ZoomAndPanControl), new FrameworkPropertyMetadata(0.0));

        private readonly ScaleTransform _scaleTransform = new ScaleTransform(1.0, 1.0);
        private readonly TranslateTransform _translateTransform = new TranslateTransform();
        private readonly TransformGroup _contentTransform = new TransformGroup();
        /// <summary>
        /// _unscaledExtent is set in MeasureOverride and _viewport in ArrangeOverride; both are
        /// zero-sized until the first layout pass.
        /// </summary>
        private Size _unscaledExtent;
        private Size _viewport;

        public ZoomAndPanControl()
        {
            // Keeps enlarged or shifted content from drawing outside the control.
            ClipToBounds = true;
            // (point - offset) * scale
            _contentTransform.Children.Add(_translateTransform);
            // The translate comes before the scale so that the offsets are in content units; in
            // the other order they would move the content by screen pixels.
            _contentTransform.Children.Add(_scaleTransform);
        }

        public double ContentScale
        {
            get { return (double)GetValue(ContentScaleProperty); }
            set { SetValue(ContentScaleProperty, value); }
        }

        public double ContentOffsetX
        {
            get { return (double)GetValue(ContentOffsetXProperty); }
            set { SetValue(ContentOffsetXProperty, value); }
        }

        public double ContentOffsetY
        {
            get { return (double)GetValue(ContentOffsetYProperty); }
            set { SetValue(ContentOffsetYProperty, value); }
        }

        public double ContentViewportWidth
        {
            get { return (double)GetValue(ContentViewportWidthProperty); }
            set { SetValue(ContentViewportWidthProperty, value); }
        }

        public double ContentViewportHeight
        {
            get { return (double)GetValue(ContentViewportHeightProperty); }
            set { SetValue(ContentViewportHeightProperty, value); }
        }

        public double ContentZoomFocusX
        {
            get { return (double)GetValue(ContentZoomFocusXProperty); }
            set { SetValue(ContentZoomFocusXProperty, value); }
        }

        public double ContentZoomFocusY
        {
            get { return (double)GetValue(ContentZoomFocusYProperty); }
            set { SetValue(ContentZoomFocusYProperty, value); }
        }

        /// <summary>The size of the scaled content.</summary>
        public double ExtentWidth
        {
            get { return _unscaledExtent.Width * ContentScale; }
        }

        public double ExtentHeight
        {
            get { return _unscaledExtent.Height * ContentScale; }
        }

        /// <summary>The size of the control.</summary>
        public double ViewportWidth
        {
            get { return _viewport.Width; }
        }

        public double ViewportHeight
        {
            get { return _viewport.Height; }
        }

        private UIElement ContentElement
        {
            // The first visual child is treated as the content; it is null while the control has
            // no visual child.
            get { return VisualChildrenCount > 0 ? GetVisualChild(0) as UIElement : null; }
        }

        private static object CoerceContentScale(DependencyObject d, object value)
        {
            return Math.Min(Math.Max((double)value, MinContentScale), MaxContentScale);
        }

        private static void OnContentScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomAndPanControl c = (ZoomAndPanControl)d;
            // Reads the property after coercion, so the transform always gets the clamped scale.
            c._scaleTransform.ScaleX = c.ContentScale;
            c._scaleTransform.ScaleY = c.ContentScale;
            c.UpdateContentViewport();
        }

        private static void OnContentOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomAndPanControl c = (ZoomAndPanControl)d;
            // Negated because content point (offsetX, offsetY) must land at screen 0.
            c._translateTransform.X = -c.ContentOffsetX;
            c._translateTransform.Y = -c.ContentOffsetY;
            c.UpdateContentViewport();
        }

        private void UpdateContentViewport()
        {
            // With an 800×600 viewport at scale 2, the visible part is 400×300 content units; an
            // offset of (100, 50) puts the focus at (300, 200).
            ContentViewportWidth = _viewport.Width / ContentScale;
            ContentViewportHeight = _viewport.Height / ContentScale;
            ContentZoomFocusX = ContentOffsetX + ContentViewportWidth / 2;
            ContentZoomFocusY = ContentOffsetY + ContentViewportHeight / 2;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size desired = new Size();
            UIElement child = ContentElement;
            if (child != null)
            {
                // The infinite size lets the content report its natural size instead of being
                // squeezed into the control.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                desired = child.DesiredSize;
            }
            _unscaledExtent = desired;
            // In an infinite direction the control asks for the content's unscaled size; otherwise
            // it takes all the space it is offered.
            return new Size(double.IsInfinity(constraint.Width) ? desired.Width : constraint.Width,
                double.IsInfinity(constraint.Height) ? desired.Height : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            UIElement child = ContentElement;
            if (child != null)
            {
                // Arranged at its own size at the origin; all placement is done by the render
                // transform, which does not change layout.
                child.Arrange(new Rect(child.DesiredSize));
                child.RenderTransform = _contentTransform;
            }
            _viewport = arrangeBounds;
            // Refreshes the viewport properties on a resize even when the scale and offsets stay
            // the same.
            UpdateContentViewport();
            return arrangeBounds;
        }

        /// <summary>
        /// Zooms to the scale keeping the content point where it is on screen.
        /// </summary>
        public void ZoomAboutPoint(double newContentScale, Point contentZoomFocus)
        {
            // The focus point's screen position before the change. With focus (100, 100), offset 0
            // and scale 1 this is 100. At scale 2 the new offset is 100 − 100/2 = 50, and (100 −
            // 50) × 2 = 100 again.
            double screenX = (contentZoomFocus.X - ContentOffsetX) * ContentScale;
            double screenY = (contentZoomFocus.Y - ContentOffsetY) * ContentScale;
            // ContentScale is read back below, so the offsets are computed for the clamped scale.
            ContentScale = newContentScale;
            ContentOffsetX = contentZoomFocus.X - screenX / ContentScale;
            ContentOffsetY = contentZoomFocus.Y - screenY / ContentScale;
        }

        /// <summary>
        /// Shows the whole content, centred, as large as the viewport allows.
        /// </summary>
        public void ZoomToFit()
        {
            // With an 800×600 viewport and 1600×900 content, the ratios are 0.5 and 0.667, giving
            // 0.5. Then X gets offset 0 and Y gets 450 − 600 = −150, which centres the shorter
            // side.
            double scale = FitScale(ContentRect);
            ContentScale = scale;
            ContentOffsetX = CentredOffset(ContentRect.X, ContentRect.Width, _viewport.Width, ContentScale);
            ContentOffsetY = CentredOffset(ContentRect.Y, ContentRect.Height, _viewport.Height, ContentScale);
        }

        public void ScaleToFit()
        {
            ZoomToFit();
        }

        public void AnimatedScaleToFit()
        {
            AnimatedZoomTo(ContentRect);
        }

        /// <summary>
        /// Zooms to the scale about the centre of the viewport.
        /// </summary>
        public void AnimatedZoomTo(double newContentScale)
        {
            // Clamped first, so the offsets are computed for the scale the property will really
            // reach.
            double scale = (double)CoerceContentScale(this, newContentScale);
            // The new offsets keep the current focus at the centre: the focus minus half the
            // viewport, measured in content units at the new scale.
            AnimateTo(scale,
                ContentZoomFocusX - _viewport.Width / scale / 2,
                ContentZoomFocusY - _viewport.Height / scale / 2);
        }

        /// <summary>
        /// Goes back to a scale and the rectangle that was visible at it.
        /// </summary>
        public void AnimatedZoomTo(double newContentScale, Rect contentRect)
        {
            // Only the rectangle's X and Y are used, taken directly as the new offsets without
            // centring.
            AnimateTo(newContentScale, contentRect.X, contentRect.Y);
        }

        /// <summary>
        /// Zooms so that the content rectangle fills the viewport, centred.
        /// </summary>
        public void AnimatedZoomTo(Rect contentRect)
        {
            double scale = FitScale(contentRect);
            AnimateTo(scale,
                CentredOffset(contentRect.X, contentRect.Width, _viewport.Width, scale),
                CentredOffset(contentRect.Y, contentRect.Height, _viewport.Height, scale));
        }

        /// <summary>
        /// Pans so that the content point comes to the centre of the viewport.
        /// </summary>
        public void AnimatedSnapTo(Point contentPoint)
        {
            // At scale 2 in an 800×600 viewport, point (500, 400) gives offsets (300, 250).
            AnimateTo(ContentScale, contentPoint.X - ContentViewportWidth / 2, contentPoint.Y - ContentViewportHeight / 2);
        }

        private Rect ContentRect
        {
            get { return new Rect(0, 0, _unscaledExtent.Width, _unscaledExtent.Height); }
        }

        private double FitScale(Rect contentRect)
        {
            // An empty content or rectangle keeps the current scale instead of dividing by zero;
            // this also holds before the first measure.
            if (contentRect.Width <= 0 || contentRect.Height <= 0)
            {
                return ContentScale;
            }
            return (double)CoerceContentScale(this, Math.Min(_viewport.Width / contentRect.Width, _viewport.Height / contentRect.Height));
        }

        private static double CentredOffset(double start, double length, double viewportLength, double scale)
        {
            // The middle of the span minus half the viewport length in content units; a negative
            // result centres content that is shorter than the viewport.
            return start + length / 2 - viewportLength / scale / 2;
        }

        private void AnimateTo(double scale, double offsetX, double offsetY)
        {
            // The three animations start side by side with no completion handler; each one ends by
            // setting its property directly.
            AnimationHelper.StartAnimation(this, ContentScaleProperty, scale, AnimationDuration, null);
            AnimationHelper.StartAnimation(this, ContentOffsetXProperty, offsetX, AnimationDuration, null);
            AnimationHelper.StartAnimation(this, ContentOffsetYProperty, offsetY, AnimationDuration, null);
        }
    }
}

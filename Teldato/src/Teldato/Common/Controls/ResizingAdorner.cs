/*
 * Draws resize handles and two buttons over an ImageGrid on an InkCanvas. A drag on a corner thumb
 * changes the grid's width and height. A drag on a left or top thumb also shifts the grid, so the
 * opposite edge stays fixed. ArrangeOverride places the thumbs and buttons using the grid's
 * rendered size. The buttons use the WhiteBoard owner's styles when there is an owner.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Teldato.Common.Controls
{
    /// <summary>
    /// The frame of a picture being placed on a page: four corner thumbs resize it, the close
    /// button drops it and the OK button places it (WhiteBoardPage compares the clicked button
    /// with GetCloseButton and GetOkButton).
    /// </summary>
    public class ResizingAdorner : Adorner
    {
        private const double ThumbSize = 10;
        private const double ButtonSize = 24;
        /// <summary>
        /// Lower bound for the picture's width and height in Resize; a drag that would go below it
        /// is cut to it.
        /// </summary>
        private const double MinSize = 20;

        /// <summary>
        /// Thumbs and buttons in build order; the visual-child overrides read only this, so
        /// anything to be drawn must be added here.
        /// </summary>
        private readonly VisualCollection _visualChildren;
        private readonly Thumb _topLeft, _topRight, _bottomLeft, _bottomRight;
        private readonly Button _closeButton, _okButton;
        private readonly ImageGrid _imageGrid;

        public ResizingAdorner(WhiteBoard owner, ImageGrid adornedElement, string picturePath, string tag)
            : base(adornedElement)
        {
            _imageGrid = adornedElement;
            PicturePath = picturePath;
            Tag = tag;
            _visualChildren = new VisualCollection(this);
            // A left or top thumb negates the drag, since moving it right or down shrinks the
            // picture: dragging the top-left thumb 5 right and 5 down gives growX -5 and growY -5.
            _topLeft = BuildThumb(Cursors.SizeNWSE, (dx, dy) => Resize(-dx, -dy, true, true));
            _topRight = BuildThumb(Cursors.SizeNESW, (dx, dy) => Resize(dx, -dy, false, true));
            _bottomLeft = BuildThumb(Cursors.SizeNESW, (dx, dy) => Resize(-dx, dy, true, false));
            _bottomRight = BuildThumb(Cursors.SizeNWSE, (dx, dy) => Resize(dx, dy, false, false));
            // Without an owner there is no style, so BuildButton shows the plain text instead.
            _closeButton = BuildButton("×", owner == null ? null : owner.ResizingAdornerCloseButtonStyle);
            _okButton = BuildButton("√", owner == null ? null : owner.ResizingAdornerOkButtonStyle);
        }

        public string PicturePath { get; private set; }

        public Button GetCloseButton()
        {
            return _closeButton;
        }

        public Button GetOkButton()
        {
            return _okButton;
        }

        private Thumb BuildThumb(Cursor cursor, Action<double, double> onDrag)
        {
            var thumb = new Thumb
            {
                Cursor = cursor,
                Width = ThumbSize,
                Height = ThumbSize,
                Background = Brushes.White,
                BorderBrush = Brushes.SteelBlue,
                BorderThickness = new Thickness(1)
            };
            thumb.DragDelta += (sender, e) => onDrag(e.HorizontalChange, e.VerticalChange);
            _visualChildren.Add(thumb);
            return thumb;
        }

        private Button BuildButton(string content, Style style)
        {
            var button = new Button { Width = ButtonSize, Height = ButtonSize };
            // When a style is given, the text is not set and the button looks as the style makes
            // it.
            if (style != null)
            {
                button.Style = style;
            }
            else
            {
                button.Content = content;
            }
            _visualChildren.Add(button);
            return button;
        }

        /// <summary>
        /// Grows the picture by the drag; a drag on a left or top thumb moves that edge, so the
        /// picture's position follows it.
        /// </summary>
        private void Resize(double growX, double growY, bool moveLeft, bool moveTop)
        {
            double width = Math.Max(MinSize, _imageGrid.Width + growX);
            double height = Math.Max(MinSize, _imageGrid.Height + growY);
            if (moveLeft)
            {
                // The edge moves by the width actually gained after clamping, so the right edge
                // stays put: Width 25 with growX -10 clamps to 20 and moves Left right by 5, not
                // 10.
                InkCanvas.SetLeft(_imageGrid, InkCanvas.GetLeft(_imageGrid) - (width - _imageGrid.Width));
            }
            if (moveTop)
            {
                InkCanvas.SetTop(_imageGrid, InkCanvas.GetTop(_imageGrid) - (height - _imageGrid.Height));
            }
            // Width and Height are set last because the moves above need the old size.
            _imageGrid.Width = width;
            _imageGrid.Height = height;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double width = AdornedElement.RenderSize.Width;
            double height = AdornedElement.RenderSize.Height;
            double half = ThumbSize / 2;
            // Each thumb is centred on its corner, so half of it sticks out past both edges.
            _topLeft.Arrange(new Rect(-half, -half, ThumbSize, ThumbSize));
            _topRight.Arrange(new Rect(width - half, -half, ThumbSize, ThumbSize));
            _bottomLeft.Arrange(new Rect(-half, height - half, ThumbSize, ThumbSize));
            _bottomRight.Arrange(new Rect(width - half, height - half, ThumbSize, ThumbSize));
            // Close sits flush with the right edge and Ok to its left with a half-thumb gap, both
            // above the top: for width 200, close is at x 176 and ok at x 147, both at y -29.
            _closeButton.Arrange(new Rect(width - ButtonSize, -ButtonSize - half, ButtonSize, ButtonSize));
            _okButton.Arrange(new Rect(width - 2 * ButtonSize - half, -ButtonSize - half, ButtonSize, ButtonSize));
            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            get { return _visualChildren.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }
    }
}

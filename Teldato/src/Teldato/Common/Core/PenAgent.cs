/*
 * Replays drawing and image events from a remote board onto a local WhiteBoard. Each remote
 * coordinate or size is divided by the remote board's width or height and multiplied by the local
 * board's actual width or height, so shapes keep their relative place. Most public operations come
 * in two overloads: one marshals onto the UI dispatcher, resolves or creates the target page and
 * calls the other, which takes the page directly. Two kinds of state are shared across calls: the
 * pen stroke currently being extended, and at most one floating image with its adorner that stays
 * movable until it is committed. Nearly every operation first calls DropPicture(null, page), which
 * turns a pending floating image into a fixed ImageStroke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Teldato.Common.Controls;
using Teldato.Common.Core.Types;
using System.Linq;
using System.Collections.Concurrent;
using Teldato.Common.Controls.Strokes;
using Teldato.Common.Core.Helpers;
using Newtonsoft.Json;

namespace Teldato.Common.Core
{
    /// <summary>
    /// One instance serves one board, and its drawing and image fields are shared by every page of
    /// that board rather than kept per page.
    /// </summary>
    public class PenAgent
    {
        /// <summary>
        /// Set once by the constructor and never reassigned, so it is non-null for the life of the
        /// agent.
        /// </summary>
        private Teldato.Common.Controls.WhiteBoard _owner;
        /// <summary>
        /// Image shown inside _lastImageGrid; set together with it in AddImage and cleared together
        /// with it when the picture is committed or removed.
        /// </summary>
        private Image _lastImage;
        /// <summary>
        /// The floating, still-adjustable picture; while it is set, MoveAndResizeImage, AddImageUrl
        /// and PictureRemoveFunction1 act on it when their tag matches its Tag.
        /// </summary>
        private Teldato.Common.Controls.ImageGrid _lastImageGrid;
        /// <summary>
        /// Pen stroke being extended by MouseMove and MouseUp; it may belong to any page, so those
        /// methods check it against the page they were given.
        /// </summary>
        private Stroke _strokeWhenDrawing;
        /// <summary>
        /// Adorner layer taken in the latest AddImage call and reused by AddImageUrl to reach that
        /// picture's PictureAdorner.
        /// </summary>
        private AdornerLayer _aLayer;

        public PenAgent(Teldato.Common.Controls.WhiteBoard answerBoard)
        {
            // Rejects a missing board at construction so the Owner property can be used later
            // without null checks.
            if (answerBoard == null)
            {
                throw new ArgumentNullException("answerBoard");
            }

            _owner = answerBoard;
        }

        #region 属性功能区

        /// <summary>
        /// ActualHeight is 0 until the board has been laid out, so any height scaled before that
        /// comes out as 0.
        /// </summary>
        private double LocalAnswerBoardHeight
        {
            get
            {
                return Owner.ActualHeight;
            }
        }

        private double LocalAnswerBoardWidth
        {
            get
            {
                return Owner.ActualWidth;
            }
        }

        private Teldato.Common.Controls.WhiteBoard Owner
        {
            get
            {
                return _owner;
            }
        }

        #endregion

        #region 从接受到的数据中解析出来的公用方法

        /// <summary>
        /// Invoke is synchronous, so the caller waits until the strokes are on the page; the page
        /// is created first if the index is past the end.
        /// </summary>
        public void SyncPath(SyncPathMessageReceiveData receiveData)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                WhiteBoardPage page = GetPageByIndex(receiveData.PageNum);
                SyncPath(receiveData, page);
            }));
        }

        /// <summary>
        /// Rebuilds each received path as a PenStroke, scaling every point from the sender's screen
        /// size to the local board size.
        /// </summary>
        public void SyncPath(SyncPathMessageReceiveData receiveData, WhiteBoardPage page)
        {
            foreach (PathReceiveData data in receiveData.Path)
            {
                StylusPointCollection pointCollection = new StylusPointCollection();
                foreach (Point point in data.Points)
                {
                    pointCollection.Add(new StylusPoint(GetPositionX(point.X, receiveData.ScreenWidth), GetPositionY(point.Y, receiveData.ScreenHeight)));
                }
                Stroke stroke = new Common.Controls.Strokes.PenStroke(pointCollection);
                DrawingAttributes da = new DrawingAttributes();
                da.Color = Teldato.Common.Controls.WhiteBoard.HexToColor(data.PenColor);
                // Pen size is scaled separately per axis and held at a minimum of 1: a size of 1
                // from an 800-wide screen onto a 400-wide board gives 0.5, which becomes 1.
                double height = Math.Max(GetPositionY(data.PenSize, receiveData.ScreenHeight), 1);
                double width = Math.Max(1, GetPositionX(data.PenSize, receiveData.ScreenWidth));
                da.Width = width;
                da.Height = height;
                stroke.DrawingAttributes = da;
                page.Strokes.Add(stroke);
            }
        }

        /// <summary>
        /// Brings the page count up to TotalPages, places every listed image that this page does
        /// not already hold, and then shows the page named by PageNum.
        /// </summary>
        public void SyncImageList(SyncImageListSendData receiveData)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                // If the board already has as many pages as TotalPages or more, this is zero or
                // negative and the loop adds nothing; int.Parse throws on text that is not a whole
                // number.
                int pageAddNum = int.Parse(receiveData.TotalPages) - Owner.Pages.Count;
                for (int i = 0; i < pageAddNum; i++)
                {
                    // New pages are requested through page 0; the following lookups count on each
                    // call adding one page to Owner.Pages.
                    Owner.Pages[0].CreateNewPage(false);
                }
                foreach (SyncImageSendData syncImageReceiveData in receiveData.ImageList)
                {
                    int tempPageIndex = int.Parse(syncImageReceiveData.PageNum);
                    WhiteBoardPage currentPage = GetPageByIndex(tempPageIndex);
                    // PPT images are keyed by their URI in ImageIdList, so the same slide image is
                    // not added twice to a page.
                    if (syncImageReceiveData.ImageType == "PPT")
                    {
                        if (currentPage.ImageIdList.Contains(syncImageReceiveData.ImageHttpUri))
                        {
                            continue;
                        }
                        Image img = new Image();
                        img.Stretch = Stretch.Fill;
                        // The bitmap arrives through a callback, so the Image can already be on
                        // the page before its Source is set.
                        ImageLibrary.GetImageFromLibrary(syncImageReceiveData.ImageHttpUri, bitmap => 
                            {
                                img.Source = bitmap;
                            }, false);
                        // Slide images are centred at three quarters of the board: on a 1000 by
                        // 800 board that is 750 by 600 placed at left 125, top 100.
                        img.Width = LocalAnswerBoardWidth * 3 / 4;
                        img.Height = LocalAnswerBoardHeight * 3 / 4;
                        img.VerticalAlignment = VerticalAlignment.Stretch;
                        img.HorizontalAlignment = HorizontalAlignment.Stretch;
                        InkCanvas.SetLeft(img, (LocalAnswerBoardWidth - img.Width) / 2);
                        InkCanvas.SetTop(img, (LocalAnswerBoardHeight - img.Height) / 2);
                        currentPage.Children.Add(img);
                        currentPage.ImageIdList.Add(syncImageReceiveData.ImageHttpUri);
                    }
                    else if (syncImageReceiveData.ImageType == "IMG")
                    {
                        // Other images are keyed by ImageId rather than by URI.
                        if (currentPage.ImageIdList.Contains(syncImageReceiveData.ImageId))
                        {
                            continue;
                        }
                        // Example: ImageY 150 on a remote height of 600 with a local height of 800
                        // gives top 200; the other three values scale the same way.
                        double top = double.Parse(syncImageReceiveData.ImageY) / double.Parse(receiveData.ScreenHeight) * LocalAnswerBoardHeight;
                        double left = double.Parse(syncImageReceiveData.ImageX) / double.Parse(receiveData.ScreenWidth) * LocalAnswerBoardWidth;
                        double height = double.Parse(syncImageReceiveData.ImageHeight) / double.Parse(receiveData.ScreenHeight) * LocalAnswerBoardHeight;
                        double width = double.Parse(syncImageReceiveData.ImageWidth) / double.Parse(receiveData.ScreenWidth) * LocalAnswerBoardWidth;

                        // An image stroke is described by just two points, top-left and
                        // bottom-right.
                        StylusPointCollection points = new StylusPointCollection();
                        points.Add(new StylusPoint(left, top));
                        points.Add(new StylusPoint(left + width, top + height));
                        // With no URI the stroke is registered at once with an empty BitmapImage,
                        // so later moves and URL updates can find it by its id.
                        if (string.IsNullOrEmpty(syncImageReceiveData.ImageHttpUri))
                        {
                            BitmapImage img = new BitmapImage();
                            ImageStroke imageStroke = GetPictureStroke(points, img, syncImageReceiveData.ImageId, syncImageReceiveData.ImageHttpUri) as ImageStroke;
                            currentPage.ImageStrokes.Add(syncImageReceiveData.ImageId, imageStroke);
                            currentPage.ImageIdList.Add(syncImageReceiveData.ImageId);
                            currentPage.Strokes.Add(imageStroke);
                        }
                        else
                        {
                            // Here the id goes into ImageIdList and the stroke goes onto the page
                            // only when the bitmap callback runs.
                            ImageLibrary.GetImageFromLibrary(syncImageReceiveData.ImageHttpUri, bitmap =>
                                {
                                
                                    ImageStroke imageStroke = GetPictureStroke(points, bitmap, syncImageReceiveData.ImageId, syncImageReceiveData.ImageHttpUri) as ImageStroke;
                                    currentPage.ImageStrokes.Add(syncImageReceiveData.ImageId, imageStroke);
                                    currentPage.ImageIdList.Add(syncImageReceiveData.ImageId);
                                    currentPage.Strokes.Add(imageStroke);
                                
                            }, false);
                        }
                    }
                }
                // Navigation only happens when PageNum is inside the page list; otherwise the
                // current page stays on screen.
                int pageNum = int.Parse(receiveData.PageNum);
                if (pageNum < Owner.Pages.Count)
                {
                    Owner.NavigationTo(Owner.Pages[pageNum]);
                }
            }));
        }

        #endregion

        //获取在Answerboard上的坐标
        private double GetPositionX(double remoteX, double remoteAnswerBoardWidth)
        {
            // Example: remote x 200 on an 800-wide remote board with a 1200-wide local board gives
            // 0.25 * 1200 = 300; a remote width of 0 gives Infinity or NaN, not an exception.
            double ratio = remoteX / remoteAnswerBoardWidth;
            return ratio * LocalAnswerBoardWidth;
        }

        //获取在Answerboard上的坐标
        private double GetPositionY(double remoteY, double remoteAnswerBoardHeight)
        {
            // Same ratio mapping as GetPositionX, but against the heights.
            double ratio = remoteY / remoteAnswerBoardHeight;
            return ratio * LocalAnswerBoardHeight;
        }

        /// <summary>
        /// Returns the page at an index, first adding enough pages through the current page so that
        /// the index exists.
        /// </summary>
        public WhiteBoardPage GetPageByIndex(int pageIndex)
        {
            if (pageIndex < Owner.Pages.Count)
            {
                return Owner.Pages[pageIndex];
            }
            else
            {
                // Example: with 3 pages and index 5, this is 5 - 3 + 1 = 3, so pages 3, 4 and 5
                // are created and Pages[5] is returned.
                int pageNum = pageIndex - Owner.Pages.Count+1;
                for(int i = 0; i < pageNum; i++)
                {
                    Owner.CurrentPage.CreateNewPage(false);
                }
                return Owner.Pages[pageIndex];
            }
        }

        /// <summary>
        /// pageIndex counts the new page's place, so the page before it (pageIndex - 1) is resolved
        /// and asked to add the new page.
        /// </summary>
        public void InsertNewPage(int pageIndex)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                WhiteBoardPage page = GetPageByIndex(pageIndex-1);
                InsertNewPage(pageIndex, page);

            }));
        }

        public void InsertNewPage(int pageIndex, WhiteBoardPage page)
        {
            // A pending floating picture is committed before the page list changes.
            DropPicture(null, page);
            page.AddNewPage(false);
        }

        /// <summary>
        /// pageNum picks the page whose state is committed and which creates missing pages;
        /// pageIndex is the page to show.
        /// </summary>
        public void ChangePageNumber(int pageNum, int pageIndex)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                WhiteBoardPage page = GetPageByIndex(pageNum);
                ChangePageNumber(pageNum, pageIndex, page);

            }));
        }

        public void ChangePageNumber(int pageNum, int pageIndex, WhiteBoardPage page)
        {
            DropPicture(null, page);

            if (pageIndex < Owner.Pages.Count)
            {
                Owner.NavigationTo(Owner.Pages[pageIndex]);
            }
            else
            {
                // Example: with 2 pages and pageIndex 4, 4 - 2 + 1 = 3 pages are created, giving
                // 5, so Pages[4] exists.
                int pageNumer = pageIndex - Owner.Pages.Count + 1;
                for (int i = 0; i < pageNumer; i++)
                {
                    page.CreateNewPage(false);
                }
                Owner.NavigationTo(Owner.Pages[pageIndex]);
            }

        }

        /// <summary>
        /// Teacher files always load through page 0, whatever pageIndex is; pageIndex only chooses
        /// the page shown afterwards.
        /// </summary>
        public void LoadTeacherFile(int pageIndex, string pptFileUrl, int totalNum, string source)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                WhiteBoardPage page = GetPageByIndex(0);
                LoadTeacherFile(pageIndex, pptFileUrl, totalNum, source, page);

            }));
        }

        public void LoadTeacherFile(int pageIndex, string pptFileUrl, int totalNum, string source, WhiteBoardPage page)
        {
            DropPicture(null, page);
            try
            {
                TeacherFileInfo fileInfo = new TeacherFileInfo();
                fileInfo.PptFileUrl = pptFileUrl;
                fileInfo.TotalPageNumber = totalNum;
                fileInfo.Source = source;
                page.LoadTeacherFile(fileInfo, false);
                // Navigation is inside the try, so a pageIndex past the pages the file produced is
                // logged rather than thrown to the caller.
                Owner.NavigationTo(Owner.Pages[pageIndex]);
            }
            catch (Exception e)
            {
                GlobalMethods.LogError("添加教师文件" + e.Message, e, e);
            }
        }

        #region 收到JScript传来的消息，根据指令对画板及画笔进行的操作

        /// <summary>
        /// Starts a new remote pen stroke on the given page, creating the page if needed.
        /// </summary>
        public void MouseDown(int pageIndex, double remoteX, double remoteY, double remoteAnswerBoardWidth, double remoteAnswerBoardHeight, double penSize, Color penColor, double eraserSize)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                WhiteBoardPage page = GetPageByIndex(pageIndex);
                MouseDown(pageIndex, remoteX, remoteY, remoteAnswerBoardWidth, remoteAnswerBoardHeight, penSize, penColor, eraserSize, page);

            }));
        }

        public void MouseDown(int pageIndex, double remoteX, double remoteY, double remoteAnswerBoardWidth, double remoteAnswerBoardHeight, double penSize, Color penColor, double eraserSize, WhiteBoardPage page)
        {
            DropPicture(null, page);
            // Dropping the old reference first means a new press always begins a separate stroke
            // and never extends the last one.
            _strokeWhenDrawing = null;
            //记录当前绘图的各项数据
            double posiX = GetPositionX(remoteX, remoteAnswerBoardWidth);
            double posiY = GetPositionY(remoteY, remoteAnswerBoardHeight);
            StylusPointCollection points = new StylusPointCollection();
            points.Add(new StylusPoint(posiX, posiY));
            // The stroke starts with a single point; MouseMove and MouseUp add the rest.
            _strokeWhenDrawing = GetDrawingStroke(points, penSize, penColor, eraserSize, remoteAnswerBoardWidth, remoteAnswerBoardHeight, page);
            page.Strokes.Add(_strokeWhenDrawing);
        }

        public void MouseMove(int pageIndex, double remoteX, double remoteY, double remoteAnswerBoardWidth, double remoteAnswerBoardHeight, double penSize, Color penColor, double eraserSize)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                WhiteBoardPage page = GetPageByIndex(pageIndex);
                MouseMove(pageIndex, remoteX, remoteY, remoteAnswerBoardWidth, remoteAnswerBoardHeight, penSize, penColor, eraserSize, page);

            }));
        }

        /// <summary>
        /// Extends the current stroke by one point, or starts a fresh one when there is nothing on
        /// this page to extend.
        /// </summary>
        public void MouseMove(int pageIndex, double remoteX, double remoteY, double remoteAnswerBoardWidth, double remoteAnswerBoardHeight, double penSize, Color penColor, double eraserSize, WhiteBoardPage page)
        {
            DropPicture(null, page);
            double posiX = GetPositionX(remoteX, remoteAnswerBoardWidth);
            double posiY = GetPositionY(remoteY, remoteAnswerBoardHeight);
            //未按下时，_strokeWhenDrawing 不为空,为下一次按下准备
            if (_strokeWhenDrawing != null)
            {
                // Contains is checked on the page given here, so a stroke that was erased, or that
                // lives on another page, is not extended and a new stroke starts at this point.
                if (page.Strokes.Contains(_strokeWhenDrawing))//绘制经过擦除的死灰复燃的笔迹
                {
                    _strokeWhenDrawing.StylusPoints.Add(new StylusPoint(posiX, posiY));
                }
                else//绘制水过无痕的笔迹
                {
                    _strokeWhenDrawing = null;
                    StylusPointCollection points = new StylusPointCollection();
                    points.Add(new StylusPoint(posiX, posiY));
                    _strokeWhenDrawing = GetDrawingStroke(points, penSize, penColor, eraserSize, remoteAnswerBoardWidth, remoteAnswerBoardHeight, page);
                    page.Strokes.Add(_strokeWhenDrawing);
                }
            }
            else
            {
                // A move with no stroke in progress still draws, starting a new one-point stroke.
                _strokeWhenDrawing = null;
                StylusPointCollection points = new StylusPointCollection();
                points.Add(new StylusPoint(posiX, posiY));
                _strokeWhenDrawing = GetDrawingStroke(points, penSize, penColor, eraserSize, remoteAnswerBoardWidth, remoteAnswerBoardHeight, page);
                page.Strokes.Add(_strokeWhenDrawing);
            }
        }

        public void MouseUp(int pageIndex, double remoteX, double remoteY, double remoteAnswerBoardWidth, double remoteAnswerBoardHeight, double penSize, Color penColor, double eraserSize)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                WhiteBoardPage page = GetPageByIndex(pageIndex);
                MouseUp(pageIndex, remoteX, remoteY, remoteAnswerBoardWidth, remoteAnswerBoardHeight, penSize, penColor, eraserSize, page);

            }));
        }

        /// <summary>
        /// Adds the final point like MouseMove but never starts a stroke when none exists; it
        /// leaves _strokeWhenDrawing set, and only MouseDown clears it.
        /// </summary>
        public void MouseUp(int pageIndex, double remoteX, double remoteY, double remoteAnswerBoardWidth, double remoteAnswerBoardHeight, double penSize, Color penColor, double eraserSize, WhiteBoardPage page)
        {
            DropPicture(null, page);
            double posiX = GetPositionX(remoteX, remoteAnswerBoardWidth);
            double posiY = GetPositionY(remoteY, remoteAnswerBoardHeight);
            //未按下时，_strokeWhenDrawing 不为空,为下一次按下准备
            if (_strokeWhenDrawing != null)
            {
                if (page.Strokes.Contains(_strokeWhenDrawing))//绘制经过擦除的死灰复燃的笔迹
                {
                    _strokeWhenDrawing.StylusPoints.Add(new StylusPoint(posiX, posiY));
                }
                else//绘制水过无痕的笔迹
                {
                    _strokeWhenDrawing = null;
                    StylusPointCollection points = new StylusPointCollection();
                    points.Add(new StylusPoint(posiX, posiY));
                    _strokeWhenDrawing = GetDrawingStroke(points, penSize, penColor, eraserSize, remoteAnswerBoardWidth, remoteAnswerBoardHeight, page);
                    page.Strokes.Add(_strokeWhenDrawing);
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree and returns the nearest ancestor of type T, or null when the
        /// root is reached without finding one.
        /// </summary>
        public static T FindFirstVisualParent<T>(DependencyObject obj) where T : DependencyObject
        {
            try
            {
                var parent = VisualTreeHelper.GetParent(obj);
                if (parent != null)
                {
                    var p = parent as T;
                    // Each level either matches T or recurses one step higher, so the depth of
                    // recursion equals the distance to the match.
                    return p ?? FindFirstVisualParent<T>(parent);
                }
                return default(T);
            }
            catch (Exception ex)
            {
                // Any exception from the walk is shown in a message box and treated as if no
                // parent was found.
                MessageBox.Show(ex.Message);
                return default(T);
            }
        }

        /// <summary>
        /// With no data only a pending floating picture is committed; with data its page is
        /// resolved by PageNum so a fixed image stroke can be added there.
        /// </summary>
        public void DropPicture(ImageOperationReceiveData data=null)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                if (data == null)
                {
                    // A null page is fine here because committing the floating picture finds its
                    // own page from the visual tree.
                    DropPicture(null, null);
                }
                else
                {
                    WhiteBoardPage page = GetPageByIndex(data.PageNum);
                    DropPicture(data, page);
                }
            }));
        }

        /// <summary>
        /// The two branches are exclusive: while a floating picture exists, data is ignored and
        /// only that picture is committed.
        /// </summary>
        public void DropPicture(ImageOperationReceiveData data, WhiteBoardPage page)
        {
            if (_lastImageGrid != null && _lastImage != null)
            {
                WhiteBoardPage tempPage = FindFirstVisualParent<WhiteBoardPage>(_lastImageGrid);
                // If the grid is no longer on a page, nothing happens and the floating fields stay
                // set.
                if (tempPage != null && tempPage.Children.Contains(_lastImageGrid))
                {
                    // Position comes from the grid's canvas offsets and size from its laid-out
                    // ActualWidth and ActualHeight, so the committed stroke matches what is on
                    // screen.
                    double top = InkCanvas.GetTop(_lastImageGrid);
                    double left = InkCanvas.GetLeft(_lastImageGrid);
                    double height = _lastImageGrid.ActualHeight;
                    double width = _lastImageGrid.ActualWidth;

                    StylusPointCollection collection = new StylusPointCollection();
                    collection.Add(new StylusPoint(left, top));
                    collection.Add(new StylusPoint(left + width, top + height));
                    // The grid's Tag becomes the stroke id and the ImageStrokes key, which later
                    // move and URL calls look up.
                    ImageStroke imageStroke = GetPictureStroke(collection, _lastImage.Source, _lastImageGrid.Tag.ToString(),_lastImageGrid.ImageHttpUrl) as ImageStroke;
                    tempPage.ImageStrokes.Add(_lastImageGrid.Tag.ToString(), imageStroke);
                    tempPage.ImageIdList.Add(_lastImageGrid.Tag.ToString());
                    tempPage.Strokes.Add(imageStroke);

                    // Once the stroke holds the picture, the grid is removed and both fields are
                    // cleared so the next AddImage starts clean.
                    tempPage.Children.Remove(_lastImageGrid);
                    _lastImageGrid = null;
                    _lastImage = null;
                }
            }
            else if (data != null)
            {
                // Same scaling as the IMG path of SyncImageList, here with numeric fields instead
                // of parsed text.
                double top = data.ImageY / data.ScreenHeight * LocalAnswerBoardHeight;
                double left = data.ImageX / data.ScreenWidth * LocalAnswerBoardWidth;
                double height = data.ImageHeight / data.ScreenHeight * LocalAnswerBoardHeight;
                double width = data.ImageWidth / data.ScreenWidth * LocalAnswerBoardWidth;

                StylusPointCollection collection = new StylusPointCollection();
                collection.Add(new StylusPoint(left, top));
                collection.Add(new StylusPoint(left + width, top + height));
                // An empty URI gives an immediately registered stroke with a blank bitmap;
                // otherwise registration waits for the bitmap callback.
                if (string.IsNullOrEmpty(data.ImageHttpUri))
                {
                    BitmapImage img = new BitmapImage();
                    ImageStroke imageStroke = GetPictureStroke(collection, img, data.ImageId, data.ImageHttpUri) as ImageStroke;
                    page.ImageStrokes.Add(data.ImageId, imageStroke);
                    page.ImageIdList.Add(data.ImageId);
                    page.Strokes.Add(imageStroke);
                }
                else
                {
                    ImageLibrary.GetImageFromLibrary(data.ImageHttpUri, bitmap =>
                    {
                        ImageStroke imageStroke = GetPictureStroke(collection, bitmap, data.ImageId ,data.ImageHttpUri) as ImageStroke;
                        page.ImageStrokes.Add(data.ImageId, imageStroke);
                        page.ImageIdList.Add(data.ImageId);
                        page.Strokes.Add(imageStroke);
                    }, false);
                }

            }
        }

        /// <summary>
        /// Places a new floating picture on the given page, creating the page if needed.
        /// </summary>
        public void AddImage(int pageIndex, double x, double y, double imageWidth, double imageHeight, double remoteAnswerBoardWidth, double remoteAnswerBoardHeight, string tag)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                WhiteBoardPage page = GetPageByIndex(pageIndex);
                AddImage(pageIndex, x, y, imageWidth, imageHeight, remoteAnswerBoardWidth, remoteAnswerBoardHeight, tag, page);

            }));
        }

        public void AddImage(int pageIndex, double x, double y, double imageWidth, double imageHeight, double remoteAnswerBoardWidth, double remoteAnswerBoardHeight, string tag, WhiteBoardPage page)
        {
            // Only one picture can float at a time, so any earlier one is committed first.
            DropPicture(null, page);
            _lastImageGrid = new ImageGrid();
            _lastImage = new Image();

            // The grid and the image share the tag, which is what later calls compare against.
            _lastImageGrid.Tag = _lastImage.Tag = tag;
            // The image has no Source yet; AddImageUrl fills it, and Fill stretches it to whatever
            // size the grid is given.
            _lastImage.Stretch = Stretch.Fill;
            _lastImage.HorizontalAlignment = HorizontalAlignment.Stretch;
            _lastImage.VerticalAlignment = VerticalAlignment.Stretch;
            // Example: width 200 from an 800-wide remote board onto a 1000-wide board gives a
            // 250-wide grid.
            _lastImageGrid.Width = imageWidth / remoteAnswerBoardWidth * LocalAnswerBoardWidth;
            _lastImageGrid.Height = imageHeight / remoteAnswerBoardHeight * LocalAnswerBoardHeight;
            double top = y / remoteAnswerBoardHeight * LocalAnswerBoardHeight;
            double left = x / remoteAnswerBoardWidth * LocalAnswerBoardWidth;

            InkCanvas.SetLeft(_lastImageGrid, left);
            InkCanvas.SetTop(_lastImageGrid, top);
            _lastImageGrid.Children.Add(_lastImage);
            if (!page.Children.Contains(_lastImageGrid))
            {
                page.Children.Add(_lastImageGrid);
            }

            // The adorner layer must be looked up after the grid is added to the page, because it
            // is found through the grid's place in the visual tree.
            _aLayer = AdornerLayer.GetAdornerLayer(_lastImageGrid);
            _aLayer.Add(new PictureAdorner(_lastImageGrid));
        }
        
        public void MoveAndResizeImage(int pageIndex, double x, double y, double imageWidth, double imageHeight, double remoteAnswerBoardWidth, double remoteAnswerBoardHeight, string tag)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                WhiteBoardPage page = GetPageByIndex(pageIndex);
                MoveAndResizeImage(pageIndex, x, y, imageWidth, imageHeight, remoteAnswerBoardWidth, remoteAnswerBoardHeight, tag, page);

            }));
        }

        /// <summary>
        /// Moves a picture by tag: the floating grid if it matches, otherwise a committed image
        /// stroke on the given page.
        /// </summary>
        public void MoveAndResizeImage(int pageIndex, double x, double y, double imageWidth, double imageHeight, double remoteAnswerBoardWidth, double remoteAnswerBoardHeight, string tag, WhiteBoardPage page)
        {
            double left = GetPositionX(x, remoteAnswerBoardWidth);
            double top = GetPositionY(y, remoteAnswerBoardHeight);
            // The floating grid is moved through its canvas offsets and size, and the call stops
            // there without searching the page's strokes.
            if (_lastImageGrid != null && _lastImageGrid.Tag != null && _lastImageGrid.Tag.ToString() == tag)
            {
                _lastImageGrid.Width = imageWidth / remoteAnswerBoardWidth * LocalAnswerBoardWidth;
                _lastImageGrid.Height = imageHeight / remoteAnswerBoardHeight * LocalAnswerBoardHeight;
                InkCanvas.SetLeft(_lastImageGrid, left);
                InkCanvas.SetTop(_lastImageGrid, top);
                return;
            }
            // A committed stroke is moved only while it is still in page.Strokes, so a picture
            // that was erased is left alone.
            foreach (KeyValuePair<string, ImageStroke> item in page.ImageStrokes)
            {
                if (item.Key == tag)
                {
                    if (page.Strokes.Contains(item.Value))
                    {
                        SetImageStrokePosition(item.Value, top, left, imageWidth / remoteAnswerBoardWidth * LocalAnswerBoardWidth, imageHeight / remoteAnswerBoardHeight * LocalAnswerBoardHeight);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the stroke's points with a new top-left and bottom-right pair, which is all an
        /// image stroke stores about its bounds.
        /// </summary>
        private static void SetImageStrokePosition(ImageStroke imageStroke, double top, double left, double width, double height)
        {
            StylusPointCollection coll = new StylusPointCollection();
            coll.Add(new StylusPoint(left, top));
            coll.Add(new StylusPoint(left + width, top + height));
            imageStroke.StylusPoints = coll;
        }

        public void PictureRemoveFunction(string tag)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                PictureRemoveFunction1(tag);

            }));
        }

        /// <summary>
        /// Removes only the floating picture whose tag matches; committed image strokes are never
        /// removed here.
        /// </summary>
        public void PictureRemoveFunction1(string tag)
        {
            if (_lastImageGrid != null && _lastImageGrid.Tag != null && _lastImageGrid.Tag.ToString() == tag)
            {
                WhiteBoardPage page = FindFirstVisualParent<WhiteBoardPage>(_lastImageGrid);
                if (page != null && page.Children.Contains(_lastImageGrid))
                {
                    page.Children.Remove(_lastImageGrid);
                }
                // The fields are cleared even when the grid was not found on a page, so a stale
                // picture cannot be committed later.
                _lastImageGrid = null;
                _lastImage = null;
            }
        }

        public void AddImageUrl(int pageIndex, string uriStr, string tag)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                WhiteBoardPage page = GetPageByIndex(pageIndex);
                AddImageUrl(pageIndex, uriStr, tag, page);

            }));
        }

        /// <summary>
        /// Loads the bitmap for a tag and applies it to the floating picture or to a matching
        /// committed stroke on the page.
        /// </summary>
        public void AddImageUrl(int pageIndex, string uriStr, string tag, WhiteBoardPage page)
        {
            ImageLibrary.GetImageFromLibrary(uriStr, bitmap =>
                {
                // The tag is compared when the callback runs, not when the call is made, so a
                // picture committed in the meantime is handled by the stroke branch below.
                if (_lastImageGrid != null && _lastImage != null && _lastImageGrid.Tag != null && _lastImageGrid.Tag.ToString() == tag)
                {
                    _lastImage.Source = bitmap;
                    _lastImageGrid.ImageHttpUrl = uriStr;
                    Adorner[] adorners = _aLayer.GetAdorners(_lastImageGrid);
                    if (adorners != null && adorners.Length > 0)
                    {
                        PictureAdorner pictureAdorner = adorners[0] as PictureAdorner;
                        if (pictureAdorner != null)
                        {
                            // The adorner's own image gets a clone of the bitmap, so it and the
                            // floating image do not share one object.
                            pictureAdorner.AdornerImage.Source = bitmap.Clone();
                        }
                    }

                }
                else
                {
                    foreach (KeyValuePair<string, ImageStroke> item in page.ImageStrokes)
                    {
                        if (item.Key == tag)
                        {
                            if (page.Strokes.Contains(item.Value))
                            {
                                // The stroke is removed and re-added around the change, passing it
                                // back through the StrokeCollection's change events so the new
                                // image is noticed.
                                page.Strokes.Remove(item.Value);
                                item.Value.ImageSource = bitmap;
                                item.Value.HttpUrl = uriStr;
                                page.Strokes.Add(item.Value);
                                return;
                            }
                        }
                    }
                }
            }, false);
        }

        #endregion

        #region 自带方法

        //获取画出的图片的stroke
        private static Stroke GetPictureStroke(StylusPointCollection points, ImageSource imageSource, string id, string url)
        {
            // Wraps the two corner points, image, id and URL in an ImageStroke; callers cast the
            // result back to ImageStroke.
            Stroke stroke = new ImageStroke(points, imageSource, id,url);
            return stroke;
        }


        //获取圆（或椭圆）stroke
        private Stroke GetEllipseStroke(StylusPointCollection points, double penWidth, double penHeight, Color penColor, Boolean isFill = false)
        {
            // The shape builders below share one pattern: make the stroke from the points, then
            // set colour and pen width and height through a new DrawingAttributes.
            EllipseStroke stroke = new EllipseStroke(points, isFill);
            DrawingAttributes da = new DrawingAttributes();
            da.Color = penColor;
            da.Width = penWidth;
            da.Height = penHeight;
            stroke.DrawingAttributes = da;
            return stroke;
        }

        //获取圆stroke
        private Stroke GetCircleStroke(StylusPointCollection points, double penWidth, double penHeight, Color penColor, Boolean isFill = false)
        {
            CircleStroke stroke = new CircleStroke(points, isFill);
            DrawingAttributes da = new DrawingAttributes();
            da.Color = penColor;
            da.Width = penWidth;
            da.Height = penHeight;
            stroke.DrawingAttributes = da;
            return stroke;
        }

        //获取正方形的stroke
        private Stroke GetSquareStroke(StylusPointCollection points, double penWidth, double penHeight, Color penColor, Boolean isFill = false)
        {
            SquareStroke stroke = new SquareStroke(points, isFill);
            DrawingAttributes da = new DrawingAttributes();
            da.Color = penColor;
            da.Width = penWidth;
            da.Height = penHeight;
            stroke.DrawingAttributes = da;
            return stroke;
        }

        //获取画笔stroke
        private static Stroke GetPenStroke(StylusPointCollection points, double penWidth, double penHeight, Color penColor)
        {
            // Plain freehand stroke; every remote pen stroke is built here through
            // GetDrawingStroke.
            PenStroke stroke = new PenStroke(points);
            DrawingAttributes da = new DrawingAttributes();
            da.Color = penColor;
            da.Width = penWidth;
            da.Height = penHeight;
            stroke.DrawingAttributes = da;
            return stroke;
        }

        //获取矩形stroke
        private Stroke GetRectangleStroke(StylusPointCollection points, double penWidth, double penHeight, Color penColor, Boolean isFill = false)
        {
            //根据拉出图像的两个坐标点确定矩形
            RectangleStroke stroke = new RectangleStroke(points, isFill);
            DrawingAttributes da = new DrawingAttributes();
            da.Color = penColor;
            da.Width = penWidth;
            da.Height = penHeight;
            stroke.DrawingAttributes = da;
            return stroke;
        }

        //获取折线的stroke
        private Stroke GetPolyLineStroke(StylusPointCollection points, double penWidth, double penHeight, Color penColor)
        {
            // Polyline stroke built from the given points in order.
            LineStroke stroke = new LineStroke(points);
            DrawingAttributes da = new DrawingAttributes();
            da.Color = penColor;
            da.Width = penWidth;
            da.Height = penHeight;
            stroke.DrawingAttributes = da;
            return stroke;
        }

        //释放在鼠标按下之后经过的数据，得到一个合适的stroke

        private Stroke GetDrawingStroke(StylusPointCollection points, double remotePenSize, Color penColor, double remoteEraserSize, double remoteAnswerBoardWidth, double remoteAnswerBoardHeight)
        {
            // Pen size is scaled per axis like a coordinate and held at a minimum of 1 so the
            // stroke never becomes thinner than one unit.
            double penHeight =  Math.Max(GetPositionY(remotePenSize, remoteAnswerBoardHeight),1);
            double penWidth =  Math.Max(1,GetPositionX(remotePenSize, remoteAnswerBoardWidth));
                return GetPenStroke(points, penWidth, penHeight, penColor); 
        }
          
          
        /// <summary>
        /// Same scaling as the overload above; this is the one the mouse handlers call.
        /// </summary>
        private Stroke GetDrawingStroke(StylusPointCollection points, double remotePenSize, Color penColor, double remoteEraserSize, double remoteAnswerBoardWidth, double remoteAnswerBoardHeight, WhiteBoardPage page)
        {
            double penHeight = Math.Max(GetPositionY(remotePenSize, remoteAnswerBoardHeight), 1);
            double penWidth = Math.Max(1, GetPositionX(remotePenSize, remoteAnswerBoardWidth));
                return GetPenStroke(points, penWidth, penHeight, penColor);
        }
        #endregion
    }
}

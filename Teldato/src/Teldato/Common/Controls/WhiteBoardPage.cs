/*
 * Each instance is one page of a shared whiteboard. It is an InkCanvas that draws pen, eraser and
 * shape strokes from its own mouse and stylus handlers, places pictures and pages of converted
 * office files, and, when the owning WhiteBoard allows sending, turns each local action into a
 * message object for Owner.AddMessageToSendQueue. The owner supplies the selected tool, pen
 * settings, canvas size, page list and navigation, so a page needs a non-null owner and reads it
 * throughout. A picture being placed lives in a floating ImageGrid with a resizing adorner and
 * drag handlers until DropPicture turns it into an ImageStroke. Uploads run on worker threads and
 * report back through the application dispatcher, while _lastPositionX and _lastPositionY are
 * shared by stroke thinning, mouse messages and picture-move messages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Teldato.Common.Core.Helpers;
using Teldato.Common.Core.Types;
using Teldato.Common.Controls.Strokes;
using Teldato.Common.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Qiniu.IO.Resumable;
using Qiniu.RPC;
using System.Threading;

namespace Teldato.Common.Controls
{
    /// <summary>
    ///     AnswerboardPage避免与Page类混淆
    /// </summary>
    public class WhiteBoardPage : InkCanvas
    {
        /// <summary>
        ///     bucket名称
        /// </summary>
        public static string BucketAsk = "ask-bucket";

        /// <summary>
        ///     向qiniu发送
        /// </summary>
        public static string PrefixAskURL = "http://ask.example/";

        /// <summary>
        /// Last point reported in a message or picked at a picture press. SendMouseMessage,
        /// SendImageMoveAndResizeMessage and the picture press handler update it, and the stroke
        /// and drag code measure new points against it to skip small moves.
        /// </summary>
        private double _lastPositionX;

        private double _lastPositionY;
        /// <summary>
        /// Backing field for TeacherFileInfo; on pages built from an office file, LoadOfficeContent
        /// reads its Source, PptFileUrl and PptIndex.
        /// </summary>
        private TeacherFileInfo _teacherFileInfo;

        /// <summary>
        /// Stroke currently being drawn by mouse or stylus: created on button or stylus down,
        /// extended on move and cleared on up.
        /// </summary>
        private Stroke _theDrawingStroke;
        /// <summary>
        /// Adorner layer of the floating picture, holding the ResizingAdorner whose close and OK
        /// buttons the picture press handler looks for.
        /// </summary>
        private AdornerLayer _adornerLayer;

        /// <summary>
        /// Picture still being placed. It is non-null from TeacherLoadPicture until DropPicture
        /// commits it or its close button removes it, and only one exists per page at a time
        /// because TeacherLoadPicture drops any earlier one first.
        /// </summary>
        private ImageGrid _imageGrid;

        #region 图片上传、下载、拖拽参数

        /// <summary>
        /// True from a left press on the floating picture until button up or mouse leave.
        /// </summary>
        private bool _isMouseLeftButtonDownOnPicture;
        /// <summary>
        /// Set only once the pointer has moved past the owner's minimum drag distance after the
        /// press, so a plain click does not move the picture.
        /// </summary>
        private bool _isDraggingPicture;
        /// <summary>
        /// Canvas position of the press that may start a drag; drag offsets are measured from it.
        /// </summary>
        private Point _pictureStartMovePoint;
        /// <summary>
        /// Left and top of the floating picture at the press; during a drag the new position is
        /// these plus the pointer's offset from the start point.
        /// </summary>
        private double _pictureOriginalLeft;
        private double _pictureOriginalTop;

        #endregion

        #region 消息发送队列及参数相关

        /// <summary>
        /// Keys of content placed on this page: the Tag of each dropped picture and the
        /// converted-page URL of each office page.
        /// </summary>
        internal List<string> ImageIdList = new List<string>();

        /// <summary>
        ///     图片的文件标识码及对应的Id
        /// </summary>
        private Dictionary<string, ImageStroke> _imageStrokes = new Dictionary<string, ImageStroke>();

        #endregion

        /// <summary>
        ///     初始化画板页
        /// </summary>
        /// <param name="parent">父内容</param>
        public WhiteBoardPage(WhiteBoard parent)
        {
            // Init reads Owner, so the owner is checked and stored before Init runs.
            if (parent == null)
                throw new ArgumentNullException("parent");
            Owner = parent;
            Init();
            // Forces None after Init, so even an owner in Selected or Delete mode gives a fresh
            // page no selection until the next select-type change calls UpdateDrawCursorState.
            EditingMode = InkCanvasEditingMode.None;
        }

        /// <summary>
        ///     获取或设置父内容
        /// </summary>
        public WhiteBoard Owner { get; set; }

        /// <summary>
        /// 页面对应的teacher_file_guid
        /// </summary>
        public TeacherFileInfo TeacherFileInfo
        {
            get { return _teacherFileInfo; }
            set { _teacherFileInfo = value; }
        }

        /// <summary>
        /// 背景图片为图片id和ImageStroke的字典
        /// </summary>
        public Dictionary<string, ImageStroke> ImageStrokes
        {
            // The dictionary itself is returned, so callers can change it; DropPicture adds to it
            // under the picture's Tag.
            get { return _imageStrokes; }
        }

        /// <summary>
        /// 获取作答区当前答题页的索引号
        /// </summary>
        public int PageIndex
        {
            // Asked of the owner each time rather than stored, so it follows pages inserted before
            // this one.
            get { return Owner.GetPageIndex(this); }
        }

        /// <summary>
        ///     初始化
        /// </summary>
        private void Init()
        {
            // Question text and picture are added before the handlers are hooked, using the
            // owner's size at this moment.
            LoadQuestionContent();
            UseCustomCursor = true;
            UpdateDrawCursorState();
            // A tool change on the owner both commits any floating picture and resets cursor and
            // editing mode.
            Owner.MouseSelectTypeChanged += OwnerOnMouseSelectTypeChanged;

            // Strokes are built by these handlers rather than by InkCanvas itself;
            // UpdateDrawCursorState keeps EditingMode at None for every drawing tool, so InkCanvas
            // collects no ink of its own.
            MouseMove += AnswerBoardInkCanvas_MouseMove;
            MouseLeftButtonDown += AnswerBoardInkCanvas_MouseLeftButtonDown;
            MouseLeftButtonUp += AnswerBoardInkCanvas_MouseLeftButtonUp;
            StylusDown += AnswerBoardInkCanvas_OnStylusDown;
            StylusUp += AnswerBoardInkCanvas_OnStylusUp;
            StylusMove += AnswerBoardInkCanvas_OnStylusMove;
        }

        private void OwnerOnMouseSelectTypeChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Switching tools ends any picture placement by turning the floating picture into a
            // stroke.
            DropPicture();
            UpdateDrawCursorState();
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the nearest ancestor of type
        /// T, or default(T) when the root is reached; the start object itself is never returned,
        /// and an exception is shown in a message box and also yields default(T).
        /// </summary>
        public static T FindFirstVisualParent<T>(DependencyObject obj) where T : DependencyObject
        {
            try
            {
                var parent = VisualTreeHelper.GetParent(obj);
                if (parent != null)
                {
                    var result = parent as T;
                    return result ?? FindFirstVisualParent<T>(parent);
                }
                return default(T);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return default(T);
            }
        }

        /// <summary>
        ///     更新光标状态
        /// </summary>
        private void UpdateDrawCursorState()
        {
            // Each pointer tool keeps EditingMode at None and changes only the cursor; Selected
            // and Delete hand the canvas to InkCanvas selection with its own cursor. Any other
            // type, such as a shape tool, falls to the cross cursor.
            switch (Owner.SelectType)
            {
                case MouseSelectType.Arrow:
                    UseCustomCursor = true;
                    Cursor = Cursors.Hand;
                    EditingMode = InkCanvasEditingMode.None;
                    break;
                case MouseSelectType.Pen:
                    UseCustomCursor = true;
                    Cursor = Cursors.Pen;
                    EditingMode = InkCanvasEditingMode.None;
                    break;
                case MouseSelectType.Cleaner:
                    UseCustomCursor = true;
                    Cursor = CursorHelper.PointEraserCursor;
                    EditingMode = InkCanvasEditingMode.None;
                    break;
                case MouseSelectType.Picture:
                case MouseSelectType.StudentPicture:
                    UseCustomCursor = true;
                    Cursor = Cursors.Arrow;
                    EditingMode = InkCanvasEditingMode.None;
                    break;
                case MouseSelectType.Selected:
                    UseCustomCursor = false;
                    EditingMode = InkCanvasEditingMode.Select;
                    break;
                case MouseSelectType.Delete:
                    UseCustomCursor = false;
                    EditingMode = InkCanvasEditingMode.Select;
                    break;
                default:
                    UseCustomCursor = true;
                    Cursor = Cursors.Cross;
                    EditingMode = InkCanvasEditingMode.None;
                    break;
            }
        }

        /// <summary>
        /// 初回加载页面时，显示题目内容部分
        /// </summary>
        private void LoadQuestionContent()
        {
            // Runs from the constructor, so every size below scales with the owner's actual size
            // at page creation.
            TextBlock questionTextBlock = new TextBlock();
            if (!string.IsNullOrEmpty(Owner.DefaultLoadString))
            {
                questionTextBlock.Text = Owner.DefaultLoadString;
                // Example: an owner 1000 wide gives a text width of 500 and a max width of 800,
                // with the block placed 105 from the left.
                questionTextBlock.Width = Owner.ActualWidth / 2;
                questionTextBlock.FontSize = 12;
                questionTextBlock.TextAlignment = TextAlignment.Left;
                questionTextBlock.TextWrapping = TextWrapping.WrapWithOverflow;
                questionTextBlock.VerticalAlignment = VerticalAlignment.Top;
                questionTextBlock.MaxWidth = Owner.ActualWidth / 5 * 4;
                InkCanvas.SetLeft(questionTextBlock, 105);
                Children.Add(questionTextBlock);
            }
            // The picture box is 2/3 of the owner's width and 6/7 of its height at 105,105; with
            // Stretch.Uniform the bitmap keeps its aspect ratio inside that box.
            if (!string.IsNullOrEmpty(Owner.DefaultLoadPicturePath))
            {
                string path = Owner.DefaultLoadPicturePath;
                if (!string.IsNullOrEmpty(path))
                {
                    Image image = new Image();
                    image.Stretch = Stretch.Uniform;
                    // The Uri constructor needs an absolute path or URL here; a relative string
                    // makes it throw.
                    image.Source = new BitmapImage(new Uri(path));
                    image.Width = Owner.ActualWidth / 3 * 2;
                    image.Height = Owner.ActualHeight / 7 * 6;
                    image.VerticalAlignment = VerticalAlignment.Top;
                    image.HorizontalAlignment = HorizontalAlignment.Left;
                    InkCanvas.SetLeft(image, 105);
                    InkCanvas.SetTop(image, 105);
                    Children.Add(image);
                }
            }
        }

        /// <summary>
        ///     涉及到绘制时返回true
        /// </summary>
        /// <returns></returns>
        private bool IsDrawing()
        {
            // The same thirteen select types that GetDrawingStroke maps to a stroke, so the
            // drawing handlers never get null from it; any other tool skips stroke handling.
            switch (Owner.SelectType)
            {
                case MouseSelectType.Pen:
                case MouseSelectType.Cleaner:
                case MouseSelectType.ShapePolyLine:
                case MouseSelectType.ShapeRectangle:
                case MouseSelectType.ShapeSquare:
                case MouseSelectType.ShapeEllipse:
                case MouseSelectType.ShapeCircle:
                case MouseSelectType.Shapes:
                case MouseSelectType.ShapeFillRectangle:
                case MouseSelectType.ShapeFillSquare:
                case MouseSelectType.ShapeFillEllipse:
                case MouseSelectType.ShapeFillCircle:
                case MouseSelectType.FillShapes:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        ///     Drop picture when touch or click others place on canvas.
        /// </summary>
        private void DropPicture()
        {
            // Only a grid that is still on the canvas and holds a picture is committed; otherwise
            // nothing happens and _imageGrid is left as it is.
            if (_imageGrid != null && Children.Contains(_imageGrid) && _imageGrid.Children.Count > 0)
            {
                var image = _imageGrid.Children[0] as Image;
                if (image != null)
                {
                    // The end message goes out first because it reads the grid's position and
                    // size, which are gone once the grid is removed below.
                    SendEndOperationImageMessage();
                    // Unhooks the four drag handlers that TeacherLoadPicture attached, so later
                    // mouse input no longer moves a picture.
                    MouseMove -= Window1_MouseMove;
                    MouseLeave -= Window1_MouseLeave;
                    PreviewMouseLeftButtonDown -= myCanvas_PreviewMouseLeftButtonDown;
                    PreviewMouseLeftButtonUp -= DragFinishedMouseHandler;
                    var top = InkCanvas.GetTop(_imageGrid); //drop imageInkCanvas on the inkCanvas
                    var left = InkCanvas.GetLeft(_imageGrid);
                    var height = _imageGrid.ActualHeight;
                    var width = _imageGrid.ActualWidth;
                    // The stroke spans the grid's box with two points, top-left and bottom-right:
                    // a grid at 100,250 sized 800x300 gives points (100,250) and (900,550).
                    var points = new StylusPointCollection();
                    points.Add(new StylusPoint(left, top));
                    points.Add(new StylusPoint(left + width, top + height));
                    ImageStroke imageStroke = GetPictureStroke(points, image.Source, _imageGrid.ImageId, _imageGrid.ImageHttpUrl) as ImageStroke;
                    // Dictionary.Add throws on a key already present, so each picture Tag can be
                    // dropped only once per page.
                    ImageStrokes.Add(_imageGrid.Tag.ToString(), imageStroke);
                    ImageIdList.Add(_imageGrid.Tag.ToString());
                    Strokes.Add(imageStroke);
                    // The live grid leaves the canvas and the stroke now shows the picture;
                    // clearing _imageGrid lets the next picture start fresh.
                    Children.Remove(_imageGrid);
                    _imageGrid = null;
                }
            }
        }

        /// <summary>
        ///     是否在老师端直接加载文档，默认发送
        /// </summary>
        /// <param name="teacherFileInfo"></param>
        /// <param name="sendMessage"></param>
        public void LoadTeacherFile(TeacherFileInfo teacherFileInfo, bool sendMessage = true)
        {
            // The office-file message is queued before the pages are built, and only when
            // sendMessage is true.
            if (sendMessage)
            {
                SendAddOfficeFileMessage(teacherFileInfo);
            }
            AddOfficePages(teacherFileInfo);
        }

        /// <summary>
        /// Builds one page per page of the file, each inserted at index i-1, so pages 1..N take
        /// positions 0..N-1 ahead of any existing pages; with 3 pages and one page already present,
        /// the new ones sit at 0, 1 and 2 and the old one moves to 3. Each page gets its own clone
        /// of the file info with PptIndex set to its 1-based number. An error is logged and ends
        /// the loop, leaving pages already inserted in place.
        /// </summary>
        private void AddOfficePages(TeacherFileInfo fileDetails)
        {
            try
            {
                for (int i = 1; i <= fileDetails.TotalPageNumber; i++)
                {
                    var page = InsertNewPage(i - 1);
                    page.TeacherFileInfo = fileDetails.Clone();
                    page.TeacherFileInfo.PptIndex = i;
                    page.LoadOfficeContent();
                }
                // Index 0 is the first office page just inserted.
                WhiteBoardPage currentSelectedPage = Owner.Pages[0];
                Owner.NavigationTo(currentSelectedPage);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("添加office页面" + ex.Message, ex, ex);
            }
        }

        /// <summary>
        /// Shows one converted page of the office file as a picture, centered at 3/4 of the owner's
        /// size.
        /// </summary>
        private void LoadOfficeContent()
        {
            Image image = new Image();
            image.Stretch = Stretch.Fill;
            string fileUrl = string.Empty;
            // The page URL is formed from PptFileUrl and PptIndex in a layout chosen by Source;
            // any other Source value leaves the URL empty.
            if (TeacherFileInfo.Source == "qiniu")
            {
                fileUrl = TeacherFileInfo.PptFileUrl + "?odconv/jpg/page/" +
                          TeacherFileInfo.PptIndex + "/density/150/quality/80/resize/800";
            }
            else if (TeacherFileInfo.Source == "ownserver")
            {
                fileUrl = TeacherFileInfo.PptFileUrl + "/jpg/" + TeacherFileInfo.PptIndex + "/80/0";
            }
            // The bitmap arrives through the library callback, so the image may still be empty
            // when it is added to the canvas.
            ImageLibrary.GetImageFromLibrary(fileUrl, (bitmap) =>
                {
                    image.Source = bitmap;
                }, false);
            // Example: an owner 1200x800 gives a 900x600 picture at left 150, top 100.
            image.Width = Owner.ActualWidth * 3 / 4;
            image.Height = Owner.ActualHeight * 3 / 4;
            image.VerticalAlignment = VerticalAlignment.Stretch;
            image.HorizontalAlignment = HorizontalAlignment.Stretch;
            InkCanvas.SetLeft(image, (Owner.ActualWidth - image.Width) / 2);
            InkCanvas.SetTop(image, (Owner.ActualHeight - image.Height) / 2);
            Children.Add(image);
            // The page URL is recorded in the id list alongside picture keys.
            ImageIdList.Add(fileUrl);
        }

        /// <summary>
        ///     隐藏旧页 呈现新的页
        /// </summary>
        public void AddNewPage(bool sendMessage = true)
        {
            try
            {
                // CreateNewPage inserts the new page right after this one.
                WhiteBoardPage answerboardPage = CreateNewPage();
                Owner.NavigationTo(answerboardPage);
                if (sendMessage)
                {
                    // On the sending path, the floating picture on this page is committed before
                    // the insert message is queued.
                    DropPicture();
                    // The message carries this page's index plus one, the index the new page took.
                    SendInsertNewPageMessage();
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("添加页面" + ex.Message, ex, ex);
            }
        }

        /// <summary>
        /// 创建新的空白画布
        /// </summary>
        /// <returns></returns>
        public WhiteBoardPage CreateNewPage(bool insert = true)
        {
            // Constructing the page adds its question content and hooks its handlers; nothing
            // navigates to it here.
            WhiteBoardPage page = new WhiteBoardPage(Owner);
            if (insert)
            {
                // If this page is not in the owner's list, IndexOf gives -1 and the new page goes
                // to index 0.
                int index = Owner.Pages.IndexOf(this);
                Owner.Pages.Insert(index + 1, page);
            }
            else
            {
                Owner.Pages.Add(page);
            }
            return page;
        }

        /// <summary>
        ///     在指定位置插入新页
        /// </summary>
        /// <param name="index"></param>
        public WhiteBoardPage InsertNewPage(int index)
        {
            // Unlike CreateNewPage, the position is given directly and no message is sent;
            // AddOfficePages builds its pages with this.
            WhiteBoardPage answerboardPage = new WhiteBoardPage(Owner);
            Owner.Pages.Insert(index, answerboardPage);
            return answerboardPage;
        }

        /// <summary>
        ///     老师端加载图片，shouldUpload为true时上传图片
        /// </summary>
        /// <param name="picturePath"></param>
        /// <param name="strFileKey"></param>
        /// <param name="shouldUpload"></param>
        public void TeacherLoadPicture(string picturePath, string strFileKey, bool shouldUpload)
        {
            // Flow: drop any floating picture, wrap the new one in an ImageGrid sized to fit,
            // center it, attach the resizing adorner and drag handlers, queue a begin message,
            // then upload on a worker thread when sending is allowed and shouldUpload is true.
            BitmapImage pictureSource = new BitmapImage(new Uri(picturePath));
            DropPicture();
            _imageGrid = new ImageGrid();
            Image image = new Image();
            image.Tag = strFileKey;
            // With shouldUpload the grid's URL is the upload prefix plus the key, so the end
            // message later carries it; without it no URL is sent.
            if (shouldUpload)
            {
                _imageGrid.ImageHttpUrl = PrefixAskURL + strFileKey;
            }
            else
            {
                _imageGrid.ImageHttpUrl = null;
            }
            _imageGrid.ImageId = strFileKey;
            _imageGrid.Tag = strFileKey;
            image.Stretch = Stretch.Fill;
            image.Source = pictureSource;
            image.HorizontalAlignment = HorizontalAlignment.Stretch;
            image.VerticalAlignment = VerticalAlignment.Stretch;

            // A picture larger than the owner minus a 200-unit margin on either axis is scaled by
            // the smaller ratio so both sides fit. Example: owner 1000x800 and a 1600x600 picture
            // give limits 800x600 and ratios 0.5 and 1.0, so the picture becomes 800x300, centered
            // at left 100, top 250.
            var imgHeight = pictureSource.PixelHeight;
            var imgWidth = pictureSource.PixelWidth;
            var maxHeight = Owner.ActualHeight - 200;
            var maxWidth = Owner.ActualWidth - 200;
            if (imgHeight > maxHeight || imgWidth > maxWidth)
            {
                var scaleFactor = Math.Min(maxHeight / imgHeight, maxWidth / imgWidth);
                // The int casts truncate, so scaled sizes round down.
                imgHeight = (int)(imgHeight * scaleFactor);
                imgWidth = (int)(imgWidth * scaleFactor);
            }
            _imageGrid.Width = imgWidth;
            _imageGrid.Height = imgHeight;
            InkCanvas.SetLeft(_imageGrid, (Owner.ActualWidth - _imageGrid.Width) / 2);
            InkCanvas.SetTop(_imageGrid, (Owner.ActualHeight - _imageGrid.Height) / 2);

            _imageGrid.Children.Add(image);

            if (!Children.Contains(_imageGrid))
            {
                Children.Add(_imageGrid);
            }

            // These four handlers stay attached until DropPicture or the close button removes
            // them.
            MouseMove += Window1_MouseMove;
            MouseLeave += Window1_MouseLeave;
            PreviewMouseLeftButtonDown += myCanvas_PreviewMouseLeftButtonDown;
            PreviewMouseLeftButtonUp += DragFinishedMouseHandler;

            // The grid is on the canvas before this call, so its adorner layer can be found.
            _adornerLayer = AdornerLayer.GetAdornerLayer(_imageGrid);

            _adornerLayer.Add(new ResizingAdorner(Owner, _imageGrid, picturePath, _imageGrid.Tag.ToString()));

            // Queued after placement because it reads the grid's position and size.
            SendAddImageMessage();

            if (ShouldSendMessage() && shouldUpload)
            {
                // The upload runs off the UI thread on an STA thread; the path and key travel as a
                // two-element array that PutTeacherImage unpacks.
                var t = new Thread(PutTeacherImage);
                t.SetApartmentState(ApartmentState.STA);
                object[] objs = { picturePath, strFileKey };
                t.Start(objs);
            }
        }

        /// <summary>
        /// Student pictures get no floating grid on this canvas: only a begin message with the
        /// picture's pixel size at 0,0 is queued, then an upload on a worker thread when sending is
        /// allowed and shouldUpload is true.
        /// </summary>
        public void StudentUploadPicture(string picturePath, string strFileKey, bool shouldUpload)
        {
            SendStudentUploadPictureMessage(picturePath, strFileKey);
            if (ShouldSendMessage() && shouldUpload)
            {
                var t = new Thread(PutStudentImage);
                t.SetApartmentState(ApartmentState.STA);
                object[] objs = { picturePath, strFileKey };
                t.Start(objs);
            }
        }

        /// <summary>
        /// Worker-thread entry: unpacks the path and key and starts an upload to BucketAsk under
        /// that key with PutTeacherImageFinished as the completion handler; an argument of any
        /// other shape is ignored.
        /// </summary>
        private void PutTeacherImage(object obj)
        {
            var objs = obj as object[];
            if ((objs != null) && objs.Length == 2)
            {
                string filePath = objs[0].ToString();
                string fileKey = objs[1].ToString();
                UploadManagerViewModel.Instance.UploadFile(BucketAsk, filePath, fileKey, null, null, null,
                                        PutTeacherImageFinished);
            }
        }
        /// <summary>
        /// Runs when the upload finishes. Whatever the result, the put is first unhooked and
        /// removed from the upload manager's map. On success the key from the JSON response plus
        /// the prefix forms the picture URL, and the load message is queued through the application
        /// dispatcher because it reads canvas properties owned by the UI thread.
        /// </summary>
        private void PutTeacherImageFinished(object sender, CallRet e)
        {
            var resumablePut = sender as ResumablePut;
            if (resumablePut != null)
            {
                if (UploadManagerViewModel.Instance.PutQiniuMap.ContainsKey(resumablePut))
                {
                    UploadManagerViewModel.Instance.PutQiniuMap[resumablePut].Put.PutFinished -= PutTeacherImageFinished;
                    UploadManagerViewModel.Instance.RemoveItem(resumablePut);
                }
            }
            // A failed upload sends nothing further.
            if (e.OK)
            {
                var jObj = JsonConvert.DeserializeObject(e.Response) as JObject;
                // A response that is not a JSON object, or that has no key field, is ignored.
                if (jObj != null && jObj["key"] != null)
                {
                    string key = jObj["key"].ToString();
                    string imgurl = PrefixAskURL + key;
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            //发送加载图片的消息
                            SendTeacherLoadImageMessage(imgurl, key);
                        }));
                }
            }
        }
        /// <summary>
        /// Same unpacking and upload as PutTeacherImage, with the student completion handler.
        /// </summary>
        private void PutStudentImage(object obj)
        {
            var objs = obj as object[];
            if ((objs != null) && objs.Length == 2)
            {
                string filePath = objs[0].ToString();
                string fileKey = objs[1].ToString();
                UploadManagerViewModel.Instance.UploadFile(BucketAsk, filePath, fileKey, null, null, null,
                                        PutStudentImageFinished);
            }
        }

        /// <summary>
        /// Same clean-up and response handling as PutTeacherImageFinished, but the dispatched
        /// message is the student load message, which carries no position.
        /// </summary>
        private void PutStudentImageFinished(object sender, CallRet e)
        {
            var resumablePut = sender as ResumablePut;
            if (resumablePut != null)
            {
                if (UploadManagerViewModel.Instance.PutQiniuMap.ContainsKey(resumablePut))
                {
                    UploadManagerViewModel.Instance.PutQiniuMap[resumablePut].Put.PutFinished -= PutStudentImageFinished;
                    UploadManagerViewModel.Instance.RemoveItem(resumablePut);
                }
            }
            if (e.OK)
            {
                var jObj = JsonConvert.DeserializeObject(e.Response) as JObject;
                if (jObj != null && jObj["key"] != null)
                {
                    string key = jObj["key"].ToString();
                    string imgurl = PrefixAskURL + key;
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            //发送上传图片的消息
                            SendStudentLoadImageMessage(imgurl, key);
                        }));
                }
            }
        }

        /// <summary>
        /// Leaving the canvas ends a press or drag on the picture, so moves after the pointer
        /// re-enters do not continue it.
        /// </summary>
        private void Window1_MouseLeave(object sender, MouseEventArgs e)
        {
            StopDragging();
            e.Handled = true;
        }

        /// <summary>
        /// On release the final position is reported, subject to the same distance check as moves,
        /// and the drag state is cleared; the event is marked handled.
        /// </summary>
        private void DragFinishedMouseHandler(object sender, MouseButtonEventArgs e)
        {
            var pos = Mouse.GetPosition(this);
            SendImageMoveAndResizeMessage(pos);
            StopDragging();
            e.Handled = true;
        }

        /// <summary>
        /// Both flags are cleared together, and only when a press was active.
        /// </summary>
        private void StopDragging()
        {
            if (_isMouseLeftButtonDownOnPicture)
            {
                _isMouseLeftButtonDownOnPicture = false;
                _isDraggingPicture = false;
            }
        }

        /// <summary>
        /// Moves the floating picture with the pointer, clamping the pointer position first so the
        /// picture stays inside the owner's bounds.
        /// </summary>
        private void Window1_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseLeftButtonDownOnPicture)
            {
                // The drag starts only once the pointer has moved past the owner's minimum drag
                // distance on either axis from the press point.
                if (!_isDraggingPicture)
                {
                    if ((Math.Abs(e.GetPosition(this).X - _pictureStartMovePoint.X)
                        > Owner.MinimumHorizontalDragDistance)
                        || (Math.Abs(e.GetPosition(this).Y - _pictureStartMovePoint.Y)
                        > Owner.MinimumVerticalDragDistance)
                        )
                    {
                        _isDraggingPicture = true;
                    }
                }
                if (_isDraggingPicture)
                {
                    var position = Mouse.GetPosition(this);
                    // Bottom edge: if the picture would pass the owner's height, the pointer is
                    // clamped so the bottom lands on the edge. Example: height 800, picture 300
                    // tall, original top 400, start Y 500; a pointer at 700 would put the bottom
                    // at 900, so Y becomes 800+500-400-300 = 600 and the new top is 500. A picture
                    // already past the edge at the press stays at its original top.
                    if ((position.Y - _pictureStartMovePoint.Y + _pictureOriginalTop + _imageGrid.Height) >
                        Owner.ActualHeight)
                    {
                        if (_pictureOriginalTop + _imageGrid.Height < Owner.ActualHeight)
                        {
                            position.Y = Owner.ActualHeight + _pictureStartMovePoint.Y - _pictureOriginalTop -
                                          _imageGrid.Height;
                        }
                        else
                        {
                            position.Y = _pictureStartMovePoint.Y;
                        }
                    }
                    // Top edge: the pointer is clamped so the new top is 0, or held at the start
                    // point if the picture began at or above 0.
                    if ((position.Y - _pictureStartMovePoint.Y + _pictureOriginalTop) < 0)
                    {
                        if (_pictureOriginalTop > 0)
                        {
                            position.Y = _pictureStartMovePoint.Y - _pictureOriginalTop;
                        }
                        else
                        {
                            position.Y = _pictureStartMovePoint.Y;
                        }
                    }

                    // Left and right edges follow the same rules with the owner's width.
                    if ((position.X - _pictureStartMovePoint.X + _pictureOriginalLeft) < 0)
                    {
                        if (_pictureOriginalLeft > 0)
                        {
                            position.X = _pictureStartMovePoint.X - _pictureOriginalLeft;
                        }
                        else
                        {
                            position.X = _pictureStartMovePoint.X;
                        }
                    }
                    if ((position.X - _pictureStartMovePoint.X + _pictureOriginalLeft + _imageGrid.Width) >
                        Owner.ActualWidth)
                    {
                        if (_pictureOriginalLeft + _imageGrid.Width < Owner.ActualWidth)
                        {
                            position.X = Owner.ActualWidth + _pictureStartMovePoint.X - _pictureOriginalLeft -
                                          _imageGrid.Width;
                        }
                        else
                        {
                            position.X = _pictureStartMovePoint.X;
                        }
                    }
                    // The new position is the clamped pointer minus the press offset inside the
                    // picture.
                    InkCanvas.SetTop(_imageGrid,
                        position.Y - (_pictureStartMovePoint.Y - _pictureOriginalTop));
                    InkCanvas.SetLeft(_imageGrid,
                        position.X - (_pictureStartMovePoint.X - _pictureOriginalLeft));
                    // The move message is queued only when the pointer has moved past the
                    // threshold since the last sent position.
                    SendImageMoveAndResizeMessage(position);
                }
            }
        }

        /// <summary>
        /// Acts only in the two picture modes. A press on an image records the drag start, the
        /// adorner's close button removes the picture and queues a delete, its OK button commits
        /// the picture, and a press on anything that is not a Border commits it too. A Border press
        /// that matches neither button does nothing.
        /// </summary>
        private void myCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((Owner.SelectType == MouseSelectType.Picture) || (Owner.SelectType == MouseSelectType.StudentPicture))
            {
                FrameworkElement feSource = e.OriginalSource as Image;
                if ((e.Source == this) && (feSource != null))
                {
                    // Records the press point and the grid's position for Window1_MouseMove and
                    // sets the shared last position so distance checks start here; marked handled
                    // so the press goes no further.
                    _isMouseLeftButtonDownOnPicture = true;
                    _pictureStartMovePoint = e.GetPosition(this);
                    _lastPositionX = _pictureStartMovePoint.X;
                    _lastPositionY = _pictureStartMovePoint.Y;
                    _pictureOriginalLeft = InkCanvas.GetLeft(_imageGrid);
                    _pictureOriginalTop = InkCanvas.GetTop(_imageGrid);
                    e.Handled = true;
                }
                else
                {
                    // Adorner buttons are told apart by the pointer's original source: a Border
                    // inside a Button, matched against the first adorner's close and OK buttons.
                    Border border = e.OriginalSource as Border;
                    FrameworkElement fe = e.OriginalSource as FrameworkElement;
                    if (border != null)
                    {
                        Button buttonClose = FindFirstVisualParent<Button>(fe);
                        if (buttonClose != null)
                        {
                            _adornerLayer = AdornerLayer.GetAdornerLayer(_imageGrid);
                            var rs = _adornerLayer.GetAdorners(_imageGrid);
                            if (rs != null && rs.Length != 0)
                            {
                                if (buttonClose == ((rs[0] as ResizingAdorner)?.GetCloseButton()))
                                {
                                    // Closing discards the picture: the grid leaves the canvas and
                                    // its drag handlers are removed without a stroke being
                                    // created.
                                    Children.Remove(_imageGrid);
                                    MouseMove -= Window1_MouseMove;
                                    MouseLeave -= Window1_MouseLeave;
                                    PreviewMouseLeftButtonDown -= myCanvas_PreviewMouseLeftButtonDown;
                                    PreviewMouseLeftButtonUp -= DragFinishedMouseHandler;
                                    if (ShouldSendMessage())
                                    {
                                        SendDeleteImageMessage();
                                        _imageGrid = null;
                                    }
                                    return;
                                }
                            }
                            if (rs != null && rs.Length != 0)
                            {
                                if (buttonClose == ((rs[0] as ResizingAdorner)?.GetOkButton()))
                                {
                                    //图片拖拽结束
                                    DropPicture();
                                    return;
                                }
                            }
                        }
                    }
                    else //Cancel Select Picture
                    {
                        DropPicture();
                    }
                }
            }
        }

        /// <summary>
        /// 导航到上一页
        /// </summary>
        public void NavigateToPreviousPage()
        {
            // Two guards apply: the owner's flag and a page index above 0. The floating picture is
            // committed before this page is left.
            if (Owner.CanNavigatePreviousPage)
            {
                try
                {
                    int currentPageIndex = Owner.Pages.IndexOf(this);
                    if (currentPageIndex > 0)
                    {
                        DropPicture();
                        WhiteBoardPage currentSelectedPage = Owner.Pages[currentPageIndex - 1];
                        Owner.NavigationTo(currentSelectedPage);
                        // The change-page message carries the target page's index.
                        SendChangePageMessage(currentSelectedPage);
                    }
                }
                catch (Exception ex)
                {
                    GlobalMethods.LogError("翻到上一页按钮" + ex.Message, ex, ex);
                }
            }
        }

        /// <summary>
        /// 导航到下一页
        /// </summary>
        public void NavigateToNextPage()
        {
            // On the last page, moving forward creates a page after this one and sends the insert
            // message instead of a change-page message.
            if (Owner.CanNavigateNextPage)
            {
                try
                {
                    int currentPageIndex = Owner.Pages.IndexOf(this);
                    if (currentPageIndex < Owner.Pages.Count - 1)
                    {
                        var currentSelectedPage = Owner.Pages[currentPageIndex + 1];
                        Owner.NavigationTo(currentSelectedPage);
                        DropPicture();
                        SendChangePageMessage(currentSelectedPage);
                    }
                    else if (currentPageIndex == Owner.Pages.Count - 1) //add new page
                    {
                        AddNewPage();
                    }
                }
                catch (Exception ex)
                {
                    GlobalMethods.LogError("翻到下一页按钮" + ex.Message, ex, ex);
                }
            }
        }

        /// <summary>
        /// Stylus counterpart of the mouse move handler: appends a point to the current stroke once
        /// the stylus has moved past the minimum drag distance from the last recorded position.
        /// </summary>
        private void AnswerBoardInkCanvas_OnStylusMove(object sender, StylusEventArgs e)
        {
            if (IsDrawing())
            {
                var ptCurrent = e.GetPosition(this);

                // Strokes.Contains skips a stroke that has been removed from the canvas while
                // still referenced.
                if ((_theDrawingStroke != null) && (Strokes.Contains(_theDrawingStroke)))
                {
                    Console.WriteLine(ptCurrent);
                    if ((Math.Abs(ptCurrent.X - _lastPositionX) < Owner.MinimumHorizontalDragDistance)
                        && (Math.Abs(ptCurrent.Y - _lastPositionY) < Owner.MinimumVerticalDragDistance))
                    {
                        return; //如果间隔很小的话跳过
                    }
                    _theDrawingStroke.StylusPoints.Add(new StylusPoint(ptCurrent.X, ptCurrent.Y));
                    if (ShouldSendMessage())
                    {
                        SendMouseMessage(ptCurrent, WhiteboardTag.MSG_TOUCHMOVE);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a stroke with a single point from the current tool; the new stroke replaces any
        /// earlier one still referenced.
        /// </summary>
        private void AnswerBoardInkCanvas_OnStylusDown(object sender, StylusDownEventArgs e)
        {
            if (IsDrawing())
            {
                _theDrawingStroke = null;
                var currentPoint = e.GetPosition(this);
                var stylusPoints = new StylusPointCollection();
                stylusPoints.Add(new StylusPoint(currentPoint.X, currentPoint.Y));
                _theDrawingStroke = (GetDrawingStroke(stylusPoints));
                Strokes.Add(_theDrawingStroke);
                if (ShouldSendMessage())
                {
                    SendMouseMessage(currentPoint, WhiteboardTag.MSG_TOUCHDOWN);
                    // Mouse capture keeps move and up events coming when the pointer leaves the
                    // canvas.
                    CaptureMouse();
                }
            }
        }

        /// <summary>
        /// Adds the final point and ends the stroke, then queues the up message even if no stroke
        /// was active.
        /// </summary>
        private void AnswerBoardInkCanvas_OnStylusUp(object sender, StylusEventArgs e)
        {
            if (IsDrawing())
            {
                var ptCurrent = e.GetPosition(this);

                if ((_theDrawingStroke != null) && (Strokes.Contains(_theDrawingStroke)))
                {
                    _theDrawingStroke.StylusPoints.Add(new StylusPoint(ptCurrent.X, ptCurrent.Y));
                    _theDrawingStroke = null;
                }
                if (ShouldSendMessage())
                {
                    SendMouseMessage(ptCurrent, WhiteboardTag.MSG_TOUCHUP);
                    ReleaseMouseCapture();
                }
            }
        }

        /// <summary>
        /// Mouse events raised for stylus input carry a StylusDevice and are ignored here, so
        /// stylus input is handled once, by the stylus handlers.
        /// </summary>
        private void AnswerBoardInkCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice == null && IsDrawing())
            {
                _theDrawingStroke = null;
                var currentPoint = e.GetPosition(this);
                var stylusPoints = new StylusPointCollection();
                stylusPoints.Add(new StylusPoint(currentPoint.X, currentPoint.Y));
                _theDrawingStroke = (GetDrawingStroke(stylusPoints));
                Strokes.Add(_theDrawingStroke);
                if (ShouldSendMessage())
                {
                    SendMouseMessage(currentPoint, WhiteboardTag.MSG_TOUCHDOWN);
                    CaptureMouse();
                }
            }
        }

        /// <summary>
        /// Requires the left button to be held, so a hovering pointer does not extend the stroke.
        /// </summary>
        private void AnswerBoardInkCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.StylusDevice == null && (e.LeftButton == MouseButtonState.Pressed) && IsDrawing())
            {
                var ptCurrent = e.GetPosition(this);

                if ((_theDrawingStroke != null) && (Strokes.Contains(_theDrawingStroke)))
                {
                    if ((Math.Abs(ptCurrent.X - _lastPositionX) < Owner.MinimumHorizontalDragDistance)
                        && (Math.Abs(ptCurrent.Y - _lastPositionY) < Owner.MinimumVerticalDragDistance))
                    {
                        return; //如果间隔很小的话跳过
                    }
                    _theDrawingStroke.StylusPoints.Add(new StylusPoint(ptCurrent.X, ptCurrent.Y));
                    if (ShouldSendMessage())
                    {
                        SendMouseMessage(ptCurrent, WhiteboardTag.MSG_TOUCHMOVE);
                    }
                }
            }
        }

        /// <summary>
        /// Mouse counterpart of the stylus up handler, with the same final point and up message.
        /// </summary>
        private void AnswerBoardInkCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice == null && IsDrawing())
            {
                var ptCurrent = e.GetPosition(this);

                if ((_theDrawingStroke != null) && (Strokes.Contains(_theDrawingStroke)))
                {
                    _theDrawingStroke.StylusPoints.Add(new StylusPoint(ptCurrent.X, ptCurrent.Y));
                    _theDrawingStroke = null;
                }
                if (ShouldSendMessage())
                {
                    SendMouseMessage(ptCurrent, WhiteboardTag.MSG_TOUCHUP);
                    ReleaseMouseCapture();
                }
            }
        }

        #region 发送消息相关函数

        /// <summary>
        /// All sending is gated by the owner, so every Send method here does nothing when this
        /// returns false.
        /// </summary>
        public bool ShouldSendMessage()
        {
            return Owner.ShouldSendMessage();
        }

        /// <summary>
        ///     发送鼠标事件,这里设置了忽略间隔很小的二次事件
        /// </summary>
        /// <param name="ptCurrent"></param>
        public void SendMouseMessage(Point ptCurrent, int msgtype)
        {
            // Builds a paint-mode message from the point, page index, pen or eraser settings and
            // the owner's size, and keeps the point as the last sent position.
            if (ShouldSendMessage())
            {
                // Only move messages (MSG_TOUCHMOVE) are thinned. Down (MSG_TOUCHDOWN) and up
                // (MSG_TOUCHUP) are always sent.
                if ((msgtype == WhiteboardTag.MSG_TOUCHMOVE)
                    && (Math.Abs(ptCurrent.X - _lastPositionX) < Owner.MinimumHorizontalDragDistance)
                    && (Math.Abs(ptCurrent.Y - _lastPositionY) < Owner.MinimumVerticalDragDistance))
                {
                    return; //如果间隔很小的话跳过
                }
                int pageNum = Owner.Pages.IndexOf(this);
                MouseSendMessageData sendMessageData = new MouseSendMessageData();
                sendMessageData.PenShape = "1";
                sendMessageData.PageSubNum = "0";
                sendMessageData.MsgMode = "paintmode";
                sendMessageData.PenType = "1";
                sendMessageData.PenStyle = "1";
                if (Owner.SelectType == MouseSelectType.Pen)
                {
                    // Color.ToString gives #AARRGGBB, and the hex digits after # are parsed as a
                    // signed int, so opaque colors come out negative: white, #FFFFFFFF, becomes
                    // -1.
                    sendMessageData.PenColor = int.Parse(Owner.PenColor.ToString().Substring(1), NumberStyles.HexNumber).ToString();
                    sendMessageData.PenSize = ((int)Owner.PenThickness).ToString();
                }
                else if (Owner.SelectType == MouseSelectType.Cleaner)
                {
                    sendMessageData.PenColor = int.Parse(Colors.White.ToString().Substring(1), NumberStyles.HexNumber).ToString();
                    sendMessageData.PenSize = ((int)Owner.EraserThickness).ToString();
                }
                // For tools other than pen and eraser, PenColor and PenSize keep the data object's
                // defaults; the eraser size is sent for every tool.
                sendMessageData.EarseSize = ((int)Owner.EraserThickness).ToString();
                // Coordinates and sizes are truncated to whole numbers.
                sendMessageData.MouseX = ((int)ptCurrent.X).ToString();
                sendMessageData.XmppUserName = Owner.OperatorUsername;
                sendMessageData.ScreenWidth = ((int)Owner.ActualWidth).ToString();
                sendMessageData.ScreenHeight = ((int)Owner.ActualHeight).ToString();
                sendMessageData.TimeStamp = "0";
                sendMessageData.MsgType = msgtype.ToString();
                sendMessageData.MouseY = ((int)ptCurrent.Y).ToString();
                // Updating the last position here also moves the baseline the stroke handlers use
                // for point thinning.
                _lastPositionX = ptCurrent.X;
                _lastPositionY = ptCurrent.Y;
                sendMessageData.PageNum = pageNum.ToString();
                Owner.AddMessageToSendQueue(sendMessageData);
            }
        }

        /// <summary>
        /// 发送开始添加图片的消息
        /// </summary>
        private void SendAddImageMessage()
        {
            // Begin message for a picture placed on the canvas, from the grid's attached position
            // and its set Width and Height.
            if (ShouldSendMessage())
            {
                var x = InkCanvas.GetLeft(_imageGrid);
                var y = InkCanvas.GetTop(_imageGrid);
                var pageNum = Owner.Pages.IndexOf(this);
                ImageOperationSendData sendMessageData = new ImageOperationSendData();
                sendMessageData.XmppUserName = Owner.OperatorUsername;
                sendMessageData.MsgMode = "unpaintmode";
                sendMessageData.PageNum = pageNum.ToString();
                sendMessageData.ScreenHeight = ((int)Owner.ActualHeight).ToString();
                sendMessageData.ScreenWidth = ((int)Owner.ActualWidth).ToString();
                sendMessageData.ImageX = ((int)x).ToString();
                sendMessageData.ImageY = ((int)y).ToString();
                sendMessageData.ImageWidth = ((int)_imageGrid.Width).ToString();
                sendMessageData.ImageHeight = ((int)_imageGrid.Height).ToString();
                sendMessageData.ImageId = _imageGrid.Tag.ToString();
                sendMessageData.ImageOperation = "begin";
                Owner.AddMessageToSendQueue(sendMessageData);
            }
        }

        /// <summary>
        /// Reads the file a second time for its pixel size; the picture is reported at 0,0.
        /// </summary>
        private void SendStudentUploadPictureMessage(string fileName, string strFileKey)
        {
            if (ShouldSendMessage())
            {
                var pictureSource = new BitmapImage(new Uri(fileName));
                var pageIndex = Owner.Pages.IndexOf(this);
                ImageOperationSendData sendMessageData = new ImageOperationSendData();
                sendMessageData.XmppUserName = Owner.OperatorUsername;
                sendMessageData.MsgMode = "unpaintmode";
                sendMessageData.PageNum = pageIndex.ToString();
                sendMessageData.ScreenHeight = ((int)Owner.ActualHeight).ToString();
                sendMessageData.ScreenWidth = ((int)Owner.ActualWidth).ToString();
                sendMessageData.ImageX = "0";
                sendMessageData.ImageY = "0";
                sendMessageData.ImageWidth = pictureSource.PixelWidth.ToString();
                sendMessageData.ImageHeight = pictureSource.PixelHeight.ToString();
                sendMessageData.ImageId = strFileKey;
                sendMessageData.ImageOperation = "begin";
                Owner.AddMessageToSendQueue(sendMessageData);
            }
        }

        /// <summary>
        /// Load message after a student upload: page, key and URL only, with no position or size.
        /// </summary>
        private void SendStudentLoadImageMessage(string imgurl, string key)
        {
            if (ShouldSendMessage())
            {
                int pageIndex = Owner.Pages.IndexOf(this);
                ImageOperationSendData sendMessageData = new ImageOperationSendData();
                sendMessageData.XmppUserName = Owner.OperatorUsername;
                sendMessageData.MsgMode = "unpaintmode";
                sendMessageData.PageNum = pageIndex.ToString();
                sendMessageData.ImageId = key;
                sendMessageData.ScreenHeight = ((int)Owner.ActualHeight).ToString();
                sendMessageData.ScreenWidth = ((int)Owner.ActualWidth).ToString();
                sendMessageData.ImageOperation = "load";
                sendMessageData.ImageHttpUri = imgurl;
                Owner.AddMessageToSendQueue(sendMessageData);
            }
        }

        /// <summary>
        /// 发送加载图片的消息
        /// </summary>
        /// <param name="imgurl"></param>
        /// <param name="key"></param>
        private void SendTeacherLoadImageMessage(string imgurl, string key)
        {
            // Runs on the UI thread, queued through the dispatcher after a teacher upload
            // finishes.
            if (ShouldSendMessage())
            {
                var x = 0.0;
                var y = 0.0;
                var width = 0.0;
                var height = 0.0;
                var id = string.Empty;
                // Unless this picture is the one still being placed, its position comes from the
                // stored stroke with the same key. If none is found, zeros and an empty id are sent.
                if (_imageGrid == null || _imageGrid.Tag.ToString() != key)
                {
                    foreach (var imageStroke in ImageStrokes)
                    {
                        // Only a stroke still on the canvas counts, so a removed picture with the
                        // same key is passed over.
                        if (imageStroke.Key == key && Strokes.Contains(imageStroke.Value))
                        {
                            x = imageStroke.Value.Left;
                            y = imageStroke.Value.Top;
                            width = imageStroke.Value.Width;
                            height = imageStroke.Value.Height;
                            // The id sent is the stroke's ViewTag, not the dictionary key.
                            id = imageStroke.Value.ViewTag;
                            break;
                        }
                    }
                }
                else
                {
                    x = InkCanvas.GetLeft(_imageGrid);
                    y = InkCanvas.GetTop(_imageGrid);
                    // Uses the grid's laid-out ActualWidth and ActualHeight.
                    width = _imageGrid.ActualWidth;
                    height = _imageGrid.ActualHeight;
                    id = _imageGrid.Tag.ToString();
                }
                int pageNum = Owner.Pages.IndexOf(this);
                ImageOperationSendData sendMessageData = new ImageOperationSendData();
                sendMessageData.XmppUserName = Owner.OperatorUsername;
                sendMessageData.MsgMode = "unpaintmode";
                sendMessageData.PageNum = pageNum.ToString();
                sendMessageData.ScreenHeight = ((int)Owner.ActualHeight).ToString();
                sendMessageData.ScreenWidth = ((int)Owner.ActualWidth).ToString();
                sendMessageData.ImageX = ((int)x).ToString();
                sendMessageData.ImageY = ((int)y).ToString();
                sendMessageData.ImageWidth = ((int)width).ToString();
                sendMessageData.ImageHeight = ((int)height).ToString();
                sendMessageData.ImageId = id;
                sendMessageData.ImageOperation = "load";
                sendMessageData.ImageHttpUri = imgurl;
                Owner.AddMessageToSendQueue(sendMessageData);
            }
        }

        /// <summary>
        /// Sends the picture's current box when the given point has moved past the drag distance on
        /// either axis since the last sent position; that point then becomes the new baseline.
        /// </summary>
        private void SendImageMoveAndResizeMessage(Point position)
        {
            if (ShouldSendMessage())
            {
                if ((Math.Abs(position.X - _lastPositionX) > Owner.MinimumHorizontalDragDistance)
                    || (Math.Abs(position.Y - _lastPositionY) > Owner.MinimumVerticalDragDistance)
                    )
                {
                    var x = InkCanvas.GetLeft(_imageGrid);
                    var y = InkCanvas.GetTop(_imageGrid);
                    var pageNum = Owner.Pages.IndexOf(this);
                    ImageOperationSendData sendMessageData = new ImageOperationSendData();
                    sendMessageData.XmppUserName = Owner.OperatorUsername;
                    sendMessageData.MsgMode = "unpaintmode";
                    sendMessageData.PageNum = pageNum.ToString();
                    sendMessageData.ScreenHeight = ((int)Owner.ActualHeight).ToString();
                    sendMessageData.ScreenWidth = ((int)Owner.ActualWidth).ToString();
                    sendMessageData.ImageX = ((int)x).ToString();
                    sendMessageData.ImageY = ((int)y).ToString();
                    sendMessageData.ImageWidth = ((int)_imageGrid.ActualWidth).ToString();
                    sendMessageData.ImageHeight = ((int)_imageGrid.ActualHeight).ToString();
                    sendMessageData.ImageId = _imageGrid.Tag.ToString();
                    sendMessageData.ImageOperation = "move";
                    Owner.AddMessageToSendQueue(sendMessageData);
                    _lastPositionX = position.X;
                    _lastPositionY = position.Y;
                }
            }
        }

        /// <summary>
        /// End message for the floating picture; the upload URL is included only when the picture
        /// was meant to be uploaded.
        /// </summary>
        private void SendEndOperationImageMessage()
        {
            if (ShouldSendMessage())
            {
                var x = InkCanvas.GetLeft(_imageGrid);
                var y = InkCanvas.GetTop(_imageGrid);
                var pageNum = Owner.Pages.IndexOf(this);
                ImageOperationSendData sendMessageData = new ImageOperationSendData();
                sendMessageData.XmppUserName = Owner.OperatorUsername;
                sendMessageData.MsgMode = "unpaintmode";
                sendMessageData.PageNum = pageNum.ToString();
                sendMessageData.ScreenHeight = ((int)Owner.ActualHeight).ToString();
                sendMessageData.ScreenWidth = ((int)Owner.ActualWidth).ToString();
                sendMessageData.ImageX = ((int)x).ToString();
                sendMessageData.ImageY = ((int)y).ToString();
                sendMessageData.ImageWidth = ((int)_imageGrid.ActualWidth).ToString();
                sendMessageData.ImageHeight = ((int)_imageGrid.ActualHeight).ToString();
                sendMessageData.ImageId = _imageGrid.Tag.ToString();
                sendMessageData.ImageOperation = "end";
                if (!string.IsNullOrEmpty(_imageGrid.ImageHttpUrl))
                {
                    sendMessageData.ImageHttpUri = _imageGrid.ImageHttpUrl;
                }
                Owner.AddMessageToSendQueue(sendMessageData);
            }
        }

        /// <summary>
        /// Delete message built from the grid's box and Tag.
        /// </summary>
        private void SendDeleteImageMessage()
        {
            if (ShouldSendMessage())
            {
                var x = InkCanvas.GetLeft(_imageGrid);
                var y = InkCanvas.GetTop(_imageGrid);
                var pageNum = Owner.Pages.IndexOf(this);
                ImageOperationSendData sendMessageData = new ImageOperationSendData();
                sendMessageData.XmppUserName = Owner.OperatorUsername;
                sendMessageData.MsgMode = "unpaintmode";
                sendMessageData.PageNum = pageNum.ToString();
                sendMessageData.ScreenHeight = ((int)Owner.ActualHeight).ToString();
                sendMessageData.ScreenWidth = ((int)Owner.ActualWidth).ToString();
                sendMessageData.ImageX = ((int)x).ToString();
                sendMessageData.ImageY = ((int)y).ToString();
                sendMessageData.ImageWidth = ((int)_imageGrid.ActualWidth).ToString();
                sendMessageData.ImageHeight = ((int)_imageGrid.ActualHeight).ToString();
                sendMessageData.ImageId = _imageGrid.Tag.ToString();
                sendMessageData.ImageOperation = "delete";
                Owner.AddMessageToSendQueue(sendMessageData);
            }
        }

        /// <summary>
        /// Office message: page 0, the file URL, its source and its page count.
        /// </summary>
        private void SendAddOfficeFileMessage(TeacherFileInfo fileDetails)
        {
            if (ShouldSendMessage())
            {
                var fileUrl = fileDetails.PptFileUrl;
                AddOfficePictureMessageSendData sendMessageData = new AddOfficePictureMessageSendData();
                sendMessageData.PageNum = "0";
                sendMessageData.ScreenHeight = ((int)Owner.ActualHeight).ToString();
                sendMessageData.MsgType = WhiteboardTag.MSG_UPLOAD_OFFICE.ToString();
                sendMessageData.MsgMode = "uicmdmode";
                sendMessageData.PptFileUrl = fileUrl;
                sendMessageData.Source = fileDetails.Source;
                sendMessageData.TotalNum = fileDetails.TotalPageNumber.ToString();
                sendMessageData.XmppUserName = Owner.OperatorUsername;
                sendMessageData.ScreenWidth = ((int)Owner.ActualWidth).ToString();
                Owner.AddMessageToSendQueue(sendMessageData);
            }
        }

        /// <summary>
        /// PageNum and PageMoveIndex both hold the target page's index.
        /// </summary>
        public void SendChangePageMessage(WhiteBoardPage targetPage)
        {
            if (ShouldSendMessage())
            {
                ChangePageNumberMessageSendData sendMessageData = new ChangePageNumberMessageSendData();
                sendMessageData.PageNum = Owner.Pages.IndexOf(targetPage).ToString();
                sendMessageData.ScreenHeight = ((int)Owner.ActualHeight).ToString();
                sendMessageData.MsgType = WhiteboardTag.MSG_VIEWPAGER_MOVE.ToString();
                sendMessageData.MsgMode = "uicmdmode";
                sendMessageData.PageMoveIndex = Owner.Pages.IndexOf(targetPage).ToString();
                sendMessageData.XmppUserName = Owner.OperatorUsername;
                sendMessageData.ScreenWidth = ((int)Owner.ActualWidth).ToString();
                Owner.AddMessageToSendQueue(sendMessageData);
            }
        }

        /// <summary>
        /// Index of this page plus one, where CreateNewPage put the new page.
        /// </summary>
        public void SendInsertNewPageMessage()
        {
            if (ShouldSendMessage())
            {
                InserNewPageMessageSendData sendMessageData = new InserNewPageMessageSendData();
                sendMessageData.PageNum = (Owner.Pages.IndexOf(this) + 1).ToString();
                sendMessageData.ScreenHeight = ((int)Owner.ActualHeight).ToString();
                sendMessageData.MsgType = WhiteboardTag.MSG_INSERT_NEW_PAGE.ToString();
                sendMessageData.MsgMode = "uicmdmode";
                sendMessageData.XmppUserName = Owner.OperatorUsername;
                sendMessageData.ScreenWidth = ((int)Owner.ActualWidth).ToString();
                Owner.AddMessageToSendQueue(sendMessageData);
            }
        }

        #endregion

        #region 生成图形函数

        /// <summary>
        /// Picture strokes keep the picture's id and URL and take no pen attributes.
        /// </summary>
        private Stroke GetPictureStroke(StylusPointCollection points,
            ImageSource imageSource, string id, string url)
        {
            Stroke pictureStroke = new ImageStroke(points, imageSource, id, url);
            return pictureStroke;
        }

        /// <summary>
        /// The shape factories share one pattern: build the stroke from the points and apply the
        /// owner's pen color, with its thickness as both height and width.
        /// </summary>
        private Stroke GetEllipseStroke(StylusPointCollection points, bool isFill = false)
        {
            EllipseStroke stroke = new EllipseStroke(points, isFill);
            stroke.DrawingAttributes.Color = Owner.PenColor;
            stroke.DrawingAttributes.Height = Owner.PenThickness;
            stroke.DrawingAttributes.Width = Owner.PenThickness;
            return stroke;
        }

        private Stroke GetCircleStroke(StylusPointCollection points, bool isFill = false)
        {
            CircleStroke stroke = new CircleStroke(points, isFill);
            stroke.DrawingAttributes.Color = Owner.PenColor;
            stroke.DrawingAttributes.Height = Owner.PenThickness;
            stroke.DrawingAttributes.Width = Owner.PenThickness;
            return stroke;
        }

        private Stroke GetSquareStroke(StylusPointCollection points, bool isFill = false)
        {
            SquareStroke stroke = new SquareStroke(points, isFill);
            stroke.DrawingAttributes.Color = Owner.PenColor;
            stroke.DrawingAttributes.Height = Owner.PenThickness;
            stroke.DrawingAttributes.Width = Owner.PenThickness;
            return stroke;
        }

        private Stroke GetPenStroke(StylusPointCollection points)
        {
            PenStroke stroke = new PenStroke(points);
            stroke.DrawingAttributes.Color = Owner.PenColor;
            stroke.DrawingAttributes.Height = Owner.PenThickness;
            stroke.DrawingAttributes.Width = Owner.PenThickness;
            return stroke;
        }

        /// <summary>
        /// The eraser is a white pen stroke of eraser thickness, so it paints over ink rather than
        /// removing strokes.
        /// </summary>
        private Stroke GetEraserStroke(StylusPointCollection points)
        {
            PenStroke stroke = new PenStroke(points);
            stroke.DrawingAttributes.Color = Colors.White;
            stroke.DrawingAttributes.Height = Owner.EraserThickness;
            stroke.DrawingAttributes.Width = Owner.EraserThickness;
            return stroke;
        }

        private Stroke GetRectangleStroke(StylusPointCollection points, bool isFill = false)
        {
            RectangleStroke stroke = new RectangleStroke(points, isFill);
            stroke.DrawingAttributes.Color = Owner.PenColor;
            stroke.DrawingAttributes.Height = Owner.PenThickness;
            stroke.DrawingAttributes.Width = Owner.PenThickness;
            return stroke;
        }

        private Stroke GetPolyLineStroke(StylusPointCollection points)
        {
            LineStroke stroke = new LineStroke(points);
            stroke.DrawingAttributes.Color = Owner.PenColor;
            stroke.DrawingAttributes.Height = Owner.PenThickness;
            stroke.DrawingAttributes.Width = Owner.PenThickness;
            return stroke;
        }

        /// <summary>
        /// Maps the tool to a stroke factory; Shapes acts as an outline rectangle and FillShapes as
        /// a filled one. Any tool outside the drawing set yields null.
        /// </summary>
        private Stroke GetDrawingStroke(StylusPointCollection points)
        {
            switch (Owner.SelectType)
            {
                case MouseSelectType.Pen:
                    return GetPenStroke(points);
                case MouseSelectType.Cleaner:
                    return GetEraserStroke(points);
                case MouseSelectType.ShapeRectangle:
                case MouseSelectType.Shapes:
                    return GetRectangleStroke(points, false);
                case MouseSelectType.ShapeSquare:
                    return GetSquareStroke(points, false);
                case MouseSelectType.ShapeEllipse:
                    return GetEllipseStroke(points, false);
                case MouseSelectType.ShapeCircle:
                    return GetCircleStroke(points, false);
                case MouseSelectType.ShapePolyLine:
                    return GetPolyLineStroke(points);
                case MouseSelectType.ShapeFillEllipse:
                    return GetEllipseStroke(points, true);
                case MouseSelectType.ShapeFillCircle:
                    return GetCircleStroke(points, true);
                case MouseSelectType.ShapeFillRectangle:
                case MouseSelectType.FillShapes:
                    return GetRectangleStroke(points, true);
                case MouseSelectType.ShapeFillSquare:
                    return GetSquareStroke(points, true);
                default:
                    return null;
            }
        }

        #endregion
    }
}

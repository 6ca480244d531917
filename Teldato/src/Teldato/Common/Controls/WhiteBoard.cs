/*
 * Hosts a sequence of whiteboard pages in a WPF Frame, tracks the current page, and exchanges
 * drawing and classroom messages with remote participants. Outgoing traffic takes two routes. The
 * Send* methods build typed message objects, convert them to JObject and pass them straight to the
 * output handler. AddMessageToSendQueue instead buffers items that a 50 ms dispatcher timer
 * flushes as one batch. Incoming data enters through Input, is buffered under
 * ReceiveMessageLockObject and drained by HandleMessage, which routes each JObject by msgmode and
 * msgtype to the receive handler along with a per-sender PenAgent. Page actions are forwarded to
 * CurrentPage, classroom actions update ClassroomManager and broadcast a control message, and pen,
 * eraser, tool and member-state properties re-raise their changes as plain .NET events.
 */
using System;
using Teldato.Common.Enums;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Teldato.Common.Controls.Strokes;
using Teldato.Common.Core;
using Teldato.Common.Core.Types;
using System.IO;
using System.Windows.Ink;
using System.Windows.Media;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Navigation;
using System.Collections.Specialized;
using Newtonsoft.Json.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Threading;

namespace Teldato.Common.Controls
{
	public class WhiteBoard : Frame, IWhiteBoard
	{
		/// <summary>
		/// Set only by NavigationTo: true when the current page's index in Pages is greater than
		/// zero.
		/// </summary>
		public static readonly DependencyProperty CanNavigatePreviousPageProperty = DependencyProperty.Register("CanNavigatePreviousPage", typeof(bool), typeof(WhiteBoard), new PropertyMetadata(false));

		/// <summary>
		/// Defaults to true and has a public setter; NavigationTo updates only the previous-page
		/// flag, not this one.
		/// </summary>
		public static readonly DependencyProperty CanNavigateNextPageProperty = DependencyProperty.Register("CanNavigateNextPage", typeof(bool), typeof(WhiteBoard), new PropertyMetadata(true));

		/// <summary>
		/// Backing field for CurrentPage; assigned only in NavigationTo, and only when the frame
		/// has a navigation service.
		/// </summary>
		private WhiteBoardPage _currentPage = null;

		/// <summary>
		/// Used as the sender name on hand-up, class-over, path and image-list messages, and as
		/// this user's key for hand-up state in ClassroomManager.
		/// </summary>
		public string OperatorUsername { get; set; }

		public string DefaultLoadString { get; set; }

		public string DefaultLoadPicturePath { get; set; }

		public System.Windows.Style ResizingAdornerOkButtonStyle { get; set; }

		public System.Windows.Style ResizingAdornerCloseButtonStyle { get; set; }

		/// <summary>
		/// Maps each remote xmppusername to the PenAgent that HandleMessage hands to the receive
		/// handler; entries are added on a sender's first message and are not removed anywhere in
		/// this class.
		/// </summary>
		public Dictionary<string, PenAgent> RemotePenList
		{
			get { return _remotePenList; }
		}

		private Dictionary<string, PenAgent> _remotePenList = new Dictionary<string, PenAgent>();

		public int PageCount
		{
			get { return this.Pages.Count; }
		}

		private NavigationService NavigationService { get; set; }

		public WhiteBoardPage CurrentPage
		{
			get { return _currentPage; }
			private set { _currentPage = value; }
		}

		public bool CanNavigatePreviousPage
		{
			get { return (bool)GetValue(CanNavigatePreviousPageProperty); }
			private set { SetValue(CanNavigatePreviousPageProperty, value); }
		}

		public bool CanNavigateNextPage
		{
			get { return (bool)GetValue(CanNavigateNextPageProperty); }
			set { SetValue(CanNavigateNextPageProperty, value); }
		}

        public ReceiveAndSendMessageData SendMessageData
        { 
			get { return _sendMessageData; }
		}

        /// <summary>
        /// When null, HandleMessage returns at once without draining the receive buffer, so batches
        /// passed to Input keep accumulating in it.
        /// </summary>
        public IReceiveMessageHandler ReceiveReceiveMessageHandler { get; private set; }

        /// <summary>
        /// When null, OutputDirectMessage does nothing and the timer leaves queued items in
        /// SendMessageData.
        /// </summary>
        public IOutputMessageHandlerInterface OutputMessageHandler { get; private set; }

		/// <summary>
		/// Guards SendMessageData and wraps every call into OutputMessageHandler, so a timer flush
		/// and a direct message never run at the same time.
		/// </summary>
		public object SendMessageLockObject = new object();

		public DispatcherTimer SendMessageTimer
		{
			get { return _sendMessageTimer; }
		}

		public ObservableCollection<WhiteBoardPage> Pages
		{
			get { return _pages; }
		}

		public MouseSelectType SelectType
		{
			get { return (MouseSelectType)GetValue(SelectTypeProperty); }
			set { SetValue(SelectTypeProperty, value); }
		}

		public System.Windows.Media.Color PenColor
		{
			get { return (System.Windows.Media.Color)GetValue(PenColorProperty); }
			set { SetValue(PenColorProperty, value); }
		}

		public double EraserThickness
		{
			get { return (double)GetValue(EraserThicknessProperty); }
			set { SetValue(EraserThicknessProperty, value); }
		}

		public double PenThickness
		{
			get { return (double)GetValue(PenThicknessProperty); }
			set { SetValue(PenThicknessProperty, value); }
		}

		/// <summary>
		/// The gate read by ShouldSendMessage; as an auto-property it starts false, so no Send*
		/// method emits anything until a caller sets it.
		/// </summary>
		public bool ShouldOutputData { get; set; }

		public double MinimumHorizontalDragDistance
		{
			get { return _minimumHorizontalDragDistance; }
			set { _minimumHorizontalDragDistance = value; }
		}

		public double MinimumVerticalDragDistance
		{
			get { return _minimumVerticalDragDistance; }
			set { _minimumVerticalDragDistance = value; }
		}

		/// <summary>
		/// Both drag thresholds are copied from the system values when the board is created; later
		/// changes to the system setting are not picked up.
		/// </summary>
		private double _minimumHorizontalDragDistance = SystemParameters.MinimumHorizontalDragDistance;

		private double _minimumVerticalDragDistance = SystemParameters.MinimumVerticalDragDistance;

		private ReceiveAndSendMessageData _sendMessageData = new ReceiveAndSendMessageData();

		/// <summary>
		/// Ticks on the dispatcher thread that created the board; its interval, handler and start
		/// are set in the constructor.
		/// </summary>
		private DispatcherTimer _sendMessageTimer = new DispatcherTimer();

		private ObservableCollection<WhiteBoardPage> _pages = new ObservableCollection<WhiteBoardPage>();

		private ClassroomManager _classroomManager = new ClassroomManager();

		/// <summary>
		/// The metadata default is one collection instance that every WhiteBoard would share, which
		/// is why the constructor gives each instance its own list.
		/// </summary>
		public static readonly DependencyProperty StudentImageListProperty = DependencyProperty.Register("StudentImageList", typeof(ObservableCollection<string>), typeof(WhiteBoard), new PropertyMetadata(new ObservableCollection<string>()));

		public System.Collections.ObjectModel.ObservableCollection<string> StudentImageList
		{
			get { return (ObservableCollection<string>)GetValue(StudentImageListProperty); }
			set { SetValue(StudentImageListProperty, value); }
		}

		public ClassroomManager ClassroomManager
		{
			get { return _classroomManager; }
			set { _classroomManager = value; }
		}

		public static readonly DependencyProperty ClassroomMemberStateProperty =
			DependencyProperty.Register(
				"ClassroomMemberState",
				typeof(ClassroomMemberState),
				typeof(WhiteBoard),
				new PropertyMetadata(ClassroomMemberState.None, OnClassroomMemberStateChanged));

		public ClassroomMemberState ClassroomMemberState
		{
			get { return (ClassroomMemberState)GetValue(ClassroomMemberStateProperty); }
			set { SetValue(ClassroomMemberStateProperty, value); }
		}

		///////////////////////////////////////////////////////////////////////////

		public event DependencyPropertyChangedEventHandler ClassroomMemberStateChanged;

		/// <summary>
		/// Property-changed callback: forwards the change to ClassroomMemberStateChanged with the
		/// original event args, so listeners see both the old and the new state.
		/// </summary>
		private static void OnClassroomMemberStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WhiteBoard me = (WhiteBoard)d;

			if (me != null)
			{
				if (me.ClassroomMemberStateChanged != null)
				{
					me.ClassroomMemberStateChanged(me, e);
				}
			}
		}

		///////////////////////////////////////////////////////////////////////////

		public event DependencyPropertyChangedEventHandler MouseSelectTypeChanged;

		/// <summary>
		/// The same relay pattern as the member-state callback, used for SelectType here and for
		/// pen colour, pen thickness and eraser thickness below. WPF calls these only on real value
		/// changes, never for the registered default.
		/// </summary>
		private static void OnMouseSelectTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WhiteBoard me = d as WhiteBoard;

			if (me != null)
			{
				if (me.MouseSelectTypeChanged != null)
				{
					me.MouseSelectTypeChanged(me, e);
				}
			}
		}

		public event DependencyPropertyChangedEventHandler PenColorChanged;

		private static void OnPenColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WhiteBoard me = d as WhiteBoard;

			if (me != null)
			{
				if (me.PenColorChanged != null)
				{
					me.PenColorChanged(me, e);
				}
			}
		}

		public event DependencyPropertyChangedEventHandler PenThicknessChanged;

		private static void OnPenThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WhiteBoard me = d as WhiteBoard;

			if (me != null)
			{
				if (me.PenThicknessChanged != null)
				{
					me.PenThicknessChanged(me, e);
				}
			}
		}

		public event DependencyPropertyChangedEventHandler EraserThicknessChanged;

		private static void OnEraserThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WhiteBoard me = d as WhiteBoard;

			if (me != null)
			{
				if (me.EraserThicknessChanged != null)
				{
					me.EraserThicknessChanged(me, e);
				}
			}
		}

		///////////////////////////////////////////////////////////////////////////

		private static readonly MouseSelectType DefaultMouseSelectType = MouseSelectType.Pen;

		/// <summary>
		/// A new board starts with MouseSelectType.Pen; OnMouseSelectTypeChanged fires only when a
		/// different value is later assigned.
		/// </summary>
		public static readonly DependencyProperty SelectTypeProperty =
			DependencyProperty.Register(
				"SelectType",
				typeof(MouseSelectType),
				typeof(WhiteBoard),
				new PropertyMetadata(DefaultMouseSelectType, OnMouseSelectTypeChanged));

		private static readonly System.Windows.Media.Color DefaultPenColor = System.Windows.Media.Colors.Black;

		public static readonly DependencyProperty PenColorProperty =
			DependencyProperty.Register("PenColor",
				typeof(System.Windows.Media.Color),
				typeof(WhiteBoard),
				new PropertyMetadata(DefaultPenColor, OnPenColorChanged));

		private static readonly double DefaultPenThickness = 2;

		public static readonly DependencyProperty PenThicknessProperty =
			DependencyProperty.Register("PenThickness",
				typeof(double),
				typeof(WhiteBoard),
				new PropertyMetadata(DefaultPenThickness, OnPenThicknessChanged));

		private static readonly double DefaultEraserThickness = 10;

		public static readonly DependencyProperty EraserThicknessProperty =
			DependencyProperty.Register("EraserThickness",
				typeof(double),
				typeof(WhiteBoard),
				new PropertyMetadata(DefaultEraserThickness, OnEraserThicknessChanged));

		///////////////////////////////////////////////////////////////////////////

		private ReceiveAndSendMessageData ReceiveMessage
		{
			get { return _receiveMessage; }
		}

		/// <summary>
		/// Inbound buffer, filled by Input and emptied by HandleMessage, both under
		/// ReceiveMessageLockObject.
		/// </summary>
		private ReceiveAndSendMessageData _receiveMessage = new ReceiveAndSendMessageData();

		public object ReceiveMessageLockObject = new object();

		/// <summary>
		/// The handlers are stored before Init so later calls can see them. The timer starts at
		/// once, so queued output is flushed every 50 ms from construction onward. Loaded later
		/// calls InitPages again and replaces the first page with a fresh one.
		/// </summary>
		public WhiteBoard(IReceiveMessageHandler receiveHandler = null, IOutputMessageHandlerInterface outputHandler = null)
		{
			GlobalMethods.LogInfo("初始化白板");

			this.ReceiveReceiveMessageHandler = receiveHandler;
			this.OutputMessageHandler = outputHandler;

			Init();

			// With a 50 ms interval, any run of AddMessageToSendQueue calls that lands between two
			// ticks goes out as a single OutputJsonMessage batch.
			SendMessageTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
			SendMessageTimer.Tick += SendMessageTimer_Tick;
			SendMessageTimer.Start();

			// Replaces the shared metadata default with a per-instance list that SaveBitmap
			// appends to.
			this.SetValue(StudentImageListProperty, new ObservableCollection<string>());

			this.Loaded += WhiteBoard_Loaded;
			Pages.CollectionChanged += Pages_CollectionChanged;

			this.Navigated += AnswerFrame_Navigated;
		}

		/// <summary>
		/// Resets the board to one empty page and empties the image directory. StudentImageList is
		/// not cleared here, so paths recorded by SaveBitmap can outlive their files.
		/// </summary>
		public void Init()
		{
			// 初始化白板页
			InitPages();

			NavigationUIVisibility = NavigationUIVisibility.Hidden;

			DeleteAllImages();
		}

		/// <summary>
		/// 判断是否应该发送数据
		/// </summary>
		/// <returns></returns>
		public bool ShouldSendMessage()
		{
			return ShouldOutputData;
		}

		/// <summary>
		/// Returns -1 when the page belongs to another WhiteBoard or is no longer in Pages. For
		/// example, a page taken from a previous InitPages run is no longer in Pages, so the result
		/// is -1.
		/// </summary>
		public int GetPageIndex(WhiteBoardPage page)
		{
			if (page.Owner == this //确保在本实例
				&& Pages.Contains(page))
			{
				return Pages.IndexOf(page);
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// Grows the page list on demand. With 2 pages and pageIndex 4, newPageCount = 4 - 2 + 1 =
		/// 3, so CreateNewPage runs three times and the indexer relies on each call having added
		/// one page. An index already in range skips growth, and a negative index makes the indexer
		/// throw.
		/// </summary>
		public WhiteBoardPage GetPageByIndex(int pageIndex)
		{
			if (pageIndex >= Pages.Count)
			{
				int newPageCount = pageIndex - Pages.Count + 1;
				for (int i = 0; i < newPageCount; ++i)
				{
					// Growth goes through CurrentPage, so CurrentPage must already be set.
					CurrentPage.CreateNewPage(insert: false);
				}
			}

			return Pages[pageIndex];
		}

		/// <summary>
		/// Only buffers the message; SendMessageTimer_Tick passes the buffer to
		/// OutputMessageHandler.OutputJsonMessage on its next tick.
		/// </summary>
		public void AddMessageToSendQueue(object message)
		{
			lock (SendMessageLockObject)
			{
				SendMessageData.XmppData.Add(message);
			}
		}

        /// <summary>
        /// Sends immediately, bypassing both the queue and the ShouldSendMessage gate; the Send*
        /// methods check the gate before calling here.
        /// </summary>
        public void OutputDirectMessage(JObject jObject, string msgType)
        {
            if (OutputMessageHandler != null)
            {
                lock (SendMessageLockObject)
                {
                    OutputMessageHandler.OutputDirectMessage(jObject, msgType);
                }
            }
        }

		/// <summary>
		/// Any exception, such as a missing directory or a locked file, is caught and ignored. The
		/// first file that cannot be deleted ends the loop and leaves the remaining files in place.
		/// </summary>
		private void DeleteAllImages()
		{
			try
			{
				var files = System.IO.Directory.GetFiles(GlobalMethods.GetBinImagePath());
				foreach (var file in files)
				{
					var fileInfo = new System.IO.FileInfo(file);
					fileInfo.Delete();
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Clears every page and navigates to a single new one; Init calls it and so does the
		/// Loaded handler.
		/// </summary>
		public void InitPages()
		{
			Pages.Clear();
			var page = new WhiteBoardPage(this);
			this.Pages.Add(page);
			NavigationTo(page);
		}

		#region public user & student & teacher actions

		/// <summary>
		/// Reverses the colour encoding used in SendSyncPathMessage: the int is written as
		/// lowercase hex and split into AA, RR, GG and BB pairs. Negative ints come out as
		/// two's-complement hex, so -16777216 gives "ff000000", which is opaque black. The string
		/// must have exactly eight digits, so the alpha byte must be at least 0x10; a shorter
		/// string makes Substring throw ArgumentOutOfRangeException.
		/// </summary>
		public static System.Windows.Media.Color HexToColor(int hex)
		{
			string str = Convert.ToString(hex, 16);

			string a = str.Substring(0, 2);
			string r = str.Substring(2, 2);
			string g = str.Substring(4, 2);
			string b = str.Substring(6, 2);

			return System.Windows.Media.Color.FromArgb(Convert.ToByte(a, 16), Convert.ToByte(r, 16), Convert.ToByte(g, 16), Convert.ToByte(b, 16));
		}

		/// <summary>
		/// Writes the image as a JPEG named by a new GUID into the bin image directory, then
		/// records the full path in StudentImageList. Dispatcher.Invoke runs the add synchronously
		/// on the UI thread, so the bound collection is only changed there even when this method
		/// runs on a worker thread.
		/// </summary>
		public void SaveBitmap(System.Drawing.Image image)
		{
			string imagePath = GlobalMethods.GetBinImagePath();
			Guid guid = Guid.NewGuid();
			string fullImageFilePath = imagePath + "\\" + guid + ".jpg";
			FileStream fs = new FileStream(fullImageFilePath, FileMode.Create, FileAccess.ReadWrite);
			image.Save(fs, ImageFormat.Jpeg);
			fs.Close();

			System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
			{
				this.StudentImageList.Add(fullImageFilePath);
			}));
		}
		#endregion

		#region 发送消息

		/// <summary>
		/// Passes the caller's synchronization object through unchanged, using its own MsgType as
		/// the message type.
		/// </summary>
		public void SendSyncIndexMessage(SynchronizationMessageData synchronization)
		{
			if (ShouldSendMessage())
			{
				this.OutputDirectMessage(JObject.FromObject(synchronization), synchronization.MsgType);
			}
		}

		/// <summary>
		/// Each ControlMessage sender below follows the same shape: it sets a fixed msgtype, fills
		/// Username when the message names a user, and outputs directly instead of going through
		/// the timer queue.
		/// </summary>
		private void SendAuthorizationStartMessage(string username)
		{
			if (ShouldSendMessage())
			{
				var message = new ControlMessage();
				message.MsgType = "authorizationstart";
				message.Username = username;
				this.OutputDirectMessage(JObject.FromObject(message), message.MsgType);
			}
		}
		private void SendAuthorizationStopMessage(string username)
		{
			if (ShouldSendMessage())
			{
				var message = new ControlMessage();
				message.MsgType = "authorizationstop";
				message.Username = username;
				this.OutputDirectMessage(JObject.FromObject(message), message.MsgType);
			}
		}

		/// <summary>
		/// The reset message is a bare JObject that carries only msgtype.
		/// </summary>
		public void SendResetMessage()
		{
			if (ShouldSendMessage())
			{
				JObject json = new JObject();
				json["msgtype"] = "resetlessonstate";
				this.OutputDirectMessage(JObject.FromObject(json), "resetlessonstate");
			}
		}

		public void SendOpenVideoMessage(string username)
		{
			if (ShouldSendMessage())
			{
				var message = new ControlMessage();
				message.MsgType = "openvideo";
				message.Username = username;
				this.OutputDirectMessage(JObject.FromObject(message), message.MsgType);
			}
		}

		/// <summary>
		/// Unlike openvideo, this message carries no Username.
		/// </summary>
		public void SendCloseVideoMessage()
		{
			if (ShouldSendMessage())
			{
				var message = new ControlMessage();
				message.MsgType = "closevideo";
				this.OutputDirectMessage(JObject.FromObject(message), message.MsgType);
			}
		}

		/// <summary>
		/// Hand-up and un-hand-up always name OperatorUsername, the local user, instead of taking a
		/// parameter.
		/// </summary>
		private void SendHandUpMessage()
		{
			if (ShouldSendMessage())
			{
				var message = new ControlMessage();
				message.MsgType = "handup";
				message.Username = this.OperatorUsername;
				this.OutputDirectMessage(JObject.FromObject(message), message.MsgType);
			}
		}

		private void SendUnhandUpMessage()
		{
			if (ShouldSendMessage())
			{
				var message = new ControlMessage();
				message.MsgType = "unhandup";
				message.Username = this.OperatorUsername;
				this.OutputDirectMessage(JObject.FromObject(message), message.MsgType);
			}
		}

		/// <summary>
		/// Reuses the insert-page payload type to carry lesson-over data. msgtype is the enum
		/// member name from WhiteboardTag.MSG_LESSON_OVER.ToString(), and PageNum is -1 if
		/// CurrentPage is not in Pages. The screen size is ActualWidth and ActualHeight truncated
		/// to whole pixels.
		/// </summary>
		public void SendClassIsOverMessage()
		{
			if (ShouldSendMessage())
			{
				InserNewPageMessageSendData newPage = new InserNewPageMessageSendData();
				newPage.PageNum = Pages.IndexOf(CurrentPage).ToString();
				newPage.ScreenHeight = ((int)(this.ActualHeight)).ToString();
				newPage.MsgType = WhiteboardTag.MSG_LESSON_OVER.ToString();
				newPage.MsgMode = "uicmdmode";
				newPage.XmppUserName = this.OperatorUsername;
				newPage.ScreenWidth = ((int)(this.ActualWidth)).ToString();

				this.OutputDirectMessage(JObject.FromObject(newPage), newPage.MsgType);
			}
		}

		/// <summary>
		/// Sends every PenStroke on the current page as a path with colour, width and raw stylus
		/// points; OfType skips strokes of any other type.
		/// </summary>
		public void SendSyncPathMessage()
		{
			if (ShouldSendMessage())
			{
				SyncPathMessageSendData data = new SyncPathMessageSendData();
				data.PageNum = Pages.IndexOf(CurrentPage).ToString();
				data.ScreenHeight = ((int)(this.ActualHeight)).ToString();
				data.MsgType = "syncpath";
				data.XmppUserName = this.OperatorUsername;
				data.ScreenWidth = ((int)(this.ActualWidth)).ToString();

				data.Path = new List<PathSendData>();
				var strokes = CurrentPage.Strokes.OfType<PenStroke>();
				foreach (var stroke in strokes)
				{
					PathSendData path = new PathSendData();
					// Color.ToString gives "#AARRGGBB". Dropping the '#' and parsing the rest as
					// hex yields a signed int, so "#FF000000" becomes -16777216, which HexToColor
					// turns back into the same colour.
					path.PenColor = int.Parse(stroke.DrawingAttributes.Color.ToString().Substring(1), System.Globalization.NumberStyles.HexNumber).ToString();
					// Stroke width is truncated, not rounded: 2.7 becomes "2".
					path.PenSize = ((int)(stroke.DrawingAttributes.Width)).ToString();
					path.Points = new List<System.Windows.Point>();
					foreach (var point in stroke.StylusPoints)
					{
						path.Points.Add(new System.Windows.Point(point.X, point.Y));
					}
					data.Path.Add(path);
				}

				this.OutputDirectMessage(JObject.FromObject(data), data.MsgType);
			}
		}

		/// <summary>
		/// Builds one entry per page that has a teacher file and one per image stroke, then sends
		/// them in messages of at most ten entries. Any exception is logged and stops everything
		/// not yet sent.
		/// </summary>
		public void SendSyncImageListMessage()
		{
			if (ShouldSendMessage())
			{
				try
				{
					List<SyncImageSendData> imageList = new List<SyncImageSendData>();

					foreach (WhiteBoardPage page in this.Pages)
					{
						// PPT
						if (page.TeacherFileInfo != null)
						{
							SyncImageSendData ppt = new SyncImageSendData();
							ppt.ImageType = "PPT";
							ppt.PageNum = Pages.IndexOf(page).ToString();
                            // The URL is built from PptFileUrl and PptIndex in a different format
                            // for each of the two recognised Source values. For any other Source
                            // the entry is still added, with no URI assigned here.
                            if (page.TeacherFileInfo.Source == "qiniu")
							{
								ppt.ImageHttpUri = page.TeacherFileInfo.PptFileUrl + "?odconv/jpg/page/" + page.TeacherFileInfo.PptIndex + "/density/150/quality/80/resize/800";
							}
                            else if (page.TeacherFileInfo.Source == "ownserver")
							{
								ppt.ImageHttpUri = page.TeacherFileInfo.PptFileUrl + "/jpg/" + page.TeacherFileInfo.PptIndex + "/80/0";
							}
							imageList.Add(ppt);
						}

						// 图像
						foreach (ImageStroke imageStroke in page.ImageStrokes.Values)
						{
							// ImageId comes from the stroke's ViewTag, and the size and position
							// are truncated to ints before being sent as strings.
							SyncImageSendData image = new SyncImageSendData();
							image.ImageType = "IMG";
							image.ImageId = imageStroke.ViewTag;
							image.PageNum = Pages.IndexOf(page).ToString();
							image.ImageHeight = ((int)(imageStroke.Height)).ToString();
							image.ImageWidth = ((int)(imageStroke.Width)).ToString();
							image.ImageHttpUri = imageStroke.HttpUrl;
							image.ImageX = ((int)imageStroke.Left).ToString();
							image.ImageY = ((int)imageStroke.Top).ToString();

							imageList.Add(image);
						}
					}

					// Sender, page count, current page and screen size are set once and repeated
					// in every chunk sent from this object.
					SyncImageListSendData syncImageListdata = new SyncImageListSendData();
					syncImageListdata.XmppUserName = this.OperatorUsername;
					syncImageListdata.TotalPages = this.Pages.Count.ToString();
					syncImageListdata.PageNum = Pages.IndexOf(CurrentPage).ToString();
					syncImageListdata.MsgType = "syncimagelist";
					syncImageListdata.ScreenHeight = ((int)(this.ActualHeight)).ToString();
					syncImageListdata.ScreenWidth = ((int)(this.ActualWidth)).ToString();

					// Chunking example: 23 entries go out as three messages of 10, 10 and 3. The
					// same object is reused, and JObject.FromObject builds a separate token tree
					// before Clear empties the list, so messages already sent keep their entries.
					while (imageList.Count > 0)
					{
						SyncImageSendData currentImage = imageList[0];
						syncImageListdata.ImageList.Add(currentImage);
						if (syncImageListdata.ImageList.Count == 10)
						{
							this.OutputDirectMessage(JObject.FromObject(syncImageListdata), syncImageListdata.MsgType);

							syncImageListdata.ImageList.Clear();
						}

						imageList.RemoveAt(0);
					}

					// Sends the leftover partial chunk. When there were no entries at all, no
					// image-list message is sent.
					if (syncImageListdata.ImageList.Count > 0)
					{
						this.OutputDirectMessage(JObject.FromObject(syncImageListdata), syncImageListdata.MsgType);
						syncImageListdata.ImageList.Clear();
					}
				}
				catch (Exception ex)
				{
					GlobalMethods.LogError("发送同步图片消息出错", ex);
				}
			}
		}

		#endregion

		#region receive messages

		/// <summary>
		/// Copies the receive buffer to a local list under the lock and processes it outside the
		/// lock, so threads calling Input wait only for the copy, not for handler work. The foreach
		/// casts every queued item to JObject.
		/// </summary>
		public void HandleMessage()
		{
			if (ReceiveReceiveMessageHandler == null)
			{
				return;
			}

			List<object> messageList = new List<object>();

			lock (ReceiveMessageLockObject)
			{
				ReceiveMessage.XmppData.ForEach(i =>
					{
						messageList.Add(i);
					});
				ReceiveMessage.XmppData.Clear();
			}

			if (messageList.Count > 0)
			{
				foreach (JObject message in messageList)
				{
					// Per-message try: a message without msgmode or xmppusername gets null from
					// the indexer, ToString then throws, and the error is logged before the loop
					// moves to the next message.
					try
					{
						string msgmode = message["msgmode"].ToString();
						string xmppUsername = message["xmppusername"].ToString();
						// A PenAgent is created on a sender's first message of any mode, including
						// modes that nothing below handles.
						if (!RemotePenList.ContainsKey(xmppUsername))
						{
							RemotePenList[xmppUsername] = new PenAgent(this);
						}

						PenAgent penAgent = RemotePenList[xmppUsername];

						// In paintmode, msgtype "1", "2" and "3" go to the pen down, move and up
						// handlers, all with a MouseReceiveMessageData payload; any other msgtype
						// is ignored.
						if (msgmode == "paintmode")
						{
							string msgtype = message["msgtype"].ToString();
							switch (msgtype)
							{
								case "1":
									{
										MouseReceiveMessageData penData = JsonConvert.DeserializeObject<MouseReceiveMessageData>(message.ToString());

										ReceiveReceiveMessageHandler.HandlePenDownMessage(penAgent, penData);
									}
									break;
								case "2":
									{
										MouseReceiveMessageData penData = JsonConvert.DeserializeObject<MouseReceiveMessageData>(message.ToString());

										ReceiveReceiveMessageHandler.HandlePenMoveMessage(penAgent, penData);
									}
									break;
								case "3":
									{
										MouseReceiveMessageData penData = JsonConvert.DeserializeObject<MouseReceiveMessageData>(message.ToString());

										ReceiveReceiveMessageHandler.HandlePenUpMessage(penAgent, penData);
									}
									break;
							}
						}
						else if (msgmode == "unpaintmode")
						{
							// NullValueHandling.Ignore makes JSON nulls leave the target
							// properties at their existing values instead of assigning null.
							JsonSerializerSettings jSetting = new JsonSerializerSettings();
							jSetting.NullValueHandling = NullValueHandling.Ignore;
							ImageOperationReceiveData imageData = JsonConvert.DeserializeObject<ImageOperationReceiveData>(message.ToString(), jSetting);

							// An ImageOperation that matches no case, including null, falls
							// through the switch and the message is dropped.
							string operation = imageData.ImageOperation;
							switch (operation)
							{
								case "begin":
									ReceiveReceiveMessageHandler.HandleImageBeginMessage(penAgent, imageData);
									break;
								case "UploadImage":
									ReceiveReceiveMessageHandler.HandleUploadImageMessage(penAgent, imageData);
									break;
								case "load":
									ReceiveReceiveMessageHandler.HandleImageLoadMessage(penAgent, imageData);
									break;
								case "move":
									ReceiveReceiveMessageHandler.HandleImageMoveMessage(penAgent, imageData);
									break;
								case "resize":
									ReceiveReceiveMessageHandler.HandleImageResizeMessage(penAgent, imageData);
									break;
								case "end":
									ReceiveReceiveMessageHandler.HandleImageEndMessage(penAgent, imageData);
									break;
								case "delete":
									ReceiveReceiveMessageHandler.HandleImageDeleteMessage(penAgent, imageData);
									break;
							}
						}
						else if (msgmode == "uicmdmode")
						{
							string msgtype = message["msgtype"].ToString();
							switch (msgtype)
							{
								case "8":// 功能按键事件
									ButtonClickMessageReceiveData pressButtonData = JsonConvert.DeserializeObject<ButtonClickMessageReceiveData>(message.ToString());
									int pressButtonId = pressButtonData.ButtonId;
									switch (pressButtonId)
									{
										case 17825793:// 上一页
											break;
										case 17825794://下一页
											break;
										case 17825795:
											break;
										case 17825796:// 放大
											break;
										case 17825797:// 缩小
											break;
										case 17825798:// 橡皮
											break;
										case 17825799:// 照片
											break;
										case 17825800:// 图片
											break;
										case 17825801:// PDF
											break;
										case 17825802:// 截图
											break;
										case 17825803:// 剪切板
											break;
										case 17825804:// 白板
											break;
										case 17825805:// 清屏
											break;
										case 17825806:// 教材
											break;
										case 17825807:// 画笔
											break;
										case 17825808:// 箭头
											break;
										case 17825809:// 方框
											break;
										case 17825810:// 椭圆
											break;
										case 17825811:// 三角
											break;
										case 17825812:// 直线
											break;
										case 17825813:// 菱形
											break;
										case 17825814:// 五角星
											break;
										case 17825815:// 七角星
											break;
										case 17825816:// 李萨茹图形
											break;
										case 17825817:// 平行四边形
											break;
										case 17825818:// 梯形
											break;
										case 17825819:// 五边形
											break;
										case 17825820:// 北斗星
											break;
										case 17825821:// 回退
											break;
										case 17825822:// 解压
											break;
										case 17825823:
											break;
										case 17825824:
											break;
										case 17825825:
											break;
										case 17825826:// 移动
											break;
										case 17825827:
											break;
										case 17825828:
											break;
										case 17825829:// 细线
											break;
										case 17825830:// 中线
											break;
										case 17825831:// 粗线
											break;
										case 17825832:
											break;
										case 17825833:
											break;
										case 17825834:
											break;
										case 17825835:// 左对齐
											break;
										case 17825836:// 右边
											break;
										case 17825837:// 居中
											break;
										case 17825838:// 居下
											break;
										case 17825839:// 居上
											break;
										case 17825840:// 水平居中
											break;
									}
									break;
								// Types "10", "16" and "17" are deserialized into their own
								// payload types before the handler call; "18" needs no payload,
								// only the sender's PenAgent.
								case "10":// 插入新页
									InserNewPageMessageReceiveData insertNewPageData = JsonConvert.DeserializeObject<InserNewPageMessageReceiveData>(message.ToString());
									ReceiveReceiveMessageHandler.HandleInsertNewPageMessage(penAgent, insertNewPageData);
									break;
								case "16":// 翻页
									ChangePageNumberMessageReceiveData changedPageData = JsonConvert.DeserializeObject<ChangePageNumberMessageReceiveData>(message.ToString());
									ReceiveReceiveMessageHandler.HandleTurnPageMessage(penAgent, changedPageData);
									break;
								case "17":// 插入文件
									AddOfficePictureMessageReceiveData addOfficePictureData = JsonConvert.DeserializeObject<AddOfficePictureMessageReceiveData>(message.ToString());
									ReceiveReceiveMessageHandler.HandleAddOfficeFileMessage(penAgent, addOfficePictureData);
									break;
								case "18":// 下课
									{
										ReceiveReceiveMessageHandler.HandleClassIsOverMessage(penAgent);
									}
									break;
							}
						}
					}
					catch (Exception ex)
					{
						GlobalMethods.LogError("处理消息出错", ex);
					}
				}
			}
		}

		/// <summary>
		/// Runs every 50 ms on the dispatcher thread. It moves the queued items into a fresh
		/// container, clears the queue and calls OutputJsonMessage while still holding
		/// SendMessageLockObject, so AddMessageToSendQueue callers block until the output returns.
		/// An empty queue produces no call.
		/// </summary>
		void SendMessageTimer_Tick(object sender, EventArgs e)
		{
			// 发送xmpp消息
			if (OutputMessageHandler != null)
			{
				var tempSendJsonData = new Core.Types.ReceiveAndSendMessageData();

				lock (SendMessageLockObject)
				{
					if (SendMessageData.XmppData.Count > 0)
					{
						SendMessageData.XmppData.ForEach(i =>
							{
								tempSendJsonData.XmppData.Add(i);
							});
						SendMessageData.XmppData.Clear();

						OutputMessageHandler.OutputJsonMessage(tempSendJsonData);
					}
				}
			}
		}

		private void AnswerFrame_Navigated(object sender, NavigationEventArgs e)
		{
			var page = e.Content as WhiteBoardPage;
		}

		/// <summary>
		/// Rebuilds the page list, discarding the page created by the constructor's Init. WPF can
		/// raise Loaded again when the control re-enters the visual tree, and each time the pages
		/// are reset.
		/// </summary>
		private void WhiteBoard_Loaded(object sender, RoutedEventArgs e)
		{
			InitPages();
		}

		private void Pages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		}

		#endregion

		/// <summary>
		/// When the frame has no navigation service, nothing changes, not even CurrentPage.
		/// Otherwise it navigates, sets CurrentPage and sets CanNavigatePreviousPage to true only
		/// for an index above zero. A page missing from Pages has index -1 and so gets false.
		/// </summary>
		public void NavigationTo(WhiteBoardPage page)
		{
			if (base.NavigationService != null)
			{
				base.NavigationService.Navigate(page);

				this.CurrentPage = page;

				int pageIndex = Pages.IndexOf(CurrentPage);

				if (pageIndex > 0)
				{
					CanNavigatePreviousPage = true;
				}
				else
				{
					CanNavigatePreviousPage = false;
				}
			}
		}

		/// <summary>
		/// These page-level actions delegate to CurrentPage and throw NullReferenceException if no
		/// navigation has set it yet.
		/// </summary>
		public void NavigateToNextPage()
		{
			CurrentPage.NavigateToNextPage();
		}

		public void NavigateToPreviousPage()
		{
			CurrentPage.NavigateToPreviousPage();
		}

		/// <summary>
		/// Adding a page and loading a teacher file pass sendMessage: true, while the picture
		/// methods pass the caller's shouldUpload flag instead.
		/// </summary>
		public void AddNewPage()
		{
			CurrentPage.AddNewPage(sendMessage: true);
		}

		public void LoadTeacherFile(TeacherFileInfo teacherFileInfo)
		{
			CurrentPage.LoadTeacherFile(teacherFileInfo, sendMessage: true);
		}

		public void TeacherLoadPicture(string picturePath, string strFileKey, bool shouldUpload)
		{
			CurrentPage.TeacherLoadPicture(picturePath, strFileKey, shouldUpload);
		}

		public void StudentUploadPicture(string picturePath, string strFileKey, bool shouldUpload)
		{
			CurrentPage.StudentUploadPicture(picturePath, strFileKey, shouldUpload);
		}

		/// <summary>
		/// Sends the start message before updating ClassroomManager.
		/// </summary>
		public void SetAuthorizationStudent(string username)
		{
			this.SendAuthorizationStartMessage(username);

			ClassroomManager.SetAuthorizationStudent(username);
		}

		/// <summary>
		/// Clears the authorized student by passing null, whatever username was given; the name is
		/// used only in the stop message.
		/// </summary>
		public void StopAuthorizationStudent(string username)
		{
			this.SendAuthorizationStopMessage(username);

			ClassroomManager.SetAuthorizationStudent(null);
		}

		/// <summary>
		/// Broadcasts the reset first, then resets local student state in ClassroomManager.
		/// </summary>
		public void ResetStudentsState()
		{
			this.SendResetMessage();

			ClassroomManager.ResetStudentsState();
		}

		/// <summary>
		/// Updates ClassroomManager, broadcasts, then sets ClassroomMemberState, which raises
		/// ClassroomMemberStateChanged through the property callback only if the state actually
		/// changes.
		/// </summary>
		public void Handup()
		{
			ClassroomManager.StudentHandup(this.OperatorUsername);

			this.SendHandUpMessage();

			this.ClassroomMemberState = ClassroomMemberState.Handup;
		}

		/// <summary>
		/// Mirror of Handup, returning the local state to ClassroomMemberState.None.
		/// </summary>
		public void Unhandup()
		{
			ClassroomManager.StudentUnhandup(this.OperatorUsername);

			this.SendUnhandUpMessage();

			this.ClassroomMemberState = ClassroomMemberState.None;
		}

		/// <summary>
		/// Appends the incoming batch under the lock, then processes it right away on the caller's
		/// thread through HandleMessage, which also drains anything left from earlier calls. A null
		/// jsonData throws before anything is queued.
		/// </summary>
		public void Input(Core.Types.ReceiveAndSendMessageData jsonData)
		{
			lock (ReceiveMessageLockObject)
			{
				jsonData.XmppData.ForEach(i =>
					{
						ReceiveMessage.XmppData.Add(i);
					});
			}

			HandleMessage();
		}
	}
}

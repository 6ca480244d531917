/*
 * Runs the whiteboard window's session logic: drawing settings, relaying strokes and page commands
 * through chat rooms, downloading replay files, and placing child windows. AddMessageToSendQueue
 * queues outgoing items, and SendMessageTimer_Tick sends them every 180 ms as one numbered batch,
 * rotating through ChatRoomList and mirroring each batch over XMPP.
 * ChatRoomApi_ReceiveMessageHandler acts on "msgtype" control messages at once and holds numbered
 * batches back. HandleReceiveMessage releases those batches in order every 30 ms, and
 * HandleMessage applies them through one PenAgent per sender. Three lock objects guard the buffers
 * shared with SDK callback threads. The constructor runs InitBoradMode, Loaded joins the rooms for
 * cloud lessons, and LoginChatroomCompleted starts the receive and member timers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using MelvoLor.Classes;
using MelvoLor.Controls;
using MelvoLor.Controls.WhiteBoard;
using MelvoLor.Core;
using MelvoLor.Core.Helpers;
using MelvoLor.Helper;
using MelvoLor.RenbeVel;
using MelvoLor.View;
using MelvoLor.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NIMChatRoom;

namespace MelvoLor
{
    public partial class AnswerBoard
    {
        #region 画笔工具栏
        /// <summary>
        /// Serves only as the registered default of PenColorProperty. InitMicroLesson,
        /// InitQuestionAnswer and InitCloudLesson each overwrite PenColor with blue or black during
        /// construction, so this colour shows only until InitBoradMode has run.
        /// </summary>
        private static readonly Color DefaultPenColor = Colors.Black; // 默认画笔颜色
        private static readonly double DefaultPenThickness = 2; // 默认画笔粗细
        private static readonly double DefaultEraserThickness = 10; // 默认橡皮大小
        private static readonly MouseSelectType DefaultMouseSelectType = MouseSelectType.Pen; // 默认鼠标类型

        /// <summary>
        /// Created in InitBoradMode and given its Owner in AnswerFrame_Loaded. ShowPenTypeToolbox,
        /// SetChildWindowLocation and AnswerFrame_Closed use it without a null check, so they
        /// depend on InitBoradMode having run first.
        /// </summary>
        private PenTypeToolbox _penTypeToolbox; // 画笔工具栏

        /// <summary>
        /// 选择的鼠标类型
        /// </summary>
        public static readonly DependencyProperty SelectTypeProperty =
            DependencyProperty.Register("SelectType", typeof(MouseSelectType), typeof(AnswerBoard), new PropertyMetadata(DefaultMouseSelectType, OnDrawingConfigChanged));

        /// <summary>
        /// A change runs OnDrawingConfigChanged, which raises DrawInfoChangedEvt with the new
        /// MouseSelectType. AnswerFrame_Navigated sets this back to Pen when the page changes while
        /// Picture or StudentPicture is selected, so a picture tool never carries over to another
        /// page.
        /// </summary>
        public MouseSelectType SelectType
        {
            get
            {
                return (MouseSelectType)GetValue(SelectTypeProperty);
            }
            set
            {
                SetValue(SelectTypeProperty, value);
            }
        }
        /// <summary>
        /// 橡皮大小
        /// </summary>
        public static readonly DependencyProperty EraserThicknessProperty =
            DependencyProperty.Register("EraserThickness", typeof(double), typeof(AnswerBoard), new PropertyMetadata(DefaultEraserThickness, OnDrawingConfigChanged));

        /// <summary>
        /// Shares OnDrawingConfigChanged with the other drawing properties. Both thickness
        /// properties are doubles, so a DrawInfoChangedEvt listener that gets a double cannot tell
        /// from the argument alone whether the eraser or the pen changed.
        /// </summary>
        public double EraserThickness
        {
            get
            {
                return (double)GetValue(EraserThicknessProperty);
            }
            set
            {
                SetValue(EraserThicknessProperty, value);
            }
        }
        /// <summary>
        /// 画笔粗细
        /// </summary>
        public static readonly DependencyProperty PenThicknessProperty =
            DependencyProperty.Register("PenThickness", typeof(double), typeof(AnswerBoard), new PropertyMetadata(DefaultPenThickness, OnDrawingConfigChanged));

        /// <summary>
        /// The registered default is DefaultPenThickness, 2. Like the eraser size, a change is
        /// reported only as the new value through DrawInfoChangedEvt.
        /// </summary>
        public double PenThickness
        {
            get
            {
                return (double)GetValue(PenThicknessProperty);
            }
            set
            {
                SetValue(PenThicknessProperty, value);
            }
        }
        /// <summary>
        /// 画笔颜色
        /// </summary>
        public static readonly DependencyProperty PenColorProperty =
            DependencyProperty.Register("PenColor", typeof(Color), typeof(AnswerBoard), new PropertyMetadata(DefaultPenColor, OnDrawingConfigChanged));

        /// <summary>
        /// The mode initialisers set this during construction: blue for micro lessons, question
        /// answering and the teacher side of cloud lessons, and black for cloud-lesson students.
        /// Each set goes through OnDrawingConfigChanged.
        /// </summary>
        public Color PenColor
        {
            get
            {
                return (Color)GetValue(PenColorProperty);
            }
            set
            {
                SetValue(PenColorProperty, value);
            }
        }
        /// <summary>
        /// 音频的长度
        /// </summary>
        private TimeSpan _audioTimeSpan;
        public TimeSpan AudioTimeSpan
        {
            get
            {
                return _audioTimeSpan;
            }
            set
            {
                _audioTimeSpan = value;
            }
        }
        /// <summary>
        /// 音频的路径
        /// </summary>
        private string _audioPath;
        /// <summary>
        /// Replay sets this to the same Log folder path that DownFile downloads the .m4a file into,
        /// so it names a file that may not exist until the audio download completes.
        /// </summary>
        public string AudioPath
        {
            get
            {
                return _audioPath;
            }
            set
            {
                _audioPath = value;
            }
        }
        #endregion


        #region 消息处理相关
        /// <summary>
        /// 下个发送的消息序号
        /// </summary>
        public long NextSendMessageIndex
        {
            get
            {
                return _nextSendMessageIndex;
            }
            set
            {
                _nextSendMessageIndex = value;
            }
        }

        /// <summary>
        /// The sequence number stamped on the next outgoing batch. SendMessageTimer_Tick first
        /// raises it to at least the matching should-handle index and then increments it after
        /// stamping. On the student side, a syncIndex control message from the teacher overwrites
        /// it with the teacher's "stuindex".
        /// </summary>
        private long _nextSendMessageIndex = 0;

        /// <summary>
        /// 消息链表，里面的消息都已经到齐，可以直接处理
        /// </summary>
        public Dictionary<long, ReceiveAndMessageData> NotHandleTeacherDatas = new Dictionary<long, ReceiveAndMessageData>();

        /// <summary>
        /// The highest teacher batch index seen so far; -1 means none yet. HandleReceiveMessage
        /// compares it with _shouldHandleTeacherMessageIndex to decide whether a gap counts as
        /// lost: once it is more than 20 ahead, the missing index is skipped.
        /// </summary>
        private long _lastNotHandleTeacherMessageIndex = -1;

        /// <summary>
        /// Student batches that have arrived but are not yet released, keyed by their StudentIndex.
        /// ChatRoomApi_ReceiveMessageHandler adds to it under ReceiveMessageLockObject, and
        /// HandleReceiveMessage removes entries in ascending order. A repeated index is logged and
        /// the later copy is dropped.
        /// </summary>
        public Dictionary<long, ReceiveAndMessageData> NotHandleStudentDatas = new Dictionary<long, ReceiveAndMessageData>();

        /// <summary>
        /// The highest student batch index seen so far. When a batch numbered 0 arrives while this
        /// is positive, the receive handler resets it to 0 first, so a sender whose numbering
        /// restarted is not hidden behind the old maximum.
        /// </summary>
        private long _lastNotHandleStudentMessageIndex = -1;

        /// <summary>
        /// 下一个需要处理老师消息的序号
        /// </summary>
        private long _shouldHandleTeacherMessageIndex = 0;

        /// <summary>
        /// 下一个需要处理学生消息的序号
        /// </summary>
        private long _shouldHandleStudentMessageIndex = 0;

        /// <summary>
        /// The rooms whose login reached the auth-over step successfully. A set is used so a room
        /// that succeeds again after a retry is counted once. When its count equals
        /// ChatRoomList.Count, LoginChatroomCompleted is raised.
        /// </summary>
        private HashSet<long> _loginedRoomIdList = new HashSet<long>();
        /// <summary>
        /// Taken around _loginedRoomIdList because login callbacks for different rooms can arrive
        /// from the chat SDK rather than the UI thread.
        /// </summary>
        private object _loginedRoomIdListLock = new object();
        /// <summary>
        /// Set to true just before LoginChatroomCompleted is raised, and only if a handler is
        /// attached. SendNIMTextMessage(string) uses it to choose between rotating through every
        /// room and sending to the main room only.
        /// </summary>
        public bool IsLoginChatroomCompleted = false;
        #endregion
        /// <summary>
        /// 白板模式
        /// </summary>
        private AnswerBoardMode _answerBoardMode = AnswerBoardMode.QuestionAnswer;
        /// <summary>
        /// InitBoradMode sets this from the constructor argument. CloudLesson is the mode in which
        /// AddMessageToSendQueue accepts items, Loaded joins chat rooms and the Closed handler
        /// leaves them. ShouldSendMessage also rejects MicroLesson and QuestionAnswer.
        /// </summary>
        public AnswerBoardMode AnswerBoardMode
        {
            get
            {
                return _answerBoardMode;
            }
            set
            {
                _answerBoardMode = value;
            }
        }
        /// <summary>
        /// 开始录制的时间
        /// </summary>
        private DateTime _startRecordDateTime;
        /// <summary>
        /// The wall-clock moment the current recording started. DateTime.Now minus this value,
        /// added to VideoTimeLength, gives the lesson time that is shown on the page and stamped
        /// into outgoing batches as "time".
        /// </summary>
        public DateTime StartRecordDateTime
        {
            get
            {
                return _startRecordDateTime;
            }
            set
            {
                _startRecordDateTime = value;
            }
        }
        /// <summary>
        /// 录制状态
        /// </summary>
        private RecordState _recordState = RecordState.NotBegin;
        /// <summary>
        /// Starts as NotBegin. AutoStartToRecordCloudLesson starts recording only from NotBegin,
        /// and ShouldSendMessage requires Recording, so nothing is sent before recording begins.
        /// </summary>
        public RecordState RecordState
        {
            get
            {
                return _recordState;
            }
            set
            {
                _recordState = value;
            }
        }
        /// <summary>
        /// 录制时长计时器
        /// </summary>
        private DispatcherTimer _recordLengthTimer = new DispatcherTimer();
        /// <summary>
        /// InitBoradMode gives it a one-second interval and attaches RecordLengthTimer_Tick. The
        /// timer is not started in the constructor.
        /// </summary>
        public DispatcherTimer RecordLengthTimer
        {
            get
            {
                return _recordLengthTimer;
            }
        }
        /// <summary>
        /// 视频时长
        /// </summary>
        private TimeSpan _videoTimeLength = TimeSpan.FromSeconds(0);
        /// <summary>
        /// Recording time already accumulated before StartRecordDateTime. For example, with 5
        /// minutes stored here and 30 seconds since StartRecordDateTime, both the record display
        /// and the outgoing "time" field get 5:30.
        /// </summary>
        public TimeSpan VideoTimeLength
        {
            get
            {
                return _videoTimeLength;
            }
            set
            {
                _videoTimeLength = value;
            }
        }
        /// <summary>
        /// 问题信息
        /// </summary>
        private AnswerInfoWrapper _questionInfo;
        /// <summary>
        /// Set only by InitQuestionAnswer, which throws on null, so it is non-null in
        /// QuestionAnswer mode.
        /// </summary>
        public AnswerInfoWrapper QuestionInfo
        {
            get
            {
                return _questionInfo;
            }
            set
            {
                _questionInfo = value;
            }
        }
        private string _speakStudent;
        /// <summary>
        /// 正在发言的学生名称
        /// </summary>
        public string SpeakStudent
        {
            get
            {
                return _speakStudent;
            }
            set
            {
                _speakStudent = value;
            }
        }

        public string VideoFilePathString
        {
            get
            {
                return _videoFilePathString;
            }
            set
            {
                _videoFilePathString = value;
            }
        }

        private string _videoFilePathString = null;

        public IntPtr MediaPointer;

        private IVipLessonDetail _vipLessonDetail;
        /// <summary>
        /// Set by InitCloudLesson. The message, member and heartbeat paths call GetTeacherName,
        /// GetScheduleId and GetChatroomId on it without a null check, so they assume a cloud
        /// lesson.
        /// </summary>
        public IVipLessonDetail VipLessonDetail
        {
            get
            {
                return _vipLessonDetail;
            }
            set
            {
                _vipLessonDetail = value;
            }
        }
        private UserType _userType;
        public UserType UserType
        {
            get
            {
                return _userType;
            }
            set
            {
                _userType = value;
            }
        }
        private DispatcherTimer _sendMessageTimer = new DispatcherTimer();
        /// <summary>
        /// InitBoradMode sets a 180 ms interval and attaches SendMessageTimer_Tick. Each tick sends
        /// whatever AddMessageToSendQueue has gathered since the previous tick as a single batch.
        /// </summary>
        public DispatcherTimer SendMessageTimer
        {
            get
            {
                return _sendMessageTimer;
            }
        }

        /// <summary>
        /// Configured and started in InitBoradMode only when GroupId is "1", at a five-minute
        /// interval, to send the lesson heartbeat.
        /// </summary>
        private DispatcherTimer _studentBeatTimer = new DispatcherTimer();

        public DispatcherTimer SendStudentBeatMessageTimer
        {
            get
            {
                return _studentBeatTimer;
            }
        }


        /// <summary>
        /// One batch object that is reused for every send. AddMessageToSendQueue appends to its
        /// XmppData, and SendMessageTimer_Tick stamps an index on it, serialises it and clears it,
        /// all under SendMessageLockObject. Only the index field for the current role is rewritten,
        /// so the other field keeps its earlier value.
        /// </summary>
        private ReceiveAndMessageData _sendMessageData = new ReceiveAndMessageData();
        /// <summary>
        /// 发送的消息
        /// </summary>
        public ReceiveAndMessageData SendMessageData
        {
            get
            {
                return _sendMessageData;
            }
        }
        /// <summary>
        /// The staging list of parsed JObject messages ready to draw. HandleReceiveMessage fills it
        /// from in-order batches, and ChatRoomApi_ReceiveMessageHandler adds some student-side
        /// control messages directly. HandleMessage and HandleAllMessage empty it under
        /// ReceiveMessageLockObject.
        /// </summary>
        private ReceiveAndMessageData _receiveMessage = new ReceiveAndMessageData();
        /// <summary>
        /// 接收到的消息
        /// </summary>
        public ReceiveAndMessageData ReceiveMessage
        {
            get
            {
                return _receiveMessage;
            }
        }

        /// <summary>
        /// 是否能说话
        /// </summary>
        public static readonly DependencyProperty CouldSpeakProperty =
            DependencyProperty.Register("CouldSpeak", typeof(bool), typeof(AnswerBoard), new PropertyMetadata(false, OnCouldSpeakChanged));

        /// <summary>
        /// Defaults to false. The constructor sets it according to mode and role,
        /// authorizationstart and authorizationstop messages toggle it along with the local
        /// microphone mute, and each change raises CouldSpeakChanged.
        /// </summary>
        public bool CouldSpeak
        {
            get
            {
                return (bool)GetValue(CouldSpeakProperty);
            }
            set
            {
                SetValue(CouldSpeakProperty, value);
            }
        }
        /// <summary>
        /// 当前白板页
        /// </summary>
        public AnswerBoardPage CurrentPage
        {
            get
            {
                // Reads whatever the navigation service shows. The result is null when there is no
                // service, no content, or content that is not an AnswerBoardPage.
                if (NavigationService != null && NavigationService.Content != null)
                {
                    AnswerBoardPage page = NavigationService.Content as AnswerBoardPage;
                    return page;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// 白板页列表
        /// </summary>
        private List<AnswerBoardPage> _pageList = new List<AnswerBoardPage>();
        /// <summary>
        /// The list order gives page numbers. Incoming PageNum values index into it, and outgoing
        /// sync messages send PageList.IndexOf(CurrentPage). resetlessonstate and HandleAllMessage
        /// clear it and start again with one page.
        /// </summary>
        public List<AnswerBoardPage> PageList
        {
            get
            {
                return _pageList;
            }
        }
        /// <summary>
        /// 是否处理消息
        /// </summary>
        private bool _shouldHandleMessage;
        /// <summary>
        /// Gates HandleMessage and HandleAllMessage. While it is false, those methods leave
        /// ReceiveMessage untouched, so pending items build up until StartToHandleMessage sets it
        /// again.
        /// </summary>
        public bool ShouldHandleMessage
        {
            get
            {
                return _shouldHandleMessage;
            }
            set
            {
                _shouldHandleMessage = value;
            }
        }
        /// <summary>
        /// 远端画笔列表
        /// </summary>
        private Dictionary<string, PenAgent> _remotePenList = new Dictionary<string, PenAgent>();
        /// <summary>
        /// One PenAgent per sender username, created the first time that sender appears. This keeps
        /// the in-progress strokes and images of different senders apart.
        /// </summary>
        public Dictionary<string, PenAgent> RemotePenList
        {
            get
            {
                return _remotePenList;
            }
        }
        /// <summary>
        /// Taken from the current page's canvas ActualWidth at the start of each HandleMessage or
        /// HandleAllMessage pass, before any message is applied.
        /// </summary>
        public double AnserBoardCanvasWidth
        {
            get;

            set;
        }

        public double AnserBoardCanvasHeight
        {
            get;

            set;
        }
        /// <summary>
        /// Applies queued remote messages to the board on the dispatcher thread. It reads
        /// CurrentPage's canvas size first, so CurrentPage must be non-null. When
        /// ShouldHandleMessage is set, it takes all pending items and routes each by its message
        /// mode to the sender's PenAgent: paint messages become mouse down, move or up; unpaint
        /// messages become image operations; UI commands change pages or end the class. Each
        /// message has its own try block, so a bad one is logged and the rest still run.
        /// </summary>
        public void HandleMessage()
        {
            //保存当前画板的主要属性
            AnserBoardCanvasWidth = CurrentPage.AnswerBoardInkCanvas.ActualWidth;
            AnserBoardCanvasHeight = CurrentPage.AnswerBoardInkCanvas.ActualHeight;

            UserDetailInfo currentUserInfo = UserManager.Instance.CurrentUserDetailInfo;
            if (ShouldHandleMessage)
            {
                // Copying and then clearing under the lock keeps the lock held only briefly. Items
                // added by the receive handler after the copy are picked up on the next pass.
                List<object> messageList = new List<object>();
                lock (ReceiveMessageLockObject)
                {
                    ReceiveMessage.XmppData.ForEach(i => messageList.Add(i));

                    ReceiveMessage.XmppData.Clear();
                }
                if (messageList.Count > 0)
                {
                    foreach (Newtonsoft.Json.Linq.JObject messageObj in messageList)
                    {
                        try
                        {
                            string mode = messageObj[WhiteboardTag.MSGMODE].ToString();
                            string xmppDnsName = messageObj[WhiteboardTag.XMPP_USERNAME].ToString();
                            // The sender is taken from the XMPP username field. A PenAgent is
                            // created lazily the first time that sender appears.
                            if (!RemotePenList.ContainsKey(xmppDnsName))
                            {
                                RemotePenList[xmppDnsName] = new PenAgent(this);
                            }
                            PenAgent localRemotePen = RemotePenList[xmppDnsName];

                            if (mode == WhiteboardTag.PAINTMODE)
                            {
                                switch (messageObj[WhiteboardTag.MSGTYPE].ToString())
                                {
                                    // Message types "1", "2" and "3" are pen down, move and up.
                                    // Each is deserialised from the whole JObject, and its integer
                                    // ARGB colour is converted with HexToColor. Any other type in
                                    // paint mode is ignored.
                                    case "1":
                                        MouseReceiveMessageData downMessageData = Newtonsoft.Json.JsonConvert.DeserializeObject<MouseReceiveMessageData>(messageObj.ToString());
                                        Color downColor = HexToColor(downMessageData.PenColor);
                                        localRemotePen.MouseDown(downMessageData.PageNum, downMessageData.MouseX,
                                             downMessageData.MouseY, downMessageData.ScreenWidth,
                                             downMessageData.ScreenHeight, downMessageData.PenSize, downColor,
                                             downMessageData.EraserSize);
                                        break;
                                    case "2":
                                        MouseReceiveMessageData moveMessageData = Newtonsoft.Json.JsonConvert.DeserializeObject<MouseReceiveMessageData>(messageObj.ToString());
                                        Color color = HexToColor(moveMessageData.PenColor);
                                        localRemotePen.MouseMove(moveMessageData.PageNum, moveMessageData.MouseX,
                                           moveMessageData.MouseY, moveMessageData.ScreenWidth,
                                           moveMessageData.ScreenHeight, moveMessageData.PenSize, color,
                                           moveMessageData.EraserSize);
                                        break;
                                    case "3":
                                        MouseReceiveMessageData upMessageData = Newtonsoft.Json.JsonConvert.DeserializeObject<MouseReceiveMessageData>(messageObj.ToString());
                                        Color upColor = HexToColor(upMessageData.PenColor);
                                        localRemotePen.MouseUp(upMessageData.PageNum, upMessageData.MouseX,
                                           upMessageData.MouseY, upMessageData.ScreenWidth,
                                           upMessageData.ScreenHeight, upMessageData.PenSize, upColor,
                                           upMessageData.EraserSize);
                                        break;
                                }
                            }
                            else if (mode == WhiteboardTag.UNPAINTMODE)
                            {
                                // With NullValueHandling.Ignore, a JSON null leaves the target
                                // property at its default instead of failing to assign null to a
                                // non-nullable field.
                                JsonSerializerSettings jsonSettings = new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                };
                                ImageOperationReceiveData imageOperationData = Newtonsoft.Json.JsonConvert.DeserializeObject<ImageOperationReceiveData>(messageObj.ToString(), jsonSettings);
                                switch (imageOperationData.ImageOperation)
                                {
                                    case "begin":
                                        {
                                            // In either role, "begin" is applied only when the
                                            // sender is the lesson's teacher. Otherwise the break
                                            // leaves the switch and the image is not added.
                                            if (currentUserInfo.GroupId == "2")
                                            {
                                                if (imageOperationData.XmppUserName != VipLessonDetail.GetTeacherName())
                                                    break;
                                                localRemotePen.AddImage(imageOperationData.PageNum, imageOperationData.ImageX,
                                                 imageOperationData.ImageY, imageOperationData.ImageWidth,
                                                 imageOperationData.ImageHeight, imageOperationData.ScreenWidth,
                                                 imageOperationData.ScreenHeight, imageOperationData.ImageId);
                                            }
                                            else
                                            {
                                                if (imageOperationData.XmppUserName != VipLessonDetail.GetTeacherName())
                                                    break;
                                                localRemotePen.AddImage(imageOperationData.PageNum, imageOperationData.ImageX,
                                                  imageOperationData.ImageY, imageOperationData.ImageWidth,
                                                  imageOperationData.ImageHeight, imageOperationData.ScreenWidth,
                                                  imageOperationData.ScreenHeight, imageOperationData.ImageId);
                                            }
                                            break;
                                        }
                                    case "load":
                                        // On the teacher side (GroupId "2", per the constructor's
                                        // log text), the teacher's own image arrives by URL. An
                                        // image loaded by anyone else is downloaded synchronously
                                        // on this thread and saved through SaveBitmap into
                                        // StudentImageList. Students apply only the teacher's
                                        // images.
                                        if (currentUserInfo.GroupId == "2")
                                        {
                                            if (imageOperationData.XmppUserName == VipLessonDetail.GetTeacherName())
                                            {
                                                localRemotePen.AddImageUrl(imageOperationData.PageNum,
                                                   imageOperationData.ImageHttpUri, imageOperationData.ImageId);
                                            }
                                            else
                                            {
                                                Uri uri = new Uri(imageOperationData.ImageHttpUri);
                                                System.Drawing.Image imageOnline = uri.GetImageFromNet(null, null);
                                                SaveBitmap(imageOnline);
                                            }
                                        }
                                        else
                                        {
                                            if (imageOperationData.XmppUserName == VipLessonDetail.GetTeacherName())
                                            {
                                                localRemotePen.AddImageUrl(imageOperationData.PageNum,
                                                    imageOperationData.ImageHttpUri, imageOperationData.ImageId);
                                            }
                                        }
                                        break;
                                    case "move":
                                    case "resize":
                                        // Move and resize share one call carrying the new
                                        // position, size, image id and the sender's screen size.
                                        localRemotePen.MoveAndResizeImage(imageOperationData.PageNum,
                                          imageOperationData.ImageX, imageOperationData.ImageY,
                                          imageOperationData.ImageWidth, imageOperationData.ImageHeight,
                                          imageOperationData.ScreenWidth, imageOperationData.ScreenHeight,
                                          imageOperationData.ImageId);
                                        break;
                                    case "end":
                                        // "end" hands the whole operation record to the PenAgent
                                        // rather than selected fields.
                                        localRemotePen.DropPicture(imageOperationData);
                                        break;
                                    case "delete":
                                        localRemotePen.PictureRemoveFunction(imageOperationData.ImageId);
                                        break;
                                }
                            }
                            else if (mode == WhiteboardTag.UICMDMODE)
                            {
                                // UI command numbers: "8" is parsed and has no effect, "10"
                                // inserts a page, "16" changes the page, "17" loads the teacher's
                                // file, and "18" ends the class.
                                switch (messageObj["msgtype"].ToString())
                                {
                                    case "8":
                                        ButtonClickMessageReceiveData buttonClickMessageReceiveData = Newtonsoft.Json.JsonConvert.DeserializeObject<ButtonClickMessageReceiveData>(messageObj.ToString());
                                        break;
                                    case "10":
                                        InserNewPageMessageReceiveData insertPageMessageData = Newtonsoft.Json.JsonConvert.DeserializeObject<InserNewPageMessageReceiveData>(messageObj.ToString());
                                        localRemotePen.InsertNewPage(insertPageMessageData.PageNum);
                                        break;
                                    case "16":
                                        ChangePageNumberMessageReceiveData changeNewPageMessageData = Newtonsoft.Json.JsonConvert.DeserializeObject<ChangePageNumberMessageReceiveData>(messageObj.ToString());
                                        localRemotePen.ChangePageNumber(changeNewPageMessageData.PageNum,
                                           changeNewPageMessageData.PageMoveIndex);
                                        break;
                                    case "17":
                                        AddOfficePictureMessageReceiveData addPptPageMessageData = Newtonsoft.Json.JsonConvert.DeserializeObject<AddOfficePictureMessageReceiveData>(messageObj.ToString());
                                        localRemotePen.LoadTeacherFile(addPptPageMessageData.PageNum, addPptPageMessageData.PptFileUrl, addPptPageMessageData.TotalNum, addPptPageMessageData.Source);
                                        break;
                                    case "18":
                                        // The end-of-class command acts only on the student side.
                                        // Invoke runs synchronously, so StopRecord and Close run
                                        // only after the modal dialog is dismissed.
                                        if (currentUserInfo.GroupId == "1")
                                        {
                                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                            {
                                                GlobalMethods.ShowDialog("课程已经结束", HoorayMessageBoxType.OK);
                                                CurrentPage.StopRecord();
                                                Close();
                                            }));
                                        }
                                        break;
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            // Logging here and continuing lets the rest of the batch run even when
                            // one message is malformed or refers to a missing page.
                            GlobalMethods.LogError("处理消息出错", ex);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the board from scratch and then applies the pending messages. It clears
        /// PageList, navigates to one fresh page and keeps it in _current. Every PenAgent call
        /// receives _current explicitly, because WPF navigation updates the shown content later and
        /// CurrentPage may still be the old page. Page commands move _current along. Unlike
        /// HandleMessage, there is no end-of-class case.
        /// </summary>
        public void HandleAllMessage()
        {
            //保存当前画板的主要属性
            AnserBoardCanvasWidth = CurrentPage.AnswerBoardInkCanvas.ActualWidth;
            AnserBoardCanvasHeight = CurrentPage.AnswerBoardInkCanvas.ActualHeight;
            // Discards every earlier page, so PageNum 0 in the replayed messages refers to
            // newPage.
            PageList.Clear();
            AnswerBoardPage newPage = new AnswerBoardPage(this);
            PageList.Add(newPage);
            NavigationService.Navigate(newPage);
            _current = newPage;
            UserDetailInfo currentUserInfo = UserManager.Instance.CurrentUserDetailInfo;
            if (ShouldHandleMessage)
            {
                List<object> messageList = new List<object>();
                lock (ReceiveMessageLockObject)
                {
                    ReceiveMessage.XmppData.ForEach(i => messageList.Add(i));

                    ReceiveMessage.XmppData.Clear();
                }
                if (messageList.Count > 0)
                {
                    foreach (Newtonsoft.Json.Linq.JObject messageObj in messageList)
                    {
                        try
                        {
                            string mode = messageObj[WhiteboardTag.MSGMODE].ToString();
                            string xmppDnsName = messageObj[WhiteboardTag.XMPP_USERNAME].ToString();
                            if (!RemotePenList.ContainsKey(xmppDnsName))
                            {
                                RemotePenList[xmppDnsName] = new PenAgent(this);
                            }
                            PenAgent localRemotePen = RemotePenList[xmppDnsName];

                            if (mode == WhiteboardTag.PAINTMODE)
                            {
                                switch (messageObj[WhiteboardTag.MSGTYPE].ToString())
                                {
                                    // Same down, move and up mapping as HandleMessage, but each
                                    // call targets _current explicitly.
                                    case "1":
                                        MouseReceiveMessageData downMessageData = Newtonsoft.Json.JsonConvert.DeserializeObject<MouseReceiveMessageData>(messageObj.ToString());
                                        Color downColor = HexToColor(downMessageData.PenColor);
                                        localRemotePen.MouseDown(downMessageData.PageNum, downMessageData.MouseX,
                                             downMessageData.MouseY, downMessageData.ScreenWidth,
                                             downMessageData.ScreenHeight, downMessageData.PenSize, downColor,
                                             downMessageData.EraserSize, _current);
                                        break;
                                    case "2":
                                        MouseReceiveMessageData moveMessageData = Newtonsoft.Json.JsonConvert.DeserializeObject<MouseReceiveMessageData>(messageObj.ToString());
                                        Color color = HexToColor(moveMessageData.PenColor);
                                        localRemotePen.MouseMove(moveMessageData.PageNum, moveMessageData.MouseX,
                                           moveMessageData.MouseY, moveMessageData.ScreenWidth,
                                           moveMessageData.ScreenHeight, moveMessageData.PenSize, color,
                                           moveMessageData.EraserSize, _current);
                                        break;
                                    case "3":
                                        MouseReceiveMessageData upMessageData = Newtonsoft.Json.JsonConvert.DeserializeObject<MouseReceiveMessageData>(messageObj.ToString());
                                        Color upColor = HexToColor(upMessageData.PenColor);
                                        localRemotePen.MouseUp(upMessageData.PageNum, upMessageData.MouseX,
                                           upMessageData.MouseY, upMessageData.ScreenWidth,
                                           upMessageData.ScreenHeight, upMessageData.PenSize, upColor,
                                           upMessageData.EraserSize, _current);

                                        break;
                                }
                            }
                            else if (mode == WhiteboardTag.UNPAINTMODE)
                            {
                                JsonSerializerSettings jsonSettings = new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                };
                                ImageOperationReceiveData imageOperationData = Newtonsoft.Json.JsonConvert.DeserializeObject<ImageOperationReceiveData>(messageObj.ToString(), jsonSettings);
                                switch (imageOperationData.ImageOperation)
                                {
                                    // Same teacher-only rule as in HandleMessage, with the image
                                    // placed on _current.
                                    case "begin":
                                        {

                                            if (currentUserInfo.GroupId == "2")
                                            {
                                                if (imageOperationData.XmppUserName != VipLessonDetail.GetTeacherName())
                                                    break;
                                                localRemotePen.AddImage(imageOperationData.PageNum, imageOperationData.ImageX,
                                                 imageOperationData.ImageY, imageOperationData.ImageWidth,
                                                 imageOperationData.ImageHeight, imageOperationData.ScreenWidth,
                                                 imageOperationData.ScreenHeight, imageOperationData.ImageId, _current);
                                            }
                                            else
                                            {
                                                if (imageOperationData.XmppUserName != VipLessonDetail.GetTeacherName())
                                                    break;
                                                localRemotePen.AddImage(imageOperationData.PageNum, imageOperationData.ImageX,
                                                  imageOperationData.ImageY, imageOperationData.ImageWidth,
                                                  imageOperationData.ImageHeight, imageOperationData.ScreenWidth,
                                                  imageOperationData.ScreenHeight, imageOperationData.ImageId, _current);

                                            }
                                            break;
                                        }
                                    case "load":
                                        if (currentUserInfo.GroupId == "2")
                                        {
                                            if (imageOperationData.XmppUserName == VipLessonDetail.GetTeacherName())
                                            {
                                                localRemotePen.AddImageUrl(imageOperationData.PageNum,
                                                   imageOperationData.ImageHttpUri, imageOperationData.ImageId, _current);
                                            }
                                            else
                                            {
                                                Uri uri = new Uri(imageOperationData.ImageHttpUri);
                                                System.Drawing.Image imageOnline = uri.GetImageFromNet(null, null);
                                                SaveBitmap(imageOnline);
                                            }
                                        }
                                        else
                                        {
                                            if (imageOperationData.XmppUserName == VipLessonDetail.GetTeacherName())
                                            {
                                                localRemotePen.AddImageUrl(imageOperationData.PageNum,
                                                    imageOperationData.ImageHttpUri, imageOperationData.ImageId, _current);
                                            }
                                        }
                                        break;
                                    case "move":
                                    case "resize":
                                        localRemotePen.MoveAndResizeImage(imageOperationData.PageNum,
                                          imageOperationData.ImageX, imageOperationData.ImageY,
                                          imageOperationData.ImageWidth, imageOperationData.ImageHeight,
                                          imageOperationData.ScreenWidth, imageOperationData.ScreenHeight,
                                          imageOperationData.ImageId, _current);
                                        break;
                                    case "end":
                                        localRemotePen.DropPicture(imageOperationData, _current);
                                        break;
                                    case "delete":
                                        localRemotePen.PictureRemoveFunction(imageOperationData.ImageId, _current);
                                        break;
                                }
                            }
                            else if (mode == WhiteboardTag.UICMDMODE)
                            {
                                switch (messageObj["msgtype"].ToString())
                                {
                                    case "8":
                                        ButtonClickMessageReceiveData buttonClickMessageReceiveData = Newtonsoft.Json.JsonConvert.DeserializeObject<ButtonClickMessageReceiveData>(messageObj.ToString());
                                        break;
                                    case "10":
                                        InserNewPageMessageReceiveData insertPageMessageData = Newtonsoft.Json.JsonConvert.DeserializeObject<InserNewPageMessageReceiveData>(messageObj.ToString());
                                        localRemotePen.InsertNewPage(insertPageMessageData.PageNum, _current);
                                        _current = (AnswerBoardPage)PageList[insertPageMessageData.PageNum];
                                        _current = (AnswerBoardPage)PageList[0];
                                        break;
                                    case "16":
                                        ChangePageNumberMessageReceiveData changeNewPageMessageData = Newtonsoft.Json.JsonConvert.DeserializeObject<ChangePageNumberMessageReceiveData>(messageObj.ToString());
                                        localRemotePen.ChangePageNumber(changeNewPageMessageData.PageNum,
                                           changeNewPageMessageData.PageMoveIndex, _current);
                                        // After a page change, _current follows to the page at
                                        // PageMoveIndex. An index past the end of PageList throws,
                                        // and the per-message catch logs it.
                                        _current = (AnswerBoardPage)PageList[changeNewPageMessageData.PageMoveIndex];
                                        break;
                                    case "17":
                                        AddOfficePictureMessageReceiveData addPptPageMessageData = Newtonsoft.Json.JsonConvert.DeserializeObject<AddOfficePictureMessageReceiveData>(messageObj.ToString());
                                        localRemotePen.LoadTeacherFile(addPptPageMessageData.PageNum, addPptPageMessageData.PptFileUrl, addPptPageMessageData.TotalNum, addPptPageMessageData.Source, _current);
                                        // After a teacher file is loaded, later messages in this
                                        // pass go to the first page.
                                        _current = (AnswerBoardPage)PageList[0];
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
        }

        /// <summary>
        /// 把下载的图片保存到本地并加入学生图片列表
        /// </summary>
        /// <param name="image"></param>
        private void SaveBitmap(System.Drawing.Image image)
        {
            // Gives each saved file a new GUID name, so repeated downloads never overwrite one
            // another. The constructor's DeleteAllImages empties this folder, so saved files last
            // only for one board session.
            string binImagePath = GlobalMethods.GetBinImagePath();
            Guid guid = Guid.NewGuid();
            string fullImageFilePath = binImagePath + "\\" + guid + ".jpg";
            FileStream fileStream = new FileStream(fullImageFilePath, FileMode.Create, FileAccess.ReadWrite);
            // Writes the image in JPEG format whatever its source format, which matches the .jpg
            // extension in the path.
            image.Save(fileStream, System.Drawing.Imaging.ImageFormat.Jpeg);
            fileStream.Close();

            // StudentImageList is a dependency property, so the path is added through the
            // dispatcher. When called from HandleMessage, which is already on the dispatcher
            // thread, Invoke runs the addition at once.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {

                StudentImageList.Add(fullImageFilePath);
            }));

        }

        /// <summary>
        /// 把十六进制的ARGB整数转换成颜色
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static Color HexToColor(int hex)
        {
            // Convert.ToString(int, 16) gives lowercase hex with no padding, and a negative int
            // gives its 32-bit two's-complement form. For example, -16776961 becomes "ff0000ff",
            // which splits into A=ff, R=00, G=00, B=ff, an opaque blue.
            string hexString = Convert.ToString(hex, 16);
            // The value needs eight hex digits, meaning an alpha byte of at least 0x10. A shorter
            // string makes Substring throw, and the per-message catch in HandleMessage logs that.
            string alpha = hexString.Substring(0, 2);
            string red = hexString.Substring(2, 2);
            string green = hexString.Substring(4, 2);
            string blue = hexString.Substring(6, 2);
            return Color.FromArgb(Convert.ToByte(alpha, 16), Convert.ToByte(red, 16), Convert.ToByte(green, 16), Convert.ToByte(blue, 16));
        }

        #region 图片
        /// <summary>
        /// 图像保存字典
        /// </summary>
        private Dictionary<string, BitmapImage> _allImagesDictionary = new Dictionary<string, BitmapImage>();
        /// <summary>
        /// 图像保存字典
        /// </summary>
        public Dictionary<string, BitmapImage> AllImagesDictionary
        {
            get
            {
                return _allImagesDictionary;
            }
        }
        /// <summary>
        /// 重放List中的图片
        /// </summary>
        public static readonly DependencyProperty StudentImageListProperty =
            DependencyProperty.Register("StudentImageList", typeof(ObservableCollection<string>), typeof(AnswerBoard), new PropertyMetadata(new ObservableCollection<string>()));

        /// <summary>
        /// The registered default is a single collection shared by every instance. The constructor
        /// sets a new collection for each window, so images saved by one board do not appear in
        /// another.
        /// </summary>
        public ObservableCollection<string> StudentImageList
        {
            get
            {
                return (ObservableCollection<string>)GetValue(StudentImageListProperty);
            }
            set
            {
                SetValue(StudentImageListProperty, value);
            }
        }
        #endregion

        #region Replay

        /// <summary>
        /// 回放
        /// </summary>
        public void Replay()
        {
            // Must run before the window's Loaded event to have its full effect. Loaded skips
            // joining chat rooms when _replay is set and starts playback when _isReplay is true.
            // ChatRoomId must already be set, because it names both the replay data and the
            // downloaded files.
            CouldSpeak = false;
            _isReplay = true;
            _replay = ReplayCloudLesson.LoadFileByRoomId(this, ChatRoomId.ToString());
            AudioPath = AppDomain.CurrentDomain.BaseDirectory + "Log\\" + ChatRoomId + ".m4a";
            DownFile();
        }

        /// <summary>
        /// 下载回放文件
        /// </summary>
        private void DownFile()
        {
            // Fetches the .hwb board file and the .m4a audio for ChatRoomId into the Log folder.
            // If both files are already there, it raises DownReplayFilesCompleted on the caller's
            // thread and returns. Otherwise each missing file is downloaded to a ".temp" name and
            // renamed by its completion handler. The event is raised once both flags are set.
            try
            {
                string audioUrl = ServerRequestAndResponseConfigs.AudioDownUrl + ChatRoomId + ".m4a";
                string hwbUrl = ServerRequestAndResponseConfigs.HwbDownUrl + ChatRoomId + ".hwb";

                string hwbLocalPath = AppDomain.CurrentDomain.BaseDirectory + "Log\\" + ChatRoomId + ".hwb";
                string audioLocalPath = AppDomain.CurrentDomain.BaseDirectory + "Log\\" + ChatRoomId + ".m4a";
                // Flags for files that already exist are set under the same lock the completion
                // handlers use. For example, with the .hwb present and the audio missing,
                // DownHwbCompleted is set here, and when the audio finishes its handler sees the
                // flag and raises the event.
                lock (_downLock)
                {
                    if (File.Exists(hwbLocalPath))
                    {
                        DownHwbCompleted = true;
                    }
                    if (File.Exists(audioLocalPath))
                    {
                        DownAudioCompleted = true;
                    }
                }
                if (File.Exists(hwbLocalPath) && File.Exists(audioLocalPath))
                {
                    if (DownReplayFilesCompleted != null)
                    {
                        DownReplayFilesCompleted(this, EventArgs.Empty);
                    }
                    return;
                }

                if (!File.Exists(hwbLocalPath))
                {
                    // A ".temp" file left by an earlier interrupted download is removed first.
                    // Downloading under the temporary name means a partial file never passes the
                    // File.Exists check on the final path.
                    if (File.Exists(hwbLocalPath + ".temp"))
                    {
                        File.Delete(hwbLocalPath + ".temp");
                    }
                    // DownloadFileAsync returns immediately, so the thread ends right after
                    // starting the download. The completion handler then runs off the UI thread,
                    // which is why it raises the event through the dispatcher.
                    new System.Threading.Thread(() =>
                    {
                        WebClient hwbDownClient = new WebClient();
                        hwbDownClient.DownloadFileCompleted += HwbDownClient_DownloadFileCompleted;
                        hwbDownClient.DownloadFileAsync(new Uri(hwbUrl), hwbLocalPath + ".temp");
                    }).Start();
                }

                if (!File.Exists(audioLocalPath))
                {
                    if (File.Exists(audioLocalPath + ".temp"))
                    {
                        File.Delete(audioLocalPath + ".temp");
                    }
                    new System.Threading.Thread(() =>
                    {
                        WebClient audioDownClient = new WebClient();
                        audioDownClient.DownloadFileCompleted += AudioDownClient_DownloadFileCompleted;
                        audioDownClient.DownloadFileAsync(new Uri(audioUrl), audioLocalPath + ".temp");
                    }).Start();
                }


            }
            catch (Exception)
            {
                // Catches only failures while preparing or starting the downloads. Errors during a
                // download come back through e.Error in the completion handlers.
                GlobalMethods.LogError("没有文件可以下载，房间号是" + ChatRoomId);

            }

        }



        /// <summary>
        /// Guards DownAudioCompleted and DownHwbCompleted, so exactly one of the two completion
        /// handlers sees both flags set.
        /// </summary>
        private object _downLock = new object();
        private bool DownAudioCompleted { get; set; }
        private bool DownHwbCompleted { get; set; }

        /// <summary>
        /// On error or cancellation it logs and returns. The ".temp" file stays and the flag stays
        /// false, so the event is not raised. A later DownFile call deletes that leftover file and
        /// downloads again.
        /// </summary>
        private void AudioDownClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            string localPath = AppDomain.CurrentDomain.BaseDirectory + "Log\\" + ChatRoomId + ".m4a";
            if (e.Error != null || e.Cancelled)
            {
                GlobalMethods.LogError("下载音频文件失败，房间号是" + ChatRoomId);
                return;
            }
            // Renames only after a successful download, so the final path always holds a complete
            // file.
            File.Move(localPath + ".temp", localPath);
            bool isComplete = false;

            lock (_downLock)
            {
                DownAudioCompleted = true;
                if (DownHwbCompleted)
                {
                    isComplete = true;
                }
            }

            if (isComplete)
            {
                if (DownReplayFilesCompleted != null)
                {
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        DownReplayFilesCompleted(this, EventArgs.Empty);
                    }));
                }
            }
        }

        /// <summary>
        /// Mirrors the audio handler for the .hwb file. Whichever handler finishes second raises
        /// DownReplayFilesCompleted on the UI thread.
        /// </summary>
        private void HwbDownClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            string localPath = AppDomain.CurrentDomain.BaseDirectory + "Log\\" + ChatRoomId + ".hwb";
            if (e.Error != null || e.Cancelled)
            {
                GlobalMethods.LogError("下载白板文件失败，房间号是" + ChatRoomId);
                return;
            }
            File.Move(localPath + ".temp", localPath);

            bool isComplete = false;

            lock (_downLock)
            {
                DownHwbCompleted = true;
                if (DownAudioCompleted)
                {
                    isComplete = true;
                }
            }
            if (isComplete)
            {
                if (DownReplayFilesCompleted != null)
                {
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        DownReplayFilesCompleted(this, EventArgs.Empty);
                    }));
                }
            }
        }

        /// <summary>
        /// Raised on the UI thread by a completion handler, or on DownFile's calling thread when
        /// both files were already local.
        /// </summary>
        public event EventHandler DownReplayFilesCompleted;

        /// <summary>
        /// 停止回放
        /// </summary>
        public void StopReplay()
        {
            // Stop, pause and resume all need _isReplay. ReplayPause sets _isReplay to false while
            // paused, so after a ReplayPause pause these three methods do nothing until playback
            // is toggled back on.
            if (_isReplay)
            {
                if (_replay != null)
                {
                    _replay.Stop();
                }
            }
        }
        /// <summary>
        /// 暂停回放
        /// </summary>
        public void PauseReplay()
        {
            if (_isReplay)
            {
                if (_replay != null)
                {
                    _replay.Pause();
                }
            }
        }
        /// <summary>
        /// 继续回放
        /// </summary>
        public void ResumeReplay()
        {
            if (_isReplay)
            {
                if (_replay != null)
                {
                    _replay.Resume();
                }
            }
        }

        /// <summary>
        /// Only cloud lessons leave the chat rooms and stop the receive and member timers. The
        /// window-event handlers attached in the constructor are detached in every mode, so a
        /// closed board stops reacting to them.
        /// </summary>
        private void AnswerBoard_Closed(object sender, EventArgs e)
        {
            GlobalMethods.LogInfo("关闭白板，退出云信聊天室...");
            if (AnswerBoardMode == AnswerBoardMode.CloudLesson)
            {
                ExitChatRoom();
                HandleReceiveMessageDispatcherTimer.Stop();
                UpdateMembersDispatcherTimer.Stop();
            }
            LoginChatroomCompleted -= new EventHandler(AnswerBoardLoginChatroomCompleted);
            LoadCompleted -= AnswerBoard_LoadCompleted;
            Loaded -= AnswerBoard_Loaded;
            Closed -= AnswerBoard_Closed;
            LocationChanged -= AnswerBoard_LocationChanged;
        }



        /// <summary>
        /// 当录制消息时返回true
        /// </summary>
        /// <returns></returns>
        public bool ShouldSendMessage()
        {
            // True only while recording and in a mode other than MicroLesson or QuestionAnswer.
            // Both SendNIMTextMessage overloads check it, so no chat traffic goes out before
            // recording starts.
            return RecordState == RecordState.Recording && AnswerBoardMode != AnswerBoardMode.MicroLesson && AnswerBoardMode != AnswerBoardMode.QuestionAnswer;
        }
        #endregion
        public event DrawInfoChangedHandle DrawInfoChangedEvt;

        /// <summary>
        /// Raised from OnDrawingConfigChanged for each drawing-property change, with the new value
        /// as the payload.
        /// </summary>
        public void RaiseDrawInfoChangedEvt(object obj)
        {
            if (DrawInfoChangedEvt != null)
            {
                DrawInfoChangedEvt(this, new DrawInfoChangeEventArgs(obj));
            }
        }

        /// <summary>
        /// Shared change callback for SelectType, EraserThickness, PenThickness and PenColor. Only
        /// the new value is passed on, not which property changed.
        /// </summary>
        private static void OnDrawingConfigChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnswerBoard answerBoard = d as AnswerBoard;
            if (answerBoard != null)
            {
                answerBoard.RaiseDrawInfoChangedEvt(e.NewValue);
            }
        }

        public event EventHandler CouldSpeakChanged;

        /// <summary>
        /// Relays the dependency-property change as a plain CouldSpeakChanged event with empty
        /// arguments.
        /// </summary>
        private static void OnCouldSpeakChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnswerBoard answerBoard = d as AnswerBoard;
            if (answerBoard != null)
            {
                if (answerBoard.CouldSpeakChanged != null)
                {
                    answerBoard.CouldSpeakChanged(answerBoard, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Filled by JoinChatRoom with ChatRoomId first and then the lesson's other room ids.
        /// Outgoing messages rotate over it, incoming messages from rooms not in it are ignored,
        /// and login counts as complete when every entry has logged in.
        /// </summary>
        private List<long> _chatRoomList = new List<long>();
        public List<long> ChatRoomList
        {
            get
            {
                return _chatRoomList;
            }
        }
        /// <summary>
        /// 添加消息到发送队列
        /// </summary>
        /// <param name="message"></param>
        public void AddMessageToSendQueue(object message)
        {
            // Items are accepted only in CloudLesson mode and are silently dropped otherwise. The
            // append is locked because SendMessageTimer_Tick reads and clears the same list under
            // SendMessageLockObject.
            if (AnswerBoardMode == AnswerBoardMode.CloudLesson)
            {
                lock (SendMessageLockObject)
                {
                    SendMessageData.XmppData.Add(message);
                }
            }
        }
        /// <summary>
        /// Sends the gathered items as one numbered batch. It returns early when nothing is queued,
        /// so an idle tick does not use up an index. The index is stamped and the list cleared
        /// inside the lock, so nothing appended concurrently is lost between serialising and
        /// clearing.
        /// </summary>
        private void SendMessageTimer_Tick(object sender, EventArgs e)
        {
            string json;
            UserDetailInfo currentUserInfo = UserManager.Instance.CurrentUserDetailInfo;

            lock (SendMessageLockObject)
            {
                if (SendMessageData.XmppData.Count == 0)
                {
                    return;
                }

                if (currentUserInfo.GroupId == "2")
                {
                    // The teacher numbers its batches from at least the next teacher index it
                    // expects. For example, with next = 3 and expected = 5, the batch gets
                    // TeacherIndex "5" and next becomes 6.
                    NextSendMessageIndex = Math.Max(NextSendMessageIndex, _shouldHandleTeacherMessageIndex);
                    GlobalMethods.LogInfo("发送的序列号：" + NextSendMessageIndex);
                    SendMessageData.TeacherIndex = (NextSendMessageIndex++).ToString();
                }
                else
                {
                    // The student does the same against the student sequence and then moves its
                    // own expected student index past the number just used. For example, next = 4
                    // and expected = 6 stamp "6", and both become 7, so this client does not wait
                    // for a batch it sent itself.
                    NextSendMessageIndex = Math.Max(NextSendMessageIndex, _shouldHandleStudentMessageIndex);
                    GlobalMethods.LogInfo("发送的序列号：" + NextSendMessageIndex);
                    SendMessageData.StudentIndex = (NextSendMessageIndex++).ToString();
                    _shouldHandleStudentMessageIndex = NextSendMessageIndex;
                }
                json = Newtonsoft.Json.JsonConvert.SerializeObject(SendMessageData);
                SendMessageData.XmppData.Clear();
            }

            if (currentUserInfo.GroupId == "2")
            {
                if (VipLessonDetail != null && VipLessonDetail.GetChatroomId() != null)
                {
                    // When lesson details are present, the serialised batch is parsed back into a
                    // JObject to add a "time" field holding the total lesson time, then written
                    // back compactly. If the parse does not yield a JObject, the json without time
                    // is sent.
                    TimeSpan recordLength = DateTime.Now - StartRecordDateTime;
                    var timedMessage = Newtonsoft.Json.JsonConvert.DeserializeObject(json) as Newtonsoft.Json.Linq.JObject;
                    timedMessage?.Add("time", VideoTimeLength + recordLength);
                    json = timedMessage?.ToString(Newtonsoft.Json.Formatting.None) ?? json;
                }
                if (ChatRoomList.Count != 0)
                {
                    // The room is chosen with the already-incremented index. With 3 rooms and a
                    // batch stamped 4, next is 5 and 5 % 3 = 2, so the batch goes to the third
                    // room. The two-argument overload still checks ShouldSendMessage, but the
                    // batch has already been cleared and its index used.
                    SendNIMTextMessage(ChatRoomList[(int)(NextSendMessageIndex % ChatRoomList.Count)], json);
                }
            }
            else
            {
                if (VipLessonDetail != null && VipLessonDetail.GetChatroomId() != null)
                {
                    TimeSpan recordLength = DateTime.Now - StartRecordDateTime;
                    var timedMessage = Newtonsoft.Json.JsonConvert.DeserializeObject(json) as Newtonsoft.Json.Linq.JObject;
                    timedMessage?.Add("time", VideoTimeLength + recordLength);
                    json = timedMessage?.ToString(Newtonsoft.Json.Formatting.None) ?? json;
                }
                if (ChatRoomList.Count != 0)
                {
                    SendNIMTextMessage(ChatRoomList[(int)(NextSendMessageIndex % ChatRoomList.Count)], json);
                }
            }

        }
        /// <summary>
        /// When true, RecordLengthTimer_Tick stops checking whether the lesson has passed its end
        /// time.
        /// </summary>
        public bool IsClassOver { get; set; } = false;
        #region 接收和处理消息
        /// <summary>
        /// 接收消息的定时器
        /// </summary>
        private DispatcherTimer HandleReceiveMessageDispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// 更新成员列表的定时器
        /// </summary>
        private DispatcherTimer UpdateMembersDispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// 各种锁
        /// </summary>

        // Lock to protect members that will be access by NIM and timer thread
        public object ReceiveMessageLockObject = new object();

        // Lock to protect member that will be access by NIM and UI main thread
        public object SendMessageLockObject = new object();

        // Lock to guard member that will be access by NIM thread and UI main thread
        private static object _syncObject = new object();


        /// <summary>
        /// Calling it when handling is already on has no effect.
        /// </summary>
        public void StartToHandleMessage()
        {
            if (ShouldHandleMessage)
            {
                return;
            }

            ShouldHandleMessage = true;
        }

        public void StopToHandleMessage()
        {
            ShouldHandleMessage = false;
        }

        /// <summary>
        /// 是否登录成功
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnswerBoardLoginChatroomCompleted(object sender, EventArgs e)
        {
            //处理消息的timer
            HandleReceiveMessageTimerStart();
            //更新成员的timer
            UpdateMembersDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 10, 0);
            // Refreshes the member list every 10 seconds after all rooms are joined. The teacher
            // then sends resetlessonstate so students start from a single empty page.
            UpdateMembersDispatcherTimer.Tick += UpdateMembers;
            UpdateMembersDispatcherTimer.Start();

            GlobalMethods.LogInfo("开始定时处理接收到的消息队列...");

            UserDetailInfo currentUserInfo = UserManager.Instance.CurrentUserDetailInfo;
            if (currentUserInfo.GroupId == "2")
            {
                SendResetMessage();
            }
        }

        /// <summary>
        /// 设置接收和处理消息
        /// </summary>
        public void HandleReceiveMessageTimerStart()
        {

            // A 30 ms tick releases at most one teacher batch and one student batch. A backlog of
            // 10 batches in one sequence therefore takes about 300 ms to drain.
            HandleReceiveMessageDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 30);
            HandleReceiveMessageDispatcherTimer.Tick += HandleReceiveMessage;
            HandleReceiveMessageDispatcherTimer.Start();

        }
        /// <summary>
        /// 更新成员的定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateMembers(object sender, EventArgs e)
        {
            UpdateMembersList();
        }

        /// <summary>
        /// Releases queued batches strictly in index order, at most one per sequence per tick. If
        /// the expected batch is missing, it waits, unless the highest index seen is more than 20
        /// ahead. For example, with 5 expected and 30 seen, 30 &gt; 25, so index 5 is abandoned and
        /// 6 is expected next tick. The gap keeps shrinking by one per tick until it is within 20
        /// or the batch arrives.
        /// </summary>
        private void HandleReceiveMessage(object sender, EventArgs e)
        {
            #region 处理老师的消息
            lock (ReceiveMessageLockObject)
            {
                if (NotHandleTeacherDatas.ContainsKey(_shouldHandleTeacherMessageIndex))
                {
                    NotHandleTeacherDatas[_shouldHandleTeacherMessageIndex].XmppData.ForEach(i => ReceiveMessage.XmppData.Add(i));
                    NotHandleTeacherDatas.Remove(_shouldHandleTeacherMessageIndex);
                    _shouldHandleTeacherMessageIndex++;
                }
                else
                {
                    //可能存在丢失消息，直接跳过
                    if (_lastNotHandleTeacherMessageIndex > _shouldHandleTeacherMessageIndex + 20)
                    {
                        _shouldHandleTeacherMessageIndex++;
                    }
                }
            }
            #endregion

            #region 处理学生的消息
            lock (ReceiveMessageLockObject)
            {
                if (NotHandleStudentDatas.ContainsKey(_shouldHandleStudentMessageIndex))
                {
                    NotHandleStudentDatas[_shouldHandleStudentMessageIndex].XmppData.ForEach(i => ReceiveMessage.XmppData.Add(i));
                    NotHandleStudentDatas.Remove(_shouldHandleStudentMessageIndex);
                    _shouldHandleStudentMessageIndex++;
                }
                else
                {
                    //可能存在丢失消息，直接跳过
                    if (_lastNotHandleStudentMessageIndex > _shouldHandleStudentMessageIndex + 20)
                    {
                        _shouldHandleStudentMessageIndex++;
                    }
                }
            }
            #endregion
            // Runs on every tick, even when no batch was released, so control messages that the
            // receive handler put straight into ReceiveMessage are still applied.
            HandleMessage();
        }

        /// <summary>
        /// XMPP客户端
        /// </summary>
        private WelmeLia.Client _xmppClient;

        /// <summary>
        /// 登录XMPP并进入所有聊天室
        /// </summary>
        public void JoinChatRoom()
        {
            // Sets up both transports. The XMPP client logs in and reports through the listener,
            // and the static ChatRoomApi events are subscribed until ExitChatRoom removes them.
            // ChatRoomList is then built from the main room and the comma-separated other ids, and
            // every room is joined. Each piece must parse as a long. Otherwise long.Parse throws
            // before any room is joined.
            XmppClientListner listner = new XmppClientListner();
            listner.Login += Listner_OnLogin;
            listner.Disconnect += Listner_OnDisconnect;
            listner.RecvChatroomMessage += Listner_OnRecvChatroomMessage;
            listner.ChatroomMemberChanged += Listner_ChatroomMemberChanged;
            // The connection result arrives asynchronously in Listner_OnLogin, which joins the
            // XMPP room named after ChatRoomId.
            _xmppClient = new WelmeLia.Client(listner, ServerRequestAndResponseConfigs.XmppServerIp, ServerRequestAndResponseConfigs.XmppServerPort);
            _xmppClient.login(UserManager.Instance.CurrentUserDetailInfo.Username, "<XMPP_PASSWORD>");

            ChatRoomApi.LoginHandler += ChatRoomApi_LoginHandler;
            ChatRoomApi.SendMessageHandler += ChatRoomApi_SendMessageHandler;
            ChatRoomApi.ReceiveNotificationHandler += ChatRoomApi_ReceiveNotificationHandler;
            ChatRoomApi.ReceiveMessageHandler += ChatRoomApi_ReceiveMessageHandler;

            string otherChatroomIds = VipLessonDetail.GetOtherChatroomIds();
            string[] otherChatroomIdArray = otherChatroomIds.Split(',');
            // The main room goes first, so rotation starts with it and it is always part of the
            // login-complete count.
            ChatRoomList.Add(_chatRoomId);
            foreach (string otherChatroomId in otherChatroomIdArray)
            {
                ChatRoomList.Add(long.Parse(otherChatroomId));
            }
            JoinAllChatRoom();
        }

        /// <summary>
        /// These XMPP listener callbacks only log. Listner_OnLogin is the one that acts.
        /// </summary>
        private static void Listner_ChatroomMemberChanged(object sender, ChatroomMemberChangedEventArgs e)
        {
            GlobalMethods.LogInfo("onChatroomMemberChanged roomid " + e.RoomId + " member " + e.Presence.UserId + " " + e.Presence.PresenceState);
        }

        private static void Listner_OnRecvChatroomMessage(object sender, RecvChatroomMessageEventArgs e)
        {
            GlobalMethods.LogInfo("onRecvChatroomMessage " + e.ChatMessage.From + " -> " + e.ChatMessage.To);
            GlobalMethods.LogInfo(e.ChatMessage.Text);
        }

        private static void Listner_OnDisconnect(object sender, DisconnectEventArgs e)
        {
            GlobalMethods.LogInfo("onDisconnect error " + e.Error);
        }

        /// <summary>
        /// After the XMPP login succeeds, it joins the room named by ChatRoomId and posts a
        /// StartRecord command to it. Both SendNIMTextMessage overloads later mirror text to that
        /// same room.
        /// </summary>
        private void Listner_OnLogin(object sender, EventArgs e)
        {
            GlobalMethods.LogInfo("onLogin");
            _xmppClient.joinChatroom(ChatRoomId.ToString());
            _xmppClient.postCommandToChatroom(ChatRoomId.ToString(), "{\"OP\":\"StartRecord\"}");
        }

        /// <summary>
        /// 进入所有聊天室
        /// </summary>
        private void JoinAllChatRoom()
        {
            // Starts a login for every room in ChatRoomList. It is also the retry path after a
            // timeout, which repeats the request for rooms that have already joined.
            foreach (long chatroomId in ChatRoomList)
            {
                GlobalMethods.LogInfo("正在进入聊天室{0}...", chatroomId);
                JoinChatRoom(chatroomId);
            }
        }

        /// <summary>
        /// 进入聊天室
        /// </summary>
        /// <param name="chatroomId"></param>
        private void JoinChatRoom(long chatroomId)
        {
            // Id 0 is skipped. The login info is requested asynchronously, and only on success is
            // ChatRoomApi.Login called with the user's avatar icon, or a default one when the user
            // has none. A failed info request leads to no login attempt for that room.
            if (chatroomId == 0)
            {
                return;
            }

            NIM.Plugin.ChatRoom.RequestLoginInfo(chatroomId, (ret, strResult) =>
            {
                if (ret == NIM.ResponseCode.kNIMResSuccess)
                {
                    var loginData = new LoginData();
                    if (String.IsNullOrEmpty(UserManager.Instance.CurrentUserDetailInfo.Avatar))
                    {

                        loginData.Icon = "http://avatar-system.example/defualt_person.png";
                    }
                    else
                    {
                        loginData.Icon = "http://avatar-system.example/" + UserManager.Instance.CurrentUserDetailInfo.Avatar;
                    }
                    ChatRoomApi.Login(chatroomId, strResult, loginData);
                }
            });
        }

        /// <summary>
        /// 退出XMPP和所有聊天室
        /// </summary>
        public void ExitChatRoom()
        {
            // Leaves the XMPP room, then every chat room, and detaches the static ChatRoomApi
            // handlers so a later board's events do not reach this instance.
            if (_xmppClient != null)
            {
                _xmppClient.exitChatroom(ChatRoomId.ToString());
                _xmppClient.logout();
                _xmppClient.Dispose();
            }
            foreach (long l in ChatRoomList)
            {
                ChatRoomApi.Exit(l);
            }
            ChatRoomApi.LoginHandler -= ChatRoomApi_LoginHandler;
            ChatRoomApi.SendMessageHandler -= ChatRoomApi_SendMessageHandler;
            ChatRoomApi.ReceiveNotificationHandler -= ChatRoomApi_ReceiveNotificationHandler;
            ChatRoomApi.ReceiveMessageHandler -= ChatRoomApi_ReceiveMessageHandler;
        }

        /// <summary>
        /// Raised under _loginedRoomIdListLock once every room in ChatRoomList has logged in. The
        /// constructor attaches AnswerBoardLoginChatroomCompleted, and the Closed handler detaches
        /// it.
        /// </summary>
        public event EventHandler LoginChatroomCompleted;
        /// <summary>
        /// 返回是否登录聊天室成功
        /// </summary>
        /// <param name="loginStep"></param>
        /// <param name="errorCode"></param>
        /// <param name="roomInfo"></param>
        /// <param name="memberInfo"></param>
        private void ChatRoomApi_LoginHandler(NIMChatRoomLoginStep loginStep, NIM.ResponseCode errorCode, ChatRoomInfo roomInfo, MemberInfo memberInfo)
        {
            // Reacts to chat-room login steps. Success at the auth-over step records the room. For
            // the teacher in the main room, it also fetches members and sends syncIndex so
            // students line up their counters. A timeout retries every room, any other error
            // retries that room, and success at other steps is ignored.
            if (loginStep == NIMChatRoomLoginStep.kNIMChatRoomLoginStepRoomAuthOver && errorCode == NIM.ResponseCode.kNIMResSuccess)
            {
                GlobalMethods.LogInfo("进入聊天室{0}成功", roomInfo.RoomId);
                Console.WriteLine("进入房间" + roomInfo.RoomId + "成功！");
                //进入聊天室成功后，老师获取聊天室成员
                //获取到成员后加入到队列中
                if (roomInfo.RoomId == ChatRoomId && UserManager.Instance.CurrentUserDetailInfo.GroupId == "2")
                {
                    UpdateMembersList();

                    SendSyncIndexMessage();
                }
                // The counter reaches ChatRoomList.Count only when every listed room has joined.
                // IsLoginChatroomCompleted is set before the event so handlers already see the
                // rotating send mode.
                lock (_loginedRoomIdListLock)
                {
                    _loginedRoomIdList.Add(roomInfo.RoomId);
                    if (_loginedRoomIdList.Count == ChatRoomList.Count)
                    {
                        if (LoginChatroomCompleted != null)
                        {
                            IsLoginChatroomCompleted = true;
                            LoginChatroomCompleted(this, EventArgs.Empty);
                        }
                    }
                }
            }
            else if (errorCode == NIM.ResponseCode.kNIMResTimeoutError)
            {
                GlobalMethods.LogInfo("进入聊天室超时再次尝试...");
                JoinAllChatRoom();
            }
            else if (errorCode != NIM.ResponseCode.kNIMResSuccess)
            {
                GlobalMethods.LogInfo("进入聊天室{0}失败，失败原因代码{1}，再次尝试...", roomInfo.RoomId, errorCode);
                Console.WriteLine("进入房间" + roomInfo.RoomId + "失败！再次尝试...");
                JoinChatRoom(roomInfo.RoomId);
            }
        }



        /// <summary>
        /// In cloud lessons, rooms are joined only when no replay is loaded. When a replay is
        /// loaded and active, playback starts at this point instead.
        /// </summary>
        private void AnswerBoard_Loaded(object sender, RoutedEventArgs e)
        {
            //加载完成后去加入聊天室
            if (AnswerBoardMode == AnswerBoardMode.CloudLesson)
            {
                GlobalMethods.LogInfo("加载完成，开始登陆云信聊天室...");
                if (_replay == null)
                    JoinChatRoom();

            }
            if (_replay != null)
            {
                if (_isReplay)
                {
                    _replay.Start();
                }
            }
        }

        /// <summary>
        /// Toggles playback. Here _isReplay serves as the "playing" flag: if true, pause and clear
        /// it; if false, resume and set it.
        /// </summary>
        public void ReplayPause()
        {
            if (_replay != null)
            {
                if (_isReplay)
                {
                    _replay.Pause();
                    _isReplay = false;
                }
                else
                {
                    _replay.Resume();
                    _isReplay = true;
                }
            }
        }


        /// <summary>
        /// Seeking marks playback as active, so the next ReplayPause call pauses rather than
        /// resumes.
        /// </summary>
        public void DragTo(TimeSpan time)
        {
            if (_replay != null)
            {
                _replay.DragTo(time);
                _isReplay = true;
            }
        }

        /// <summary>
        /// 处理成员进入或退出聊天室的通知
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="notification"></param>
        private void ChatRoomApi_ReceiveNotificationHandler(long roomId, Notification notification)
        {
            // Handles member join and leave notices for the main room only. Each notice updates
            // the member dictionary and the member windows, then MemberEnterOrExit mirrors it into
            // ChatRoomMembers. Exceptions are logged so one notice cannot stop the SDK callback.
            if (ChatRoomId != roomId)
            {
                return;
            }

            try
            {
                if (notification.Type == NIMChatRoomNotificationType.kNIMChatRoomNotificationIdMemberIn)
                {
                    GlobalMethods.LogInfo(notification.InnerData.OperatorNick + "进入教室");
                    // An unknown nickname makes the view model reload the lesson's student info
                    // before the member is recorded.
                    if (!ZenneLiaViewModel.Instance.StudentInfos.ContainsKey(notification.InnerData.OperatorNick))
                    {
                        ZenneLiaViewModel.Instance.UpdateStudentInfos(VipLessonDetail.GetScheduleId());
                    }
                    lock (_syncObject)
                    {
                        if (_chatRoomMemberInfoDictionary.ContainsKey(notification.InnerData.OperatorId))
                        {
                            _chatRoomMemberInfoDictionary[notification.InnerData.OperatorId].OnlineState =
                                NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline;
                        }
                        else
                        {
                            MemberInfo memberInfo = new MemberInfo();
                            memberInfo.OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline;
                            memberInfo.Nick = notification.InnerData.OperatorNick;
                            _chatRoomMemberInfoDictionary.Add(notification.InnerData.OperatorId, memberInfo);
                        }
                    }

                    // BeginInvoke returns at once, so the sync messages are sent on the UI thread
                    // after this notice has been handled.
                    Application.Current.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {

                        // While recording, the teacher resends the image list, the sequence
                        // indexes and the current page's strokes, so a member who joins late can
                        // rebuild the board. Other clients are told of the arrival unless it is
                        // the teacher's own.
                        if (ShouldSendMessage())
                        {
                            UserDetailInfo currentUserInfo = UserManager.Instance.CurrentUserDetailInfo;
                            if (currentUserInfo.GroupId == "2")
                            {
                                SendSyncImageListMessage();
                                SendSyncIndexMessage();
                                SendSyncPathMessage();
                                if (_showGroupMemberWindow != null)
                                {
                                    if (UserManager.Instance.CurrentUserDetailInfo.Username != notification.InnerData.OperatorNick)
                                    {
                                        string text = notification.InnerData.OperatorNick + "进入教室";
                                        _showGroupMemberWindow.SetNewMessage(text);
                                    }
                                }
                            }
                        }
                    }));
                }
                else if (notification.Type == NIMChatRoomNotificationType.kNIMChatRoomNotificationIdMemberExit)
                {
                    GlobalMethods.LogInfo(notification.InnerData.OperatorNick + "退出教室");

                    lock (_syncObject)
                    {
                        if (_chatRoomMemberInfoDictionary.ContainsKey(notification.InnerData.OperatorId))
                        {
                            _chatRoomMemberInfoDictionary[notification.InnerData.OperatorId].OnlineState =
                                 NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOffline;
                        }
                        else
                        {
                            MemberInfo memberInfo = new MemberInfo();
                            memberInfo.OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOffline;
                            memberInfo.Nick = notification.InnerData.OperatorNick;
                            _chatRoomMemberInfoDictionary.Add(notification.InnerData.OperatorId, memberInfo);
                        }
                    }

                    // Leaves are shown in the member window for every member, including this user.
                    if (_showGroupMemberWindow != null)
                    {
                        string text = notification.InnerData.OperatorNick + "退出教室";
                        _showGroupMemberWindow.SetNewMessage(text);
                    }
                }
                MemberEnterOrExit(notification);

            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("学生进入教室出错", ex);
            }


        }

        /// <summary>
        /// Sends the current page's index as both PageNum and PageMoveIndex, with the canvas size
        /// truncated to whole pixels.
        /// </summary>
        private void SendSyncPageNumMessage()
        {
            ChangePageNumberMessageSendData changePageData = new ChangePageNumberMessageSendData();
            changePageData.PageNum = PageList.IndexOf(CurrentPage).ToString();
            changePageData.ScreenHeight = ((int)CurrentPage.AnswerBoardInkCanvas.ActualHeight).ToString();
            changePageData.MsgType = MessageConstants.MSG_VIEWPAGER_MOVE.ToString();
            changePageData.MsgMode = WhiteboardTag.UICMDMODE;
            changePageData.PageMoveIndex = PageList.IndexOf(CurrentPage).ToString();
            changePageData.XmppUserName = UserManager.Instance.CurrentUserDetailInfo.Username;
            changePageData.ScreenWidth = ((int)CurrentPage.AnswerBoardInkCanvas.ActualWidth).ToString();
            SendNIMTextMessage(Newtonsoft.Json.JsonConvert.SerializeObject(changePageData));
        }

        /// <summary>
        /// Sends every PenStroke on the current page with its colour, width and points, together
        /// with the canvas size. Color.ToString gives "#AARRGGBB". Dropping "#" and parsing with
        /// HexNumber gives a two's-complement int: "#FF0000FF" becomes -16776961, which HexToColor
        /// on the receiver turns back into opaque blue. Strokes of other types are not sent.
        /// </summary>
        private void SendSyncPathMessage()
        {
            SyncPathMessageSendData path = new SyncPathMessageSendData();
            path.PageNum = PageList.IndexOf(CurrentPage).ToString();
            path.ScreenHeight = ((int)CurrentPage.AnswerBoardInkCanvas.ActualHeight).ToString();
            path.MsgType = "syncpath";
            path.XmppUserName = UserManager.Instance.CurrentUserDetailInfo.Username;
            path.ScreenWidth = ((int)CurrentPage.AnswerBoardInkCanvas.ActualWidth).ToString();
            path.Path = new List<PathSendData>();
            foreach (var stroke in CurrentPage.AnswerBoardInkCanvas.Strokes.OfType<PenStroke>())
            {
                PathSendData data = new PathSendData();
                data.PenColor = int.Parse(stroke.DrawingAttributes.Color.ToString().Substring(1), System.Globalization.NumberStyles.HexNumber).ToString();
                // Width is truncated, so a 2.7-pixel pen is sent as "2".
                data.PenSize = ((int)stroke.DrawingAttributes.Width).ToString();
                data.Points = new List<Point>();
                foreach (var p in stroke.StylusPoints)
                {
                    data.Points.Add(new Point(p.X, p.Y));
                }
                path.Path.Add(data);
            }
            SendNIMTextMessage(Newtonsoft.Json.JsonConvert.SerializeObject(path));
        }

        //同步数据
        private void SendSyncImageListMessage()
        {
            // Builds one image list per page, in PageList order, so the outer index is the page
            // number. If a page has a teacher file, its rendered-page URL comes first: a source
            // tag other than the two recognised ones leaves that URL null. The page's image
            // strokes follow with truncated geometry. Any exception is logged and nothing is sent.
            try
            {
                SyncImageListSendData syncImageListSendData = new SyncImageListSendData();
                syncImageListSendData.XmppUserName = UserManager.Instance.CurrentUserDetailInfo.Username;
                syncImageListSendData.PageNum = PageList.IndexOf(CurrentPage).ToString();
                syncImageListSendData.MsgType = "syncimagelist";
                syncImageListSendData.ScreenHeight = ((int)CurrentPage.AnswerBoardInkCanvas.ActualHeight).ToString();
                syncImageListSendData.ScreenWidth = ((int)CurrentPage.AnswerBoardInkCanvas.ActualWidth).ToString();
                foreach (var page in PageList)
                {
                    List<SyncImageSendData> imageList = new List<SyncImageSendData>();
                    if (page.TeacherFileInfo != null)
                    {
                        SyncImageSendData data = new SyncImageSendData();
                        if (page.TeacherFileInfo.Source == "qiniu")
                            data.ImageHttpUri = page.TeacherFileInfo.PptFileUrl + "?odconv/jpg/page/" +
                                          page.OfficePageNumber + "/density/150/quality/80/resize/800";
                        else if (page.TeacherFileInfo.Source == "ownserver")
                            data.ImageHttpUri = page.TeacherFileInfo.PptFileUrl + "/jpg/" + page.OfficePageNumber + "/80/0";
                        data.ImageType = "PPT";
                        imageList.Add(data);
                    }
                    foreach (var item in page.ImageStrokes.Values)
                    {
                        SyncImageSendData data = new SyncImageSendData();
                        data.ImageHeight = ((int)item.Height).ToString();
                        data.ImageWidth = ((int)item.Width).ToString();
                        data.ImageHttpUri = item.HttpUrl;
                        data.ImageId = item.ViewTag;
                        data.ImageType = "IMG";
                        data.ImageX = ((int)item.Left).ToString();
                        data.ImageY = ((int)item.Top).ToString();
                        imageList.Add(data);
                    }

                    syncImageListSendData.ImageList.Add(imageList);
                }
                SendNIMTextMessage(Newtonsoft.Json.JsonConvert.SerializeObject(syncImageListSendData));
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("发送同步图片消息出错", ex);
            }


        }

        /// <summary>
        /// Each failure callback that carries a message sends the same message to the same room
        /// again.
        /// </summary>
        private void ChatRoomApi_SendMessageHandler(long roomId, NIM.ResponseCode code, Message message)
        {
            if (code != NIM.ResponseCode.kNIMResSuccess && message != null)
            {
                ChatRoomApi.SendMessage(roomId, message);
            }
        }

        /// <summary>
        /// 接收聊天室消息
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="message"></param>
        private void ChatRoomApi_ReceiveMessageHandler(long roomId, Message message)
        {
            // Handles text from the joined rooms. Attachments with a "msgtype" field are control
            // messages handled here, many of them synchronously on the UI thread. Attachments
            // without it are numbered batches, which are buffered by index for
            // HandleReceiveMessage to release in order. The attachment must be a JSON object, and
            // parse errors fall through to the catch, which logs the raw text.
            try
            {
                if (!ChatRoomList.Contains(roomId))
                {
                    return;
                }
                if (String.IsNullOrEmpty(message.MessageAttachment))
                {
                    GlobalMethods.LogError("接收消息出错，接收到的json为空字符串");
                    return;
                }
                JObject messageJsonObject = JObject.Parse(message.MessageAttachment);
                if (messageJsonObject == null)
                {
                    return;
                }
                JToken msgTypeToken = messageJsonObject.SelectToken("msgtype");
                if (msgTypeToken != null)
                {
                    string msgType = msgTypeToken.ToObject<string>();
                    UserDetailInfo currentUserInfo = UserManager.Instance.CurrentUserDetailInfo;
                    // Authorisation gives the microphone to one named student: that student
                    // unmutes and enters the Authorization state, and every other student who
                    // could speak is muted. The teacher ignores these messages.
                    if (msgType == "authorizationstart")
                    {
                        if (currentUserInfo.Username == VipLessonDetail.GetTeacherName())
                        {
                            return;
                        }
                        if (messageJsonObject["username"].ToString() == currentUserInfo.Username)
                        {
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                            {
                                AgoraHelper.hrmedia_unmuteLocal();
                                CouldSpeak = true;
                                ClassroomMemberState = ClassroomMemberState.Authorization;
                            }));
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                            {
                                if (CouldSpeak)
                                {
                                    AgoraHelper.hrmedia_muteLocal();
                                    CouldSpeak = false;
                                    ClassroomMemberState = ClassroomMemberState.None;
                                }
                            }));
                        }
                    }
                    else if (msgType == "syncIndex")
                    {
                        if (currentUserInfo.Username == VipLessonDetail.GetTeacherName())
                        {
                            return;
                        }
                        // Students take both counters from the teacher's sync message. For
                        // example, teaindex 12 and stuindex 7 make this client expect teacher
                        // batch 12 and student batch 7 next, and stamp its own next batch 7.
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            NextSendMessageIndex = long.Parse(messageJsonObject["stuindex"].ToString());
                            _lastNotHandleTeacherMessageIndex = long.Parse(messageJsonObject["teaindex"].ToString());
                            _shouldHandleTeacherMessageIndex = long.Parse(messageJsonObject["teaindex"].ToString());
                            _lastNotHandleStudentMessageIndex = long.Parse(messageJsonObject["stuindex"].ToString());
                            _shouldHandleStudentMessageIndex = long.Parse(messageJsonObject["stuindex"].ToString());
                        }));
                    }
                    else if (msgType == "authorizationstop")
                    {
                        if (currentUserInfo.Username == VipLessonDetail.GetTeacherName())
                        {
                            return;
                        }
                        if (messageJsonObject["username"].ToString() == currentUserInfo.Username)
                        {
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                            {
                                AgoraHelper.hrmedia_muteLocal();
                                CouldSpeak = false;
                                ClassroomMemberState = ClassroomMemberState.None;
                            }));
                        }
                    }
                    else if (msgType == "openvideo")
                    {
                        if (currentUserInfo.Username == VipLessonDetail.GetTeacherName())
                        {
                            return;
                        }
                        if (messageJsonObject["username"].ToString() == currentUserInfo.Username)
                        {
                            AgoraHelper.hrmedia_muteLocalVideoStream(false);
                        }
                        else
                        {
                            AgoraHelper.hrmedia_muteLocalVideoStream(true);
                        }
                    }
                    else if (msgType == "closevideo")
                    {
                        if (currentUserInfo.Username == VipLessonDetail.GetTeacherName())
                        {
                            return;
                        }
                        AgoraHelper.hrmedia_muteLocalVideoStream(true);
                    }
                    else if (msgType == "handup")
                    {
                        if (currentUserInfo.GroupId == "2")
                        {
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                            {
                                JToken usernameToken = messageJsonObject.SelectToken("username");
                                if (usernameToken != null)
                                {
                                    string username = usernameToken.ToObject<string>();
                                    foreach (ClassroomMemberInfo student in ClassroomManager.Students)
                                    {
                                        if (student.Username == username)
                                        {
                                            student.ClassroomMemberState = ClassroomMemberState.Handup;
                                            if (_showGroupMemberWindow != null)
                                            {
                                                string text = student.Username + "举手";
                                                _showGroupMemberWindow.SetNewMessage(text);
                                            }
                                            break;
                                        }
                                    }
                                    for (int i = ClassroomManager.NonHandupStudents.Count - 1; i >= 0; i--)
                                    {
                                        ClassroomMemberInfo student = ClassroomManager.NonHandupStudents[i];
                                        if (student.Username == username)
                                        {
                                            ClassroomManager.NonHandupStudents.Remove(student);
                                            student.ClassroomMemberState = ClassroomMemberState.Handup;
                                            ClassroomManager.HandupStudents.Add(student);
                                            break;
                                        }
                                    }
                                }
                            }));
                        }
                    }
                    else if (msgType == "unhandup")
                    {
                        if (currentUserInfo.GroupId == "2")
                        {
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                            {
                                JToken usernameToken = messageJsonObject.SelectToken("username");
                                if (usernameToken != null)
                                {
                                    string username = usernameToken.ToObject<string>();
                                    foreach (ClassroomMemberInfo student in ClassroomManager.Students)
                                    {
                                        if (student.Username == username)
                                        {
                                            student.ClassroomMemberState = ClassroomMemberState.None;
                                            break;
                                        }
                                    }
                                    for (int i = ClassroomManager.HandupStudents.Count - 1; i >= 0; i--)
                                    {
                                        ClassroomMemberInfo student = ClassroomManager.HandupStudents[i];
                                        if (student.Username == username)
                                        {
                                            ClassroomManager.HandupStudents.Remove(student);
                                            student.ClassroomMemberState = ClassroomMemberState.None;
                                            ClassroomManager.NonHandupStudents.Add(student);
                                            break;
                                        }
                                    }
                                }
                            }));
                        }
                    }
                    else if (msgType == "resetlessonstate")
                    {
                        if (currentUserInfo.GroupId == "1")
                        {
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                            {
                                ClassroomMemberState = ClassroomMemberState.None;
                                PageList.Clear();
                                AnswerBoardPage firstPage = new AnswerBoardPage(this);
                                PageList.Add(firstPage);
                                NavigationService.Navigate(firstPage);
                            }));
                        }
                    }
                    else if (msgType == "syncimagelist")
                    {
                        if (currentUserInfo.GroupId == "1")
                        {
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                            {
                                bool isBoardEmpty = true;
                                foreach (AnswerBoardPage page in PageList.ToArray())
                                {
                                    if (page.AnswerBoardInkCanvas.Children.Count > 0 || page.ImageStrokes.Count > 0)
                                    {
                                        isBoardEmpty = false;
                                        break;
                                    }
                                }
                                if (isBoardEmpty)
                                {
                                    SyncImageListSendData syncImageListData = messageJsonObject.ToObject<SyncImageListSendData>();
                                    if (!RemotePenList.ContainsKey(syncImageListData.XmppUserName))
                                    {
                                        RemotePenList[syncImageListData.XmppUserName] = new PenAgent(this);
                                    }
                                    PenAgent remotePen = RemotePenList[syncImageListData.XmppUserName];
                                    remotePen.SyncImageList(syncImageListData);
                                }
                            }));
                        }
                    }
                    else if (msgType == "syncpath")
                    {
                        if (currentUserInfo.GroupId == "1")
                        {
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                            {
                                SyncPathMessageReceiveData syncPathData = messageJsonObject.ToObject<SyncPathMessageReceiveData>();
                                AnswerBoardPage page = GetPageByIndex(syncPathData.PageNum);
                                int penStrokeCount = page.AnswerBoardInkCanvas.Strokes.OfType<PenStroke>().Count();
                                if (penStrokeCount == 0)
                                {
                                    if (!RemotePenList.ContainsKey(syncPathData.XmppUserName))
                                    {
                                        RemotePenList[syncPathData.XmppUserName] = new PenAgent(this);
                                    }
                                    PenAgent remotePen = RemotePenList[syncPathData.XmppUserName];
                                    remotePen.SyncPath(syncPathData);
                                }
                            }));
                        }
                    }
                    else if (currentUserInfo.GroupId == "1")
                    {
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            if (msgType == "17" && CurrentPage != null && CurrentPage.TeacherFileInfo != null)
                            {
                                return;
                            }
                            lock (ReceiveMessageLockObject)
                            {
                                ReceiveMessage.XmppData.Add(messageJsonObject);
                            }
                        }));
                    }
                }
                else
                {
                    // Numbered batches are buffered under the same lock HandleReceiveMessage
                    // releases them with. The teacher reads only StudentIndex. A student reads
                    // TeacherIndex and StudentIndex, and a batch carrying both is stored in both
                    // dictionaries. Batches older than the expected index are dropped, and repeats
                    // are logged.
                    lock (ReceiveMessageLockObject)
                    {
                        ReceiveAndMessageData receivedData = Newtonsoft.Json.JsonConvert.DeserializeObject<ReceiveAndMessageData>(message.MessageAttachment);
                        if (receivedData != null && receivedData.XmppData.Count > 0)
                        {
                            UserDetailInfo currentUserInfo = UserManager.Instance.CurrentUserDetailInfo;
                            if (currentUserInfo.GroupId == "2")
                            {
                                GlobalMethods.LogInfo("接收到的学生消息序列：" + receivedData.StudentIndex);
                                long studentIndex = long.Parse(receivedData.StudentIndex);
                                if (studentIndex == 0 && _lastNotHandleStudentMessageIndex > 0)
                                {
                                    _lastNotHandleStudentMessageIndex = 0;
                                }
                                // For example, with 5 expected and 7 arriving, the maximum becomes
                                // 7 and batch 7 waits. When 5 arrives it is released next tick,
                                // and the wait for 6 continues, because 7 is not more than 20
                                // ahead.
                                _lastNotHandleStudentMessageIndex = Math.Max(_lastNotHandleStudentMessageIndex, studentIndex);
                                if (_shouldHandleStudentMessageIndex > studentIndex)
                                {
                                    return;
                                }
                                if (NotHandleStudentDatas.ContainsKey(studentIndex))
                                {
                                    GlobalMethods.LogError("教师端接收到重复的学生消息序号：" + receivedData.StudentIndex);
                                }
                                else
                                {
                                    NotHandleStudentDatas.Add(studentIndex, receivedData);
                                }
                            }
                            else
                            {
                                if (!String.IsNullOrEmpty(receivedData.TeacherIndex))
                                {
                                    GlobalMethods.LogInfo("接收到的教师消息序列：" + receivedData.TeacherIndex);
                                    long teacherIndex = long.Parse(receivedData.TeacherIndex);
                                    _lastNotHandleTeacherMessageIndex = Math.Max(_lastNotHandleTeacherMessageIndex, teacherIndex);
                                    if (_shouldHandleTeacherMessageIndex > teacherIndex)
                                    {
                                        return;
                                    }
                                    if (NotHandleTeacherDatas.ContainsKey(teacherIndex))
                                    {
                                        GlobalMethods.LogError("学生端接收到重复的教师消息序号：" + receivedData.TeacherIndex);
                                    }
                                    else
                                    {
                                        NotHandleTeacherDatas.Add(teacherIndex, receivedData);
                                    }
                                }
                                if (!String.IsNullOrEmpty(receivedData.StudentIndex))
                                {
                                    GlobalMethods.LogInfo("接收到的学生消息序列：" + receivedData.StudentIndex);
                                    long studentIndex = long.Parse(receivedData.StudentIndex);
                                    if (studentIndex == 0 && _lastNotHandleStudentMessageIndex > 0)
                                    {
                                        _lastNotHandleStudentMessageIndex = 0;
                                    }
                                    _lastNotHandleStudentMessageIndex = Math.Max(_lastNotHandleStudentMessageIndex, studentIndex);
                                    if (_shouldHandleStudentMessageIndex > studentIndex)
                                    {
                                        return;
                                    }
                                    if (NotHandleStudentDatas.ContainsKey(studentIndex))
                                    {
                                        GlobalMethods.LogError("学生端接收到重复的学生消息序号：" + receivedData.StudentIndex);
                                    }
                                    else
                                    {
                                        NotHandleStudentDatas.Add(studentIndex, receivedData);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the raw attachment, so a failing message can be replayed by hand.
                GlobalMethods.LogError("接收消息出错，接收到的json：" + message.MessageAttachment, ex);
            }
        }

        /// <summary>
        /// 根据序号获取白板页，不存在时创建到该序号为止
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        private AnswerBoardPage GetPageByIndex(int pageIndex)
        {
            // Creates any missing pages through CurrentPage.CreateNewPage(false), and relies on
            // each call adding one page to PageList. With 2 pages and index 4, three pages are
            // created and PageList[4] is returned. A negative index makes the list access throw.
            if (pageIndex < PageList.Count)
            {
                return PageList[pageIndex];
            }
            int missingPageCount = pageIndex - PageList.Count + 1;
            for (int i = 0; i < missingPageCount; i++)
            {
                CurrentPage.CreateNewPage(false);
            }
            return PageList[pageIndex];
        }

        /// <summary>
        /// A rotation counter for control messages, kept apart from the batch index so control
        /// traffic does not change batch numbering.
        /// </summary>
        private long _indexHelpNumber = 0;
        /// <summary>
        /// Sends a control message while recording. Once every room has logged in, the target
        /// rotates: with rooms [A, B], successive calls go to A, B, A. Before that, messages go to
        /// the main room only. In both cases the text is also sent over XMPP to the main room's
        /// name.
        /// </summary>
        public void SendNIMTextMessage(string text)
        {
            if (ShouldSendMessage())
            {
                if (IsLoginChatroomCompleted)
                {
                    if (ChatRoomList.Count != 0)
                    {
                        long latestRoomId = ChatRoomList[(int)(_indexHelpNumber % ChatRoomList.Count)];
                        _indexHelpNumber++;
                        Message message = new Message();
                        message.MessageType = NIMChatRoomMsgType.kNIMChatRoomMsgTypeText;
                        message.RoomId = latestRoomId;
                        message.MessageAttachment = text;
                        ChatRoomApi.SendMessage(latestRoomId, message);
                    }
                }
                else
                {
                    Message message = new Message();
                    message.MessageType = NIMChatRoomMsgType.kNIMChatRoomMsgTypeText;
                    message.RoomId = ChatRoomId;
                    message.MessageAttachment = text;
                    ChatRoomApi.SendMessage(ChatRoomId, message);
                }
                _xmppClient.sendToChatroom(ChatRoomId.ToString(), text);
            }
        }

        /// <summary>
        /// Sends to the given room regardless of login completion and mirrors the text over XMPP.
        /// SendMessageTimer_Tick uses it to pick the room itself.
        /// </summary>
        public void SendNIMTextMessage(long chatroomId, string text)
        {
            if (ShouldSendMessage())
            {
                Message message = new Message();
                message.MessageType = NIMChatRoomMsgType.kNIMChatRoomMsgTypeText;
                message.RoomId = chatroomId;
                message.MessageAttachment = text;
                ChatRoomApi.SendMessage(chatroomId, message);
                _xmppClient.sendToChatroom(ChatRoomId.ToString(), text);
            }
        }



        /// <summary>
        /// 成员进入或退出教室
        /// </summary>
        /// <param name="notification"></param>
        public void MemberEnterOrExit(Notification notification)
        {
            // Keeps ChatRoomMembers in step with join and leave notices under _syncObject. A known
            // MemberId has its online state updated; otherwise an entry with just the nickname and
            // state is added. The group window is refreshed directly, so ShowGroupMembWin must
            // have created it. The student's lesson window is updated on the UI thread.
            lock (_syncObject)
            {
                if (notification.Type == NIMChatRoomNotificationType.kNIMChatRoomNotificationIdMemberIn)
                {
                    bool isMemberExit = false;
                    foreach (MemberInfo memberInfo in ChatRoomMembers)
                    {
                        if (memberInfo.MemberId == notification.InnerData.OperatorId)
                        {
                            memberInfo.OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline;
                            isMemberExit = true;
                            break;
                        }
                    }
                    if (!isMemberExit)
                    {
                        MemberInfo memberInfo = new MemberInfo();
                        memberInfo.OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline;
                        memberInfo.Nick = notification.InnerData.OperatorNick;
                        ChatRoomMembers.Add(memberInfo);
                    }
                }
                else if (notification.Type == NIMChatRoomNotificationType.kNIMChatRoomNotificationIdMemberExit)
                {
                    bool isMemberExit = false;
                    foreach (MemberInfo memberInfo in ChatRoomMembers)
                    {
                        if (memberInfo.MemberId == notification.InnerData.OperatorId)
                        {
                            memberInfo.OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOffline;
                            isMemberExit = true;
                            break;
                        }
                    }
                    if (!isMemberExit)
                    {
                        MemberInfo memberInfo = new MemberInfo();
                        memberInfo.OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOffline;
                        memberInfo.Nick = notification.InnerData.OperatorNick;
                        ChatRoomMembers.Add(memberInfo);
                    }
                }

                _showGroupMemberWindow.ListViewShow(ChatRoomMembers.ToArray());

                if (_vipLessonMemberWindow != null)
                {
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        // Only two entries matter to the student's lesson window: the teacher,
                        // found by teacher name, and the current user, found by username. Their
                        // online states become the two status flags.
                        foreach (MemberInfo memberInfo in ChatRoomMembers.ToArray())
                        {
                            if (memberInfo.Nick == VipLessonDetail.GetTeacherName())
                            {
                                _vipLessonMemberWindow.TeacherName = memberInfo.Nick;

                                if (memberInfo.OnlineState == NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline)
                                {
                                    _vipLessonMemberWindow.IsTeacherOnline = true;
                                }
                                else
                                {
                                    _vipLessonMemberWindow.IsTeacherOnline = false;
                                }
                            }
                            else if (memberInfo.Nick == UserManager.Instance.CurrentUserDetailInfo.Username)
                            {
                                _vipLessonMemberWindow.StudentName = memberInfo.Nick;
                                if (memberInfo.OnlineState == NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline)
                                {
                                    _vipLessonMemberWindow.IsStudentOnline = true;
                                }
                                else
                                {
                                    _vipLessonMemberWindow.IsStudentOnline = false;
                                }
                            }
                        }
                    }));
                }
            }
        }
        #endregion

        #region 加载成员信息并显示
        /// <summary>
        /// 最初的加载和更新成员信息
        /// </summary>
        public void UpdateMembersList()
        {
            // Asks for two groups of main-room members, up to 50 each. Each group's answer comes
            // back separately through QueryMembersListCallback.
            ChatRoomApi.QueryMembersOnline(ChatRoomId, NIMChatRoomGetMemberType.kNIMChatRoomGetMemberTypeSolid, 0, 50, QueryMembersListCallback);
            ChatRoomApi.QueryMembersOnline(ChatRoomId, NIMChatRoomGetMemberType.kNIMChatRoomGetMemberTypeTemp, 0, 50, QueryMembersListCallback);
        }
        /// <summary>
        /// Merges the returned members into the dictionary by MemberId, newer data overwriting
        /// older, then rebuilds ChatRoomMembers from all dictionary values. Each of the two
        /// callbacks therefore shows both groups. Answers for other rooms and null arrays are
        /// ignored.
        /// </summary>
        private void QueryMembersListCallback(long roomid, NIM.ResponseCode errorcode, MemberInfo[] members)
        {
            if (ChatRoomId != roomid)
            {
                return;
            }
            if (members == null)
            {
                return;
            }

            lock (_syncObject)
            {
                foreach (var memberInfo in members)
                {
                    _chatRoomMemberInfoDictionary[memberInfo.MemberId] = memberInfo;
                }
                ChatRoomMembers.Clear();
                foreach (var memberInfo in _chatRoomMemberInfoDictionary.Values)
                {
                    ChatRoomMembers.Add(memberInfo);
                }
                _showGroupMemberWindow.ListViewShow(ChatRoomMembers.ToArray());
                if (_vipLessonMemberWindow != null)
                {
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        foreach (MemberInfo memberInfo in ChatRoomMembers.ToArray())
                        {
                            if (memberInfo.Nick == VipLessonDetail.GetTeacherName())
                            {
                                _vipLessonMemberWindow.TeacherName = memberInfo.Nick;

                                if (memberInfo.OnlineState == NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline)
                                {
                                    _vipLessonMemberWindow.IsTeacherOnline = true;
                                }
                                else
                                {
                                    _vipLessonMemberWindow.IsTeacherOnline = false;
                                }
                            }
                            else if (memberInfo.Nick == UserManager.Instance.CurrentUserDetailInfo.Username)
                            {
                                _vipLessonMemberWindow.StudentName = memberInfo.Nick;
                                if (memberInfo.OnlineState == NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline)
                                {
                                    _vipLessonMemberWindow.IsStudentOnline = true;
                                }
                                else
                                {
                                    _vipLessonMemberWindow.IsStudentOnline = false;
                                }
                            }
                        }
                    }));
                }
            }
        }
        #endregion
        /// <summary>
        /// 准备上课
        /// </summary>
        /// <param name="username"></param>

        public void SetAuthorizationStudent(string username)
        {
            // Broadcasts the start first, then updates the local classroom manager, so the
            // teacher's view matches what the students were told.
            SendAuthorizationStartMessage(username);
            this.ClassroomManager.SetAuthorizationStudent(username);
        }
        /// <summary>
        /// 取消准备上课
        /// </summary>
        /// <param name="username"></param>

        public void StopAuthorizationStudent(string username)
        {
            // Passing null clears the authorised student in the classroom manager.
            SendAuthorizationStopMessage(username);
            this.ClassroomManager.SetAuthorizationStudent(null);
        }
        /// <summary>
        /// 重置学生的状态
        /// </summary>

        public void ResetStudentsState()
        {
            SendResetMessage();
            this.ClassroomManager.ResetStudentsState();
        }
        /// <summary>
        /// 主动要求同步Index
        /// </summary>
        public void SendSyncIndexMessage()
        {
            // Only the teacher sends the sync. It sends the next teacher index it will stamp and
            // one past the last student index seen. For example, next = 12 and last student = 6
            // tell students to expect teacher batch 12 and to number their own from 7.
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "2")
            {
                SynchronizationMessageData synchronizationMessageData = new SynchronizationMessageData();
                synchronizationMessageData.TeacherIndex = NextSendMessageIndex.ToString();
                synchronizationMessageData.StudentIndex = (_lastNotHandleStudentMessageIndex + 1).ToString();
                synchronizationMessageData.msgtype = "syncIndex";
                SendNIMTextMessage(Newtonsoft.Json.JsonConvert.SerializeObject(synchronizationMessageData));
            }
        }
        /// <summary>
        /// 发送上课消息
        /// </summary>
        /// <param name="username"></param>
        private void SendAuthorizationStartMessage(string username)
        {
            NimControlMessage nimControlMessage = new NimControlMessage();
            nimControlMessage.MsgType = "authorizationstart";
            nimControlMessage.Username = username;
            SendNIMTextMessage(Newtonsoft.Json.JsonConvert.SerializeObject(nimControlMessage));
        }
        /// <summary>
        /// 发送取消上课消息
        /// </summary>
        /// <param name="username"></param>
        private void SendAuthorizationStopMessage(string username)
        {
            NimControlMessage nimControlMessage = new NimControlMessage();
            nimControlMessage.MsgType = "authorizationstop";
            nimControlMessage.Username = username;
            SendNIMTextMessage(Newtonsoft.Json.JsonConvert.SerializeObject(nimControlMessage));
        }
        /// <summary>
        /// 重置
        /// </summary>
        private void SendResetMessage()
        {
            // Only the teacher sends the reset, and students respond by clearing their pages.
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "2")
            {
                JObject resetLessonStateMessageJsonObject = new JObject();
                resetLessonStateMessageJsonObject["msgtype"] = "resetlessonstate";
                SendNIMTextMessage(Newtonsoft.Json.JsonConvert.SerializeObject(resetLessonStateMessageJsonObject));
            }
        }
        /// <summary>
        /// 让学生打开视频
        /// </summary>
        /// <param name="username"></param>
        public void SendOpenVideoMessage(string username)
        {
            NimControlMessage nimControlMessage = new NimControlMessage();
            nimControlMessage.MsgType = "openvideo";
            nimControlMessage.Username = username;
            SendNIMTextMessage(Newtonsoft.Json.JsonConvert.SerializeObject(nimControlMessage));
        }
        /// <summary>
        /// 关闭视频消息
        /// </summary>
        public void SendCloseVideoMessage()
        {
            NimControlMessage nimControlMessage = new NimControlMessage();
            nimControlMessage.MsgType = "closevideo";
            SendNIMTextMessage(Newtonsoft.Json.JsonConvert.SerializeObject(nimControlMessage));
        }
        /// <summary>
        /// Navigation load completion is the point at which a cloud lesson starts recording
        /// automatically.
        /// </summary>
        private void AnswerBoard_LoadCompleted(object sender, NavigationEventArgs e)
        {
            AutoStartToRecordCloudLesson();
        }

        private void AnswerBoard_LocationChanged(object sender, EventArgs e)
        {
            SetChildWindowLocation();
        }

        /// <summary>
        /// 举手
        /// </summary>
        public void Handup()
        {
            // Sends the message first, then sets the local state, which raises
            // ClassroomMemberStateChanged.
            SendHandUpMessage();
            ClassroomMemberState = ClassroomMemberState.Handup;
        }

        /// <summary>
        /// 取消举手
        /// </summary>
        public void Unhandup()
        {
            SendUnhandUpMessage();
            ClassroomMemberState = ClassroomMemberState.None;
        }

        /// <summary>
        /// 发送举手消息
        /// </summary>
        private void SendHandUpMessage()
        {

            NimControlMessage nimControlMessage = new NimControlMessage();
            nimControlMessage.MsgType = "handup";
            nimControlMessage.Username = UserManager.Instance.CurrentUserDetailInfo.Username;
            SendNIMTextMessage(Newtonsoft.Json.JsonConvert.SerializeObject(nimControlMessage));
        }
        /// <summary>
        /// 发送取消举手消息
        /// </summary>
        private void SendUnhandUpMessage()
        {

            NimControlMessage nimControlMessage = new NimControlMessage();
            nimControlMessage.MsgType = "unhandup";
            nimControlMessage.Username = UserManager.Instance.CurrentUserDetailInfo.Username;
            SendNIMTextMessage(Newtonsoft.Json.JsonConvert.SerializeObject(nimControlMessage));
        }



        /// <summary>
        /// Like StudentImageList, the registered default is one shared instance. The constructor
        /// sets a new ClassroomManager for each window.
        /// </summary>
        public ClassroomManager ClassroomManager
        {
            get { return (ClassroomManager)GetValue(ClassroomManagerProperty); }
            set { SetValue(ClassroomManagerProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ClassroomManager.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ClassroomManagerProperty =
            DependencyProperty.Register("ClassroomManager", typeof(ClassroomManager), typeof(AnswerBoard), new PropertyMetadata(new ClassroomManager()));

        /// <summary>
        /// Set by authorisation messages, Handup, Unhandup and resetlessonstate. Every change
        /// raises ClassroomMemberStateChanged.
        /// </summary>
        public ClassroomMemberState ClassroomMemberState
        {
            get { return (ClassroomMemberState)GetValue(ClassroomMemberStateProperty); }
            set { SetValue(ClassroomMemberStateProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ClassroomMemberState.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ClassroomMemberStateProperty =
            DependencyProperty.Register("ClassroomMemberState", typeof(ClassroomMemberState), typeof(AnswerBoard), new PropertyMetadata(ClassroomMemberState.None, OnClassroomMemberStateChanged));

        public event DependencyPropertyChangedEventHandler ClassroomMemberStateChanged;
        private static void OnClassroomMemberStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnswerBoard answerBoard = (AnswerBoard)d;
            if (answerBoard != null)
            {
                if (answerBoard.ClassroomMemberStateChanged != null)
                {
                    answerBoard.ClassroomMemberStateChanged(answerBoard, e);
                }
            }
        }

        /// <summary>
        /// 画笔工具栏
        /// </summary>
        private const float PenTypeToolboxLeft = 40f;
        /// <summary>
        /// Offset in pixels of the pen toolbox from the board window's top-left corner, applied by
        /// SetChildWindowLocation.
        /// </summary>
        private const float PenTypeToolboxTop = 200f;

        private const float GroupMemberWindowTop = 58f;
        /// <summary>
        /// The member window's left edge is placed this many pixels in from the board's right edge.
        /// </summary>
        private const float GroupMemberWindowRight = 268f;

        private const float VIPMemberStateWindowTop = 64f;

        /// <summary>
        /// Equal to 9/16, so the drawing area below the title bar keeps a 16:9 shape.
        /// </summary>
        private const float HeightWidthRatio = 0.5625f;
        /// <summary>
        /// 白板顶部工具条像素高度
        /// </summary>
        private const float AnswerBoardPageTitleHeight = 54f;

        /// <summary>
        /// 重置画笔工具栏窗口
        /// </summary>
        /// <param name="bLoad">是否在加载过程中调用的</param>
        /// <param name="bShow">显示还是隐藏</param>
        public void ShowPenTypeToolbox(bool bLoad, bool bShow)
        {
            // Does nothing during replay. Outside loading, the toolbox is first moved to the mouse
            // pointer: the board's Left/Top plus the pointer position inside the board. It is then
            // clamped inside the board. Errors are logged rather than thrown.
            try
            {
                if (_replay == null)
                {
                    GlobalMethods.LogInfo("显示画笔工具栏窗口");
                    if (!bLoad)
                    {
                        Point pos = Mouse.GetPosition(this);
                        _penTypeToolbox.Left = Left + pos.X;
                        _penTypeToolbox.Top = Top + pos.Y;
                        KeepChildInParentRect(_penTypeToolbox);
                    }
                    if (bShow)
                    {
                        _penTypeToolbox.Show();
                    }
                    else
                    {
                        _penTypeToolbox.Hide();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("显示工具栏出错", ex);
            }
        }

        /// <summary>
        /// 显示回放控制窗口
        /// </summary>
        private void ShowReplayControlWindow()
        {
            // Only for replay. Left = 0 and Top just below the board are then clamped inside the
            // board. For a board at Left 0, Top 0, Height 900, the window ends at Left 2 and Top
            // 848 (900 − 50 − 2).
            if (_replay != null)
            {
                _replayControlWindow = new ReplayControlWindow(this);
                _replayControlWindow.Owner = this;
                _replayControlWindow.Left = 0;
                _replayControlWindow.Top = Top + ActualHeight;
                _replayControlWindow.Height = 50;
                _replayControlWindow.Width = ActualWidth - 20;
                KeepChildInParentRect(_replayControlWindow);
                _replayControlWindow.Show();
            }
        }

        /// <summary>
        /// 显示成员名单窗口
        /// </summary>
        /// <param name="bLoad">是否在加载过程中调用的</param>
        public void ShowGroupMembWin(bool bLoad)
        {
            // Acts only in cloud lessons without replay. Students also get the lesson member
            // window, 270 pixels in from the right edge. The group member window is created and
            // shown in both roles: the teacher passes their own username and students pass the
            // teacher name. MemberEnterOrExit and QueryMembersListCallback use that window.
            switch (AnswerBoardMode)
            {
                case AnswerBoardMode.QuestionAnswer:
                    break;
                case AnswerBoardMode.MicroLesson:
                    break;
                case AnswerBoardMode.CloudLesson:
                    if (_replay == null)
                    {
                        if (UserManager.Instance.CurrentUserDetailInfo.GroupId != "2")
                        {
                            GlobalMethods.LogInfo("学生端显示名单");
                            _vipLessonMemberWindow = new VIPLessonMemberWindow();
                            _vipLessonMemberWindow.Owner = this;
                            _vipLessonMemberWindow.Left = Left + ActualWidth - 270;
                            _vipLessonMemberWindow.Top = Top + VIPMemberStateWindowTop;
                            KeepChildInParentRect(_vipLessonMemberWindow);
                            _vipLessonMemberWindow.Show();
                        }
                        if (ZenneLiaViewModel.Instance.CurrentUserDetailInfo.GroupId == "2")
                        {
                            GlobalMethods.LogInfo("教师端初始化名单窗口并显示");
                            _showGroupMemberWindow = new ShowGroupMemberWindow(this, UserManager.Instance.CurrentUserDetailInfo.Username);
                        }
                        else
                        {
                            GlobalMethods.LogInfo("学生端初始化名单窗口但不显示");
                            _showGroupMemberWindow = new ShowGroupMemberWindow(this, VipLessonDetail.GetTeacherName());
                        }
                        _showGroupMemberWindow.Owner = this;
                        _showGroupMemberWindow.Left = Left + ActualWidth - GroupMemberWindowRight;
                        _showGroupMemberWindow.Top = Top + GroupMemberWindowTop;
                        KeepChildInParentRect(_showGroupMemberWindow);
                        _showGroupMemberWindow.Show();
                    }
                    break;
            }
        }

        /// <summary>
        /// 让子窗口保持在白板窗口范围内
        /// </summary>
        /// <param name="child"></param>
        public void KeepChildInParentRect(Window child)
        {
            // Clamps a child window inside the board with a 2-pixel margin, using Width and
            // Height. With the board at Left 100 and Width 1000, a child 300 wide at Left 900
            // crosses 1098, so it moves to 798. The right clamp is applied after the left one, so
            // a child wider than the board ends up aligned on the right.
            if (child.Left < Left + 2)
            {
                child.Left = Left + 2;
            }
            if (child.Left + child.Width > Left + Width - 2)
            {
                child.Left = Left + Width - child.Width - 2;
            }
            if (child.Top < Top + 2)
            {
                child.Top = Top + 2;
            }
            if (child.Top + child.Height > Top + Height - 2)
            {
                child.Top = Top + Height - child.Height - 2;
            }
        }


        /// <summary>
        /// 设置白板工作区大小
        /// </summary>
        private void SetAnswerBoardSize()
        {
            // Fits a 16:9 drawing area plus the 54-pixel title bar onto the primary screen. For a
            // 1920×1040 area, 1040 − 54 = 986 is less than 1920 × 0.5625 = 1080, so the height
            // limits: Height 1040 and Width 986 / 0.5625 ≈ 1753. Otherwise the full width is used
            // and the height follows from it.
            if (SystemParameters.FullPrimaryScreenHeight - AnswerBoardPageTitleHeight < SystemParameters.FullPrimaryScreenWidth * HeightWidthRatio)
            {
                Height = SystemParameters.FullPrimaryScreenHeight;
                Width = (SystemParameters.FullPrimaryScreenHeight - AnswerBoardPageTitleHeight) / HeightWidthRatio;
            }
            else
            {
                Width = SystemParameters.FullPrimaryScreenWidth;
                Height = SystemParameters.FullPrimaryScreenWidth * HeightWidthRatio + AnswerBoardPageTitleHeight;
            }
        }
        /// <summary>
        /// 设置子窗口的位置
        /// </summary>
        private void SetChildWindowLocation()
        {
            // Runs on every window move, so the toolbox follows the board at a fixed offset. This
            // replaces any position ShowPenTypeToolbox set from the mouse.
            _penTypeToolbox.Left = Left + PenTypeToolboxLeft;
            _penTypeToolbox.Top = Top + PenTypeToolboxTop;
        }






        /// <summary>
        /// Each second it shows the total lesson time and, unless IsClassOver is set, checks
        /// whether the lesson should end automatically.
        /// </summary>
        private void RecordLengthTimer_Tick(object sender, EventArgs e)
        {
            TimeSpan deltaTimeSpan = DateTime.Now - StartRecordDateTime;
            if (CurrentPage != null)
            {
                CurrentPage.ShowRecordInfo(VideoTimeLength + deltaTimeSpan);
                if (IsClassOver == false)
                {
                    AutoStopToRecordCloudLesson(VideoTimeLength + deltaTimeSpan);
                }
            }

        }
        /// <summary>
        /// 云课堂自动开始上课
        /// </summary>
        private void AutoStartToRecordCloudLesson()
        {
            // Recording starts only for cloud lessons and only from NotBegin. A mode outside the
            // three known ones throws.
            switch (AnswerBoardMode)
            {
                case AnswerBoardMode.QuestionAnswer:
                    break;
                case AnswerBoardMode.MicroLesson:
                    break;
                case AnswerBoardMode.CloudLesson:
                    if (RecordState == RecordState.NotBegin)
                    {
                        GlobalMethods.LogInfo("进入教室后，自动开始上课");
                        CurrentPage.StartToRecord();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// 自动关闭
        /// </summary>
        /// <param name="timeSpan"></param>
        private void AutoStopToRecordCloudLesson(TimeSpan timeSpan)
        {
            // Replays never end automatically. A live cloud lesson ends once the lesson's time of
            // day plus the elapsed time passes the scheduled end by more than 15 minutes. For
            // example, 09:00 + 1:20 = 10:20 > 10:00 + 0:15, so the dialog appears. Recording stops
            // after OK is clicked.
            switch (AnswerBoardMode)
            {
                case AnswerBoardMode.QuestionAnswer:
                case AnswerBoardMode.MicroLesson:
                    break;
                case AnswerBoardMode.CloudLesson:
                    if (_replay != null)
                    {
                        //回放数据
                        return;
                    }
                    if (CurrentPage != null)
                    {
                        if ((VipLessonDetail.GetNow() + timeSpan).TimeOfDay > VipLessonDetail.GetEndTime() + new TimeSpan(0, 15, 0))
                        {
                            GlobalMethods.LogInfo("课程到达时间，自动结束");
                            if (GlobalMethods.ShowDialog("当前课程已经结束。", HoorayMessageBoxType.OK) == HoorayDialogResult.OK)
                            {
                                CurrentPage.StopToRecord();
                            }
                        }
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// 删除图片
        /// </summary>
        private void DeleteAllImages()
        {
            // Empties the downloaded-image folder at construction. All files share one try block,
            // so the first file that cannot be deleted is logged and the rest are left in place.
            try
            {
                string p = GlobalMethods.GetBinImagePath();
                string[] files = Directory.GetFiles(p);
                foreach (string file in files)
                {
                    FileInfo fi = new FileInfo(file);
                    fi.Delete();
                }
            }
            catch (Exception e)
            {
                GlobalMethods.LogError("删除图片出错", e);
            }
        }
        #region InitializeAnswerBoard
        /// <summary>
        /// 初始化白板
        /// </summary>
        /// <param name="answerBoardMode"></param>
        /// <param name="question"></param>
        /// <param name="vipLessonDetailInfo"></param>
        private void InitBoradMode(AnswerBoardMode answerBoardMode, AnswerInfoWrapper question = null, IVipLessonDetail vipLessonDetailInfo = null)
        {
            // Runs the mode-specific setup first, because the student branch below needs
            // VipLessonDetail, which only InitCloudLesson sets. It then configures but does not
            // start the record and send timers, starts the student heartbeat, sizes the window,
            // creates the toolbox, and navigates to the first page.
            switch (answerBoardMode)
            {
                case AnswerBoardMode.MicroLesson:
                    InitMicroLesson();
                    break;
                case AnswerBoardMode.QuestionAnswer:
                    InitQuestionAnswer(question);
                    break;
                case AnswerBoardMode.CloudLesson:
                    InitCloudLesson(vipLessonDetailInfo);
                    break;
            }
            RecordLengthTimer.Interval = TimeSpan.FromSeconds(1);
            RecordLengthTimer.Tick += RecordLengthTimer_Tick;

            // A TimeSpan of days, hours, minutes, seconds and milliseconds, so this is 180 ms
            // between batches.
            SendMessageTimer.Interval = new TimeSpan(0, 0, 0, 0, 180);
            SendMessageTimer.Tick += SendMessageTimer_Tick;
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "1")
            {
                RenbeVelExchange.Instance.VipLessonStudentBegin(VipLessonDetail.GetScheduleId());

                // The four-argument TimeSpan is days, hours, minutes and seconds, so the heartbeat
                // fires every 5 minutes.
                SendStudentBeatMessageTimer.Interval = new TimeSpan(0, 0, 5, 0);
                SendStudentBeatMessageTimer.Tick += SendStudentBeatMessageTimer_Tick;
                SendStudentBeatMessageTimer.Start();
                GlobalMethods.LogInfo("学生端消息开始定时发送");
            }
            SetAnswerBoardSize();

            _penTypeToolbox = new PenTypeToolbox(this);
            _penTypeToolbox.DataContext = this;

            // 创建第一个页面
            AnswerBoardPage firstPage = new AnswerBoardPage(this);
            PageList.Add(firstPage);
            NavigationService.Navigate(firstPage);
            GlobalMethods.LogInfo("在白板中添加页（初始页）并跳转");
        }
        /// <summary>
        /// 学生定时发送的心跳
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendStudentBeatMessageTimer_Tick(object sender, EventArgs e)
        {
            // Reports to the lesson service that this student is still present, keyed by the
            // lesson schedule id.
            RenbeVelExchange.Instance.CloudLessonStudentBeat(VipLessonDetail.GetScheduleId());
        }
        /// <summary>
        /// 初始化微课
        /// </summary>
        private void InitMicroLesson()
        {
            AnswerBoardMode = AnswerBoardMode.MicroLesson;
            PenColor = Colors.Blue;
            GlobalMethods.LogInfo("制作微课，设置默认画笔为蓝色");
        }
        /// <summary>
        /// 初始化问题回答
        /// </summary>
        /// <param name="question"></param>
        private void InitQuestionAnswer(AnswerInfoWrapper question)
        {
            if (question == null)
            {
                throw new ArgumentNullException("question");
            }
            AnswerBoardMode = AnswerBoardMode.QuestionAnswer;
            PenColor = Colors.Blue;
            QuestionInfo = question;

            GlobalMethods.LogInfo("回答问题，设置默认画笔为蓝色");
        }
        /// <summary>
        /// 初始化云课堂
        /// </summary>
        /// <param name="vipLessonDetailInfo"></param>
        private void InitCloudLesson(IVipLessonDetail vipLessonDetailInfo)
        {
            // The chat-room id string must parse as a long. Otherwise long.Parse throws and
            // construction fails before any room is joined.
            if (vipLessonDetailInfo == null)
            {
                throw new ArgumentNullException("vipLessonDetailInfo");
            }
            AnswerBoardMode = AnswerBoardMode.CloudLesson;
            UserDetailInfo userInfo = UserManager.Instance.CurrentUserDetailInfo;
            if (userInfo.GroupId == "2")
            {
                PenColor = Colors.Blue;
                GlobalMethods.LogInfo("云课堂，设置默认画笔为蓝色");
            }
            else
            {
                PenColor = Colors.Black;
                GlobalMethods.LogInfo("云课堂，设置默认画笔为黑色");
            }
            VipLessonDetail = vipLessonDetailInfo;
            ChatRoomId = long.Parse(vipLessonDetailInfo.GetChatroomId());
        }
        #endregion
        /// <summary>
        /// Sets the starting microphone state. In a cloud lesson with course id "0" (logged as
        /// one-to-one), everyone may speak. In other cloud lessons only the teacher may speak.
        /// Outside cloud lessons, speaking is allowed. It then sets up instance state, runs the
        /// mode setup, clears old images, and attaches the window events that the Closed handler
        /// later detaches.
        /// </summary>
        public AnswerBoard(AnswerBoardMode answerBoardMode, AnswerInfoWrapper question = null, IVipLessonDetail vipLessonDetailInfo = null)
        {
            GlobalMethods.LogInfo("初始化白板，白板类型：{0}", answerBoardMode);

            InitializeComponent();

            if (answerBoardMode == AnswerBoardMode.CloudLesson)
            {
                if (vipLessonDetailInfo != null && vipLessonDetailInfo.GetCourseId() == "0")
                {
                    AgoraHelper.hrmedia_unmuteLocal();
                    CouldSpeak = true;
                    GlobalMethods.LogInfo("1对1课程，初始可以发言");
                }
                else
                {
                    if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "2")
                    {
                        AgoraHelper.hrmedia_unmuteLocal();
                        CouldSpeak = true;
                        GlobalMethods.LogInfo("1对多课程，教师可以发言");
                    }
                    else
                    {
                        AgoraHelper.hrmedia_muteLocal();
                        CouldSpeak = false;
                        GlobalMethods.LogInfo("1对多课程，学生初始不能发言");
                    }
                }
            }
            else
            {
                CouldSpeak = true;
                GlobalMethods.LogInfo("非云课堂，可以发言");
            }

            LoginChatroomCompleted += new EventHandler(AnswerBoardLoginChatroomCompleted);

            // Sets a per-window collection in place of the shared registered default before any
            // image can be saved.
            SetValue(StudentImageListProperty, new ObservableCollection<string>());

            SetValue(ClassroomManagerProperty, new ClassroomManager());

            InitBoradMode(answerBoardMode, question, vipLessonDetailInfo);

            DeleteAllImages();

            LoadCompleted += AnswerBoard_LoadCompleted;
            Loaded += AnswerBoard_Loaded;
            Closed += AnswerBoard_Closed;
            LocationChanged += AnswerBoard_LocationChanged;
        }
        #region 白板窗口事件

        private VIPLessonMemberWindow _vipLessonMemberWindow;

        private ShowGroupMemberWindow _showGroupMemberWindow;

        private ReplayControlWindow _replayControlWindow;

        /// <summary>
        /// Sets the toolbox's Owner before showing it, so the toolbox stays with the board.
        /// QuestionAnswer also calls ShowGroupMembWin, which shows nothing outside cloud lessons.
        /// </summary>
        private void AnswerFrame_Loaded(object sender, RoutedEventArgs e)
        {
            _penTypeToolbox.Owner = this;
            SetChildWindowLocation();
            ShowPenTypeToolbox(true /*程序加载*/, true /* 显示 */ );
            ShowReplayControlWindow();
            switch (AnswerBoardMode)
            {
                case AnswerBoardMode.MicroLesson:
                    break;
                case AnswerBoardMode.QuestionAnswer:
                    ShowGroupMembWin(true);
                    break;
                case AnswerBoardMode.CloudLesson:
                    ShowGroupMembWin(true);
                    break;
            }
        }

        /// <summary>
        /// Any resize is replaced by the screen-fitted size.
        /// </summary>
        private void AnswerFrame_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetAnswerBoardSize();
        }

        /// <summary>
        /// 当页面跳转的时候
        /// </summary>
        private void AnswerFrame_Navigated(object sender, NavigationEventArgs e)
        {
            // Carries state over from LastPage and switches a picture tool back to the pen. The
            // previous-page button is enabled only beyond the first page. The teacher then
            // broadcasts the new page's strokes unless replaying. The direct cast throws if the
            // content is not an AnswerBoardPage.
            AnswerBoardPage answerBoardPage = (AnswerBoardPage)NavigationService.Content;
            if (answerBoardPage == null)
            {
                return;
            }
            if (LastPage != null)
            {
                answerBoardPage.UpdatePageState(LastPage);
                if (SelectType == MouseSelectType.Picture || SelectType == MouseSelectType.StudentPicture)
                {
                    SelectType = MouseSelectType.Pen;
                }
            }
            int index = PageList.IndexOf(answerBoardPage);
            if (index > 0)
            {
                answerBoardPage.PrePageButton.IsEnabled = true;
            }
            else
            {
                answerBoardPage.PrePageButton.IsEnabled = false;
            }
            GlobalMethods.LogInfo("翻页结束，当前第{0}页", index);

            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == "2")
            {
                if (_replay == null)
                {
                    SendSyncPathMessage();
                }
            }

        }


        /// <summary>
        /// Closes the toolbox together with the board frame.
        /// </summary>
        private void AnswerFrame_Closed(object sender, EventArgs e)
        {
            _penTypeToolbox.Close();
        }
        #endregion

        /// <summary>
        /// Window message identifiers that WndProc switches on. Only the first one changes
        /// anything.
        /// </summary>
        private const int NetworkQualityMessageCode = 1549;
        private const int EID_FIRST_REMOTE_VIDEO_DECODED = 1551;
        private const int EID_USER_MUTE_VIDEO = 1556;
        #region 重放广播消息

        /// <summary>
        /// Attached in OnSourceInitialized. For the network-quality message it reads a 16-bit value
        /// through wParam and updates the view model and the current page's indicator. Levels 0–7
        /// map to four labels, and other values update only the view model. It returns zero and
        /// never sets handled, so messages continue to normal processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam,
             ref bool handled)
        {
            switch (msg)
            {
                case NetworkQualityMessageCode:
                    {
                        // The value is read synchronously, before BeginInvoke, so the memory
                        // wParam points to only needs to stay valid during this call.
                        short quality = Marshal.ReadInt16(wParam);
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            ZenneLiaViewModel.Instance.NetworkQuality = quality;
                            if (CurrentPage == null)
                            {
                                return;
                            }
                            if (quality == 0)
                            {
                                CurrentPage.NetworkQualityPanel.ToolTip = "网络异常";
                                CurrentPage.NetworkQualityTextBlock.Text = "网络异常";
                                CurrentPage.NetworkQualityImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络异常.png"));
                            }
                            else if (quality == 1)
                            {
                                CurrentPage.NetworkQualityPanel.ToolTip = "网络流畅";
                                CurrentPage.NetworkQualityTextBlock.Text = "网络流畅";
                                CurrentPage.NetworkQualityImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络流畅.png"));

                            }
                            else if (quality == 2)
                            {
                                CurrentPage.NetworkQualityPanel.ToolTip = "网络流畅";
                                CurrentPage.NetworkQualityTextBlock.Text = "网络流畅";
                                CurrentPage.NetworkQualityImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络流畅.png"));

                            }
                            else if (quality == 3)
                            {
                                CurrentPage.NetworkQualityPanel.ToolTip = "网络良好";
                                CurrentPage.NetworkQualityTextBlock.Text = "网络良好";
                                CurrentPage.NetworkQualityImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络卡顿.png"));
                            }
                            else if (quality == 4)
                            {
                                CurrentPage.NetworkQualityPanel.ToolTip = "网络良好";
                                CurrentPage.NetworkQualityTextBlock.Text = "网络良好";
                                CurrentPage.NetworkQualityImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络卡顿.png"));
                            }
                            else if (quality == 5)
                            {
                                CurrentPage.NetworkQualityPanel.ToolTip = "网络不畅";
                                CurrentPage.NetworkQualityTextBlock.Text = "网络不畅";
                                CurrentPage.NetworkQualityImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络特别不流畅.png"));
                            }
                            else if (quality == 6)
                            {
                                CurrentPage.NetworkQualityPanel.ToolTip = "网络不畅";
                                CurrentPage.NetworkQualityTextBlock.Text = "网络不畅";
                                CurrentPage.NetworkQualityImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络特别不流畅.png"));

                            }
                            else if (quality == 7)
                            {
                                CurrentPage.NetworkQualityPanel.ToolTip = "网络非常不流畅";
                                CurrentPage.NetworkQualityTextBlock.Text = "网络非常不流畅";
                                CurrentPage.NetworkQualityImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络特别不流畅.png"));
                            }
                        }));
                    }
                    break;
                case EID_FIRST_REMOTE_VIDEO_DECODED:
                    break;
                case EID_USER_MUTE_VIDEO:
                    break;
            }
            return IntPtr.Zero;
        }



        /// <summary>
        /// OnSourceInitialized is the earliest point at which WPF has created the window's
        /// HwndSource, so the hook is attached here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }



        /// <summary>
        /// When the video window closes, students are told to turn their video off.
        /// </summary>
        private void VideoWindow_Closed(object sender, EventArgs e)
        {
            SendCloseVideoMessage();
        }

        #endregion

        /// <summary>
        /// Set by InitCloudLesson. It is the main chat room, the XMPP room name and the replay file
        /// name, and the only room whose notices and member lists are handled.
        /// </summary>
        public long ChatRoomId
        {
            get
            {
                return _chatRoomId;
            }
            set
            {
                _chatRoomId = value;
            }
        }
        #region 朗读消息

        /// <summary>
        /// Set by Replay. ReplayPause toggles it and DragTo sets it, and it gates StopReplay,
        /// PauseReplay, ResumeReplay and the start in Loaded.
        /// </summary>
        private bool _isReplay = false;

        public ReplayCloudLesson ReplayInstance
        {
            get
            {
                return _replay;
            }
        }

        /// <summary>
        /// Non-null means this board is playing a recording. Chat-room joining, the pen toolbox,
        /// the member windows, automatic ending and path sync on navigation are then skipped, and
        /// the replay control window is shown.
        /// </summary>
        private ReplayCloudLesson _replay = null;
        #endregion

        private AnswerBoardPage _lastPage = null;
        /// <summary>
        /// The page AnswerFrame_Navigated copies state from into the newly shown page.
        /// </summary>
        public AnswerBoardPage LastPage
        {
            get
            {
                return _lastPage;
            }
            set
            {
                _lastPage = value;
            }
        }

        /// <summary>
        /// The page HandleAllMessage is currently writing into. Page commands move it so later
        /// messages in the same pass land on the right page.
        /// </summary>
        public AnswerBoardPage _current;

        /// <summary>
        /// 登录聊天室的chatroomId
        /// </summary>
        private long _chatRoomId;

        #region 网络聊天室和成员部分


        /// <summary>
        /// 界面显示的成员列表
        /// </summary>
        public ObservableCollection<NIMChatRoom.MemberInfo> ChatRoomMembers = new ObservableCollection<MemberInfo>();

        /// <summary>
        /// 保存聊天室成员信息
        /// </summary>
        private Dictionary<string, NIMChatRoom.MemberInfo> _chatRoomMemberInfoDictionary = new Dictionary<string, MemberInfo>();
        #endregion
    }
}

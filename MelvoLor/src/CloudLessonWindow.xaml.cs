/*
 * Runs a shared whiteboard lesson over chat rooms, with role-based controls, live media and a
 * lesson clock. Whiteboard output gets a per-role sequence number and is sent round-robin across
 * the main room and the extra rooms in the lesson detail. Incoming room messages that carry a
 * msgtype are acted on at once; those without one are buffered by sequence number and fed to the
 * whiteboard in order by a 30 ms timer that skips gaps that persist or fall far behind. The
 * constructor builds the whiteboard and joins every room; once all rooms report login,
 * LoginChatroomCompleted starts the drain, member, sync-index and sync-image-list timers and
 * begins recording. The local GroupId, compared with LittleTeacher or LittleStudent, decides which
 * index is stamped, who obeys control messages and which buttons show. A stopwatch added to
 * GetNow, checked against the lesson's begin and end times, drives the clock label, the close
 * rules and the automatic stop 15 minutes after the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using Teldato.Common.Controls;
using Teldato.Common.Controls.Strokes;
using Teldato.Common.Core;
using Teldato.Common.Core.Types;
using Teldato.Common.Enums;
using MelvoLor.Controls;
using MelvoLor.Controls.WhiteBoard;
using MelvoLor.Core.Helpers;
using MelvoLor.Helper;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using Norvozo.Framework.Logger;
using NIM;
using NIMChatRoom;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NimUtility.Json;
using WelmeLia;
using System.Windows.Input;
using MelvoLor.Properties;

namespace MelvoLor
{
    /// <summary>
    ///     CloudLessonWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CloudLessonWindow : Window, IReceiveMessageHandler, IOutputMessageHandlerInterface
    {
        /// <summary>
        /// Member records keyed by member id: MemberId from query results, OperatorId from enter
        /// and exit notifications. They are guarded by _syncObject, are only added or overwritten
        /// and never removed, and are copied into ChatRoomMembers whenever a query result arrives.
        /// </summary>
        private Dictionary<string, MemberInfo> _chatRoomMemberInfoDictionary = new Dictionary<string, MemberInfo>();
        /// <summary>
        /// List handed to the member windows as arrays. QueryMembersListCallback rebuilds it from
        /// the dictionary, and MemberEnterOrExit updates or appends entries between queries.
        /// </summary>
        public ObservableCollection<MemberInfo> ChatRoomMembers = new ObservableCollection<MemberInfo>();
        /// <summary>
        /// Holds the main room id first, then each id from GetOtherChatroomIds. The order matters
        /// because outgoing packets choose a room by a counter taken modulo this count, and index 0
        /// is always the main room.
        /// </summary>
        private List<long> _chatRoomList = new List<long>();
        private WelmeLia.Client _xmppClient;
        /// <summary>
        /// Next sequence number to stamp on outgoing whiteboard data, as teaindex on the teacher
        /// side or stuindex otherwise. A student also overwrites it from the teacher's syncIndex
        /// message so its packets continue the shared student sequence.
        /// </summary>
        private long _nextSendMessageIndex;
        private long _chatRoomId;

        /// <summary>
        /// Pending count of sync-index sends. The teacher side adds one for each other member that
        /// enters, and SendSyncIndexDispatcherTimer takes one per tick; it is only read and changed
        /// through Interlocked.
        /// </summary>
        private long SendSyncIndexListNum = 0;
        /// <summary>
        /// Pending count of image-list sends. It is filled alongside SendSyncIndexListNum and
        /// drained one per 5-second tick by SendSyncImageListDispatherTimer.
        /// </summary>
        private long SendSyncImageIndexListNum = 0;
        /// <summary>
        /// Set on a student once a syncIndex message has been applied, so later ones are ignored.
        /// Notifications of the teacher entering or leaving the main room clear it, so the next
        /// syncIndex is accepted again.
        /// </summary>
        private bool _isSyncIndexAlready = false;

        /// <summary>
        /// Drains the two reorder buffers every 30 ms once all rooms have logged in; see
        /// HandleReceiveMessageTimerStart.
        /// </summary>
        private DispatcherTimer HandleReceiveMessageDispatcherTimer = new DispatcherTimer();
        private DispatcherTimer UpdateMembersDispatcherTimer = new DispatcherTimer();
        private DispatcherTimer SendSyncIndexDispatcherTimer = new DispatcherTimer();
        private DispatcherTimer SendSyncImageListDispatherTimer = new DispatcherTimer(); 
        /// <summary>
        /// Ticks every 0.2 s after StartRecord to refresh the clock label and to check the
        /// automatic stop time.
        /// </summary>
        private DispatcherTimer RecordTimeDispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Stays empty until the teacher side creates a per-room log file after login.
        /// SendNIMTextMessage(long, string) appends only when this is non-empty and the file
        /// exists, so students never write it.
        /// </summary>
        private string BoardDataLogPath = "";
        /// <summary>
        /// Guards both reorder buffers and their index fields between the chat-room receive
        /// callback and the drain timer. It also wraps the direct Input calls for unsequenced
        /// student messages, so they never interleave with a buffered packet being fed.
        /// </summary>
        public object ReceiveMessageLockObject = new object();
        /// <summary>
        /// Counts consecutive 30 ms drain ticks spent waiting for a missing teacher index; any
        /// progress resets it. Past 166 ticks (167 × 30 ms ≈ 5 s) the drain considers skipping the
        /// gap. studentDelayTimes does the same for the student stream.
        /// </summary>
        int teacherDelayTimes = 0;   //教师端延时次数
        int studentDelayTimes = 0;   //学生端延时次数


        /// <summary>
        /// Next teacher index the drain will feed to the whiteboard. Packets that arrive below it
        /// are dropped on arrival, and the drain only ever increases it, except when a syncIndex
        /// message resets it.
        /// </summary>
        private long _shouldHandleTeacherMessageIndex = 0;
        private long _shouldHandleStudentMessageIndex = 0;
        /// <summary>
        /// Highest teacher index seen so far, including packets that were dropped as stale. It
        /// starts at -1 so that, before anything arrives, it can never exceed the skip thresholds
        /// in HandleReceiveMessage.
        /// </summary>
        private long _lastNotHandleTeacherMessageIndex = -1;
        /// <summary>
        /// Out-of-order teacher packets keyed by their teaindex. The drain removes an entry when it
        /// feeds it, and on a duplicate index the first copy is kept. NotHandleStudentDatas works
        /// the same way for stuindex.
        /// </summary>
        public Dictionary<long, ReceiveAndMessageData> NotHandleTeacherDatas = new Dictionary<long, ReceiveAndMessageData>();  //教师端没有处理
        private long _lastNotHandleStudentMessageIndex = -1;
        public Dictionary<long, ReceiveAndMessageData> NotHandleStudentDatas = new Dictionary<long, ReceiveAndMessageData>();  //学生端没有处理

        /// <summary>
        /// Ids of rooms that reported a successful login. Because it is a set, a room that logs in
        /// again after a retry is counted once, and completion fires when its size reaches
        /// ChatRoomList.Count.
        /// </summary>
        private HashSet<long> _loginedRoomIdList = new HashSet<long>();
        private object _loginedRoomIdListLock = new object();

        /// <summary>
        /// Set only when LoginChatroomCompleted fires. Until then SendNIMTextMessage(string) sends
        /// to the main room only; afterwards it rotates across all rooms.
        /// </summary>
        public bool IsLoginChatroomCompleted = false;

        /// <summary>
        /// Round-robin counter used only by SendNIMTextMessage(string), separate from the sequence
        /// numbers stamped by OutputJsonMessage.
        /// </summary>
        private long _indexHelpNumber = 0;

        // 当前白板
        private Teldato.Common.Controls.WhiteBoard CloudLessonWhiteBoard;

        // 白板工具栏画笔类型及窗口宽高变量
        private const float PenTypeToolboxLeft = 40;
        /// <summary>
        /// Offsets from the window's top-left corner where the pen toolbox is placed whenever
        /// ShowPenTypeToolbox is asked to show it; the left offset is the constant just above.
        /// </summary>
        private const float PenTypeToolboxTop = 200;
        private const float GroupMemberWindowTop = 58;
        /// <summary>
        /// Subtracted from the window's ActualWidth to place the group member window's left edge
        /// near the right side; the VIP member window uses a literal 270 for the same purpose.
        /// </summary>
        private const float GroupMemberWindowRight = 268;
        private const float VIPMemberStateWindowTop = 64;
        private CommonPenTypeToolbox _penTypeToolbox;
        private VIPLessonMemberWindow _vipLessonMemberWindow;
        private CommonGroupMemberWindow _showGroupMemberWindow;

        /// <summary>
        /// Lesson source for room ids, teacher name, schedule id and begin, end and current times.
        /// It is set once in InitCloudLesson, which rejects null, and almost every method reads it.
        /// </summary>
        private IVipLessonDetail _vipLessonDetail;

        /// <summary>
        /// Heartbeat timer. Only InitBeat starts it, and only for the LittleStudent group;
        /// CloudLessonWindow_Unloaded stops it with the other timers.
        /// </summary>
        private DispatcherTimer _studentBeatTimer = new DispatcherTimer();

        public DispatcherTimer SendStudentBeatMessageTimer
        {
            get { return _studentBeatTimer; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CloudLessonWindow(IVipLessonDetail vipLessonDetailInfo)
        {
            // Must run first, because every later step touches XAML-named elements such as
            // WhiteBoardHost, TitleRow and the record buttons.
            InitializeComponent();
            
            // Must come before InitNIM, which reads VipLessonDetail for the room id. The receive
            // handlers that InitNIM attaches also assume CloudLessonWhiteBoard already exists.
            InitCloudLesson(vipLessonDetailInfo);

            InitNIM();

            // With RecordState still NotBegin this shows the start button and hides the clock and
            // stop controls. LoadPageNumberToPage then writes the initial page label from the new
            // whiteboard.
            UpdateAllButtonsState();

            LoadPageNumberToPage();

            //设置画板窗口的大小
            SetAnswerBoardSize();

            // Only creates the toolbox; CloudLessonWindow_Loaded shows it once the window has a
            // position.
            InitToolbox();

            InitBeat();
        }

        private bool _isClassOver = false;
        /// <summary>
        /// Students only: tells the server the lesson began for this schedule, then repeats a beat
        /// every 5 minutes. Each call adds another Tick handler to the same timer, so the
        /// constructor calls it once.
        /// </summary>
        public void InitBeat()
        {
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int) WhiteBoardUserType.LittleStudent).ToString())
            {
                RenbeVelExchange.Instance.VipLessonStudentBegin(VipLessonDetail.GetScheduleId());
                // The arguments are days, hours, minutes and seconds, so the interval is 5
                // minutes; the first beat fires 5 minutes after Start, not immediately.
                SendStudentBeatMessageTimer.Interval = new TimeSpan(0, 0, 5, 0);
                SendStudentBeatMessageTimer.Tick += SendStudentBeatMessageTimer_Tick;
                SendStudentBeatMessageTimer.Start();
                GlobalMethods.LogInfo("学生端消息开始定时发送");
            }
        }

        void SendStudentBeatMessageTimer_Tick(object sender, EventArgs e)
        {
            RenbeVelExchange.Instance.CloudLessonStudentBeat(VipLessonDetail.GetScheduleId());
        }

        private void InitNIM()
        {
            // long.Parse throws on an empty or non-numeric chatroom id, which makes the
            // constructor fail before any room is joined.
            ChatRoomId = long.Parse(VipLessonDetail.GetChatroomId());

            // Subscribes before JoinChatRoom starts the logins, so the completion raised by
            // ChatRoomApi_LoginHandler cannot be missed.
            LoginChatroomCompleted += AnswerBoardLoginChatroomCompleted;

            JoinChatRoom();
        }

        /// <summary>
        /// Builds the whiteboard and puts it in WhiteBoardHost. The board starts disabled; it
        /// becomes usable after login completes on the teacher side or for a CourseId of "0", or
        /// when an authorizationstart message names this user.
        /// </summary>
        private void InitCloudLesson(IVipLessonDetail vipLessonDetailInfo)
        {
            if (vipLessonDetailInfo == null)
            {
                throw new ArgumentNullException("vipLessonDetailInfo");
            }
            VipLessonDetail = vipLessonDetailInfo;

            // The window is passed for both constructor arguments; it implements
            // IReceiveMessageHandler and IOutputMessageHandlerInterface, whose Handle* and Output*
            // methods follow below.
            CloudLessonWhiteBoard = new Teldato.Common.Controls.WhiteBoard(this, this);
            CloudLessonWhiteBoard.Loaded += CloudLessonWhiteBoard_Loaded;
            CloudLessonWhiteBoard.IsEnabled = false;
            CloudLessonWhiteBoard.ShouldOutputData = true;
            // Copies the system drag thresholds, so pointer movement smaller than the OS drag
            // distance is treated the same way the OS treats it.
            CloudLessonWhiteBoard.MinimumHorizontalDragDistance = SystemParameters.MinimumHorizontalDragDistance;
            CloudLessonWhiteBoard.MinimumVerticalDragDistance = SystemParameters.MinimumVerticalDragDistance;
            CloudLessonWhiteBoard.OperatorUsername = UserManager.Instance.CurrentUserDetailInfo.Username;
            CloudLessonWhiteBoard.Navigated += CloudLessonWhiteBoard_Navigated;

            // Teacher strokes default to blue and everyone else's to black, so the two roles' ink
            // is told apart on every board.
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int) WhiteBoardUserType.LittleTeacher).ToString())
            {
                CloudLessonWhiteBoard.PenColor = Colors.Blue;
                GlobalMethods.LogInfo("云课堂，设置默认画笔为蓝色");
            }
            else
            {
                CloudLessonWhiteBoard.PenColor = Colors.Black;
                GlobalMethods.LogInfo("云课堂，设置默认画笔为黑色");
            }

            WhiteBoardHost.Content = CloudLessonWhiteBoard;
        }

        /// <summary>
        /// Sizes the window so the area below the title row is 16:9 and fits the primary screen's
        /// work area. Example: 1920×1040 with a 40 title gives 1000 &lt; 1080, so Height = 1040 and
        /// Width = 1000×16/9 ≈ 1777.8. With 1280×1000 and a 40 title, 960 ≥ 720, so Width = 1280
        /// and Height = 760.
        /// </summary>
        private void SetAnswerBoardSize()
        {
            double screenHeight = SystemParameters.FullPrimaryScreenHeight;
            double screenWidth = SystemParameters.FullPrimaryScreenWidth;
            double titleHeight = TitleRow.Height.Value;
            if (screenHeight - titleHeight < screenWidth * 9 / 16)
            {
                Height = screenHeight;
                Width = (screenHeight - titleHeight) * 16 / 9;
            }
            else
            {
                Width = screenWidth;
                Height = screenWidth * 9 / 16 + titleHeight;
            }
        }

        /// <summary>
        /// Replays a remote pen-down on that sender's PenAgent. The hex colour is converted first,
        /// and the sender's screen size is passed with the coordinates; the move and up handlers
        /// below have the same shape.
        /// </summary>
        public void HandlePenDownMessage(PenAgent remotePenAgent, MouseReceiveMessageData data)
        {
            Color PenColor = Teldato.Common.Controls.WhiteBoard.HexToColor(data.PenColor);
            remotePenAgent.MouseDown(data.PageNum,
                data.MouseX,
                data.MouseY,
                data.ScreenWidth,
                data.ScreenHeight,
                data.PenSize,
                PenColor,
                data.EraserSize
                );
        }

        public void HandlePenMoveMessage(PenAgent remotePenAgent, MouseReceiveMessageData data)
        {
            Color PenColor = Teldato.Common.Controls.WhiteBoard.HexToColor(data.PenColor);
            remotePenAgent.MouseMove(data.PageNum,
                data.MouseX,
                data.MouseY,
                data.ScreenWidth,
                data.ScreenHeight,
                data.PenSize,
                PenColor,
                data.EraserSize
                );
        }

        public void HandlePenUpMessage(PenAgent remotePenAgent, MouseReceiveMessageData data)
        {
            Color PenColor = Teldato.Common.Controls.WhiteBoard.HexToColor(data.PenColor);
            remotePenAgent.MouseUp(data.PageNum,
                data.MouseX,
                data.MouseY,
                data.ScreenWidth,
                data.ScreenHeight,
                data.PenSize,
                PenColor,
                data.EraserSize
                );
        }


        /// <summary>
        /// Only image placements sent under the teacher's name are applied; image-begin messages
        /// from any other user are ignored.
        /// </summary>
        public void HandleImageBeginMessage(PenAgent remotePenAgent, ImageOperationReceiveData imageOperationData)
        {
            if (imageOperationData.XmppUserName != VipLessonDetail.GetTeacherName())
            {
                return;
            }

            remotePenAgent.AddImage(
                   imageOperationData.PageNum,
                   imageOperationData.ImageX,
                   imageOperationData.ImageY,
                   imageOperationData.ImageWidth,
                   imageOperationData.ImageHeight,
                   imageOperationData.ScreenWidth,
                   imageOperationData.ScreenHeight,
                   imageOperationData.ImageId
                   );
        }

        public void HandleUploadImageMessage(PenAgent remotePenAgent, ImageOperationReceiveData imageOperationData)
        {
        }

        /// <summary>
        /// Teacher side: the teacher's own image is added by URL, and an image from any other
        /// sender is downloaded on the calling thread and passed to SaveBitmap. Other roles add
        /// only the teacher's images by URL and ignore the rest.
        /// </summary>
        public void HandleImageLoadMessage(PenAgent remotePenAgent, ImageOperationReceiveData imageOperationData)
        {
            MelvoLor.RenbeVel.UserDetailInfo userDetailInfo = UserManager.Instance.CurrentUserDetailInfo;
            if (userDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
            {
                if (imageOperationData.XmppUserName == VipLessonDetail.GetTeacherName())
                {
                    remotePenAgent.AddImageUrl(
                 imageOperationData.PageNum,
                 imageOperationData.ImageHttpUri,
                 imageOperationData.ImageId
);
                }
                else
                {
                    // new Uri throws on a malformed or relative address, and the download blocks
                    // until the image is fetched.
                    Uri Url = new Uri(imageOperationData.ImageHttpUri);
                    System.Drawing.Image imgMap = Teldato.Common.ImageExtensions.GetImageFromNet(Url, null, null);
                    CloudLessonWhiteBoard.SaveBitmap(imgMap);
                }
            }
            else
            {
                if (imageOperationData.XmppUserName == VipLessonDetail.GetTeacherName())
                {
                    remotePenAgent.AddImageUrl(
                 imageOperationData.PageNum,
                 imageOperationData.ImageHttpUri,
                 imageOperationData.ImageId
);
                }
            }
        }

        /// <summary>
        /// Move and resize messages take the same path: both send the full rectangle and the
        /// sender's screen size to MoveAndResizeImage.
        /// </summary>
        public void HandleImageMoveMessage(PenAgent remotePenAgent, ImageOperationReceiveData imageOperationData)
        {
            remotePenAgent.MoveAndResizeImage(
                   imageOperationData.PageNum,
                   imageOperationData.ImageX,
                   imageOperationData.ImageY,
                   imageOperationData.ImageWidth,
                   imageOperationData.ImageHeight,
                   imageOperationData.ScreenWidth,
                   imageOperationData.ScreenHeight,
                   imageOperationData.ImageId
                   );
        }

        public void HandleImageResizeMessage(PenAgent remotePenAgent, ImageOperationReceiveData imageOperationData)
        {
            remotePenAgent.MoveAndResizeImage(
                   imageOperationData.PageNum,
                   imageOperationData.ImageX,
                   imageOperationData.ImageY,
                   imageOperationData.ImageWidth,
                   imageOperationData.ImageHeight,
                   imageOperationData.ScreenWidth,
                   imageOperationData.ScreenHeight,
                   imageOperationData.ImageId
                   );
        }

        public void HandleImageEndMessage(PenAgent remotePenAgent, ImageOperationReceiveData imageOperationData)
        {
            // The whole message goes to the agent, which reads its own fields, unlike the other
            // image handlers that unpack the fields here.
            remotePenAgent.DropPicture(imageOperationData);
        }

        public void HandleImageDeleteMessage(PenAgent remotePenAgent, ImageOperationReceiveData imageOperationData)
        {
            remotePenAgent.PictureRemoveFunction(imageOperationData.ImageId);
        }

        public void HandleInsertNewPageMessage(PenAgent remotePenAgent, InserNewPageMessageReceiveData insertNewPageData)
        {
            remotePenAgent.InsertNewPage(insertNewPageData.PageNum);
        }

        public void HandleTurnPageMessage(PenAgent remotePenAgent, ChangePageNumberMessageReceiveData data)
        {
            remotePenAgent.ChangePageNumber(data.PageNum, data.PageMoveIndex);
        }

        public void HandleAddOfficeFileMessage(PenAgent remotePenAgent, AddOfficePictureMessageReceiveData addOfficePictureMessageReceiveData)
        {
            // Passes the page, file URL, total page count and source so the agent can load the
            // teacher's document pages.
            remotePenAgent.LoadTeacherFile(addOfficePictureMessageReceiveData.PageNum,
                addOfficePictureMessageReceiveData.PptFileUrl,
                addOfficePictureMessageReceiveData.TotalNum,
                addOfficePictureMessageReceiveData.Source);
        }

        /// <summary>
        /// Only the LittleStudent group reacts: the dialog blocks until dismissed, then
        /// StopToRecord stops media, leaves the rooms and closes the window. Invoke on the
        /// application dispatcher makes this work even when the call comes from a network thread.
        /// </summary>
        public void HandleClassIsOverMessage(PenAgent remotePenAgent)
        {
            MelvoLor.RenbeVel.UserDetailInfo userDetailInfo = UserManager.Instance.CurrentUserDetailInfo;
            if (userDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleStudent).ToString())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        GlobalMethods.ShowDialog("课程已经结束", HoorayMessageBoxType.OK);
                        StopToRecord();
                    }));
            }
        }

        /// <summary>
        /// 发送聊天室消息--写日志和聊天室发送消息（处理分包）
        /// </summary>
        /// <param name="data"></param>
        public void OutputJsonMessage(ReceiveAndSendMessageData data)
        {
            // An empty batch is not sent and uses no sequence number.
            if (data.XmppData.Count == 0)
            {
                return;
            }
            // The batch is turned into a JObject so the sequence field can be added beside its own
            // properties before serialising.
            JObject returnObject = JObject.FromObject(data);

            MelvoLor.RenbeVel.UserDetailInfo userDetailInfo = UserManager.Instance.CurrentUserDetailInfo;
            if (userDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
            {
                // Teacher side: the number never drops below _shouldHandleTeacherMessageIndex. It
                // is stamped as the string teaindex and then advanced, so consecutive packets
                // carry consecutive numbers.
                NextSendMessageIndex = Math.Max(NextSendMessageIndex, _shouldHandleTeacherMessageIndex);

                returnObject.Add("teaindex", NextSendMessageIndex.ToString());

                NextSendMessageIndex++;
            }
            else
            {
                // All students share one stuindex sequence. Example: with Next 5 and expected 7,
                // the packet is stamped 7, Next becomes 8 and the expected index is also set to 8.
                // When this student's own packet 7 echoes back, it falls below 8 and is dropped
                // instead of being drawn twice.
                NextSendMessageIndex = Math.Max(NextSendMessageIndex, _shouldHandleStudentMessageIndex);

                returnObject.Add("stuindex", NextSendMessageIndex.ToString());

                NextSendMessageIndex++;
                _shouldHandleStudentMessageIndex = NextSendMessageIndex;
            }

            JsonSerializerSettings jsonSetting = new JsonSerializerSettings();
            jsonSetting.StringEscapeHandling = StringEscapeHandling.EscapeNonAscii;
            jsonSetting.DefaultValueHandling = DefaultValueHandling.Ignore;
            string jsonMessage = JsonConvert.SerializeObject(returnObject, jsonSetting);
            // With no rooms nothing is sent, yet the sequence number was already used, so peers
            // will see a gap that the drain eventually skips.
            if (ChatRoomList.Count != 0)
            {
                // The room is chosen by the already-advanced index. Example: three rooms and a
                // packet stamped 4 gives Next 5, and 5 % 3 = 2, the third room. The log prints
                // Next − 1, which is the number actually stamped.
                long currentSendChatroomId = ChatRoomList[(int)(NextSendMessageIndex%ChatRoomList.Count)];
                SendNIMTextMessage(currentSendChatroomId, jsonMessage);
                var messageIndex = NextSendMessageIndex - 1;
                GlobalMethods.LogInfo("房间号：" + currentSendChatroomId + "  发送的序列号：" + messageIndex);
            }
        }

        /// <summary>
        /// Sends unsequenced JSON. Sync messages (syncIndex, syncimagelist, syncpath) always go to
        /// the main room, and any other type goes through the round-robin overload.
        /// </summary>
        public void OutputDirectMessage(JObject jObject, string msgType)
        {
            JsonSerializerSettings jsonSetting = new JsonSerializerSettings();
            jsonSetting.StringEscapeHandling = StringEscapeHandling.EscapeNonAscii;
            jsonSetting.DefaultValueHandling = DefaultValueHandling.Ignore;
            string jsonMessage = JsonConvert.SerializeObject(jObject, jsonSetting);
            if (msgType == "syncIndex" || msgType == "syncimagelist" || msgType == "syncpath")
            {
                SendNIMTextMessage(ChatRoomId, jsonMessage);
            }
            else
            {
                SendNIMTextMessage(jsonMessage);
            }
        }

        public List<long> ChatRoomList
        {
            get { return _chatRoomList; }
        }

        public long NextSendMessageIndex
        {
            get { return _nextSendMessageIndex; }
            set { _nextSendMessageIndex = value; }
        }

        public long ChatRoomId
        {
            get { return _chatRoomId; }
            set { _chatRoomId = value; }
        }

        /// <summary>
        /// Starts both transports: an XMPP client that joins the main room once its login succeeds,
        /// and chat-room handlers attached through the ChatRoomApi type. It then fills ChatRoomList
        /// and requests a login for every room; completion is reported later by
        /// ChatRoomApi_LoginHandler.
        /// </summary>
        public void JoinChatRoom()
        {
            XmppClientListner listner = new XmppClientListner();

            listner.Login += Listner_OnLogin;
            listner.Disconnect += Listner_OnDisconnect;
            listner.RecvChatroomMessage += Listner_OnRecvChatroomMessage;
            listner.ChatroomMemberChanged += Listner_ChatroomMemberChanged;

            _xmppClient = new WelmeLia.Client(listner, ServerRequestAndResponseConfigs.XmppServerIp, ServerRequestAndResponseConfigs.XmppServerPort);
            _xmppClient.login(UserManager.Instance.CurrentUserDetailInfo.Username, "<xmpp-password>");

            // These handlers are events on the ChatRoomApi type rather than on an instance, so
            // ExitChatRoom must remove them or they keep calling into this window.
            ChatRoomApi.LoginHandler += ChatRoomApi_LoginHandler;
            ChatRoomApi.SendMessageHandler += ChatRoomApi_SendMessageHandler;
            ChatRoomApi.ReceiveNotificationHandler += ChatRoomApi_ReceiveNotificationHandler;
            ChatRoomApi.ReceiveMessageHandler += ChatRoomApi_ReceiveMessageHandler;


            // GetOtherChatroomIds must be a comma-separated list of numbers. Splitting an empty
            // string yields one empty element, and long.Parse of that throws.
            string otherChatroomIds = VipLessonDetail.GetOtherChatroomIds();
            string[] chatroomIds = otherChatroomIds.Split(',');

            // The main room is added before the others so it sits at index 0 of the rotation.
            ChatRoomList.Add(ChatRoomId);
            foreach (var id in chatroomIds)
            {
                ChatRoomList.Add(long.Parse(id));
            }

            JoinAllChatRoom();
        }

        private void ChatRoomApi_ReceiveMessageHandler(long roomId, Message message)
        {
            try
            {
                // Messages from rooms outside ChatRoomList are logged with their room id and
                // dropped.
                if (!ChatRoomList.Contains(roomId))
                {
                    GlobalMethods.LogInfo("chatroomid:" + roomId);
                    return;
                }

                if (string.IsNullOrEmpty(message.MessageAttachment))
                {
                    GlobalMethods.LogError("接收消息出错，接收到的json为空字符串");
                    return;
                }

                // Senders put the first 2048 characters in the attachment and the rest in the
                // extension's data field. Example: a 3000-character packet arrives as 2048 + 952
                // and is joined back into one JSON string here.
                string json = message.MessageAttachment;
                if (message.Extension != null &&
                    !string.IsNullOrEmpty(message.Extension.Value))
                {
                    json = message.MessageAttachment +
                           JsonConvert.DeserializeObject<NeteaseExtensionJson>(
                               message.Extension.Value).Data;
                }

                JObject jsonMessage = JObject.Parse(json);
                if (jsonMessage != null)
                {
                    // Messages with a msgtype are control or drawing commands acted on at once.
                    // Messages without one are sequenced packets that go through the reorder
                    // buffers further down.
                    JToken xmppmsgtype = jsonMessage.SelectToken("msgtype");
                    if (xmppmsgtype != null)
                    {
                        string msgtypeStr = xmppmsgtype.ToObject<string>();
                        // The named user unmutes local audio and gets an enabled board in the
                        // speaking state. Every other student whose board is still enabled is
                        // muted and reset, so only one student holds the board at a time; the
                        // teacher ignores the message.
                        if (msgtypeStr == "authorizationstart")
                        {
                            //如果是教师自己
                            if (UserManager.Instance.CurrentUserDetailInfo.Username ==
                                VipLessonDetail.GetTeacherName())
                            {
                                return;
                            }

                            if (jsonMessage["username"].ToString() ==
                                 UserManager.Instance.CurrentUserDetailInfo.Username)
                            {
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                                {
                                    AgoraHelper.hrmedia_unmuteLocal();
                                    CloudLessonWhiteBoard.IsEnabled = true;
                                    CloudLessonWhiteBoard.ClassroomMemberState = ClassroomMemberState.Speaking;
                                }));
                            }
                            else
                            { 
                                //被授权者本人已经处理过该消息
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                                {
                                    if (CloudLessonWhiteBoard.IsEnabled == true)
                                    { //说明被授权者一直未关闭
                                        AgoraHelper.hrmedia_muteLocal();
                                        CloudLessonWhiteBoard.IsEnabled = false;
                                        CloudLessonWhiteBoard.ClassroomMemberState = ClassroomMemberState.Normal;
                                    }
                                }));
                            }
                        }
                        else if (msgtypeStr == "syncIndex")
                        {
                            //如果是教师自己
                            if (UserManager.Instance.CurrentUserDetailInfo.Username ==
                                VipLessonDetail.GetTeacherName())
                            {
                                return;
                            }

                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                            {
                                if (_isSyncIndexAlready)
                                    return;
                                _isSyncIndexAlready = true;

                                NextSendMessageIndex = long.Parse(jsonMessage["stuindex"].ToString());

                                _lastNotHandleTeacherMessageIndex = long.Parse(jsonMessage["teaindex"].ToString());
                                _shouldHandleTeacherMessageIndex = long.Parse(jsonMessage["teaindex"].ToString());

                                _lastNotHandleStudentMessageIndex = long.Parse(jsonMessage["stuindex"].ToString());
                                _shouldHandleStudentMessageIndex = long.Parse(jsonMessage["stuindex"].ToString());

                                // A zero counter means the sequence starts over, so buffered
                                // packets from before are discarded. For any other value the
                                // buffers are kept, and the drain skips whatever falls below the
                                // new start.
                                if (_shouldHandleTeacherMessageIndex == 0)
                                {
                                    this.NotHandleTeacherDatas.Clear();
                                }
                                if (_shouldHandleStudentMessageIndex == 0)
                                {
                                    this.NotHandleStudentDatas.Clear();
                                }

                                GlobalMethods.LogInfo(
                                       string.Format(
                                           "学生端处理重置Index消息，_lastNotHandleTeacherMessageIndex：{0}," +
                                           "_shouldHandleTeacherMessageIndex:{1},_lastNotHandleStudentMessageIndex{2}," +
                                           "_shouldHandleStudentMessageIndex{3}",
                                           _lastNotHandleTeacherMessageIndex,
                                           _shouldHandleTeacherMessageIndex,
                                           _lastNotHandleStudentMessageIndex,
                                           _shouldHandleStudentMessageIndex
                                           ));
                            }));
                        }
                        else if (msgtypeStr == "authorizationstop")
                        {
                            //如果是教师自己
                            if (UserManager.Instance.CurrentUserDetailInfo.Username ==
                                VipLessonDetail.GetTeacherName())
                            {
                                return;
                            }
                            //如果授权停止消息的目标是自己
                            if (jsonMessage["username"].ToString() ==
                               UserManager.Instance.CurrentUserDetailInfo.Username)
                            {
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                                {
                                    AgoraHelper.hrmedia_muteLocal();
                                    CloudLessonWhiteBoard.IsEnabled = false;
                                    CloudLessonWhiteBoard.ClassroomMemberState = ClassroomMemberState.Normal;
                                }));
                            }
                        }
                        else if (msgtypeStr == "openvideo")
                        {
                            //如果是教师自己
                            if (UserManager.Instance.CurrentUserDetailInfo.Username ==
                           VipLessonDetail.GetTeacherName())
                            {
                                return;
                            }

                            //目标是学生，本地学生端看到老师端
                            if (jsonMessage["username"].ToString() ==
                                UserManager.Instance.CurrentUserDetailInfo.Username)
                            {
                                AgoraHelper.hrmedia_muteLocalVideoStream(false);
                            }
                            else
                            {
                                AgoraHelper.hrmedia_muteLocalVideoStream(true);
                            }
                        }
                        else if (msgtypeStr == "closevideo")
                        {
                            //如果是教师自己
                            if (UserManager.Instance.CurrentUserDetailInfo.Username ==
                           VipLessonDetail.GetTeacherName())
                            {
                                return;
                            }

                            AgoraHelper.hrmedia_muteLocalVideoStream(true);
                        }
                        else if (msgtypeStr == "handup")
                        {
                            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
                            {
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                                          new System.Action(() =>
                                                                                                {
                                                                                                   
                                                                                                    JToken username =
                                                                                                        jsonMessage.
                                                                                                            SelectToken
                                                                                                            (
                                                                                                                "username");
                                                                                                    if (username != null)
                                                                                                    {
                                                                                                        var jsonUsername =
                                                                                                            username.
                                                                                                                ToObject
                                                                                                                <string>();

                                                                                                        CloudLessonWhiteBoard
                                                                                                            .
                                                                                                            ClassroomManager
                                                                                                            .
                                                                                                            StudentHandup
                                                                                                            (jsonUsername);
                                                                                                    }
                                                                                                }));
                            }
                        }
                        else if (msgtypeStr == "unhandup")
                        {
                            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
                            {
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                                          new System.Action(() =>
                                                                                                {
                                                                                                    JToken username = jsonMessage.SelectToken("username");
                                                                                                    if (username != null)
                                                                                                    {
                                                                                                        var jsonUsername = username.ToObject<string>();

                                                                                                        CloudLessonWhiteBoard.ClassroomManager.StudentUnhandup(jsonUsername);
                                                                                                    }


                                                                                                }));
                            }
                        }
                        else if (msgtypeStr == "resetlessonstate")
                        {
                            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int) WhiteBoardUserType.LittleStudent).ToString())
                            {
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                                          new System.Action(() =>
                                                                                                {
                                                                                                    CloudLessonWhiteBoard.ClassroomMemberState = ClassroomMemberState.Normal;
                                                                                                    CloudLessonWhiteBoard.InitPages();
                                                                                                }));
                            }
                        }
                        else if (msgtypeStr == "syncimagelist")
                        {
                            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleStudent).ToString())
                            {
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                                          new System.Action(() =>
                                                                                                {
                                                                                                    var syncImageListSendData =
                                                                                                        jsonMessage.
                                                                                                            ToObject
                                                                                                            <
                                                                                                                SyncImageListSendData
                                                                                                                >();

                                                                                                    if (
                                                                                                        !CloudLessonWhiteBoard.
                                                                                                             RemotePenList.
                                                                                                             ContainsKey
                                                                                                             (syncImageListSendData.
                                                                                                                  XmppUserName))
                                                                                                    {
                                                                                                        CloudLessonWhiteBoard.
                                                                                                            RemotePenList
                                                                                                            [
                                                                                                                syncImageListSendData
                                                                                                                    .XmppUserName] =
                                                                                                                new PenAgent(CloudLessonWhiteBoard);
                                                                                                    }

                                                                                                    PenAgent agent =
                                                                                                        CloudLessonWhiteBoard.
                                                                                                            RemotePenList
                                                                                                            [
                                                                                                                syncImageListSendData
                                                                                                                    .
                                                                                                                    XmppUserName];
                                                                                                    agent.SyncImageList(syncImageListSendData);
                                                                                                }));
                            }
                        }
                        else if (msgtypeStr == "syncpath")
                        {
                            //如果是学生在接收同步。
                            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int) WhiteBoardUserType.LittleStudent).ToString())
                            {
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                                          new System.Action(() =>
                                                                                                {
                                                                                                    var syncPathMessageReceiveData =
                                                                                                        jsonMessage.
                                                                                                            ToObject<
                                                                                                                SyncPathMessageReceiveData
                                                                                                                >();
                                                                                                    WhiteBoardPage
                                                                                                        whiteBoardPage =
                                                                                                        CloudLessonWhiteBoard
                                                                                                            .GetPageByIndex
                                                                                                            (
                                                                                                                syncPathMessageReceiveData
                                                                                                                    .
                                                                                                                    PageNum);
                                                                                                    var count =
                                                                                                        whiteBoardPage.
                                                                                                            Strokes.
                                                                                                            OfType
                                                                                                            <PenStroke>
                                                                                                            ().Count();
                                                                                                    if (count == 0)
                                                                                                    {
                                                                                                        if (
                                                                                                            !CloudLessonWhiteBoard.
                                                                                                                 RemotePenList.
                                                                                                                 ContainsKey
                                                                                                                (syncPathMessageReceiveData.
                                                                                                                     XmppUserName))
                                                                                                        {
                                                                                                            CloudLessonWhiteBoard.
                                                                                                                RemotePenList
                                                                                                                [
                                                                                                                    syncPathMessageReceiveData
                                                                                                                        .XmppUserName] =
                                                                                                                    new PenAgent(CloudLessonWhiteBoard);
                                                                                                        }

                                                                                                        PenAgent agent =
                                                                                                            CloudLessonWhiteBoard.
                                                                                                                RemotePenList
                                                                                                                [
                                                                                                                    syncPathMessageReceiveData
                                                                                                                        .
                                                                                                                        XmppUserName];
                                                                                                        agent.SyncPath(
                                                                                                            syncPathMessageReceiveData);
                                                                                                    }
                                                                                                }));
                            }
                        }
                        else if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int) WhiteBoardUserType.LittleStudent).ToString())
                        {
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                            {
                                // msgtype "17" is dropped while the current page carries
                                // TeacherFileInfo, which the existing comment marks as an image
                                // page.
                                if (msgtypeStr == "17")
                                {
                                    if (CloudLessonWhiteBoard.CurrentPage != null)
                                    {
                                        if (CloudLessonWhiteBoard.
                                                 CurrentPage.TeacherFileInfo != null)
                                        {
                                            //是图片
                                            return;
                                        }
                                    }
                                }

                                lock (ReceiveMessageLockObject)
                                {
                                    ReceiveAndSendMessageData data = new ReceiveAndSendMessageData();
                                    data.XmppData.Add(jsonMessage);
                                    CloudLessonWhiteBoard.Input(data);
                                }
                            }));
                        }
                    }
                    else  //接收到的教师的消息
                    {
                        lock (ReceiveMessageLockObject)
                        {
                            // Sequenced packets are parsed as ReceiveAndMessageData under the
                            // lock. A null or empty result is ignored.
                            ReceiveAndMessageData mm = JsonConvert.DeserializeObject<ReceiveAndMessageData>(json);
                            if (mm != null && mm.XmppData.Count > 0)
                            {
                                MelvoLor.RenbeVel.UserDetailInfo userDetailInfo = UserManager.Instance.CurrentUserDetailInfo;
                                // The teacher side buffers only student indices, so every packet
                                // it receives must carry stuindex. long.Parse of a missing one
                                // throws and the message is logged by the catch below.
                                if (userDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
                                {
                                    if (message == null)
                                    {
                                        GlobalMethods.LogInfo("房间号：" + roomId + "  消息ID：NULL" + " 接收到的学生消息序列：" + mm.StudentIndex);
                                    }
                                    else
                                    {
                                        GlobalMethods.LogInfo("房间号：" + roomId + "  消息ID：" + message.ClientMsgId + " 接收到的学生消息序列：" + mm.StudentIndex);
                                    }

                                    //开始接收消息 && 发送端掉线了  立即恢复
                                    if (long.Parse(mm.StudentIndex) == 0 && _lastNotHandleStudentMessageIndex > 0)
                                    {
                                        _lastNotHandleStudentMessageIndex = 0;
                                    }

                                    // The high-water mark is raised before the stale check, so
                                    // even dropped packets push it up. A packet below the expected
                                    // index has already been passed or skipped, so it is
                                    // discarded.
                                    _lastNotHandleStudentMessageIndex = Math.Max(_lastNotHandleStudentMessageIndex, long.Parse(mm.StudentIndex));
                                    if (_shouldHandleStudentMessageIndex > long.Parse(mm.StudentIndex))
                                    {
                                        return;
                                    }
                                    // On a duplicate index only an error is logged and the first
                                    // copy stays in the buffer.
                                    if (NotHandleStudentDatas.ContainsKey(long.Parse(mm.StudentIndex)))
                                    {
                                        GlobalMethods.LogError("教师端接收到重复的学生消息序号：" + mm.StudentIndex);
                                    }
                                    else
                                    {
                                        NotHandleStudentDatas.Add(long.Parse(mm.StudentIndex), mm);
                                    }
                                }
                                else
                                {
                                    // Students handle teaindex and stuindex independently, and a
                                    // packet may carry either or both. A stale teaindex returns
                                    // from the whole handler, which also skips the stuindex part
                                    // of the same packet.
                                    if (!string.IsNullOrEmpty(mm.TeacherIndex))
                                    {
                                        if (message == null)
                                        {
                                            GlobalMethods.LogInfo("房间号：" + roomId + "  消息ID：NULL" + " 接收到的教师消息序列：" + mm.TeacherIndex);
                                        }
                                        else
                                        {
                                            GlobalMethods.LogInfo("房间号：" + roomId + "  消息ID：" + message.ClientMsgId + " 接收到的教师消息序列：" + mm.TeacherIndex);
                                        }

                                        _lastNotHandleTeacherMessageIndex = Math.Max(_lastNotHandleTeacherMessageIndex, long.Parse(mm.TeacherIndex));
                                        if (_shouldHandleTeacherMessageIndex > long.Parse(mm.TeacherIndex))
                                        {
                                            return;
                                        }
                                        if (NotHandleTeacherDatas.ContainsKey(long.Parse(mm.TeacherIndex)))
                                        {
                                            if (message == null)
                                            {
                                                GlobalMethods.LogError("学生端接收到重复的教师消息序号：" + mm.TeacherIndex + "  消息ID：NULL");
                                            }
                                            else
                                            {
                                                GlobalMethods.LogError("学生端接收到重复的教师消息序号：" + mm.TeacherIndex + "  消息ID：" + message.ClientMsgId);
                                            }
                                        }
                                        else
                                        {
                                            NotHandleTeacherDatas.Add(long.Parse(mm.TeacherIndex), mm);
                                        }
                                    }

                                    // These are packets from other students, plus this client's
                                    // own echoes, which the stamping in OutputJsonMessage makes
                                    // stale on arrival.
                                    if (!string.IsNullOrEmpty(mm.StudentIndex))
                                    {
                                        if (message == null)
                                        {
                                            GlobalMethods.LogInfo("房间号：" + roomId + "  消息ID：NULL" + " 接收到的学生消息序列：" + mm.StudentIndex);
                                        }
                                        else
                                        {
                                            GlobalMethods.LogInfo("房间号：" + roomId + "  消息ID：" + message.ClientMsgId + " 接收到的学生消息序列：" + mm.StudentIndex);
                                        }

                                        //开始接收消息 && 发送端掉线了  立即恢复
                                        if (long.Parse(mm.StudentIndex) == 0 && _lastNotHandleStudentMessageIndex > 0)
                                        {
                                            _lastNotHandleStudentMessageIndex = 0;
                                        }

                                        _lastNotHandleStudentMessageIndex = Math.Max(_lastNotHandleStudentMessageIndex, long.Parse(mm.StudentIndex));
                                        if (_shouldHandleStudentMessageIndex > long.Parse(mm.StudentIndex))
                                        {
                                            return;
                                        }
                                        if (NotHandleStudentDatas.ContainsKey(long.Parse(mm.StudentIndex)))
                                        {
                                            if (message == null)
                                            {
                                                GlobalMethods.LogError("学生端接收到重复的学生消息序号：" + mm.StudentIndex + "  消息ID：NULL");
                                            }
                                            else
                                            {
                                                GlobalMethods.LogError("学生端接收到重复的学生消息序号：" + mm.StudentIndex + "  消息ID：" + message.ClientMsgId);
                                            }
                                        }
                                        else
                                        {
                                            NotHandleStudentDatas.Add(long.Parse(mm.StudentIndex), mm);
                                        }
                                    }
                                }

                            }

                        }

                    }
                }
            }
            catch (Exception e)
            {
                // Any parse or handling failure ends here; the raw attachment is logged and the
                // message is lost.
                GlobalMethods.LogError("接收消息出错，接收到的json：" + message.MessageAttachment, e);
            }
        }

        /// <summary>
        /// Runs once every room has logged in; the work is marshalled to the UI thread. It starts
        /// the 30 ms drain, a 10 s member refresh, a 1 s sync-index pump and a 5 s image-list pump,
        /// then starts recording if it has not started yet.
        /// </summary>
        private void AnswerBoardLoginChatroomCompleted(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    HandleReceiveMessageTimerStart();

                    UpdateMembersDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 10, 0);
                    UpdateMembersDispatcherTimer.Tick += UpdateMembers;
                    UpdateMembersDispatcherTimer.Start();

                    SendSyncIndexDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 1, 0);
                    SendSyncIndexDispatcherTimer.Tick += SendSyncIndexDispatcherTimer_Tick;
                    SendSyncIndexDispatcherTimer.Start();

                    SendSyncImageListDispatherTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
                    SendSyncImageListDispatherTimer.Tick += SendSyncImageListDispatherTimer_Tick;
                    SendSyncImageListDispatherTimer.Start();

                    GlobalMethods.LogInfo("开始定时处理接收到的消息队列...");

                    //如果自己是老师
                    if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
                    {
                        // The teacher side resets the students' state, enables its own board and
                        // creates an empty per-room log file. Dispose releases the handle at once
                        // so later appends can open the file.
                        CloudLessonWhiteBoard.ResetStudentsState();

                        //白板可用
                        CloudLessonWhiteBoard.IsEnabled = true;
                        BoardDataLogPath = Path.Combine(LogManager.RootPath + "Default\\", ChatRoomId + ".log");
                        if (!File.Exists(BoardDataLogPath))
                            File.Create(BoardDataLogPath).Dispose();
                    }
                    else
                    {
                        //如果课时是试听课，则直接显示白板
                        if (VipLessonDetail.GetCourseId() == "0")
                        {
                            CloudLessonWhiteBoard.IsEnabled = true;
                        }
                    }
                    AutoStartToRecordCloudLesson();
                }));
        }

        /// <summary>
        /// Sends at most one image list per tick while requests are pending. Example: three
        /// students entering together queue three sends, which go out over about 15 seconds.
        /// </summary>
        void SendSyncImageListDispatherTimer_Tick(object sender, EventArgs e)
        {
            if (Interlocked.Read(ref SendSyncImageIndexListNum) < 1)
            {
                return;
            }
            else
            {
                CloudLessonWhiteBoard.SendSyncImageListMessage();
                Interlocked.Decrement(ref SendSyncImageIndexListNum);
            }
        }

        /// <summary>
        /// Same pacing at one per second. SendSyncIndexMessage itself does nothing outside the
        /// teacher group.
        /// </summary>
        private void SendSyncIndexDispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (Interlocked.Read(ref SendSyncIndexListNum) < 1)
            {
                return;
            }
            else
            {
                this.SendSyncIndexMessage();
                Interlocked.Decrement(ref SendSyncIndexListNum);
            }
        }

        private void UpdateMembers(object sender, EventArgs e)
        {
            UpdateMembersList();
        }

        /// <summary>
        /// The XMPP listener callbacks only log; drawing traffic arrives through
        /// ChatRoomApi_ReceiveMessageHandler instead.
        /// </summary>
        private static void Listner_ChatroomMemberChanged(object sender, ChatroomMemberChangedEventArgs e)
        {
            GlobalMethods.LogInfo("onChatroomMemberChanged roomid " + e.RoomId + " member " + e.Presence.UserId + " " + e.Presence.PresenceState);
        }

        private static void Listner_OnRecvChatroomMessage(object sender, RecvChatroomMessageEventArgs e)
        {
        }

        private static void Listner_OnDisconnect(object sender, DisconnectEventArgs e)
        {
            GlobalMethods.LogInfo("xmpp listener onDisconnect" + e.Error);
        }

        /// <summary>
        /// After the XMPP login, only the main room is joined, and the teacher also posts a
        /// StartRecord command to it.
        /// </summary>
        private void Listner_OnLogin(object sender, EventArgs e)
        {
            GlobalMethods.LogInfo("xmpp listener onLogin success");
            _xmppClient.joinChatroom(ChatRoomId.ToString());

            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
            {
                _xmppClient.postCommandToChatroom(ChatRoomId.ToString(), "{\"OP\":\"StartRecord\"}");
            }
        }

        /// <summary>
        /// Requests a login for every room. It is also the timeout retry, so rooms that already
        /// succeeded may log in again; _loginedRoomIdList counts each room once.
        /// </summary>
        private void JoinAllChatRoom()
        {
            foreach (long v in ChatRoomList)
            {
                JoinChatRoomById(v);
            }
        }

        /// <summary>
        /// Public, and each call adds another Tick handler to the same timer. At 30 ms there are
        /// about 33 ticks a second, each feeding at most one teacher packet and one student packet.
        /// </summary>
        public void HandleReceiveMessageTimerStart()
        {
            HandleReceiveMessageDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 30);
            HandleReceiveMessageDispatcherTimer.Tick += HandleReceiveMessage;
            HandleReceiveMessageDispatcherTimer.Start();
        }

        /// <summary>
        /// For each stream: if the expected index is buffered, it is fed and the index advances. If
        /// not, the index is skipped at once when the high-water mark is more than 150 ahead.
        /// Otherwise the wait ticks are counted, and after 167 of them the index is skipped only if
        /// the mark is more than 2 ahead. Example: expected 10 and mark 12 skips 10 after about 5
        /// s, but 11 then waits until the mark passes 13.
        /// </summary>
        private void HandleReceiveMessage(object sender, EventArgs e)
        {
            lock (ReceiveMessageLockObject)
            {
                if (NotHandleTeacherDatas.ContainsKey(_shouldHandleTeacherMessageIndex))
                {
                    teacherDelayTimes = 0;
                    ReceiveAndSendMessageData data = new ReceiveAndSendMessageData();
                    // Input takes a ReceiveAndSendMessageData, so the buffered items are copied
                    // into a new one before the entry is removed.
                    NotHandleTeacherDatas[_shouldHandleTeacherMessageIndex].XmppData.ForEach(i => data.XmppData.Add(i));
                    NotHandleTeacherDatas.Remove(_shouldHandleTeacherMessageIndex);
                    CloudLessonWhiteBoard.Input(data);
                    _shouldHandleTeacherMessageIndex++;
                }
                else
                {
                    if (_lastNotHandleTeacherMessageIndex > _shouldHandleTeacherMessageIndex + 150)
                    {
                        teacherDelayTimes = 0;
                        GlobalMethods.LogInfo("丢弃的教师序列号：" + _shouldHandleTeacherMessageIndex + "最新收到的最大教师序列号：" + _lastNotHandleTeacherMessageIndex);
                        _shouldHandleTeacherMessageIndex++;
                    }
                    else
                    {
                        teacherDelayTimes++;
                        if (teacherDelayTimes > 166)
                        {
                            teacherDelayTimes = 0;
                            if (_lastNotHandleTeacherMessageIndex > _shouldHandleTeacherMessageIndex + 2)
                            {
                                GlobalMethods.LogInfo("丢弃的教师序列号：" + _shouldHandleTeacherMessageIndex + "最新收到的最大教师序列号：" + _lastNotHandleTeacherMessageIndex);
                                _shouldHandleTeacherMessageIndex++;
                            }
                        }
                    }
                }
            }


            // The student stream follows exactly the same feed and skip rules with its own
            // counters, under a separate acquisition of the same lock.
            lock (ReceiveMessageLockObject)
            {
                if (NotHandleStudentDatas.ContainsKey(_shouldHandleStudentMessageIndex))
                {
                    studentDelayTimes = 0;
                    ReceiveAndSendMessageData data = new ReceiveAndSendMessageData();
                    NotHandleStudentDatas[_shouldHandleStudentMessageIndex].XmppData.ForEach(i => data.XmppData.Add(i));
                    NotHandleStudentDatas.Remove(_shouldHandleStudentMessageIndex);
                    CloudLessonWhiteBoard.Input(data);
                    _shouldHandleStudentMessageIndex++;
                }
                else
                {
                    if (_lastNotHandleStudentMessageIndex > _shouldHandleStudentMessageIndex + 150)
                    {
                        studentDelayTimes = 0;
                        GlobalMethods.LogInfo("丢弃的学生序列号：" + _shouldHandleStudentMessageIndex + "最新收到的最大学生序列号：" + _lastNotHandleStudentMessageIndex);
                        _shouldHandleStudentMessageIndex++;
                    }
                    else
                    {
                        studentDelayTimes++;
                        if (studentDelayTimes > 166)
                        {
                            studentDelayTimes = 0;
                            if (_lastNotHandleStudentMessageIndex > _shouldHandleStudentMessageIndex + 2)
                            {
                                GlobalMethods.LogInfo("丢弃的学生序列号：" + _shouldHandleStudentMessageIndex + "最新收到的最大学生序列号：" + _lastNotHandleStudentMessageIndex);
                                _shouldHandleStudentMessageIndex++;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Id 0 is skipped silently. Otherwise login info is requested asynchronously, and on
        /// success the room is logged into with an icon based on the user's avatar or a default
        /// one. A failed request is only logged; retries happen only in ChatRoomApi_LoginHandler.
        /// </summary>
        private void JoinChatRoomById(long chatroomId)
        {
            GlobalMethods.LogInfo("正在进入聊天室{0}...", chatroomId);

            if (chatroomId != 0)
            {
                Plugin.ChatRoom.RequestLoginInfo(chatroomId, (ret, strResult) =>
                {
                    if (ret == ResponseCode.kNIMResSuccess)
                    {
                        LoginData childRoomLoginData = new LoginData();
                        if (string.IsNullOrEmpty(UserManager.Instance.CurrentUserDetailInfo.Avatar))
                        {
                            childRoomLoginData.Icon = "http://static-assets.example/defualt_person.png";
                        }
                        else
                        {
                            childRoomLoginData.Icon = "http://static-assets.example/" +
                                                      UserManager.Instance.CurrentUserDetailInfo.Avatar;
                        }
                        ChatRoomApi.Login(chatroomId, strResult, childRoomLoginData);
                    }
                    else
                    {
                        GlobalMethods.LogError("Error:未能进入云信聊天室{0}，ResponseCode:{1}", chatroomId, ret.ToString());
                    }
                }, "");
            }
        }

        /// <summary>
        /// Leaves the XMPP room, logs out and disposes the client. It then exits every chat room
        /// and removes the type-level handlers, so a closed window stops receiving messages and
        /// notifications.
        /// </summary>
        public void ExitChatRoom()
        {
            if (_xmppClient != null)
            {
                _xmppClient.exitChatroom(ChatRoomId.ToString());
                _xmppClient.logout();
                _xmppClient.Dispose();
            }

            foreach (long v in ChatRoomList)
            {
                ChatRoomApi.Exit(v);
            }

            ChatRoomApi.LoginHandler -= ChatRoomApi_LoginHandler;
            ChatRoomApi.SendMessageHandler -= ChatRoomApi_SendMessageHandler;
            ChatRoomApi.ReceiveNotificationHandler -= ChatRoomApi_ReceiveNotificationHandler;
            ChatRoomApi.ReceiveMessageHandler -= ChatRoomApi_ReceiveMessageHandler;
        }

        public event EventHandler LoginChatroomCompleted;

        /// <summary>
        /// Teacher side only: teaindex is the next number the teacher will stamp, and stuindex is
        /// one past the highest student index seen. Example: teacher next 120 and student mark 34
        /// send 120 and 35; with no student packets yet, -1 + 1 gives 0.
        /// </summary>
        public void SendSyncIndexMessage()
        {
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
            {
                var message = new SynchronizationMessageData
                {
                    TeacherIndex = NextSendMessageIndex.ToString(),
                    StudentIndex = (_lastNotHandleStudentMessageIndex + 1).ToString(),
                    MsgType = "syncIndex"
                };
                CloudLessonWhiteBoard.SendSyncIndexMessage(message);
            }
        }

        /// <summary>
        /// Counts a room as logged in only at the RoomAuthOver step with success. The main room
        /// also refreshes members, and the teacher side immediately sends a sync index there.
        /// </summary>
        private void ChatRoomApi_LoginHandler(NIMChatRoomLoginStep loginStep, ResponseCode errorCode, ChatRoomInfo roomInfo, MemberInfo memberInfo)
        {
            if (loginStep == NIMChatRoomLoginStep.kNIMChatRoomLoginStepRoomAuthOver && errorCode == ResponseCode.kNIMResSuccess)
            {
                GlobalMethods.LogInfo("进入聊天室{0}成功", roomInfo.RoomId);
                Console.WriteLine("进入房间" + roomInfo.RoomId + "成功！");
                if (roomInfo.RoomId == ChatRoomId)
                {
                    UpdateMembersList();

                    if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int) WhiteBoardUserType.LittleTeacher).ToString())
                    {
                        SendSyncIndexMessage();
                    }
                }

                lock (_loginedRoomIdListLock)
                {
                    if (!_loginedRoomIdList.Contains(roomInfo.RoomId))
                    {
                        _loginedRoomIdList.Add(roomInfo.RoomId);
                        // Example: with three rooms the third distinct success fires completion.
                        // The flag and the event are set only if something subscribed, which
                        // InitNIM does before joining.
                        if ((_loginedRoomIdList.Count) == ChatRoomList.Count)
                        {
                            if (LoginChatroomCompleted != null)
                            {
                                IsLoginChatroomCompleted = true;
                                GlobalMethods.LogInfo("全部聊天室登录成功，触发LoginChatroomCompleted事件");
                                LoginChatroomCompleted(this, EventArgs.Empty);
                            }
                        }
                    }
                }
            }
            else if (errorCode == ResponseCode.kNIMResTimeoutError)
            {
                GlobalMethods.LogInfo("进入聊天室超时再次尝试...");
                JoinAllChatRoom();
            }
            else if (errorCode != ResponseCode.kNIMResSuccess)
            {
                // Any other error retries just that room, and each further failure schedules
                // another attempt.
                GlobalMethods.LogInfo("进入聊天室{0}失败，失败原因代码{1}，再次尝试...", roomInfo.RoomId, errorCode);
                Console.WriteLine("进入房间" + roomInfo.RoomId + "失败！再次尝试...");
                JoinChatRoomById(roomInfo.RoomId);
            }
        }

        /// <summary>
        /// Handles notifications from the main room only. It marks members online or offline in the
        /// dictionary, re-arms syncIndex when the teacher enters or leaves, and on the teacher side
        /// queues syncs for each other member that enters; the member list is then updated by
        /// MemberEnterOrExit.
        /// </summary>
        private void ChatRoomApi_ReceiveNotificationHandler(long roomId, Notification notification)
        {
            if (ChatRoomId != roomId)
            {
                return;
            }

            try
            {
                if (notification.Type == NIMChatRoomNotificationType.kNIMChatRoomNotificationIdMemberIn)
                {
                    GlobalMethods.LogInfo(notification.InnerData.OperatorNick + "进入教室");
                    string teacherName = VipLessonDetail.GetTeacherName();
                    if (teacherName == notification.InnerData.OperatorNick)
                    {
                        _isSyncIndexAlready = false;
                    }
                    // A nickname not yet in StudentInfos triggers a refresh of student details for
                    // this schedule.
                    if (!HoorayClientViewModel.Instance.StudentInfos.ContainsKey(notification.InnerData.OperatorNick))
                    {
                        HoorayClientViewModel.Instance.UpdateStudentInfos(VipLessonDetail.GetScheduleId());
                    }
                    // _syncObject is static, so this lock is shared with every other instance of
                    // this window.
                    lock (_syncObject)
                    {
                        if (_chatRoomMemberInfoDictionary.ContainsKey(notification.InnerData.OperatorId))
                        {
                            _chatRoomMemberInfoDictionary[notification.InnerData.OperatorId].OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline;
                        }
                        else
                        {
                            var memberInfo = new MemberInfo {OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline, Nick = notification.InnerData.OperatorNick};
                            _chatRoomMemberInfoDictionary.Add(notification.InnerData.OperatorId, memberInfo);
                        }
                    }

                    // BeginInvoke queues this on the UI thread and returns, so the handler does
                    // not wait for it. The teacher skips its own entry and otherwise queues one
                    // sync-index and one image-list send for the newcomer.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int) WhiteBoardUserType.LittleTeacher).ToString())
                        {
                            if (notification.InnerData.OperatorNick == UserManager.Instance.CurrentUserDetailInfo.Username)
                            {
                                return;
                            }
                            Interlocked.Increment(ref SendSyncIndexListNum);
                            Interlocked.Increment(ref SendSyncImageIndexListNum);

                            if (_showGroupMemberWindow != null)
                            {
                                if (UserManager.Instance.CurrentUserDetailInfo.Username != notification.InnerData.OperatorNick)
                                {
                                    string message = notification.InnerData.OperatorNick + "进入教室";
                                    _showGroupMemberWindow.SetNewMessage(message);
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
                        string teacherName = VipLessonDetail.GetTeacherName();
                        if (teacherName == notification.InnerData.OperatorNick)
                        {
                            _isSyncIndexAlready = false;
                        }
                        if (_chatRoomMemberInfoDictionary.ContainsKey(notification.InnerData.OperatorId))
                        {
                            _chatRoomMemberInfoDictionary[notification.InnerData.OperatorId].OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOffline;
                        }
                        else
                        {
                            var memberInfo = new MemberInfo { OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOffline, Nick = notification.InnerData.OperatorNick };
                            _chatRoomMemberInfoDictionary.Add(notification.InnerData.OperatorId, memberInfo);
                        }
                    }

                    if (_showGroupMemberWindow != null)
                    {
                        string message = notification.InnerData.OperatorNick + "退出教室";
                        _showGroupMemberWindow.SetNewMessage(message);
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
        /// A failed send is resent to the same room with the same message. Every further failure
        /// triggers another resend, and each result is logged with the client message id.
        /// </summary>
        private void ChatRoomApi_SendMessageHandler(long roomId, ResponseCode code, Message message)
        {
            if (code != ResponseCode.kNIMResSuccess && message != null)
            {
                ChatRoomApi.SendMessage(roomId, message);
            }
            if (message == null)
            {
                GlobalMethods.LogInfo(roomId + "聊天室发送消息的回调结果：" + code + "   消息的ID为null");
            }
            else
            {
                GlobalMethods.LogInfo(roomId + "聊天室发送消息的回调结果：" + code + "   消息的ID为" + message.ClientMsgId);
            }
        }

        /// <summary>
        /// Queries the two member types, which both go to QueryMembersListCallback; their results
        /// are merged there.
        /// </summary>
        public void UpdateMembersList()
        {
            ChatRoomApi.QueryMembersOnline(ChatRoomId, NIMChatRoomGetMemberType.kNIMChatRoomGetMemberTypeSolid, 0, 50, QueryMembersListCallback);
            ChatRoomApi.QueryMembersOnline(ChatRoomId, NIMChatRoomGetMemberType.kNIMChatRoomGetMemberTypeTemp, 0, 50, QueryMembersListCallback);
        }

        /// <summary>
        /// Sends only when the whiteboard allows it, splitting text over 2048 characters between
        /// the attachment and the extension. Before all rooms have logged in it uses the main room;
        /// afterwards it rotates with _indexHelpNumber. The full text also goes to the XMPP main
        /// room. Example: 5000 characters become 2048 + 2952.
        /// </summary>
        public void SendNIMTextMessage(string text)
        {
            if (CloudLessonWhiteBoard.ShouldSendMessage())
            {
                string sendText = string.Empty;
                string extensionJson = string.Empty;

                if (text.Length > 2048)
                {
                    sendText = text.Substring(0, 2048);
                    extensionJson = text.Substring(2048);
                }
                else
                {
                    sendText = text;
                }
                if (IsLoginChatroomCompleted)
                {
                    if (ChatRoomList.Count != 0)
                    {

                        long currentSendChatroomId = ChatRoomList[(int)(_indexHelpNumber % ChatRoomList.Count)];
                        _indexHelpNumber++;

                        var messageAsync = new Message();
                        messageAsync.MessageType = NIMChatRoomMsgType.kNIMChatRoomMsgTypeText;
                        messageAsync.RoomId = currentSendChatroomId;
                        messageAsync.MessageAttachment = sendText;
                        // The extension is always attached, holding an empty string when there is
                        // no overflow.
                        messageAsync.Extension = new JsonExtension(new NeteaseExtensionJson(extensionJson));
                        ChatRoomApi.SendMessage(currentSendChatroomId, messageAsync);
                    }
                }
                else
                {
                    var messageAsync = new Message();
                    messageAsync.MessageType = NIMChatRoomMsgType.kNIMChatRoomMsgTypeText;
                    messageAsync.RoomId = ChatRoomId;
                    messageAsync.MessageAttachment = sendText;
                    messageAsync.Extension = new JsonExtension(new NeteaseExtensionJson(extensionJson));
                    ChatRoomApi.SendMessage(ChatRoomId, messageAsync);
                }

                if (_xmppClient != null)
                {
                    _xmppClient.sendToChatroom(ChatRoomId.ToString(), text);
                }
            }
        }

        /// <summary>
        /// Same split as above but to the given room, with no rotation. After sending, the teacher
        /// side appends the full text to its board log, and any logging exception is swallowed so
        /// the XMPP send below still runs.
        /// </summary>
        public void SendNIMTextMessage(long chatroomId, string text)
        {
            if (CloudLessonWhiteBoard.ShouldSendMessage())
            {
                string sendText = string.Empty;
                string extensionJson = string.Empty;

                if (text.Length > 2048)
                {
                    sendText = text.Substring(0, 2048);
                    extensionJson = text.Substring(2048);
                }
                else
                {
                    sendText = text;
                }

                var messageAsync = new Message();
                messageAsync.MessageType = NIMChatRoomMsgType.kNIMChatRoomMsgTypeText;
                messageAsync.RoomId = chatroomId;
                messageAsync.MessageAttachment = sendText;
                messageAsync.Extension = new JsonExtension(new NeteaseExtensionJson(extensionJson));
                ChatRoomApi.SendMessage(chatroomId, messageAsync);

                try
                {
                    if (!String.IsNullOrEmpty(BoardDataLogPath))
                    {
                        if (File.Exists(BoardDataLogPath))
                        {
                            // Each record is "||", a local time with milliseconds, an underscore,
                            // then the text, with no newline, so the tag is the only separator
                            // between records.
                            string tagstr = "||" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + "_";
                            File.AppendAllText(BoardDataLogPath, tagstr + text);
                        }
                    }
                }
                catch
                {

                }

                if (_xmppClient != null)
                {
                    _xmppClient.sendToChatroom(ChatRoomId.ToString(), text);
                }
            }
        }

        /// <summary>
        /// Wraps the overflow part of a long message under the JSON property "data", which the
        /// receive handler reads back through Data.
        /// </summary>
        public class NeteaseExtensionJson
        {
            public NeteaseExtensionJson(string data)
            {
                Data = data;
            }

            [Newtonsoft.Json.JsonProperty(PropertyName = "data")]
            public string Data { get; set; }
        }

        /// <summary>
        /// Matches the notified operator against ChatRoomMembers by MemberId and updates its state.
        /// If there is no match, it appends a new entry that has only a nick and a state. It then
        /// pushes the list to the open member windows.
        /// </summary>
        public void MemberEnterOrExit(Notification notification)
        {
            lock (_syncObject)
            {
                if (notification.Type == NIMChatRoomNotificationType.kNIMChatRoomNotificationIdMemberIn)
                {
                    bool _hasChange = false;
                    foreach (var member in ChatRoomMembers)
                    {
                        if (member.MemberId == notification.InnerData.OperatorId)
                        {
                            member.OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline;
                            _hasChange = true;
                            break;
                        }
                    }
                    if (!_hasChange)
                    {
                        var newMember = new MemberInfo { OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline, Nick = notification.InnerData.OperatorNick };
                        ChatRoomMembers.Add(newMember);
                    }
                }
                else if (notification.Type == NIMChatRoomNotificationType.kNIMChatRoomNotificationIdMemberExit)
                {
                    bool _hasChange = false;
                    foreach (var member in ChatRoomMembers)
                    {
                        if (member.MemberId == notification.InnerData.OperatorId)
                        {
                            member.OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOffline;
                            _hasChange = true;
                            break;
                        }
                    }
                    if (!_hasChange)
                    {
                        var newMember = new MemberInfo { OnlineState = NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOffline, Nick = notification.InnerData.OperatorNick };
                        ChatRoomMembers.Add(newMember);
                    }
                }
                if (_showGroupMemberWindow != null)
                    _showGroupMemberWindow.ListViewShow(ChatRoomMembers.ToArray());
                // On the UI thread, the teacher's entry sets the VIP window's teacher name and
                // online flag, and the local user's entry sets its student name.
                if (_vipLessonMemberWindow != null)
                {
                    
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                                                                                                               {
                                                                                                                   foreach (var chatRoomMember in ChatRoomMembers.ToArray())
                                                                                                                   {
                                                                                                                       if (chatRoomMember.Nick == VipLessonDetail.GetTeacherName())
                                                                                                                       {
                                                                                                                           _vipLessonMemberWindow.TeacherName = chatRoomMember.Nick;
                                                                                                                           if (chatRoomMember.OnlineState == NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline)
                                                                                                                           {
                                                                                                                               _vipLessonMemberWindow.IsTeacherOnline = true;

                                                                                                                           }
                                                                                                                           else
                                                                                                                           {
                                                                                                                               _vipLessonMemberWindow.IsTeacherOnline = false;
                                                                                                                           }
                                                                                                                       }
                                                                                                                       else
                                                                                                                       {
                                                                                                                           if (chatRoomMember.Nick == UserManager.Instance.CurrentUserDetailInfo.Username)
                                                                                                                           {
                                                                                                                               _vipLessonMemberWindow.StudentName = chatRoomMember.Nick;
                                                                                                                               if (chatRoomMember.OnlineState == NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline)
                                                                                                                               {
                                                                                                                                   _vipLessonMemberWindow.IsStudentOnline = true;
                                                                                                                               }
                                                                                                                               else
                                                                                                                               {
                                                                                                                                   _vipLessonMemberWindow.IsStudentOnline = true;
                                                                                                                               }
                                                                                                                           }
                                                                                                                       }
                                                                                                                   }
                                                                                                               }));
                }
            }
        }

        /// <summary>
        /// Ignores results for other rooms and null arrays. Each member overwrites its dictionary
        /// slot by MemberId, and ChatRoomMembers is then rebuilt from all dictionary values, so
        /// members learned from notifications or earlier queries stay listed.
        /// </summary>
        private void QueryMembersListCallback(long roomid, ResponseCode errorcode, MemberInfo[] members)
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
                foreach (MemberInfo member in members)
                {
                    _chatRoomMemberInfoDictionary[member.MemberId] = member;
                }

                ChatRoomMembers.Clear();
                foreach (MemberInfo memberInfo in _chatRoomMemberInfoDictionary.Values)
                {
                    ChatRoomMembers.Add(memberInfo);
                }
                if (_showGroupMemberWindow != null)
                    _showGroupMemberWindow.ListViewShow(ChatRoomMembers.ToArray());
                if (_vipLessonMemberWindow != null)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                                                                                                            {
                                                                                                                foreach (var chatRoomMember in ChatRoomMembers.ToArray())
                                                                                                                {
                                                                                                                    if (chatRoomMember.Nick == VipLessonDetail.GetTeacherName())
                                                                                                                    {
                                                                                                                        _vipLessonMemberWindow.TeacherName = chatRoomMember.Nick;
                                                                                                                        if (chatRoomMember.OnlineState == NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline)
                                                                                                                        {
                                                                                                                            _vipLessonMemberWindow.IsTeacherOnline = true;
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            _vipLessonMemberWindow.IsTeacherOnline = false;
                                                                                                                        }
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        if (chatRoomMember.Nick == UserManager.Instance.CurrentUserDetailInfo.Username)
                                                                                                                        {
                                                                                                                            _vipLessonMemberWindow.StudentName = chatRoomMember.Nick;
                                                                                                                            if (chatRoomMember.OnlineState == NIMChatRoomOnlineState.kNIMChatRoomOnlineStateOnline)
                                                                                                                            {
                                                                                                                                _vipLessonMemberWindow.IsStudentOnline = true;
                                                                                                                            }
                                                                                                                            else
                                                                                                                            {
                                                                                                                                _vipLessonMemberWindow.IsStudentOnline = true;
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }));
                }
            }
        }

        /// <summary>
        /// 初始化画笔工具栏窗口
        /// </summary>
        private void InitToolbox()
        {
            // Created once with the whiteboard and lesson; ShowPenTypeToolbox only moves, shows or
            // hides this instance.
            _penTypeToolbox = new CommonPenTypeToolbox(CloudLessonWhiteBoard, AnswerBoardMode.CloudLesson, VipLessonDetail);
        }

        /// <summary>
        /// 显示工具栏
        /// </summary>
        /// <param name="bLoad">是否并是窗体
        /// <para>true  显示画笔工具栏窗口
        ///       flase 不显示画笔工具栏窗口</para>
        ///</param>
        /// <param name="bShow">true  显示
        ///       false 不显示
        /// </param>
        public void ShowPenTypeToolbox(bool bLoad, bool bShow)
        {
            try
            {
                GlobalMethods.LogInfo("显示画笔工具栏窗口");
                // When bLoad is false the toolbox is first placed at the mouse and clamped into
                // the window. If bShow is true, the fixed offset below then replaces that
                // position.
                if (!bLoad)
                {
                    Point pt = Mouse.GetPosition(this);
                    _penTypeToolbox.Left = Left + pt.X;
                    _penTypeToolbox.Top = Top + pt.Y;
                    KeepChildInParentRect(_penTypeToolbox);
                }
                if (bShow)
                {
                    _penTypeToolbox.Left = Left + PenTypeToolboxLeft;
                    _penTypeToolbox.Top = Top + PenTypeToolboxTop;
                    _penTypeToolbox.Owner = this;
                    _penTypeToolbox.Show();
                }
                else
                {
                    _penTypeToolbox.Hide();
                }
            }
            catch (Exception exception)
            {
                GlobalMethods.LogError("显示工具栏出错", exception);
            }
        }

        /// <summary>
        /// Clamps a child window to stay 2 units inside this window's bounds; the right and bottom
        /// checks run after the left and top ones and win when both apply. Example: parent Left
        /// 100, Width 800, and a child 200 wide at Left 750 gives 950 &gt; 898, so child Left
        /// becomes 698.
        /// </summary>
        public void KeepChildInParentRect(Window child)
        {
            if (child.Left < Left + 2)
            {
                child.Left = Left + 2;
            }
            if (child.Left + child.Width > Left + this.Width - 2)
            {
                child.Left = Left + this.Width - child.Width - 2;
            }
            if (child.Top < Top + 2)
            {
                child.Top = Top + 2;
            }
            if (child.Top + child.Height > Top + this.Height - 2)
            {
                child.Top = Top + this.Height - child.Height - 2;
            }
        }

        public void ShowGroupMembWin(bool bLoad)
        {
            // Users outside the LittleTeacher group also get the VIP member window near the
            // top-right corner.
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId != ((int)WhiteBoardUserType.LittleTeacher).ToString())
            {
                GlobalMethods.LogInfo("学生端显示名单");
                _vipLessonMemberWindow = new VIPLessonMemberWindow();
                _vipLessonMemberWindow.Owner = this;
                _vipLessonMemberWindow.Left = this.Left + this.ActualWidth - 270;
                _vipLessonMemberWindow.Top = this.Top + VIPMemberStateWindowTop;
                KeepChildInParentRect(_vipLessonMemberWindow);
                _vipLessonMemberWindow.Show();
            }

            // Both branches build the same CommonGroupMemberWindow, and it is shown for either
            // role. The role here comes from HoorayClientViewModel rather than UserManager.
            if (HoorayClientViewModel.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
            {
                GlobalMethods.LogInfo("教师端初始化名单窗口并显示");
                _showGroupMemberWindow = new CommonGroupMemberWindow(CloudLessonWhiteBoard, VipLessonDetail);
            }
            else
            {
                GlobalMethods.LogInfo("学生端初始化名单窗口但不显示");
                _showGroupMemberWindow = new CommonGroupMemberWindow(CloudLessonWhiteBoard, VipLessonDetail);
            }
            _showGroupMemberWindow.Owner = this;
            _showGroupMemberWindow.Left = this.Left + this.ActualWidth - GroupMemberWindowRight;
            _showGroupMemberWindow.Top = this.Top + GroupMemberWindowTop;
            KeepChildInParentRect(_showGroupMemberWindow);
            _showGroupMemberWindow.Show();
        }

        /// <summary>
        /// When the board loads, the start and pause controls are hidden and the clock is shown;
        /// only the teacher also sees the end-class button.
        /// </summary>
        private void CloudLessonWhiteBoard_Loaded(object sender, RoutedEventArgs e)
        {
            StartRecordButton.Visibility = Visibility.Collapsed;
            StartRecordLabel.Visibility = Visibility.Collapsed;
            PauseRecordButton.Visibility = Visibility.Collapsed;
            ClockIcon.Visibility = Visibility.Visible;
            LabelTimeRecord.Visibility = Visibility.Visible;
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
            {
                StopRecordButton.Visibility = Visibility.Visible;
                StopRecordButton.ToolTip = "结束上课";
                StopRecordLabel.Visibility = Visibility.Visible;
                StopRecordLabel.Content = "结束上课";
            }
        }

        /// <summary>
        /// Each page change refreshes the page label, and the teacher sends the new page's paths so
        /// students can fill an empty page through syncpath.
        /// </summary>
        private void CloudLessonWhiteBoard_Navigated(object sender, NavigationEventArgs e)
        {
            LoadPageNumberToPage();
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
            {
                CloudLessonWhiteBoard.SendSyncPathMessage();
            }
        }

        /// <summary>
        /// Page turns work only for the teacher and only while the board is enabled; students
        /// follow through the turn-page messages.
        /// </summary>
        private void NextPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
                {
                    if (CloudLessonWhiteBoard.IsEnabled)
                    {
                        // 进行页面转换
                        CloudLessonWhiteBoard.NavigateToNextPage();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("翻到下一页按钮" + ex.Message, ex, ex);
            }
        }

        private void PrePageButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
                {
                    if (CloudLessonWhiteBoard.IsEnabled)
                    {
                        // 进行页面转换
                        CloudLessonWhiteBoard.NavigateToPreviousPage();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("翻到上一页按钮" + ex.Message, ex, ex);
            }
        }

        /// <summary>
        /// Stops all six timers. Their handlers stay attached, and this does not leave the rooms.
        /// </summary>
        private void CloudLessonWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (DispatcherTimer timer in new[] { HandleReceiveMessageDispatcherTimer, UpdateMembersDispatcherTimer, SendSyncIndexDispatcherTimer, SendSyncImageListDispatherTimer, RecordTimeDispatcherTimer, _studentBeatTimer })
                {
                    timer.Stop();
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("关闭白板界面" + ex.Message, ex, ex);
            }
        }

        /// <summary>
        /// The toolbox and member windows are shown here because the window's Left, Top and
        /// ActualWidth are only meaningful once it has loaded.
        /// </summary>
        private void CloudLessonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowPenTypeToolbox(true, true);
                ShowGroupMembWin(true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("page_load" + ex.Message, ex, ex);
            }
        }

        private void ButtonMinWindow_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Both roles follow the same rule: closing is refused strictly between the begin and end
        /// times. Example: a 19:00–19:45 lesson blocks closing at 19:30 but allows it at 19:45
        /// exactly. The time is GetNow plus the stopwatch's elapsed time.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
            {
                TimeSpan timespan = _stopwatch.Elapsed;
                DateTime now = VipLessonDetail.GetNow() + timespan;
                if (now.TimeOfDay > VipLessonDetail.GetBeginTime() && now.TimeOfDay < VipLessonDetail.GetEndTime())
                {
                    GlobalMethods.ShowDialog("上课时间，不能退出！");
                    return;
                }
                ClosePage();
            }
            else
            {
                TimeSpan timespan = _stopwatch.Elapsed;
                DateTime now = VipLessonDetail.GetNow() + timespan;
                if (now.TimeOfDay > VipLessonDetail.GetBeginTime() && now.TimeOfDay < VipLessonDetail.GetEndTime())
                {
                    GlobalMethods.ShowDialog("上课时间，不能退出！");
                    return;
                }
                ClosePage();
            }
        }

        private void StopRecordButton_OnClick(object sender, RoutedEventArgs e)
        {
            GlobalMethods.LogInfo("点击结束录制按钮");
            try
            {
                // Only a running recording can be stopped.
                if (RecordState != RecordState.Recording)
                {
                    return;
                }
                else
                {
                    // The teacher may end the lesson any time after the begin time, after
                    // confirming. Other roles may end it only from the end time on; before that
                    // they get a refusal dialog.
                    if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
                    {
                        TimeSpan timeSpan = this._stopwatch.Elapsed;
                        DateTime now = VipLessonDetail.GetNow() + timeSpan;
                        if (now.TimeOfDay < VipLessonDetail.GetBeginTime())
                        {
                            GlobalMethods.ShowDialog("还没开始上课，不能结束！");
                        }
                        else
                        {
                            if (GlobalMethods.ShowDialog("提示", "确认结束课程？", HoorayMessageBoxType.OK_CANCEL) == HoorayDialogResult.CANCEL)
                            {
                                return;
                            }
                            StopToRecord();
                        }
                    }
                    else
                    {
                        TimeSpan timeSpan = this._stopwatch.Elapsed;
                        DateTime now = VipLessonDetail.GetNow() + timeSpan;
                        if (now.TimeOfDay < VipLessonDetail.GetEndTime())
                        {
                            GlobalMethods.ShowDialog("上课时间，不能结束！");
                        }
                        else
                        {
                            if (GlobalMethods.ShowDialog("提示", "确认结束课程？", HoorayMessageBoxType.OK_CANCEL) == HoorayDialogResult.CANCEL)
                            {
                                return;
                            }
                            StopToRecord();
                        }
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("开始录制及时问按钮" + ex.Message, ex, ex);
            }
        }

        private void PauseRecordButton_OnClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Starting only happens from NotBegin, so a repeated click does nothing.
        /// </summary>
        private void StartRecordButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                GlobalMethods.LogInfo("点击开始录制按钮");
                if (RecordState != RecordState.NotBegin)
                {
                    return;
                }
                StartToRecord();
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("开始录制及时问按钮" + ex.Message, ex, ex);
            }
        }

        public IVipLessonDetail VipLessonDetail
        {
            get { return _vipLessonDetail; }
            set { _vipLessonDetail = value; }
        }

        private RecordState _recordState = RecordState.NotBegin;

        /// <summary>
        /// Every assignment refreshes the buttons, even when the value does not change.
        /// </summary>
        public RecordState RecordState
        {
            get { return _recordState; }
            set
            {
                _recordState = value;
                OnRecordStateChanged();
            }
        }

        /// <summary>
        /// Elapsed time since StartRecord, added to GetNow to work out the current time. Before
        /// recording starts it reads zero, so the time is GetNow itself.
        /// </summary>
        private Stopwatch _stopwatch = new Stopwatch();

        private void OnRecordStateChanged()
        {
            UpdateAllButtonsState();
        }

        /// <summary>
        /// Only the NotBegin and Recording states change visibility; Pause and Over leave the
        /// controls as they were.
        /// </summary>
        private void UpdateAllButtonsState()
        {
            NetworkQualityPanel.Visibility = Visibility.Visible;
            switch (RecordState)
            {
                case RecordState.NotBegin:
                    StartRecordButton.Visibility = Visibility.Visible;
                    StartRecordButton.ToolTip = "开始上课";
                    StartRecordLabel.Visibility = Visibility.Visible;
                    StartRecordLabel.Content = "开始上课";
                    PauseRecordButton.Visibility = Visibility.Collapsed;
                    ClockIcon.Visibility = Visibility.Collapsed;
                    LabelTimeRecord.Visibility = Visibility.Collapsed;
                    StopRecordButton.Visibility = Visibility.Collapsed;
                    StopRecordLabel.Visibility = Visibility.Collapsed;
                    break;
                case RecordState.Recording:
                    StartRecordButton.Visibility = Visibility.Collapsed;
                    StartRecordLabel.Visibility = Visibility.Collapsed;
                    PauseRecordButton.Visibility = Visibility.Collapsed;
                    ClockIcon.Visibility = Visibility.Visible;
                    LabelTimeRecord.Visibility = Visibility.Visible;
                    if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
                    {
                        StopRecordButton.Visibility = Visibility.Visible;
                        StopRecordButton.ToolTip = "结束上课";
                        StopRecordLabel.Visibility = Visibility.Visible;
                        StopRecordLabel.Content = "结束上课";
                    }
                    break;
                case RecordState.Pause:
                    break;
                case RecordState.Over:
                    break;
            }
        }

        /// <summary>
        /// Shows the current page as position/count. Example: the third of five pages shows "3/5".
        /// A current page missing from Pages gives IndexOf −1, which shows as 0.
        /// </summary>
        private void LoadPageNumberToPage()
        {
            // 重新载入当前页码，总页码
            if (CloudLessonWhiteBoard != null)
            {
                var PageIndex = CloudLessonWhiteBoard.Pages.IndexOf(CloudLessonWhiteBoard.CurrentPage) + 1;
                var ThisPageNum = CloudLessonWhiteBoard.Pages.Count;
                PageIndexTextBlock.Content = PageIndex + "/" + ThisPageNum;
            }
        }

        public void ClosePage()
        {
            // Students always stop and close; StopToRecord also leaves the rooms.
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleStudent).ToString())
            {
                StopToRecord(); 
            }
            else
            {
                // For the teacher: NotBegin asks for confirmation and then exits. Recording or
                // Pause asks whether to drop the recording before stopping. Over exits straight
                // away. Any other state throws.
                switch (RecordState)
                {
                    case RecordState.NotBegin:
                        if (GlobalMethods.ShowDialog("您还没有录制视频，确定要关闭吗?", HoorayMessageBoxType.OK_CANCEL) == HoorayDialogResult.OK)
                        {
                            ExitChatRoom();
                            Close();
                        }
                        break;
                    case RecordState.Recording:
                    case RecordState.Pause:
                        if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
                        {
                            if (GlobalMethods.ShowDialog("录制未完成时关闭白板，将不会保存之前录制的文件，确定要关闭吗?", HoorayMessageBoxType.OK_CANCEL) == HoorayDialogResult.OK)
                            {
                                StopToRecord();
                            }
                        }
                        else
                        {
                            StopToRecord();
                        }
                        break;
                    case RecordState.Over:
                        ExitChatRoom();
                        Close();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Used after login: recording starts automatically, but only if it has not begun yet.
        /// </summary>
        private void AutoStartToRecordCloudLesson()
        {
            var recordState = RecordState;
            switch (recordState)
            {
                case RecordState.NotBegin:
                    GlobalMethods.LogInfo("进入教室后，自动开始上课");
                    StartToRecord();
                    return;
            }
        }

        /// <summary>
        /// Runs once, because the guard fails after the first call and nothing sets the state back
        /// to NotBegin. The media layer is started with the window handle and local video muted.
        /// The teacher also starts the server recording and the lesson; students unmute audio only
        /// when CourseId is "0".
        /// </summary>
        private void StartRecord()
        {
            if (RecordState != RecordState.NotBegin) return;
            RecordState = RecordState.Recording;
            IntPtr handle = new WindowInteropHelper(this).Handle;
            UpdateAllButtonsState();
            MelvoLor.RenbeVel.UserDetailInfo userDetailInfo = UserManager.Instance.CurrentUserDetailInfo;
            if (userDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
            {
                AgoraHelper.hrmedia_init(handle);
                AgoraHelper.hrmedia_muteLocalVideoStream(true);
                AgoraHelper.hrmedia_setLogFile(GlobalMethods.GetBinPath() + "\\agorasdk.log");
                AgoraHelper.hrmedia_start(VipLessonDetail.GetChatroomId(), 0, false, true);
                RenbeVelExchange.Instance.StartRecord(VipLessonDetail.GetChatroomId());
                RenbeVelExchange.Instance.VipLessonTeacherBegin(VipLessonDetail.GetScheduleId(), VipLessonDetail.GetChatroomId());
            }
            else
            {
                AgoraHelper.hrmedia_init(handle);
                AgoraHelper.hrmedia_muteLocalVideoStream(true);
                AgoraHelper.hrmedia_setLogFile(GlobalMethods.GetBinPath() + "\\agorasdk.log");
                AgoraHelper.hrmedia_start(VipLessonDetail.GetChatroomId(), 0, false, true);
                if (VipLessonDetail.GetCourseId() == "0")
                {
                    AgoraHelper.hrmedia_unmuteLocal();
                }
                else
                {
                    AgoraHelper.hrmedia_muteLocal();
                }
            }

            // The stopwatch and the 0.2 s clock timer start after the media setup, so the clock
            // measures from the moment recording began.
            _stopwatch.Start();
            RecordTimeDispatcherTimer.Interval = TimeSpan.FromSeconds(0.2);
            RecordTimeDispatcherTimer.Tick += Timer_Tick;
            RecordTimeDispatcherTimer.Start();
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            ShowRecordInfo(_stopwatch.Elapsed);
            AutoStopToRecordCloudLesson(_stopwatch.Elapsed);
        }

        /// <summary>
        /// Stops automatically once the time passes the end time plus 15 minutes. Example: with an
        /// end of 20:00 it stops on the first tick after 20:15. The flag is set before the modal
        /// dialog, so ticks that arrive while the dialog is open return early instead of opening
        /// more dialogs.
        /// </summary>
        private void AutoStopToRecordCloudLesson(TimeSpan timeSpan)
        {
            if (_isClassOver)
            {
                return;
            }
            DateTime now = VipLessonDetail.GetNow() + timeSpan;
            if (now.TimeOfDay > (VipLessonDetail.GetEndTime() + new TimeSpan(0, 15, 0)))
            {
                GlobalMethods.LogInfo("课程到达时间，自动结束");
                _isClassOver = true;
                GlobalMethods.ShowDialog("当前课程已经结束。", HoorayMessageBoxType.OK);
                StopToRecord();
            }
        }

        /// <summary>
        /// Does nothing unless recording is running or paused. It stops and closes the media layer,
        /// and the teacher also stops the server recording, before the state becomes Over.
        /// </summary>
        private void StopRecord()
        {
            if (RecordState == RecordState.NotBegin || RecordState == RecordState.Over)
            {
                return;
            }
            AgoraHelper.hrmedia_stop();
            AgoraHelper.hrmedia_close();
            MelvoLor.RenbeVel.UserDetailInfo userDetailInfo = UserManager.Instance.CurrentUserDetailInfo;
            if (userDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
            {
                RenbeVelExchange.Instance.StopRecord(VipLessonDetail.GetChatroomId());
            }

            RecordState = RecordState.Over;
            _stopwatch.Stop();
        }

        public void StartToRecord()
        {
            StartRecord();
            // The start controls are hidden even when StartRecord did nothing because recording
            // was already past NotBegin.
            StartRecordButton.Visibility = Visibility.Collapsed;
            StartRecordLabel.Visibility = Visibility.Collapsed;
        }

        public void StopToRecord()
        {
            // The class-over broadcast is sent before ExitChatRoom leaves the rooms, while the
            // chat rooms can still carry it.
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
            {
                CloudLessonWhiteBoard.SendClassIsOverMessage();
            }
            StopRecord();
            UpdateAllButtonsState();
            ExitChatRoom();
            Close();
        }

        /// <summary>
        /// Both roles get the same label: time until the begin time, time since the begin time up
        /// to the end time, or time past the end time. Example: for 19:00–19:45, 18:58:30 shows
        /// 00:01:30 to go and 19:10 shows 00:10:00 elapsed.
        /// </summary>
        public void ShowRecordInfo(TimeSpan timeSpan)
        {
            if (UserManager.Instance.CurrentUserDetailInfo.GroupId == ((int)WhiteBoardUserType.LittleTeacher).ToString())
            {
                DateTime now = VipLessonDetail.GetNow() + timeSpan;
                if (now.TimeOfDay <= VipLessonDetail.GetBeginTime())
                {
                    LabelTimeRecord.Content = "离上课" + (VipLessonDetail.GetBeginTime() - now.TimeOfDay).ToString(@"hh\:mm\:ss");
                }
                else if (now.TimeOfDay > VipLessonDetail.GetBeginTime())
                {
                    if (now.TimeOfDay <= VipLessonDetail.GetEndTime())
                    {
                        LabelTimeRecord.Content = "已上课" + (now.TimeOfDay - VipLessonDetail.GetBeginTime()).ToString(@"hh\:mm\:ss");
                    }
                    else if (now.TimeOfDay > VipLessonDetail.GetEndTime())
                    {
                        // Here end minus now is negative, and the custom format has no sign
                        // element, so the label shows the size of the overrun. Example: 19:50
                        // against 19:45 shows 00:05:00.
                        LabelTimeRecord.Content = "已超时" + (VipLessonDetail.GetEndTime() - now.TimeOfDay).ToString(@"hh\:mm\:ss");
                    }
                }
            }
            else
            {
                DateTime now = VipLessonDetail.GetNow() + timeSpan;
                if (now.TimeOfDay <= VipLessonDetail.GetBeginTime())
                {
                    LabelTimeRecord.Content = "离上课" + (VipLessonDetail.GetBeginTime() - now.TimeOfDay).ToString(@"hh\:mm\:ss");
                }
                else if (now.TimeOfDay > VipLessonDetail.GetBeginTime())
                {
                    if (now.TimeOfDay <= VipLessonDetail.GetEndTime())
                    {
                        LabelTimeRecord.Content = "已上课" + (now.TimeOfDay - VipLessonDetail.GetBeginTime()).ToString(@"hh\:mm\:ss");
                    }
                    else if (now.TimeOfDay > VipLessonDetail.GetEndTime())
                    {
                        LabelTimeRecord.Content = "已超时" + (VipLessonDetail.GetEndTime() - now.TimeOfDay).ToString(@"hh\:mm\:ss");
                    }
                }
            }

        }


        /// <summary>
        /// Hooks the window procedure once the native handle exists, so WndProc receives the
        /// numbered messages listed below.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        private static object _syncObject = new object();
        /// <summary>
        /// Window message numbers matched in WndProc; only NetworkQualityMessageCode has any
        /// effect.
        /// </summary>
        private const int NetworkQualityMessageCode = 1549;
        private const int EID_FIRST_REMOTE_VIDEO_DECODED = 1551;
        private const int EID_USER_MUTE_VIDEO = 1556;
        /// <summary>
        /// Returns zero and never sets handled, so every message also continues to the default
        /// processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case NetworkQualityMessageCode:
                    // wParam is read as the address of a 16-bit value. It is read inside the
                    // message call, and only the copied number goes to the queued action.
                    short quality = Marshal.ReadInt16(wParam);
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        HoorayClientViewModel.Instance.NetworkQuality = quality;
                        // The view model always gets the number, but the panel is updated only
                        // while the whiteboard has a current page.
                        if (CloudLessonWhiteBoard.CurrentPage == null)
                        {
                            return;
                        }
                        // Values 1 and 2 share a label and image, as do 3 and 4, and 5 and 6.
                        // Value 7 has its own label but reuses the image of 5 and 6. Values
                        // outside 0–7 leave the panel unchanged.
                        if (quality == 0)
                        {
                            NetworkQualityPanel.ToolTip = "网络异常";
                            NetworkQualityTextBlock.Text = "网络异常";
                            NetworkQualityImage.Source = new BitmapImage(new Uri(@"pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络异常.png"));
                        }
                        else if (quality == 1)
                        {
                            NetworkQualityPanel.ToolTip = "网络流畅";
                            NetworkQualityTextBlock.Text = "网络流畅";
                            NetworkQualityImage.Source = new BitmapImage(new Uri(@"pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络流畅.png"));
                        }
                        else if (quality == 2)
                        {
                            NetworkQualityPanel.ToolTip = "网络流畅";
                            NetworkQualityTextBlock.Text = "网络流畅";
                            NetworkQualityImage.Source = new BitmapImage(new Uri(@"pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络流畅.png"));
                        }
                        else if (quality == 3)
                        {
                            NetworkQualityPanel.ToolTip = "网络良好";
                            NetworkQualityTextBlock.Text = "网络良好";
                            NetworkQualityImage.Source = new BitmapImage(new Uri(@"pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络卡顿.png"));
                        }
                        else if (quality == 4)
                        {
                            NetworkQualityPanel.ToolTip = "网络良好";
                            NetworkQualityTextBlock.Text = "网络良好";
                            NetworkQualityImage.Source = new BitmapImage(new Uri(@"pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络卡顿.png"));
                        }
                        else if (quality == 5)
                        {
                            NetworkQualityPanel.ToolTip = "网络不畅";
                            NetworkQualityTextBlock.Text = "网络不畅";
                            NetworkQualityImage.Source = new BitmapImage(new Uri(@"pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络特别不流畅.png"));
                        }
                        else if (quality == 6)
                        {
                            NetworkQualityPanel.ToolTip = "网络不畅";
                            NetworkQualityTextBlock.Text = "网络不畅";
                            NetworkQualityImage.Source = new BitmapImage(new Uri(@"pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络特别不流畅.png"));
                        }
                        else if (quality == 7)
                        {
                            NetworkQualityPanel.ToolTip = "网络非常不流畅";
                            NetworkQualityTextBlock.Text = "网络非常不流畅";
                            NetworkQualityImage.Source = new BitmapImage(new Uri(@"pack://application:,,,/HoorayClient;component/Images/AnswerBoard/工具栏/网络特别不流畅.png"));
                        }
                    }));
                    break;
                case EID_FIRST_REMOTE_VIDEO_DECODED:
                    break;
                case EID_USER_MUTE_VIDEO:
                    break;
            }
            return IntPtr.Zero;
        }
    }
}

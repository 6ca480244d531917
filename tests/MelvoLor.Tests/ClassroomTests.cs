using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MelvoLor.RenbeVel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NIM;
using NIMChatRoom;
using NimUtility.Json;
using Teldato.Common.Core;
using Teldato.Common.Core.Types;
using Xunit;

namespace MelvoLor.Tests
{
    /// <summary>
    /// The live classroom (CloudLessonWindow and its toolbox and member window). The window is WPF,
    /// so each test drives the pieces it calls, in its order: RenbeVelExchange against the server
    /// stand-in, and the NIM chat rooms with the message split, join and index rules it applies.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class ClassroomTests
    {
        private readonly ServerFixture _fixture;

        public ClassroomTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        private static void Login(string username)
        {
            Assert.Equal(LoginResult.Ok, ServerFixture.Login(username, username + "123"));
        }

        /// <summary>The account enters the room as CloudLessonWindow.JoinChatRoomById does.</summary>
        private static void Enter(string account, long roomId)
        {
            ClientAPI.Login("app", account, account + "-token", null);
            using (var entered = new ManualResetEventSlim())
            {
                ChatRoomLoginDelegate handler = (step, code, room, member) =>
                {
                    if (room.RoomId == roomId && code == ResponseCode.kNIMResSuccess)
                    {
                        entered.Set();
                    }
                };
                ChatRoomApi.LoginHandler += handler;
                NIM.Plugin.ChatRoom.RequestLoginInfo(roomId, (ret, info) =>
                {
                    ChatRoomApi.Login(roomId, info, new LoginData { Icon = "http://static-assets.example/defualt_person.png" });
                }, "");
                Assert.True(entered.Wait(5000));
                ChatRoomApi.LoginHandler -= handler;
            }
        }

        private static void Leave(string account, params long[] rooms)
        {
            ClientAPI.Login("app", account, account + "-token", null);
            foreach (long room in rooms)
            {
                ChatRoomApi.Exit(room);
            }
        }

        /// <summary>
        /// The text as CloudLessonWindow.OutputJsonMessage/OutputDirectMessage serialize it, sent
        /// as SendNIMTextMessage does: the first 2048 characters in the attachment, the rest in the
        /// extension as its NeteaseExtensionJson {"data": ...} (a class nested in the WPF window,
        /// which plain .NET cannot load, hence the same shape here).
        /// </summary>
        private static void Send(long roomId, JObject message)
        {
            var settings = new JsonSerializerSettings
            {
                StringEscapeHandling = StringEscapeHandling.EscapeNonAscii,
                DefaultValueHandling = DefaultValueHandling.Ignore
            };
            string text = JsonConvert.SerializeObject(message, settings);
            ChatRoomApi.SendMessage(roomId, new Message
            {
                MessageType = NIMChatRoomMsgType.kNIMChatRoomMsgTypeText,
                RoomId = roomId,
                MessageAttachment = text.Length > 2048 ? text.Substring(0, 2048) : text,
                Extension = new JsonExtension(new { data = text.Length > 2048 ? text.Substring(2048) : string.Empty })
            });
        }

        /// <summary>The JSON put back together as ChatRoomApi_ReceiveMessageHandler does.</summary>
        private static JObject Receive(BlockingCollection<Message> inbox)
        {
            Message message;
            return Receive(inbox, out message);
        }

        private static JObject Receive(BlockingCollection<Message> inbox, out Message message)
        {
            Assert.True(inbox.TryTake(out message, 5000));
            string json = message.MessageAttachment;
            if (message.Extension != null && !string.IsNullOrEmpty(message.Extension.Value))
            {
                json = message.MessageAttachment + (string)JObject.Parse(message.Extension.Value)["data"];
            }
            return JObject.Parse(json);
        }

        /// <summary>Collects what the rooms receive while the body runs.</summary>
        private static void Listen(long[] rooms, Action<BlockingCollection<Message>> body)
        {
            var inbox = new BlockingCollection<Message>();
            ChatRoomApi.ReceiveMessageDelegate handler = (roomId, message) =>
            {
                if (rooms.Contains(roomId))
                {
                    inbox.Add(message);
                }
            };
            ChatRoomApi.ReceiveMessageHandler += handler;
            try
            {
                body(inbox);
            }
            finally
            {
                ChatRoomApi.ReceiveMessageHandler -= handler;
            }
        }

        [Fact]
        public void TeacherStartsTheLesson_TheRoomIsEnteredAndRecordedUntilTheEnd()
        {
            Login("teacher");
            Enter("teacher", 6001);

            // StartRecord, when the rooms are entered; StopRecord, at the end of the class.
            RenbeVelExchange.Instance.StartRecord("6001");
            Assert.True(SpinWait.SpinUntil(() => _fixture.Server.RecordingRooms.Contains("6001"), 10000));
            RenbeVelExchange.Instance.StopRecord("6001");
            Assert.True(SpinWait.SpinUntil(() => !_fixture.Server.RecordingRooms.Contains("6001"), 10000));

            Assert.True(RenbeVelExchange.Instance.VipLessonTeacherBegin("lesson-6001", "6001"));
            Assert.Equal("6001", _fixture.Server.StartedLessons["lesson-6001"]);
            Leave("teacher", 6001);
        }

        [Fact]
        public void StudentEntersABookedLesson_BeginsThenBeats()
        {
            Login("student");

            Assert.True(RenbeVelExchange.Instance.VipLessonStudentBegin("schedule-7"));
            RenbeVelExchange.Instance.CloudLessonStudentBeat("schedule-7");

            Assert.Contains("student", _fixture.Server.StudentsInClass("schedule-7"));
            Assert.True(SpinWait.SpinUntil(() => _fixture.Server.BeatsOf("schedule-7", "student") == 1, 10000));
        }

        [Theory]
        [InlineData("teacher", "schedule-8")]
        [InlineData("student", "")]
        public void StudentBegin_RefusedByTheServer_IsFalse(string username, string scheduleId)
        {
            Login(username);

            Assert.False(RenbeVelExchange.Instance.VipLessonStudentBegin(scheduleId));
        }

        [Fact]
        public void WhiteboardMessages_ReachTheOtherMemberInTheirIndexOrder_ALongOneThroughTheExtension()
        {
            // The lesson's room and one other room: the teacher's messages go round both.
            long[] rooms = { 6101, 6102 };
            foreach (string account in new[] { "student", "teacher" })
            {
                foreach (long room in rooms)
                {
                    Enter(account, room);
                }
            }

            Listen(rooms, inbox =>
            {
                for (int index = 0; index < 4; index++)
                {
                    var data = new ReceiveAndSendMessageData();
                    // The last message carries a long stroke: 60 points.
                    for (int point = 0; point < (index == 3 ? 60 : 1); point++)
                    {
                        data.XmppData.Add(new MouseSendMessageData { MsgMode = "paintmode", MsgType = "2", MouseX = point.ToString(), MouseY = "10", XmppUserName = "teacher" });
                    }
                    JObject message = JObject.FromObject(data);
                    message.Add("teaindex", index.ToString());
                    Send(rooms[index % rooms.Length], message);
                }

                for (int index = 0; index < 4; index++)
                {
                    Message raw;
                    var received = Receive(inbox, out raw).ToObject<ReceiveAndMessageData>();
                    Assert.Equal(index.ToString(), received.TeacherIndex);
                    Assert.Equal(index == 3 ? 60 : 1, received.XmppData.Count);
                    if (index == 3)
                    {
                        Assert.Equal(2048, raw.MessageAttachment.Length);
                    }
                }
            });

            Leave("teacher", rooms);
            Leave("student", rooms);
        }

        [Fact]
        public void ALateJoiner_TriggersTheTeachersSyncIndex_WhichCarriesTheNextIndexes()
        {
            const long room = 6151;
            Enter("teacher", room);
            var entries = new BlockingCollection<string>();
            ChatRoomApi.ReceiveNotificationDelegate watch = (roomId, notification) =>
            {
                if (roomId == room && notification.Type == NIMChatRoomNotificationType.kNIMChatRoomNotificationIdMemberIn)
                {
                    entries.Add(notification.InnerData.OperatorNick);
                }
            };
            ChatRoomApi.ReceiveNotificationHandler += watch;
            Enter("student", room);
            string joiner;
            Assert.True(entries.TryTake(out joiner, 5000));
            ChatRoomApi.ReceiveNotificationHandler -= watch;
            // Another member than the teacher himself: SendSyncIndexMessage, to the lesson's room.
            Assert.Equal("student", joiner);

            Listen(new[] { room }, inbox =>
            {
                ClientAPI.Login("app", "teacher", "teacher-token", null);
                Send(room, JObject.FromObject(new SynchronizationMessageData { TeacherIndex = "5", StudentIndex = "3", MsgType = "syncIndex" }));

                JObject sync = Receive(inbox);
                Assert.Equal("syncIndex", (string)sync.SelectToken("msgtype"));
                Assert.Equal(5, long.Parse(sync["teaindex"].ToString()));
                Assert.Equal(3, long.Parse(sync["stuindex"].ToString()));
            });

            Leave("teacher", room);
            Leave("student", room);
        }

        [Fact]
        public void RaiseHandGrantAndRevoke_MoveTheStudentThroughTheTeachersListsAndReachTheStudent()
        {
            const long room = 6201;
            Enter("teacher", room);
            Enter("student", room);
            var classroom = new ClassroomManager();

            // The teacher's member list (UpdateMembersList, ListViewShow): everyone online but himself.
            ClientAPI.Login("app", "teacher", "teacher-token", null);
            var members = new BlockingCollection<MemberInfo[]>();
            ChatRoomApi.QueryMembersOnline(room, NIMChatRoomGetMemberType.kNIMChatRoomGetMemberTypeTemp, 0, 50, (id, code, list) => members.Add(list));
            MemberInfo[] online;
            Assert.True(members.TryTake(out online, 5000));
            foreach (MemberInfo member in online.Where(m => m.Nick != "teacher"))
            {
                classroom.AddStudent(member.Nick, member.MemberIcon);
            }
            Assert.Equal("student", Assert.Single(classroom.NonHandupStudents).Username);

            Listen(new[] { room }, inbox =>
            {
                // The student's hand-up (WhiteBoard.Handup) reaches the teacher's handler.
                ClientAPI.Login("app", "student", "student-token", null);
                Send(room, JObject.FromObject(new ControlMessage { MsgType = "handup", Username = "student" }));
                JObject handup = Receive(inbox);
                Assert.Equal("handup", (string)handup.SelectToken("msgtype"));
                classroom.StudentHandup((string)handup.SelectToken("username"));
                Assert.Equal("student", Assert.Single(classroom.HandupStudents).Username);

                // The teacher grants, then revokes (WhiteBoard.SetAuthorizationStudent/StopAuthorizationStudent).
                ClientAPI.Login("app", "teacher", "teacher-token", null);
                foreach (string msgtype in new[] { "authorizationstart", "authorizationstop" })
                {
                    Send(room, JObject.FromObject(new ControlMessage { MsgType = msgtype, Username = "student" }));
                    classroom.SetAuthorizationStudent(msgtype == "authorizationstart" ? "student" : null);
                    JObject control = Receive(inbox);
                    Assert.Equal(msgtype, (string)control.SelectToken("msgtype"));
                    Assert.Equal("student", control["username"].ToString());
                }
                Assert.Empty(classroom.AuthorizationStudents);
                Assert.Equal("student", Assert.Single(classroom.NonHandupStudents).Username);
            });

            Leave("teacher", room);
            Leave("student", room);
        }

        [Fact]
        public async Task TeacherInsertsADocument_ItsPagesComeFromThePictureServer()
        {
            Login("teacher");

            // OfficePicture lists the documents; the toolbox reads the chosen one and builds the
            // "ownserver" address the whiteboard pages add "/jpg/<page>/80/0" to.
            TeacherFilesInfo chosen = RenbeVelExchange.Instance.GetTeacherFilesListInfo().TeacherFiles.First();
            TeacherFileDetails details = RenbeVelExchange.Instance.GetCurTeacherFilesInfo(chosen.Id);
            Assert.Equal("ownserver", details.Source);
            Assert.Equal(chosen.PageNumber, details.TotalPageNumber);
            string pptFileUrl = ServerRequestAndResponseConfigs.NewPdfFilesRootURL + "/teacher-pdfs/image-from-pdf/" + details.Id;

            string picture = Path.Combine(_fixture.Server.StorageFolder, "teacher-pdfs", details.Id + ".jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(picture));
            File.WriteAllBytes(picture, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            using (var http = new HttpClient())
            {
                Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }, await http.GetByteArrayAsync(pptFileUrl + "/jpg/" + details.TotalPageNumber + "/80/0"));
                int pastTheEnd = int.Parse(details.TotalPageNumber) + 1;
                Assert.False((await http.GetAsync(pptFileUrl + "/jpg/" + pastTheEnd + "/80/0")).IsSuccessStatusCode);
            }
        }

        [Theory]
        [InlineData("teacher", "999")]
        [InlineData("student", "1")]
        public void DocumentDetails_NotTheTeachersOwn_AreNull(string username, string id)
        {
            Login(username);

            Assert.Null(RenbeVelExchange.Instance.GetCurTeacherFilesInfo(id));
        }
    }
}

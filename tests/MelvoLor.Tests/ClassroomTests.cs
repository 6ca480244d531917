using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MelvoLor.RenbeVel;
using Newtonsoft.Json.Linq;
using Teldato.Common.Core;
using Teldato.Common.Core.Types;
using Xunit;

namespace MelvoLor.Tests
{
    /// <summary>
    /// The live classroom (CloudLessonWindow and its toolbox and member window). The window is WPF,
    /// so each test drives the pieces it calls: RenbeVelExchange against the server stand-in, the
    /// board's message types and the teacher's ClassroomManager.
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

        [Fact]
        public void TeacherStartsTheLesson_ItIsStartedAndRecordedOnTheServerUntilTheEnd()
        {
            Login("teacher");

            // StartRecord, when the rooms are entered, beside it the lesson's start with its id and
            // room; StopRecord, at the end of the class.
            RenbeVelExchange.Instance.StartRecord("6001");
            Assert.True(RenbeVelExchange.Instance.VipLessonTeacherBegin("lesson-6001", "6001"));
            Assert.Equal("6001", _fixture.Server.StartedLessons["lesson-6001"]);
            Assert.True(SpinWait.SpinUntil(() => _fixture.Server.RecordingRooms.Contains("6001"), 10000));
            RenbeVelExchange.Instance.StopRecord("6001");
            Assert.True(SpinWait.SpinUntil(() => !_fixture.Server.RecordingRooms.Contains("6001"), 10000));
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
        public void TheBoardsMessages_CarryTheNamesTheWindowReadsThemBy()
        {
            // OutputJsonMessage adds the teacher's index to the board's strokes; the student reads
            // them as ReceiveAndMessageData.
            var strokes = new ReceiveAndSendMessageData();
            strokes.XmppData.Add(new MouseSendMessageData { MsgMode = "paintmode", MsgType = "2", MouseX = "1", MouseY = "10", XmppUserName = "teacher" });
            JObject message = JObject.FromObject(strokes);
            message.Add("teaindex", "3");
            var received = message.ToObject<ReceiveAndMessageData>();
            Assert.Equal("3", received.TeacherIndex);
            Assert.Single(received.XmppData);

            // The control messages are told apart by "msgtype" and read by "username", "teaindex", "stuindex".
            JObject handup = JObject.FromObject(new ControlMessage { MsgType = "handup", Username = "student" });
            Assert.Equal("handup", (string)handup.SelectToken("msgtype"));
            Assert.Equal("student", handup["username"].ToString());
            JObject sync = JObject.FromObject(new SynchronizationMessageData { TeacherIndex = "5", StudentIndex = "3", MsgType = "syncIndex" });
            Assert.Equal(5, long.Parse(sync["teaindex"].ToString()));
            Assert.Equal(3, long.Parse(sync["stuindex"].ToString()));
        }

        [Fact]
        public void RaiseHandGrantAndRevoke_MoveTheStudentThroughTheTeachersLists()
        {
            // The teacher's ClassroomManager, as the window's handlers for "handup",
            // "authorizationstart" and "authorizationstop" drive it.
            var classroom = new ClassroomManager();
            classroom.AddStudent("student", "http://static-assets.example/defualt_person.png");
            Assert.Equal("student", Assert.Single(classroom.NonHandupStudents).Username);

            classroom.StudentHandup("student");
            Assert.Equal("student", Assert.Single(classroom.HandupStudents).Username);
            Assert.Empty(classroom.NonHandupStudents);

            classroom.SetAuthorizationStudent("student");
            Assert.Equal("student", Assert.Single(classroom.AuthorizationStudents).Username);
            Assert.Empty(classroom.HandupStudents);

            // Granting the authorized student again keeps the one entry, with its avatar.
            classroom.SetAuthorizationStudent("student");
            Assert.NotNull(Assert.Single(classroom.AuthorizationStudents).Avatar);
            Assert.Empty(classroom.NonHandupStudents);

            classroom.SetAuthorizationStudent(null);
            Assert.Empty(classroom.AuthorizationStudents);
            Assert.Equal("student", Assert.Single(classroom.NonHandupStudents).Username);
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

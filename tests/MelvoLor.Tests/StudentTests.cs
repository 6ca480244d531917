/*
 * Exercises the student side of the view model and exchange against the shared server. It covers
 * the waiting and over tabs, searching the over tab, messages between student and teacher, rating
 * a lesson, and fetching and reading replay files. HoorayClientViewModel.Instance and the login
 * are process-wide, so every test logs in first, and some switch to the teacher mid-way to see the
 * same data from that side. OverLessons logs in as the student and reloads status "1" on each
 * call, so its indexes follow the latest-first order.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MelvoLor.Controls;
using MelvoLor.Controls.WhiteBoard;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelvoLor.Tests
{
    /// <summary>
    /// The student's tabs, messages, rating and replay, as the screens call them.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class StudentTests
    {
        /// <summary>
        /// Kept only so the replay test can write into the server's storage folder.
        /// </summary>
        private readonly ServerFixture _fixture;

        public StudentTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// One instance serves all tests, so each test reloads the list it reads instead of relying
        /// on what an earlier test left there.
        /// </summary>
        private static HoorayClientViewModel ViewModel => HoorayClientViewModel.Instance;

        private static void LoginAs(string username, string password)
        {
            // A login that does not return Ok fails the test at once, so no later assert runs
            // under the previous account.
            Assert.Equal(LoginResult.Ok, ServerFixture.Login(username, password));
        }

        /// <summary>What the over tab lists (its search box empty or not).</summary>
        private static VipStudentPrepareToLessonDetailInfoWrapper[] OverLessons(string search = "")
        {
            LoginAs("student", "student123");
            // Status "1" selects the over tab, while the waiting tab uses "0"; the search text
            // filters what comes back.
            ViewModel.UpdateStudentLessonList("1", search);
            // ToArray copies the items, so later loads into the shared list do not change what the
            // caller holds.
            return ViewModel.VipStudentReservedFutureLessonList.ToArray();
        }

        [Fact]
        public void WaitingTab_ListsTheLessonGoingOnBeforeTomorrows()
        {
            LoginAs("student", "student123");

            ViewModel.UpdateStudentLessonList("0", string.Empty);

            var lessons = ViewModel.VipStudentReservedFutureLessonList;
            // There are two waiting lessons. One is going on today: it can be joined and has no
            // record yet. The other is on a later day and cannot be joined.
            Assert.Equal(2, lessons.Count);
            Assert.Equal(CourseOrderState.OrderedTimeNow, lessons[0].CourseOrderState);
            Assert.Equal("1", lessons[0].CanJoin);
            Assert.Equal(string.Empty, lessons[0].ClassRoomRecord);
            Assert.Equal(CourseOrderState.OrderedTimeWaiting, lessons[1].CourseOrderState);
            Assert.Equal("0", lessons[1].CanJoin);
            Assert.False(lessons[1].IsToday);
            Assert.Equal("teacher", lessons[1].GetTeacherName());
        }

        [Fact]
        public void OverTab_GathersEveryPage_LatestFirst()
        {
            // The over lessons fall 1, 8, 15 and 30 days ago. Getting all four proves the pages of
            // three were merged, and their order proves latest first.
            var lessons = OverLessons();

            // 4 lessons over, in pages of 3.
            Assert.Equal(new[] { 1, 8, 15, 30 }, lessons.Select(l => (DateTime.Today - l.Date).Days));
            Assert.All(lessons, l => Assert.Equal(CourseOrderState.OrderedTimeOut, l.CourseOrderState));
            // Each record URL ends with the lesson's chatroom id, the same name the replay test
            // stores its files under.
            Assert.All(lessons, l => Assert.EndsWith("files/record/" + l.GetChatroomId() + ".mp4", l.ClassRoomRecord));
            // A day 8 days back always lies in an earlier week, whatever today's weekday is.
            Assert.False(lessons[1].IsThisWeek);
        }

        /// <summary>
        /// The first text matches the subject of two lessons and the second matches the teacher of
        /// all four. The third matches nothing and must give an empty list, not every lesson.
        /// </summary>
        [Theory]
        [InlineData("英语", new[] { 8, 30 })]
        [InlineData("teacher", new[] { 1, 8, 15, 30 })]
        [InlineData("物理", new int[0])]
        public void OverTab_Search_KeepsTheLessonsWhoseSubjectTeacherOrDayHoldsIt(string search, int[] daysAgo)
        {
            Assert.Equal(daysAgo, OverLessons(search).Select(l => (DateTime.Today - l.Date).Days));
        }

        [Fact]
        public void OverTab_Search_ByDay()
        {
            // The day is searched as yyyy-MM-dd text, so only the lesson 15 days ago matches.
            string day = DateTime.Today.AddDays(-15).ToString("yyyy-MM-dd");

            Assert.Equal(new[] { 15 }, OverLessons(day).Select(l => (DateTime.Today - l.Date).Days));
        }

        [Fact]
        public void Message_SentByTheStudent_IsReadBackAsTheirs_AndCountedAndAnsweredByTheTeacher()
        {
            LoginAs("student", "student123");
            ViewModel.UpdateStudentLessonList("0", string.Empty);
            // Index 1 is the later-day lesson from the waiting tab just loaded.
            VipStudentPrepareToLessonDetailInfoWrapper lesson = ViewModel.VipStudentReservedFutureLessonList[1];
            // The message cell opens the thread of the first student's booking.
            string reserveId = lesson.Students[0].Id;
            int completed = 0;
            EventHandler onCompleted = (sender, e) => completed++;

            Assert.True(RenbeVelExchange.Instance.SetVipLessonMessage(reserveId, "老师好，明天见"));
            // The handler is attached only around this one load, so completed counts exactly its
            // completion events.
            ViewModel.UpdateVipLessonMessagesListCompleted += onCompleted;
            ViewModel.UpdateVipLessonMessagesList(reserveId);
            ViewModel.UpdateVipLessonMessagesListCompleted -= onCompleted;

            var message = Assert.Single(ViewModel.VipLessonMessagesList);
            Assert.Equal("老师好，明天见", message.Content);
            Assert.Equal(MessageOwner.Me, message.MessageOwner);
            // CreatedAt is shown to the minute, with no seconds.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d$", message.CreatedAt);
            Assert.Equal(1, completed);
            // The waiting tab is reloaded and the lesson found again by id, since the reload
            // builds new items carrying the updated count.
            ViewModel.UpdateStudentLessonList("0", string.Empty);
            Assert.Equal("1", ViewModel.VipStudentReservedFutureLessonList.Single(l => l.Id == lesson.Id).TotalMessages);

            // The teacher's list counts it (查看留言 opens only then) and opens the thread by the
            // lesson's id; the message is someone else's there, and the teacher answers it.
            LoginAs("teacher", "teacher123");
            ViewModel.UpdateVipLessonListFromStatus("0");
            // The teacher's lesson is found by the student booking's ScheduleId, which equals the
            // teacher lesson's Id.
            LessonDetailInfoWrapper taught = ViewModel.LessonListWrappers.Single(l => l.Id == lesson.ScheduleId);
            Assert.Equal(1, taught.StuMsgTotal);
            ViewModel.UpdateVipLessonMessagesList(taught.Id);
            message = Assert.Single(ViewModel.VipLessonMessagesList);
            Assert.Equal("老师好，明天见", message.Content);
            Assert.Equal(MessageOwner.Others, message.MessageOwner);
            // The teacher posts by lesson id rather than the booking id the student used, and the
            // student's read below shows both ids reach the same thread.
            Assert.True(RenbeVelExchange.Instance.SetVipLessonMessage(taught.Id, "明天见"));

            LoginAs("student", "student123");
            ViewModel.UpdateVipLessonMessagesList(reserveId);
            // Index 1, because the student's own message stays first; the teacher's reply is
            // Others to the student.
            Assert.Equal("明天见", ViewModel.VipLessonMessagesList[1].Content);
            Assert.Equal(MessageOwner.Others, ViewModel.VipLessonMessagesList[1].MessageOwner);
        }

        [Fact]
        public void Message_ToAnUnknownBooking_FailsAndItsThreadIsEmpty()
        {
            LoginAs("student", "student123");

            // An unknown id gives false rather than throwing, and its thread comes back empty
            // rather than null.
            Assert.False(RenbeVelExchange.Instance.SetVipLessonMessage("no-such-booking", "你好"));
            ViewModel.UpdateVipLessonMessagesList("no-such-booking");
            Assert.Empty(ViewModel.VipLessonMessagesList);
        }

        [Fact]
        public void Comment_SetByTheStudent_IsReadBack_AndTheListsShowTheLessonRated()
        {
            // Index 2 is the lesson 15 days ago, which starts with no rating, so its Score is
            // empty.
            VipStudentPrepareToLessonDetailInfoWrapper lesson = OverLessons()[2];
            Assert.Equal(string.Empty, lesson.Score);

            // What the rating dialog sends for 非常好 (CommentState.Nice).
            Assert.True(RenbeVelExchange.Instance.SetVipLessonComment(new SetVipLessonCommentRequestInfo
            {
                Id = lesson.Id,
                Comment = "讲得很清楚",
                Score = "2"
            }));
            VIPLessonCommentInfo comment = RenbeVelExchange.Instance.GetVIPLessonCommentInfo(
                new GetVIPLessonCommentRequestInfo { Id = lesson.Id });

            Assert.Equal("讲得很清楚", comment.Comment);
            Assert.Equal("2", comment.Score);
            Assert.Equal("非常好", comment.Label);
            // JudgeAt must be the time of this request, within a minute of now.
            Assert.True(DateTime.Now - comment.JudgeAt < TimeSpan.FromMinutes(1));
            // Reloading the over tab now shows the score on the rated lesson.
            Assert.Equal("2", OverLessons().Single(l => l.Id == lesson.Id).Score);

            // The teacher's over list enables 查看评价 by JudgedNum, which reloads the lesson with its students.
            LoginAs("teacher", "teacher123");
            // Status "1" is the teacher's over list, where JudgedNum counts the student's rating.
            ViewModel.UpdateVipLessonListFromStatus("1");
            Assert.Equal(1, ViewModel.LessonListWrappers.Single(l => l.Id == lesson.ScheduleId).JudgedNum);
            // WithStudent "1" asks for the lesson's students, and the wrapper exposes each student
            // with their rating fields.
            var lessons = RenbeVelExchange.Instance.GetVipLessonsInfo(new GetTeacherVIPLessonsRequestInfo { Id = lesson.ScheduleId, WithStudent = "1" });
            VIPLessonStudentInfo student = new LessonDetailInfoWrapper(lessons.Single()).Students[0];
            Assert.Equal("student", student.Username);
            Assert.Equal("讲得很清楚", student.Comment);
            Assert.Equal("2", student.Score);
            Assert.Equal("非常好", student.Label);
            Assert.False(string.IsNullOrEmpty(student.JudgeAt));
        }

        [Theory]
        [InlineData("3")]
        [InlineData("")]
        [InlineData(null)]
        public void Comment_WithAScoreOtherThan0To2_IsRefused(string score)
        {
            // Index 3 is the lesson 30 days ago, which the rating test never uses. The null
            // read-back then shows the refused score stored nothing.
            VipStudentPrepareToLessonDetailInfoWrapper lesson = OverLessons()[3];

            Assert.False(RenbeVelExchange.Instance.SetVipLessonComment(new SetVipLessonCommentRequestInfo
            {
                Id = lesson.Id,
                Comment = "好",
                Score = score
            }));
            Assert.Null(RenbeVelExchange.Instance.GetVIPLessonCommentInfo(new GetVIPLessonCommentRequestInfo { Id = lesson.Id }));
        }

        /// <summary>Messages as a recorded .hwb holds them: each JSON object followed by a comma.</summary>
        private static string HwbOf(params long[] pts)
        {
            var text = new StringBuilder();
            foreach (long p in pts)
            {
                // Formatting.None keeps each object on one line. The comma after the last object
                // is part of the format, and the replay reader accepts it.
                text.Append(new JObject
                {
                    ["pts"] = p,
                    ["teaindex"] = "1",
                    ["xmppdata"] = new JArray(new JObject { ["pagenum"] = 0 })
                }.ToString(Newtonsoft.Json.Formatting.None)).Append(',');
            }
            return text.ToString();
        }

        [Fact]
        public async Task Replay_FilesOfARecordedRoom_AreFetchedAndReadInPtsOrder()
        {
            string room = OverLessons()[0].GetChatroomId();
            // The files go under the server storage's record folder, which the two download URLs
            // below serve by room id.
            string stored = Path.Combine(_fixture.Server.StorageFolder, "record");
            Directory.CreateDirectory(stored);
            // There are three messages with pts 0, 500 and 1500. The m4a bytes are arbitrary and
            // are only checked to arrive unchanged.
            File.WriteAllText(Path.Combine(stored, room + ".hwb"), HwbOf(0, 500, 1500));
            File.WriteAllBytes(Path.Combine(stored, room + ".m4a"), new byte[] { 1, 2, 3 });
            string local = Path.Combine(Directory.CreateTempSubdirectory().FullName, room);

            // The replay button's download: the two files of the lesson's room.
            using (var client = new HttpClient())
            {
                // Each download URL is the configured prefix plus the room's file name.
                File.WriteAllBytes(local + ".hwb", await client.GetByteArrayAsync(ServerRequestAndResponseConfigs.HwbDownUrl + room + ".hwb"));
                File.WriteAllBytes(local + ".m4a", await client.GetByteArrayAsync(ServerRequestAndResponseConfigs.AudioDownUrl + room + ".m4a"));
            }
            // The replay window's manager reads the .hwb (its board, a WPF type, is left out).
            var replay = (ReplayControlManager)Activator.CreateInstance(typeof(ReplayControlManager),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { local + ".hwb" }, null);
            // The constructor and Init are non-public, so reflection reaches both. Init reads the
            // local .hwb into AllMessages.
            typeof(ReplayControlManager).GetMethod("Init", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(replay, null);

            // The messages must come back in pts order, and each must deserialize with its single
            // xmppdata entry.
            Assert.Equal(new long[] { 0, 500, 1500 }, replay.AllMessages.Select(m => (long)m["pts"]));
            Assert.All(replay.AllMessages, m => Assert.Single(m.ToObject<ReceiveAndMessageData>().XmppData));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(local + ".m4a"));
        }
    }
}

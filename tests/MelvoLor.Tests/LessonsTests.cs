/*
 * Drives the teacher's lesson screens the way their controls do: VIP slot settings, publishing
 * cloud lessons and adding sessions to them, the published waiting and over lists, and the order
 * state a lesson wrapper derives. Each helper builds the request that one dialog or button sends.
 * The view model's Update methods then reload the lists that the assertions read. All tests share
 * the HoorayClientViewModel and RenbeVelExchange singletons and one server through the collection.
 * A test that switches to the student logs back in as the teacher before reading the teacher's
 * lists.
 */
using System;
using System.Linq;
using System.Threading;
using MelvoLor.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using Xunit;

namespace MelvoLor.Tests
{
    /// <summary>
    /// The teacher's 云课堂 tab as its screens join the view model, RenbeVelExchange and the server
    /// stand-in. Each test works on days of its own, so the lessons of one do not meet another's.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class LessonsTests
    {
        /// <summary>
        /// Lets the delete test book a lesson for the student directly on the server, without going
        /// through the client.
        /// </summary>
        private readonly ServerFixture _fixture;
        /// <summary>
        /// Both are process-wide singletons, so their lists carry over from earlier tests; each
        /// check reads them right after its own Update call.
        /// </summary>
        private readonly HoorayClientViewModel _vm = HoorayClientViewModel.Instance;
        private readonly RenbeVelExchange _exchange = RenbeVelExchange.Instance;

        public LessonsTests(ServerFixture fixture)
        {
            _fixture = fixture;
            // xUnit builds a new instance for every test, so each test starts logged in as the
            // teacher, whatever user the previous test left current.
            Login("teacher", "teacher123");
        }

        private static void Login(string username, string password)
        {
            Assert.Equal(LoginResult.Ok, ServerFixture.Login(username, password));
        }

        private static string Day(int days)
        {
            // Counts from today, so Day(30) is the date thirty days ahead as yyyy-MM-dd and
            // Day(-1) is yesterday, which the waiting/over split depends on.
            return DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");
        }

        /// <summary>AddVipLessonDialog's OK: the checked hours of one day in one request.</summary>
        private bool OpenSlots(string date, string beginTimes)
        {
            // BeginTime carries every checked hour joined by commas, e.g. "14:00:00,09:00:00"; the
            // server takes or refuses the whole list as one.
            return _exchange.SetVipLessonAvailableTimeInfo(new SetVipLessonAvailableTimeRequestInfo
            {
                Date = date,
                BeginTime = beginTimes
            });
        }

        /// <summary>The request SettingVipLessonUserControl's publish button sends for an edited row.</summary>
        private bool PublishEdited(VipLessonDetailInfoWrapper row, string date)
        {
            // The colons are escaped because an unescaped colon in a custom TimeSpan format
            // throws; Id names the existing slot being changed.
            var request = new SetVIPLessonRequestInfo
            {
                Limit = row.Limit,
                Id = row.Id,
                Date = date,
                BeginTime = row.BeginTime.ToString(@"hh\:mm\:ss"),
                EndTime = row.EndTime.ToString(@"hh\:mm\:ss"),
                Price = row.Price
            };
            return _exchange.DirectSetVipLessonInfo(request);
        }

        /// <summary>CloudLessonControl's publish with a preset slot ("hh:mm:ss", 45 minutes).</summary>
        private bool PublishCourse(string name, string date, string beginTime, int length, out string message)
        {
            // EndTime here is a length in minutes, not a clock time: the end is derived from
            // BeginTime plus this count, so "09:05" with 30 lists as "09:35", while a null begin
            // or a zero length is refused with a message.
            return _exchange.PublishCloudLessonInfo(new PublishCloudLessonRequestInfo
            {
                StageGid = "2",
                StageName = "初二",
                SubjectGid = "1",
                SubjectName = "数学",
                Name = name,
                Price = 40,
                Desc = "简介",
                Date = date,
                BeginTime = beginTime,
                EndTime = length,
                Limit = ServerRequestAndResponseConfigs.LimitNumberCloudLesson,
                Status = "1"
            }, out message);
        }

        /// <summary>
        /// Reloads the teacher's published lessons for one status ("0" for coming lessons, "1" for
        /// lessons already over) and finds one by name, giving null when it is not in that list.
        /// </summary>
        private LessonDetailInfoWrapper Published(string status, string name)
        {
            _vm.UpdateVipLessonListFromStatus(status);
            return _vm.LessonListWrappers.FirstOrDefault(lesson => lesson.Name == name);
        }

        [Fact]
        public void VipSettings_SlotsOpenedForADay_AreListedWithTheSettingsPrice()
        {
            // Saving a setting adds it to the teacher's price list; its price of 80 is what each
            // slot opened below is listed with.
            _exchange.SaveCloudClassInfo(new SaveClassSettingRequestInfo { Name = "VIP一对一", Price = 80 });
            _vm.UpdateVipLessonListForPriceFromTeacherId();
            Assert.Contains(_vm.VipLessonListForPrice, setting => setting.Name == "VIP一对一" && setting.Price == 80);

            // The hours go out of order, yet the list comes back sorted by begin time.
            Assert.True(OpenSlots(Day(30), "14:00:00,09:00:00"));
            _vm.UpdateVipLessonList(Day(30));

            Assert.Equal(new[] { new TimeSpan(9, 0, 0), new TimeSpan(14, 0, 0) },
                _vm.VipLessonAvailableTimeList.Select(slot => slot.BeginTime));
            // Each opened slot lasts 45 minutes, so 09:00 ends at 09:45 and 14:00 at 14:45.
            Assert.All(_vm.VipLessonAvailableTimeList, slot => Assert.Equal(slot.BeginTime.Add(new TimeSpan(0, 45, 0)), slot.EndTime));
            Assert.Equal(2, _vm.VipLessonListWrappers.Count);
            Assert.All(_vm.VipLessonListWrappers, row =>
            {
                Assert.Equal(80, row.Price);
                // A fresh slot has no booking, no subject and no pending edit.
                Assert.Equal(0, row.Num);
                Assert.True(string.IsNullOrEmpty(row.SubjectName));
                Assert.False(row.IsEdited);
            });
        }

        [Fact]
        public void VipSettings_AnHourAlreadyOpen_RefusesTheWholeRequest()
        {
            Assert.True(OpenSlots(Day(31), "10:00:00"));

            // 10:00 is already open, so the whole request is refused and 11:00 is not opened
            // either, leaving a single slot.
            Assert.False(OpenSlots(Day(31), "11:00:00,10:00:00"));

            _vm.UpdateVipLessonList(Day(31));
            Assert.Single(_vm.VipLessonAvailableTimeList);
        }

        [Fact]
        public void VipSettings_EditedLengthAndPrice_ArePublishedUnlessTheyOverlapAnotherSlot()
        {
            Assert.True(OpenSlots(Day(32), "09:00:00,10:00:00"));
            _vm.UpdateVipLessonList(Day(32));
            // Rows come back sorted, so index 0 is the 09:00 slot.
            VipLessonDetailInfoWrapper first = _vm.VipLessonListWrappers[0];

            // VipEditingTimeLength moves the end and sets the price to two per minute.
            first.EndTime = first.BeginTime.Add(new TimeSpan(0, 50, 0));
            // Fifty minutes at two per minute gives 100.
            first.Price = 100;
            // Changing the end and the price sets IsEdited, unlike the freshly loaded rows checked
            // in the first test.
            Assert.True(first.IsEdited);
            Assert.True(PublishEdited(first, Day(32)));

            _vm.UpdateVipLessonList(Day(32));
            // The reload builds new wrappers, so the row is fetched again instead of reading the
            // stale one.
            first = _vm.VipLessonListWrappers[0];
            Assert.Equal(new TimeSpan(9, 50, 0), first.EndTime);
            Assert.Equal(100, first.Price);
            Assert.Equal(new TimeSpan(9, 50, 0), _vm.VipLessonAvailableTimeList.First().EndTime);

            // 10:15 runs past the start of the 10:00 slot, so the server refuses the edit and the
            // reload still shows 09:50.
            first.EndTime = new TimeSpan(10, 15, 0);
            Assert.False(PublishEdited(first, Day(32)));
            _vm.UpdateVipLessonList(Day(32));
            Assert.Equal(new TimeSpan(9, 50, 0), _vm.VipLessonListWrappers[0].EndTime);
        }

        [Fact]
        public void VipSettings_DeletingASlot_TakesItOffTheDayUnlessItIsBooked()
        {
            Assert.True(OpenSlots(Day(33), "15:00:00"));
            _vm.UpdateVipLessonList(Day(33));
            // Assert.Single both checks that the day holds one slot and returns it.
            string free = Assert.Single(_vm.VipLessonListWrappers).Id;
            // The slot the student booked for tomorrow when the server started.
            _vm.UpdateVipLessonList(Day(1));
            // Single requires exactly one booked row on that day.
            string booked = _vm.VipLessonListWrappers.Single(row => row.Num == 1).Id;

            Assert.True(_exchange.DeleteVipLessonAvailableTimeInfo(new DeleteVipLessonAvailableTimeRequestInfo { Id = free }));
            // A slot with a booking is refused, and the reload below still shows it with its
            // booked subject.
            Assert.False(_exchange.DeleteVipLessonAvailableTimeInfo(new DeleteVipLessonAvailableTimeRequestInfo { Id = booked }));

            _vm.UpdateVipLessonList(Day(33));
            Assert.Empty(_vm.VipLessonListWrappers);
            _vm.UpdateVipLessonList(Day(1));
            Assert.Equal("英语", _vm.VipLessonListWrappers.Single(row => row.Id == booked).SubjectName);
            Assert.Contains(_vm.VipLessonAvailableTimeList, slot => slot.Id == booked);
        }

        [Fact]
        public void VipSettings_DeletingALessonSetting_TakesItOffThePriceList()
        {
            _exchange.SaveCloudClassInfo(new SaveClassSettingRequestInfo { Name = "待删除的价格", Price = 60 });
            _vm.UpdateVipLessonListForPriceFromTeacherId();
            // The name is used by this test alone, so Single finds this setting among those
            // earlier tests saved.
            VipLessonSettingDetailInfo setting = _vm.VipLessonListForPrice.Single(s => s.Name == "待删除的价格");

            _exchange.DeleteVipLessonSettingInfo(new DeleteVIPLessonRequestInfo { Id = setting.Id });

            // The delete request runs in the background.
            for (int i = 0; i < 100 && _vm.VipLessonListForPrice.Any(s => s.Id == setting.Id); i++)
            {
                // Polls up to 100 times at 50 ms, about five seconds, reloading the price list
                // each time until the setting has gone.
                Thread.Sleep(50);
                _vm.UpdateVipLessonListForPriceFromTeacherId();
            }
            // Checked again after the loop, so a delete that never lands fails here.
            Assert.DoesNotContain(_vm.VipLessonListForPrice, s => s.Id == setting.Id);
        }

        [Fact]
        public void CloudLesson_Published_IsListedAsAWaitingCourseOfTheTeachersTopStage()
        {
            _vm.UpdateTopTeacherSubject();
            // Ordering by StageId and taking the last element picks the stage with the largest id.
            TopTeacherStagesSubjectsInfo stage = _vm.TopTeacherStageSubjects.OrderBy(s => s.StageId).Last();
            Assert.Equal("初中", stage.StageName);
            Assert.Equal(new[] { "数学", "英语" }, stage.Subjects.Select(s => s.SubjectName));

            Assert.True(PublishCourse("函数入门", Day(34), "10:00:00", 45, out string message));
            Assert.Equal("云课堂发布成功！", message);

            LessonDetailInfoWrapper lesson = Published("0", "函数入门");
            Assert.NotNull(lesson);
            // A newly published course gets a CourseId other than "0"; the student's VIP booking
            // in the room test carries "0".
            Assert.NotEqual("0", lesson.CourseId);
            Assert.Equal("函数入门", lesson.CourseName);
            // ShowDate uses the yyyy年MM月dd日 pattern, while the request sent yyyy-MM-dd.
            Assert.Equal(DateTime.Today.AddDays(34).ToString("yyyy年MM月dd日"), lesson.ShowDate);
            Assert.Equal("10:00", lesson.ShowBeginTime);
            // 45 minutes after 10:00 gives 10:45.
            Assert.Equal("10:45", lesson.ShowEndTime);
            Assert.Equal("初二", lesson.ShowStageName);
            // The lesson is unbooked and still ahead, so it reads as waiting.
            Assert.Equal(CourseOrderState.UnorderingTimeWaiting, lesson.CourseOrderState);
        }

        [Theory]
        [InlineData("09:05", 30, true, "09:35")]
        [InlineData(null, 45, false, null)]
        [InlineData("10:20:00", 0, false, null)]
        public void CloudLesson_CustomOrMissingTime(string beginTime, int length, bool published, string end)
        {
            // Begin and length go into the name so that each case finds only its own lesson; a
            // null begin adds nothing to the concatenation.
            string name = "自定义时间" + beginTime + length;

            bool ok = PublishCourse(name, Day(35), beginTime, length, out string message);

            // An HH:mm begin of 09:05 with 30 minutes is published, while a missing begin and a
            // zero length are both refused.
            Assert.Equal(published, ok);
            if (published)
            {
                Assert.Equal(end, Published("0", name).ShowEndTime);
            }
            else
            {
                Assert.False(string.IsNullOrEmpty(message));
                // A refused publish leaves nothing in the waiting list.
                Assert.Null(Published("0", name));
            }
        }

        [Fact]
        public void CloudLesson_AddedSession_JoinsItsCourseUnlessTheTimeIsTaken()
        {
            Assert.True(PublishCourse("几何", Day(36), "09:00:00", 45, out _));
            LessonDetailInfoWrapper first = Published("0", "几何");
            // Copies the listed lesson's course fields, with the price held as text; the order
            // parses it back to an int.
            var course = new CloudClassInfo
            {
                Id = first.CourseId,
                Price = first.Price.ToString(),
                StageGid = first.StageGid,
                StageName = first.ShowStageName,
                SubjectGid = first.SubjectGid,
                SubjectName = first.ShowSubjectName
            };

            // AddCloudLessonDialog's OK with the 14 o'clock slot of the next day.
            var order = new SetCloudLessonRequestInfo
            {
                CourseId = course.Id,
                StageGid = course.StageGid,
                StageName = course.StageName,
                SubjectGid = course.SubjectGid,
                SubjectName = course.SubjectName,
                Price = int.Parse(course.Price),
                Limit = ServerRequestAndResponseConfigs.LimitNumberCloudLesson,
                Name = "几何第二课",
                Date = Day(37),
                BeginTime = "14:00:00",
                EndTime = "14:45:00"
            };
            // The answer is text: "true" when the session is added, and something neither "true"
            // nor "false" when it clashes, as the second call below shows.
            Assert.Equal("true", _exchange.DirectSetCloudLessonInfo(order));
            _vm.UpdateCloudDetailLessonList(course.Id);

            // Both sessions list under the first session's course name.
            Assert.Equal(new[] { "几何", "几何第二课" }, _vm.LessonListWrappers.Select(lesson => lesson.Name));
            Assert.All(_vm.LessonListWrappers, lesson => Assert.Equal("几何", lesson.CourseName));
            // The added session keeps the course's price of 40.
            Assert.Equal(40, _vm.LessonListWrappers[1].Price);

            // Repeating the same order asks for a time that is already taken.
            string answer = _exchange.DirectSetCloudLessonInfo(order);
            Assert.NotEqual("true", answer);
            Assert.NotEqual("false", answer);
            _vm.UpdateCloudDetailLessonList(course.Id);
            // Still two sessions, because the clashing one was not added.
            Assert.Equal(2, _vm.LessonListWrappers.Count);
        }

        [Fact]
        public void Published_WaitingAndOverLists_SplitByTheServersTime()
        {
            Assert.True(_exchange.DirectSetVipLessonInfo(new SetVIPLessonRequestInfo
            {
                Name = "昨天的课", Date = Day(-1), BeginTime = "09:00:00", EndTime = "09:45:00", Price = 50
            }));
            Assert.True(_exchange.DirectSetVipLessonInfo(new SetVIPLessonRequestInfo
            {
                Name = "明天的课", Date = Day(1), BeginTime = "09:00:00", EndTime = "09:45:00", Price = 50
            }));

            // By the server's clock, yesterday's lesson sits only under "1" and tomorrow's only
            // under "0"; being unbooked, yesterday's lesson reads as UnorderedTimeout.
            Assert.Equal(CourseOrderState.UnorderedTimeout, Published("1", "昨天的课").CourseOrderState);
            Assert.Null(Published("1", "明天的课"));
            Assert.Equal(CourseOrderState.UnorderingTimeWaiting, Published("0", "明天的课").CourseOrderState);
            Assert.Null(Published("0", "昨天的课"));
        }

        [Fact]
        public void Published_TheStudentsLessonGoingOn_IsTheTeachersWithTheStudentAndTheSameRooms()
        {
            // The booking is read from the student's side first, and then the test logs back in as
            // the teacher for the teacher's lists.
            Login("student", "student123");
            _vm.UpdateStudentLessonList("0", string.Empty);
            VipStudentPrepareToLessonDetailInfoWrapper booking = _vm.VipStudentReservedFutureLessonList[0];
            Assert.Equal(CourseOrderState.OrderedTimeNow, booking.CourseOrderState);
            Login("teacher", "teacher123");

            // 上课 reloads the lesson with its students; the classroom reads the students' names.
            _vm.UpdateVipLessonListFromStatus("0");
            // The booking's GetScheduleId matches the teacher's lesson Id, which is how the same
            // lesson is found on both sides.
            LessonDetailInfoWrapper lesson = _vm.LessonListWrappers.Single(l => l.Id == booking.GetScheduleId());
            _vm.UpdateVipLessonListFromId(lesson.Id);
            _vm.UpdateStudentInfos(lesson.GetScheduleId());

            LessonDetailInfoWrapper reloaded = _vm.LessonListWrappers.Single(l => l.Id == lesson.Id);
            // NotSame shows that UpdateVipLessonListFromId rebuilt the list instead of keeping the
            // object from the status list.
            Assert.NotSame(lesson, reloaded);
            Assert.Equal(1, reloaded.Num);
            Assert.Equal("student", Assert.Single(reloaded.Students).Username);
            Assert.Equal(CourseOrderState.OrderedTimeNow, reloaded.CourseOrderState);
            Assert.Equal("1", reloaded.CanJoin);
            Assert.Equal("小明", _vm.StudentInfos["student"].Nickname);
            // The VIP booking carries course id "0", and the teacher's lesson carries the same
            // value.
            Assert.Equal("0", booking.CourseId);
            Assert.Equal(booking.CourseId, reloaded.CourseId);
            // CloudLessonWindow parses the room and each of the other rooms as numbers, on both sides.
            Assert.Equal(booking.GetChatroomId(), reloaded.GetChatroomId());
            Assert.Equal(booking.GetOtherChatroomIds(), reloaded.GetOtherChatroomIds());
            Assert.All(reloaded.GetOtherChatroomIds().Split(',').Append(reloaded.GetChatroomId()), room => long.Parse(room));
        }

        [Fact]
        public void Published_DeletingACourse_EmptiesItUnlessAStudentBookedIt()
        {
            Assert.True(PublishCourse("化学", Day(39), "10:00:00", 45, out _));
            Assert.True(PublishCourse("生物", Day(39), "11:00:00", 45, out _));
            LessonDetailInfoWrapper chemistry = Published("0", "化学");
            LessonDetailInfoWrapper biology = Published("0", "生物");
            // Reserve books biology directly on the server, so the deletes below compare a booked
            // course with an unbooked one on the same day.
            _fixture.Server.Reserve(biology.Id, "student");

            // Deletion goes by CourseId, not by lesson Id.
            Assert.True(_exchange.DeleteCloudLessonInfo(new DeleteVIPLessonRequestInfo { CourseId = chemistry.CourseId }));
            Assert.False(_exchange.DeleteCloudLessonInfo(new DeleteVIPLessonRequestInfo { CourseId = biology.CourseId }));

            Assert.Null(Published("0", "化学"));
            Assert.NotNull(Published("0", "生物"));
        }

        [Theory]
        [InlineData(0, "08:00", "UnorderingTimeWaiting")]
        [InlineData(0, "09:00", "UnorderingTimeNow")]
        [InlineData(0, "09:45", "UnorderedTimeout")]
        [InlineData(1, "08:59", "OrderedTimeWaiting")]
        [InlineData(1, "09:44", "OrderedTimeNow")]
        [InlineData(1, "10:00", "OrderedTimeOut")]
        public void Wrapper_OrderState_FromBookingsAndTheServersNow(int num, string now, string expected)
        {
            // The state comes from Num and Now measured against the 09:00–09:45 lesson. With no
            // booking, 08:00 is waiting, 09:00 is now and 09:45 has timed out, so the end is
            // exclusive. With one booking, 08:59 waits, 09:44 is now and 10:00 is over.
            var info = new VIPLessonDetailInfo
            {
                Date = new DateTime(2026, 3, 2),
                BeginTime = new TimeSpan(9, 0, 0),
                EndTime = new TimeSpan(9, 45, 0),
                Num = num,
                Now = new DateTime(2026, 3, 2) + TimeSpan.Parse(now)
            };

            // Only the wrapper's constructor is exercised, with no server; the expected state is
            // given by enum name and compared with ToString().
            Assert.Equal(expected, new LessonDetailInfoWrapper(info).CourseOrderState.ToString());
        }
    }
}

// Plain stand-in of the backend server: the student's side of the lessons (StubServer.Lessons.cs
// keeps them). The lessons the first teacher has when the server starts, booked by the first
// student; a student's bookings (paged), the messages of a booking and the student's comment on
// it. The replay files of a recorded room are the storage folder's record/<room>.hwb and
// record/<room>.m4a, served by "files/*".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelvoLor.Server
{
    public partial class StubServer
    {
        /// <summary>Lessons in one page of "vip/reserved".</summary>
        public const int ReservedPageSize = 3;

        private void AddStudentRoutes()
        {
            MakeBookings(DateTime.Now);
            Map("POST", "vip/reserved/paged", ReservedPaged);
            Map("POST", "vip/reserved", ReservedPage);
            Map("POST", "vip/messages", Messages);
            Map("POST", "vip/messages/post", PostMessage);
            Map("POST", "vip/comments", Comment);
        }

        /// <summary>
        /// The first teacher's VIP lessons that the first student booked: one going on now, one
        /// tomorrow, and four over (1, 8, 15 and 30 days ago).
        /// </summary>
        private void MakeBookings(DateTime now)
        {
            UserRecord teacher = _data.Users.FirstOrDefault(u => u.IsTeacher);
            UserRecord student = _data.Users.FirstOrDefault(u => u.GroupId == "1");
            if (teacher == null || student == null)
            {
                return;
            }
            DateTime going = now.AddMinutes(-10);
            var begins = new List<DateTime> { going.Date.AddHours(going.Hour).AddMinutes(going.Minute), now.Date.AddDays(1).AddHours(10) };
            begins.AddRange(new[] { -1, -8, -15, -30 }.Select(days => now.Date.AddDays(days).AddHours(10)));
            foreach (DateTime begin in begins)
            {
                var lesson = new LessonRecord
                {
                    Id = NextId(),
                    TeacherId = teacher.Id,
                    CourseId = "0",
                    Name = "VIP课程",
                    SubjectName = _lessons.Count % 2 == 0 ? "数学" : "英语",
                    Date = begin.Date,
                    Begin = begin.TimeOfDay,
                    End = begin.TimeOfDay + VipLessonLength
                };
                _lessons.Add(lesson);
                Book(lesson, student);
            }
        }

        /// <summary>
        /// The caller's bookings of the body's status ("1" over, any other not over yet), as
        /// StudentVIPLessonDetailInfo reads them: the lesson, with the booking's id and the
        /// lesson's as schedule_id.
        /// </summary>
        private List<JObject> BookedLessons(Call call)
        {
            UserRecord user = UserOf(call);
            string status = (string)call.BodyObject()["status"];
            var found = new List<JObject>();
            foreach (LessonRecord lesson in _lessons.Where(l => (l.Finish <= DateTime.Now) == (status == "1")))
            {
                foreach (LessonBooking booking in lesson.Students.Where(b => b.Student == user))
                {
                    UserRecord teacher = _data.Users.First(u => u.Id == lesson.TeacherId);
                    JObject json = LessonJson(lesson, false);
                    json["id"] = booking.Id;
                    json["schedule_id"] = lesson.Id;
                    json["msg"] = booking.Messages.Count(m => (string)m["user_id"] == user.Id).ToString();
                    json["total_messages"] = booking.Messages.Count.ToString();
                    json["rating"] = new string((teacher.Rating ?? string.Empty).Where(char.IsDigit).ToArray());
                    json["score"] = booking.Score ?? string.Empty;
                    json["teacher_avatar"] = teacher.Avatar;
                    json["students"] = new JArray(StudentJson(booking));
                    found.Add(json);
                }
            }
            return found;
        }

        private Reply ReservedPaged(Call call)
        {
            List<JObject> lessons = BookedLessons(call);
            return Ok(new JObject
            {
                ["total_page"] = (lessons.Count + ReservedPageSize - 1) / ReservedPageSize,
                ["course"] = new JArray(lessons.Take(ReservedPageSize))
            });
        }

        /// <summary>Page "page" (from 1) of the caller's bookings of "status"; past the end, none.</summary>
        private Reply ReservedPage(Call call)
        {
            int page = (int?)call.BodyObject()["page"] ?? 1;
            return Ok(new JArray(BookedLessons(call).Skip((page - 1) * ReservedPageSize).Take(ReservedPageSize)));
        }

        /// <summary>
        /// The booking "id" names (or, for a lesson id, that lesson's bookings) that the caller is
        /// the student or the teacher of; else code 404.
        /// </summary>
        private List<LessonBooking> BookingsFor(Call call, string id)
        {
            UserRecord user = UserOf(call);
            List<LessonBooking> found = _lessons.SelectMany(l => l.Students
                    .Where(b => (b.Id == id || l.Id == id) && (b.Student == user || l.TeacherId == user.Id)))
                .ToList();
            if (found.Count == 0)
            {
                throw new ReplyError(404, "no booking " + id);
            }
            return found;
        }

        /// <summary>The messages of a booking (or of all bookings of a lesson), oldest first.</summary>
        private Reply Messages(Call call)
        {
            JObject body = call.BodyObject();
            return Ok(new JArray(BookingsFor(call, (string)body["reserve_id"]).SelectMany(b => b.Messages)));
        }

        /// <summary>A message to a booking; for a lesson id, to its first booking.</summary>
        private Reply PostMessage(Call call)
        {
            UserRecord user = UserOf(call);
            JObject body = call.BodyObject();
            string content = (string)body["content"];
            if (string.IsNullOrWhiteSpace(content))
            {
                return Error(400, "empty message");
            }
            LessonBooking booking = BookingsFor(call, (string)body["reserve_id"])[0];
            booking.Messages.Add(new JObject
            {
                ["user_id"] = user.Id,
                ["username"] = user.Username,
                ["avatar"] = user.Avatar,
                ["content"] = content,
                ["created_at"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture)
            });
            return Ok();
        }

        /// <summary>
        /// With "score" or "comment": the booking's student rates it (score "0" 一般, "1" 很好,
        /// "2" 非常好); with "id" alone: the comment of the booking, or code 404 if none.
        /// </summary>
        private Reply Comment(Call call)
        {
            UserRecord user = UserOf(call);
            JObject body = call.BodyObject();
            LessonBooking booking = BookingsFor(call, (string)body["id"])[0];
            if (body["score"] == null && body["comment"] == null)
            {
                return booking.JudgeAt == null ? Error(404, "no comment") : Ok(CommentJson(booking));
            }

            string score = (string)body["score"];
            if (Array.IndexOf(new[] { "0", "1", "2" }, score) < 0)
            {
                return Error(400, "score is 0, 1 or 2");
            }
            if (booking.Student != user)
            {
                return Error(403, "only the booking's student rates it");
            }
            booking.Score = score;
            booking.Comment = (string)body["comment"];
            booking.JudgeAt = DateTime.Now;
            return Ok();
        }
    }
}

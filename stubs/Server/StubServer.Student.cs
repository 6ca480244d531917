// Plain stand-in of the backend server: the student's side. The lessons each student booked
// (paged; made when the server is made, around its start time, with the first teacher), the
// messages of a booking and the student's comment on it. The replay files of a recorded room
// are the storage folder's record/<room>.hwb and record/<room>.m4a, served by "files/*".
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

        private sealed class Booking
        {
            public string Id;
            public string ScheduleId;
            public UserRecord Student;
            public UserRecord Teacher;
            public string SubjectName;
            public DateTime Begin;
            public DateTime End;
            public string Room;
            public readonly List<JObject> Messages = new List<JObject>();
            public JObject Comment;
        }

        private readonly List<Booking> _bookings = new List<Booking>();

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
        /// For every student, with the first teacher: a lesson going on now, one tomorrow, and
        /// four over (1, 8, 15 and 30 days ago), each in its own room "room-&lt;booking&gt;".
        /// </summary>
        private void MakeBookings(DateTime now)
        {
            UserRecord teacher = _data.Users.FirstOrDefault(u => u.IsTeacher);
            if (teacher == null)
            {
                return;
            }
            DateTime going = now.AddMinutes(-10);
            var begins = new List<DateTime> { going.Date.AddHours(going.Hour).AddMinutes(going.Minute), now.Date.AddDays(1).AddHours(10) };
            begins.AddRange(new[] { -1, -8, -15, -30 }.Select(days => now.Date.AddDays(days).AddHours(10)));
            foreach (UserRecord student in _data.Users.Where(u => u.GroupId == "1"))
            {
                foreach (DateTime begin in begins)
                {
                    string id = "r" + (_bookings.Count + 1);
                    _bookings.Add(new Booking
                    {
                        Id = id,
                        ScheduleId = "s" + (_bookings.Count + 1),
                        Student = student,
                        Teacher = teacher,
                        SubjectName = _bookings.Count % 2 == 0 ? "数学" : "英语",
                        Begin = begin,
                        End = begin.AddHours(1),
                        Room = "room-" + id
                    });
                }
            }
        }

        /// <summary>The caller's bookings of a status: "1" over, any other not over yet.</summary>
        private List<Booking> BookingsOf(UserRecord user, string status, DateTime now)
        {
            return _bookings.Where(b => b.Student == user && (b.End < now) == (status == "1")).ToList();
        }

        private Reply ReservedPaged(Call call)
        {
            UserRecord user = UserOf(call);
            JObject body = call.BodyObject();
            DateTime now = DateTime.Now;
            List<Booking> bookings = BookingsOf(user, (string)body["status"], now);
            return Ok(new JObject
            {
                ["total_page"] = (bookings.Count + ReservedPageSize - 1) / ReservedPageSize,
                ["course"] = new JArray(bookings.Take(ReservedPageSize).Select(b => LessonOf(b, now)))
            });
        }

        /// <summary>Page "page" (from 1) of the caller's bookings of "status"; past the end, none.</summary>
        private Reply ReservedPage(Call call)
        {
            UserRecord user = UserOf(call);
            JObject body = call.BodyObject();
            DateTime now = DateTime.Now;
            int page = (int?)body["page"] ?? 1;
            return Ok(new JArray(BookingsOf(user, (string)body["status"], now)
                .Skip((page - 1) * ReservedPageSize).Take(ReservedPageSize).Select(b => LessonOf(b, now))));
        }

        /// <summary>A booking as StudentVIPLessonDetailInfo reads it.</summary>
        private JObject LessonOf(Booking b, DateTime now)
        {
            bool over = b.End < now;
            return new JObject
            {
                ["id"] = b.Id,
                ["schedule_id"] = b.ScheduleId,
                ["course_id"] = "1",
                ["subject_name"] = b.SubjectName,
                ["teacher_id"] = b.Teacher.Id,
                ["username"] = b.Teacher.Username,
                ["date"] = b.Begin.Date.ToString("yyyy-MM-dd'T'HH:mm:ss"),
                ["begintime"] = (b.Begin - b.Begin.Date).ToString("c"),
                ["endtime"] = (b.End - b.Begin.Date).ToString("c"),
                ["now"] = now.ToString("yyyy-MM-dd'T'HH:mm:ss"),
                ["chatroom_id"] = b.Room,
                ["classroom_id"] = b.Room,
                ["classroom_record"] = over ? Address + "files/record/" + b.Room + ".mp4" : string.Empty,
                ["can_join"] = !over && b.Begin <= now ? "1" : "0",
                ["msg"] = b.Messages.Count(m => (string)m["user_id"] == b.Student.Id).ToString(),
                ["total_messages"] = b.Messages.Count.ToString(),
                ["rating"] = new string((b.Teacher.Rating ?? string.Empty).Where(char.IsDigit).ToArray()),
                ["score"] = b.Comment == null ? string.Empty : (string)b.Comment["score"],
                ["teacher_avatar"] = b.Teacher.Avatar,
                ["students"] = new JArray(new JObject
                {
                    ["id"] = b.Id,
                    ["username"] = b.Student.Username,
                    ["avatar"] = b.Student.Avatar,
                    ["comment"] = b.Comment?["comment"],
                    ["judge_at"] = b.Comment?["judge_at"],
                    ["label"] = b.Comment?["label"],
                    ["score"] = b.Comment?["score"]
                })
            };
        }

        /// <summary>
        /// The booking "reserve_id" (or, for its teacher, all bookings of that lesson id) that the
        /// caller is the student or the teacher of; else code 404.
        /// </summary>
        private List<Booking> BookingsFor(Call call, string reserveId)
        {
            UserRecord user = UserOf(call);
            List<Booking> found = _bookings
                .Where(b => (b.Id == reserveId || b.ScheduleId == reserveId) && (b.Student == user || b.Teacher == user))
                .ToList();
            if (found.Count == 0)
            {
                throw new ReplyError(404, "no booking " + reserveId);
            }
            return found;
        }

        /// <summary>The messages of a booking, oldest first.</summary>
        private Reply Messages(Call call)
        {
            JObject body = call.BodyObject();
            return Ok(new JArray(BookingsFor(call, (string)body["reserve_id"]).SelectMany(b => b.Messages)));
        }

        private Reply PostMessage(Call call)
        {
            UserRecord user = UserOf(call);
            JObject body = call.BodyObject();
            string content = (string)body["content"];
            if (string.IsNullOrWhiteSpace(content))
            {
                return Error(400, "empty message");
            }
            Booking booking = BookingsFor(call, (string)body["reserve_id"])[0];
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
            Booking booking = BookingsFor(call, (string)body["id"])[0];
            if (body["score"] == null && body["comment"] == null)
            {
                return booking.Comment == null ? Error(404, "no comment") : Ok(booking.Comment);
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
            booking.Comment = new JObject
            {
                ["comment"] = (string)body["comment"],
                ["label"] = LabelOf(score),
                ["score"] = score,
                ["judge_at"] = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss")
            };
            return Ok();
        }
    }
}

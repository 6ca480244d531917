// Plain stand-in of the backend server: the teacher's 云课堂 routes and their state. A teacher's
// courses (cloud/classes; listed as the lesson settings whose price new VIP slots take), the
// lessons (VIP time slots have course "0"; a cloud course's lessons have its id) and the bookings
// of the students who took a lesson, with their messages and comments (booking happens outside
// the client: the server books some when it starts, StubServer.Student.cs, and Reserve stands in
// for more). Dates go out as yyyy-MM-dd, times as hh:mm:ss (a lesson's end past midnight as
// 1.hh:mm:ss), and every lesson carries the server's "now", from which the client tells over, now
// and waiting apart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelvoLor.Server
{
    public partial class StubServer
    {
        private static readonly TimeSpan VipLessonLength = new TimeSpan(0, 45, 0);

        private readonly List<CourseRecord> _courses = new List<CourseRecord>();
        private readonly List<LessonRecord> _lessons = new List<LessonRecord>();
        private int _lastLessonsId;

        private sealed class CourseRecord
        {
            public string Id, TeacherId, StageGid, StageName, SubjectGid, SubjectName, Name, Desc, Status;
            public int Price;
        }

        private sealed class LessonRecord
        {
            public string Id, CourseId, TeacherId, Name, StageGid, StageName, SubjectGid, SubjectName, Desc;
            public DateTime Date;
            public TimeSpan Begin, End;
            public int Price, Limit = 1;
            public List<LessonBooking> Students = new List<LessonBooking>();

            public DateTime Start => Date + Begin;
            public DateTime Finish => Date + End;
        }

        /// <summary>
        /// A student's booking of a lesson: its id ("r1", ...) is the reserve id of its messages
        /// and its comment.
        /// </summary>
        private sealed class LessonBooking
        {
            public string Id;
            public UserRecord Student;
            public string Score, Comment;
            public DateTime? JudgeAt;
            public readonly List<JObject> Messages = new List<JObject>();
        }

        /// <summary>Books the lesson for the student, as the booking outside the client does.</summary>
        public void Reserve(string lessonId, string studentUsername)
        {
            lock (_sync)
            {
                Book(_lessons.First(l => l.Id == lessonId), _data.Users.First(u => u.Username == studentUsername));
            }
        }

        private void Book(LessonRecord lesson, UserRecord student)
        {
            lesson.Students.Add(new LessonBooking { Id = "r" + (_lessons.Sum(l => l.Students.Count) + 1), Student = student });
        }

        private void AddLessonsRoutes()
        {
            Map("POST", "vip/settings", SetLesson);
            Map("POST", "vip/settings/delete", DeleteLessons);
            Map("POST", "vip/settings/list", call => Ok(new JObject
            {
                ["total_page"] = 1,
                ["course"] = new JArray(_courses.Where(c => c.TeacherId == TeacherIdOf(call)).Select(CourseJson))
            }));
            Map("POST", "vip/lessons/delete", DeleteCourse);
            Map("POST", "vip/lessons", ListLessons);
            Map("POST", "vip/times", SetTimes);
            Map("POST", "vip/times/delete", DeleteTime);
            Map("POST", "vip/times/list", ListTimes);
            Map("POST", "cloud/classes", SaveCourse);
            Map("POST", "cloud/lessons/publish", PublishCourse);
            Map("POST", "cloud/lessons/detail", CourseDetail);
            Map("POST", "cloud/lessons/students", LessonStudents);
            Map("POST", "teachers/top", TopTeacher);
        }

        /// <summary>The "teacher_id" of the body, else the caller.</summary>
        private string TeacherIdOf(Call call)
        {
            UserRecord user = UserOf(call);
            return (string)call.BodyObject()["teacher_id"] ?? user.Id;
        }

        private string NextId()
        {
            return (++_lastLessonsId).ToString(CultureInfo.InvariantCulture);
        }

        private LessonRecord LessonOf(string id)
        {
            return _lessons.FirstOrDefault(l => l.Id == id) ?? throw new ReplyError(404, "no lesson " + id);
        }

        private static DateTime DateOf(JToken value)
        {
            if (!DateTime.TryParseExact((string)value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                throw new ReplyError(400, "bad date");
            }
            return date;
        }

        /// <summary>"hh:mm:ss" or "hh:mm".</summary>
        private static TimeSpan TimeOf(string value)
        {
            if (!TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out TimeSpan time))
            {
                throw new ReplyError(400, "请选择上课时间");
            }
            return time;
        }

        /// <summary>Refuses a time that overlaps another lesson of the teacher.</summary>
        private void CheckFree(string teacherId, DateTime start, DateTime finish, LessonRecord except = null)
        {
            if (finish <= start)
            {
                throw new ReplyError(400, "结束时间须晚于开始时间");
            }
            if (_lessons.Any(l => l != except && l.TeacherId == teacherId && l.Start < finish && start < l.Finish))
            {
                throw new ReplyError(409, "开课时间与已有课程冲突");
            }
        }

        /// <summary>
        /// With an id, changes that lesson's date, times, price or limit (a booked one stays as
        /// it is); without, adds a lesson to course_id's course, or a VIP slot.
        /// </summary>
        private Reply SetLesson(Call call)
        {
            UserRecord teacher = TeacherOf(call);
            JObject body = call.BodyObject();
            LessonRecord lesson;
            if ((string)body["id"] != null)
            {
                lesson = LessonOf((string)body["id"]);
                if (lesson.TeacherId != teacher.Id || lesson.Students.Count > 0)
                {
                    return Error(403, "这节课不能修改");
                }
            }
            else
            {
                lesson = new LessonRecord { TeacherId = teacher.Id, CourseId = "0", Name = "VIP课程" };
                string courseId = (string)body["course_id"];
                if (courseId != null && courseId != "0")
                {
                    CourseRecord course = _courses.FirstOrDefault(c => c.Id == courseId && c.TeacherId == teacher.Id)
                        ?? throw new ReplyError(404, "no course " + courseId);
                    lesson = NewLesson(course);
                }
                lesson.Name = (string)body["name"] ?? lesson.Name;
            }

            DateTime date = (string)body["date"] != null ? DateOf(body["date"]) : lesson.Date;
            TimeSpan begin = (string)body["begintime"] != null ? TimeOf((string)body["begintime"]) : lesson.Begin;
            TimeSpan end = (string)body["endtime"] != null ? TimeOf((string)body["endtime"]) : lesson.End;
            CheckFree(teacher.Id, date + begin, date + end, lesson);
            lesson.Date = date;
            lesson.Begin = begin;
            lesson.End = end;
            lesson.Price = (int?)body["price"] ?? lesson.Price;
            lesson.Limit = (int?)body["limit"] ?? 1;
            if (!_lessons.Contains(lesson))
            {
                lesson.Id = NextId();
                _lessons.Add(lesson);
            }
            return Ok(LessonJson(lesson, true));
        }

        private LessonRecord NewLesson(CourseRecord course)
        {
            return new LessonRecord
            {
                TeacherId = course.TeacherId,
                CourseId = course.Id,
                Name = course.Name,
                Price = course.Price,
                StageGid = course.StageGid,
                StageName = course.StageName,
                SubjectGid = course.SubjectGid,
                SubjectName = course.SubjectName,
                Desc = course.Desc
            };
        }

        /// <summary>
        /// "id" deletes one lesson, "course_id" a cloud course with all its lessons; nothing a
        /// student booked is deleted.
        /// </summary>
        private Reply DeleteLessons(Call call)
        {
            UserRecord teacher = TeacherOf(call);
            JObject body = call.BodyObject();
            List<LessonRecord> lessons = (string)body["id"] != null
                ? _lessons.Where(l => l.Id == (string)body["id"]).ToList()
                : _lessons.Where(l => l.CourseId == (string)body["course_id"] && l.CourseId != "0").ToList();
            if (lessons.Count == 0 || lessons.Any(l => l.TeacherId != teacher.Id))
            {
                return Error(404, "没有这节课");
            }
            if (lessons.Any(l => l.Students.Count > 0))
            {
                return Error(403, "本课程已有学生预约,不可删除!");
            }
            _lessons.RemoveAll(lessons.Contains);
            _courses.RemoveAll(c => c.Id == (string)body["course_id"]);
            return Ok();
        }

        private Reply DeleteCourse(Call call)
        {
            UserRecord teacher = TeacherOf(call);
            string id = (string)call.BodyObject()["id"];
            CourseRecord course = _courses.FirstOrDefault(c => c.Id == id && c.TeacherId == teacher.Id);
            if (course == null)
            {
                return Error(404, "没有这项设置");
            }
            if (_lessons.Any(l => l.CourseId == id && l.Students.Count > 0))
            {
                return Error(403, "本课程已有学生预约,不可删除!");
            }
            _lessons.RemoveAll(l => l.CourseId == id);
            _courses.Remove(course);
            return Ok();
        }

        /// <summary>
        /// A teacher's lessons: one by "id", those of a "date", or by "status" ("0" not over,
        /// "1" over); with_student "1" adds the students and their comments.
        /// </summary>
        private Reply ListLessons(Call call)
        {
            JObject body = call.BodyObject();
            IEnumerable<LessonRecord> lessons;
            if ((string)body["id"] != null)
            {
                UserOf(call);
                lessons = _lessons.Where(l => l.Id == (string)body["id"]);
            }
            else
            {
                string teacherId = TeacherIdOf(call);
                lessons = _lessons.Where(l => l.TeacherId == teacherId);
                if ((string)body["date"] != null)
                {
                    DateTime date = DateOf(body["date"]);
                    lessons = lessons.Where(l => l.Date == date);
                }
                string status = (string)body["status"];
                if (status != null)
                {
                    lessons = lessons.Where(l => (l.Finish <= DateTime.Now) == (status == "1"));
                }
            }
            bool withStudents = (string)body["with_student"] == "1";
            return Ok(new JArray(lessons.OrderBy(l => l.Start).Select(l => LessonJson(l, withStudents))));
        }

        /// <summary>Opens a 45-minute VIP slot at each of the comma-separated begin times, or none.</summary>
        private Reply SetTimes(Call call)
        {
            UserRecord teacher = TeacherOf(call);
            JObject body = call.BodyObject();
            DateTime date = DateOf(body["date"]);
            CourseRecord setting = _courses.LastOrDefault(c => c.TeacherId == teacher.Id);
            var slots = new List<LessonRecord>();
            foreach (string begin in ((string)body["begintime"] ?? string.Empty).Split(','))
            {
                var slot = new LessonRecord
                {
                    TeacherId = teacher.Id,
                    CourseId = "0",
                    Name = "VIP课程",
                    Date = date,
                    Begin = TimeOf(begin),
                    Price = setting?.Price ?? 0
                };
                slot.End = slot.Begin + VipLessonLength;
                CheckFree(teacher.Id, slot.Start, slot.Finish);
                if (slots.Any(s => s.Begin == slot.Begin))
                {
                    return Error(409, "开课时间重复");
                }
                slots.Add(slot);
            }
            foreach (LessonRecord slot in slots)
            {
                slot.Id = NextId();
                _lessons.Add(slot);
            }
            return Ok();
        }

        private Reply DeleteTime(Call call)
        {
            UserRecord teacher = TeacherOf(call);
            LessonRecord slot = LessonOf((string)call.BodyObject()["id"]);
            if (slot.TeacherId != teacher.Id || slot.CourseId != "0" || slot.Students.Count > 0)
            {
                return Error(403, "这个时间不能删除");
            }
            _lessons.Remove(slot);
            return Ok();
        }

        private Reply ListTimes(Call call)
        {
            string teacherId = TeacherIdOf(call);
            DateTime date = DateOf(call.BodyObject()["date"]);
            return Ok(new JArray(_lessons
                .Where(l => l.TeacherId == teacherId && l.CourseId == "0" && l.Date == date)
                .OrderBy(l => l.Begin)
                .Select(l => new JObject
                {
                    ["id"] = l.Id,
                    ["date"] = l.Date.ToString("yyyy-MM-dd"),
                    ["begintime"] = l.Begin.ToString(@"hh\:mm\:ss"),
                    ["endtime"] = l.End.ToString(@"hh\:mm\:ss")
                })));
        }

        private static string LabelOf(string score)
        {
            return score == "2" ? "非常好" : score == "1" ? "很好" : "一般";
        }

        /// <summary>
        /// A body with "status" publishes course "id"; any other saves a course (the lesson
        /// setting): "id" changes that one, else a new one; the answer is the CloudClassInfo.
        /// </summary>
        private Reply SaveCourse(Call call)
        {
            UserRecord teacher = TeacherOf(call);
            JObject body = call.BodyObject();
            CourseRecord course = _courses.FirstOrDefault(c => c.Id == (string)body["id"] && c.TeacherId == teacher.Id);
            if ((string)body["status"] != null)
            {
                if (course == null)
                {
                    return Error(404, "no course");
                }
                course.Status = (string)body["status"];
                return Ok();
            }
            if (course == null)
            {
                course = new CourseRecord { Id = NextId(), TeacherId = teacher.Id };
                _courses.Add(course);
            }
            course.StageGid = (string)body["stage_gid"] ?? course.StageGid;
            course.StageName = (string)body["stage_name"] ?? course.StageName;
            course.SubjectGid = (string)body["subject_gid"] ?? course.SubjectGid;
            course.SubjectName = (string)body["subject_name"] ?? course.SubjectName;
            course.Name = (string)body["name"] ?? course.Name;
            course.Desc = (string)body["desc"] ?? course.Desc;
            course.Price = (string)body["price"] != null ? int.Parse((string)body["price"], CultureInfo.InvariantCulture) : course.Price;
            return Ok(CourseJson(course));
        }

        /// <summary>
        /// A new cloud course with its first lesson: "begintime" is its start (hh:mm[:ss]) and
        /// "endtime" its length in minutes.
        /// </summary>
        private Reply PublishCourse(Call call)
        {
            UserRecord teacher = TeacherOf(call);
            JObject body = call.BodyObject();
            var course = new CourseRecord
            {
                TeacherId = teacher.Id,
                StageGid = (string)body["stage_gid"],
                StageName = (string)body["stage_name"],
                SubjectGid = (string)body["subject_gid"],
                SubjectName = (string)body["subject_name"],
                Name = (string)body["name"],
                Desc = (string)body["desc"],
                Price = (int?)body["price"] ?? 0,
                Status = (string)body["status"]
            };
            LessonRecord lesson = NewLesson(course);
            lesson.Date = DateOf(body["date"]);
            lesson.Begin = TimeOf((string)body["begintime"]);
            lesson.End = lesson.Begin + TimeSpan.FromMinutes((int?)body["endtime"] ?? 0);
            lesson.Limit = (int?)body["limit"] ?? 1;
            CheckFree(teacher.Id, lesson.Start, lesson.Finish);
            course.Id = NextId();
            lesson.CourseId = course.Id;
            lesson.Id = NextId();
            _courses.Add(course);
            _lessons.Add(lesson);
            return Ok(CourseJson(course));
        }

        private Reply CourseDetail(Call call)
        {
            UserOf(call);
            string id = (string)call.BodyObject()["id"];
            CourseRecord course = _courses.FirstOrDefault(c => c.Id == id);
            if (course == null)
            {
                return Error(404, "no course " + id);
            }
            return Ok(new JObject
            {
                ["id"] = course.Id,
                ["name"] = course.Name,
                ["schedules"] = new JArray(_lessons.Where(l => l.CourseId == id).OrderBy(l => l.Start)
                    .Select(l => LessonJson(l, false)))
            });
        }

        private Reply LessonStudents(Call call)
        {
            UserOf(call);
            LessonRecord lesson = LessonOf((string)call.BodyObject()["schedule_id"]);
            return Ok(new JArray(lesson.Students.Select(b => new JObject
            {
                ["username"] = b.Student.Username,
                ["nickname"] = b.Student.Nickname
            })));
        }

        /// <summary>The teacher's profile with the stages, each with its subjects, they teach.</summary>
        private Reply TopTeacher(Call call)
        {
            string userId = (string)call.BodyObject()["user_id"];
            UserRecord teacher = _data.Users.FirstOrDefault(u => u.Id == userId && u.IsTeacher);
            if (teacher == null)
            {
                return Error(404, "no teacher " + userId);
            }
            var stages = new List<JObject>();
            foreach (JToken verified in teacher.VerifySubjects)
            {
                foreach (JToken stage in verified["stage"])
                {
                    JObject entry = stages.FirstOrDefault(s => (string)s["stage_id"] == (string)stage["stage_id"]);
                    if (entry == null)
                    {
                        entry = new JObject
                        {
                            ["stage_id"] = int.Parse((string)stage["stage_id"], CultureInfo.InvariantCulture),
                            ["stage_name"] = stage["stage_name"],
                            ["subjects"] = new JArray()
                        };
                        stages.Add(entry);
                    }
                    ((JArray)entry["subjects"]).Add(verified["subject"]);
                }
            }
            return Ok(new JObject
            {
                ["user_id"] = teacher.Id,
                ["username"] = teacher.Username,
                ["nickname"] = teacher.Nickname,
                ["avatar"] = teacher.Avatar,
                ["stage_subject"] = new JArray(stages)
            });
        }

        private static JObject CourseJson(CourseRecord course)
        {
            return new JObject
            {
                ["id"] = course.Id,
                ["teacher_id"] = course.TeacherId,
                ["name"] = course.Name,
                ["price"] = course.Price.ToString(CultureInfo.InvariantCulture),
                ["stage_gid"] = course.StageGid,
                ["stage_name"] = course.StageName,
                ["subject_gid"] = course.SubjectGid,
                ["subject_name"] = course.SubjectName,
                ["desc"] = course.Desc
            };
        }

        /// <summary>
        /// A lesson as VIPLessonDetailInfo reads it. Its room is chatroom_id, and chatroom_ids its
        /// other rooms, which CloudLessonWindow joins too; an over lesson's recording is
        /// record/&lt;room&gt;.mp4 of the storage folder.
        /// </summary>
        private JObject LessonJson(LessonRecord lesson, bool withStudents)
        {
            DateTime now = DateTime.Now;
            UserRecord teacher = _data.Users.FirstOrDefault(u => u.Id == lesson.TeacherId);
            int number = int.Parse(lesson.Id, CultureInfo.InvariantCulture);
            string room = (100000 + number).ToString(CultureInfo.InvariantCulture);
            var json = new JObject
            {
                ["id"] = lesson.Id,
                ["course_id"] = lesson.CourseId,
                ["course_name"] = _courses.FirstOrDefault(c => c.Id == lesson.CourseId)?.Name,
                ["name"] = lesson.Name,
                ["teacher_id"] = lesson.TeacherId,
                ["username"] = teacher?.Username,
                ["date"] = lesson.Date.ToString("yyyy-MM-dd"),
                ["begintime"] = lesson.Begin.ToString(@"hh\:mm\:ss"),
                ["endtime"] = lesson.End.ToString("c"),
                ["price"] = lesson.Price,
                ["limit"] = lesson.Limit,
                ["num"] = lesson.Students.Count,
                ["stage_gid"] = lesson.StageGid,
                ["stage_name"] = lesson.StageName,
                ["subject_gid"] = lesson.SubjectGid,
                ["subject_name"] = lesson.SubjectName,
                ["desc"] = lesson.Desc,
                ["chatroom_id"] = room,
                ["chatroom_ids"] = (200000 + number) + "," + (300000 + number),
                ["classroom_record"] = lesson.Finish <= now ? Address + "files/record/" + room + ".mp4" : string.Empty,
                ["can_join"] = lesson.Start <= now && now < lesson.Finish ? "1" : "0",
                ["now"] = now.ToString("yyyy-MM-dd HH:mm:ss"),
                ["judged_num"] = lesson.Students.Count(b => b.JudgeAt != null),
                ["stu_msg_total"] = lesson.Students.Sum(b => b.Messages.Count)
            };
            if (withStudents)
            {
                json["students"] = new JArray(lesson.Students.Select(StudentJson));
            }
            return json;
        }

        /// <summary>A booking as VIPLessonStudentInfo reads it: its id, the student and the comment.</summary>
        private static JObject StudentJson(LessonBooking booking)
        {
            JObject json = CommentJson(booking);
            json["id"] = booking.Id;
            json["username"] = booking.Student.Username;
            json["avatar"] = booking.Student.Avatar;
            return json;
        }

        /// <summary>The student's comment on a booking (nulls until the student rated it).</summary>
        private static JObject CommentJson(LessonBooking booking)
        {
            return new JObject
            {
                ["comment"] = booking.Comment,
                ["label"] = booking.JudgeAt == null ? null : LabelOf(booking.Score),
                ["score"] = booking.Score,
                ["judge_at"] = booking.JudgeAt?.ToString("yyyy-MM-dd HH:mm:ss")
            };
        }
    }
}

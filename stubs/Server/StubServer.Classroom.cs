// Plain stand-in of the backend server: the live classroom area. A teacher's documents (the list,
// one document's details, and its page pictures at teacher-pdfs/image-from-pdf/<id>/jpg/<page>/...,
// which are the stored picture files/teacher-pdfs/<id>.jpg), the teacher starting a lesson, and a
// student entering a booked lesson and beating while in it. The documents are seeded below.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelvoLor.Server
{
    public partial class StubServer
    {
        public const int TeacherFilePageSize = 10;

        /// <summary>The TeacherFilesInfo fields of every document, as the client reads them.</summary>
        private readonly List<JObject> _teacherFiles = new List<JObject>();
        private readonly Dictionary<string, string> _startedLessons = new Dictionary<string, string>();
        private readonly Dictionary<string, HashSet<string>> _studentsInClass = new Dictionary<string, HashSet<string>>();
        private readonly Dictionary<string, int> _beats = new Dictionary<string, int>();

        /// <summary>Lesson id to the classroom id its teacher started it in ("vip/lessons/teacher-start").</summary>
        public IReadOnlyDictionary<string, string> StartedLessons
        {
            get { lock (_sync) return new Dictionary<string, string>(_startedLessons); }
        }

        /// <summary>The students who entered the lesson of this schedule id ("vip/lessons/student-start").</summary>
        public IReadOnlyCollection<string> StudentsInClass(string scheduleId)
        {
            lock (_sync)
            {
                HashSet<string> students;
                return _studentsInClass.TryGetValue(scheduleId, out students) ? students.ToList() : new List<string>();
            }
        }

        /// <summary>How many heartbeats the student sent in the lesson of this schedule id.</summary>
        public int BeatsOf(string scheduleId, string username)
        {
            lock (_sync)
            {
                int beats;
                return _beats.TryGetValue(scheduleId + "/" + username, out beats) ? beats : 0;
            }
        }

        private void AddClassroomRoutes()
        {
            AddTeacherFile("1", "一次函数 课件", 5);
            AddTeacherFile("1", "阅读理解 讲义", 3);
            Map("GET", "teacher/files", TeacherFiles);
            Map("GET", "teacher/file", TeacherFile);
            Map("GET", "teacher-pdfs/image-from-pdf/*", TeacherFilePage);
            Map("POST", "vip/lessons/teacher-start", TeacherStart);
            Map("POST", "vip/lessons/student-start", StudentStart);
            Map("POST", "vip/lessons/student-beat", StudentBeat);
        }

        private void AddTeacherFile(string userId, string description, int pages)
        {
            string id = (_teacherFiles.Count + 1).ToString();
            string time = DateTime.Now.AddDays(-_teacherFiles.Count - 1).ToString("yyyy-MM-dd HH:mm:ss");
            _teacherFiles.Add(new JObject
            {
                ["id"] = id,
                ["user_id"] = userId,
                ["persistentId"] = "",
                ["inputBucket"] = "teacher-files",
                ["inputKey"] = id + ".pdf",
                ["itemsKey"] = "",
                ["page_num"] = pages.ToString(),
                ["description"] = description,
                ["created_at"] = time,
                ["updated_at"] = time,
                ["source"] = "ownserver"
            });
        }

        /// <summary>The signed-in teacher's documents, TeacherFilePageSize a page ("page", default 1).</summary>
        private Reply TeacherFiles(Call call)
        {
            UserRecord user = TeacherOf(call);
            List<JObject> files = _teacherFiles.Where(f => (string)f["user_id"] == user.Id).ToList();
            int page;
            if (!int.TryParse(call.Request.QueryString["page"] ?? "1", out page) || page < 1)
            {
                return Error(400, "bad page");
            }
            int pageCount = Math.Max(1, (files.Count + TeacherFilePageSize - 1) / TeacherFilePageSize);
            string link = Address + "teacher/files?page=";
            return Ok(new JObject
            {
                ["teacher_files"] = new JArray(files.Skip((page - 1) * TeacherFilePageSize).Take(TeacherFilePageSize)),
                ["page_count"] = pageCount.ToString(),
                ["total_count"] = files.Count.ToString(),
                ["CurrentPage"] = page.ToString(),
                ["pageLinks"] = new JObject
                {
                    ["self"] = link + page,
                    ["next"] = page < pageCount ? link + (page + 1) : null,
                    ["last"] = link + pageCount
                }
            });
        }

        /// <summary>One of the teacher's own documents by "id", as TeacherFileDetails.</summary>
        private Reply TeacherFile(Call call)
        {
            UserRecord user = TeacherOf(call);
            JObject file = _teacherFiles.FirstOrDefault(f => (string)f["id"] == call.Request.QueryString["id"]
                                                             && (string)f["user_id"] == user.Id);
            if (file == null)
            {
                return Error(404, "no such document");
            }
            return Ok(new JObject
            {
                ["id"] = file["id"],
                ["items_key"] = file["itemsKey"],
                ["source"] = file["source"],
                ["total_page_number"] = file["page_num"]
            });
        }

        /// <summary>
        /// "id/jpg/page/quality/0": the document's stored picture (teacher-pdfs/id.jpg) for any of
        /// its pages 1..page_num.
        /// </summary>
        private Reply TeacherFilePage(Call call)
        {
            string[] parts = call.Rest.Split('/');
            JObject file = _teacherFiles.FirstOrDefault(f => (string)f["id"] == parts[0]);
            int page;
            if (file == null || parts.Length < 3 || parts[1] != "jpg" || !int.TryParse(parts[2], out page)
                || page < 1 || page > (int)file["page_num"])
            {
                return NotFound("no page " + call.Rest);
            }
            string picture = Path.Combine(StorageFolder, "teacher-pdfs", parts[0] + ".jpg");
            if (!File.Exists(picture))
            {
                return NotFound("no picture for document " + parts[0]);
            }
            return new Reply { ContentType = "image/jpeg", Body = File.ReadAllBytes(picture) };
        }

        private Reply TeacherStart(Call call)
        {
            TeacherOf(call);
            JObject body = call.BodyObject();
            if (string.IsNullOrEmpty((string)body["id"]) || string.IsNullOrEmpty((string)body["classroom_id"]))
            {
                return Error(400, "id and classroom_id are needed");
            }
            _startedLessons[(string)body["id"]] = (string)body["classroom_id"];
            return Ok();
        }

        private Reply StudentStart(Call call)
        {
            UserRecord user = LessonStudentOf(call);
            string scheduleId = ScheduleIdOf(call);
            HashSet<string> students;
            if (!_studentsInClass.TryGetValue(scheduleId, out students))
            {
                students = new HashSet<string>();
                _studentsInClass.Add(scheduleId, students);
            }
            students.Add(user.Username);
            return Ok();
        }

        /// <summary>A heartbeat counts only from a student who entered that lesson.</summary>
        private Reply StudentBeat(Call call)
        {
            UserRecord user = LessonStudentOf(call);
            string scheduleId = ScheduleIdOf(call);
            HashSet<string> students;
            if (!_studentsInClass.TryGetValue(scheduleId, out students) || !students.Contains(user.Username))
            {
                return Error(403, "not in this lesson");
            }
            string key = scheduleId + "/" + user.Username;
            int beats;
            _beats.TryGetValue(key, out beats);
            _beats[key] = beats + 1;
            return Ok();
        }

        private UserRecord LessonStudentOf(Call call)
        {
            UserRecord user = UserOf(call);
            if (user.IsTeacher)
            {
                throw new ReplyError(403, "only a student");
            }
            return user;
        }

        private static string ScheduleIdOf(Call call)
        {
            string scheduleId = (string)call.BodyObject()["schedule_id"];
            if (string.IsNullOrEmpty(scheduleId))
            {
                throw new ReplyError(400, "schedule_id is needed");
            }
            return scheduleId;
        }
    }
}

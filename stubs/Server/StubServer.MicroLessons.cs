// Plain stand-in of the backend server: the micro-lessons area (the teacher's 微课 tab). The
// grades with their subjects that the publish forms offer; a teacher posts a lesson whose video
// is already in the storage, lists his lessons page by page (newest first) and deletes some of
// them.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelvoLor.Server
{
    public partial class StubServer
    {
        public const int DefaultMicroLessonPageSize = 10;

        private readonly JArray _grades = new JArray();
        private readonly List<JObject> _microLessons = new List<JObject>();
        private int _lastMicroLessonId;

        private void AddMicroLessonRoutes()
        {
            SeedGrades();
            Map("GET", "subjects/grades", call => Ok(_grades));
            Map("POST", "microlessons", PostMicroLesson);
            Map("POST", "microlessons/published", MyPublishedMicroLessons);
            Map("DELETE", "microlessons/*", DeleteMicroLessons);
        }

        /// <summary>
        /// 一年级 to 高三, each with the subjects taught in it: GradesSubjectsInfo as the client reads it.
        /// </summary>
        private void SeedGrades()
        {
            string[] grades = { "一年级", "二年级", "三年级", "四年级", "五年级", "六年级", "七年级", "八年级", "九年级", "高一", "高二", "高三" };
            string[] subjects = { "语文", "数学", "英语", "物理", "化学" };
            for (int i = 0; i < grades.Length; i++)
            {
                // 物理 from 八年级, 化学 from 九年级.
                int count = i < 7 ? 3 : i < 8 ? 4 : 5;
                _grades.Add(new JObject
                {
                    ["grades_id"] = (i + 1).ToString(),
                    ["grades_name"] = grades[i],
                    ["subjects"] = new JArray(subjects.Take(count).Select((s, j) => new JObject
                    {
                        ["subjects_id"] = (j + 1).ToString(),
                        ["subjects_name"] = s
                    }))
                });
            }
        }

        /// <summary>
        /// MicroLessonUpLoadInfo: a name, a grade and one of its subjects, the video's address and
        /// a whole price are needed; the lesson becomes the teacher's MicroLessonsInfo.
        /// </summary>
        private Reply PostMicroLesson(Call call)
        {
            UserRecord teacher = UserOf(call);
            if (!teacher.IsTeacher)
            {
                return Error(403, "只有老师可以发布微课");
            }
            JObject body = call.BodyObject();
            string name = (string)body["name"];
            string grade = (string)body["gradename"];
            string subject = (string)body["coursename"];
            string videoUrl = (string)body["video_url"];
            int price;
            JToken gradeInfo = _grades.FirstOrDefault(g => (string)g["grades_name"] == grade);
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrEmpty(videoUrl))
            {
                return Error(400, "微课名称和视频不能为空");
            }
            if (gradeInfo == null || !gradeInfo["subjects"].Any(s => (string)s["subjects_name"] == subject))
            {
                return Error(400, "没有这个年级或科目");
            }
            if (!int.TryParse((string)body["price"], out price) || price < 0)
            {
                return Error(400, "价格不正确");
            }

            _lastMicroLessonId++;
            _microLessons.Add(new JObject
            {
                ["id"] = _lastMicroLessonId.ToString(),
                ["name"] = name,
                ["user_id"] = teacher.Id,
                ["realname"] = teacher.Nickname,
                ["username"] = teacher.Username,
                ["stagename"] = grade,
                ["coursename"] = subject,
                ["video_url"] = videoUrl,
                ["video_small_image"] = "",
                ["video_middle_image"] = "",
                ["video_big_image"] = "",
                ["video_duration"] = "",
                ["content"] = (string)body["content"] ?? "",
                ["viewnums"] = "0",
                ["price"] = price.ToString(),
                ["buynums"] = "0",
                ["publish"] = (string)body["publish"] == "1" ? "1" : "0"
            });
            return Ok();
        }

        /// <summary>
        /// {page_count, page, page_size, data}: one page of the teacher's lessons, newest first;
        /// page_size from the body (10 when missing).
        /// </summary>
        private Reply MyPublishedMicroLessons(Call call)
        {
            UserRecord teacher = UserOf(call);
            int pageSize;
            if (!int.TryParse((string)call.BodyObject()["page_size"], out pageSize) || pageSize < 1)
            {
                pageSize = DefaultMicroLessonPageSize;
            }
            int page = PageOf(call);
            List<JObject> mine = _microLessons.Where(m => (string)m["user_id"] == teacher.Id).Reverse().ToList();
            return Ok(new JObject
            {
                ["page_count"] = (mine.Count + pageSize - 1) / pageSize,
                ["page"] = page,
                ["page_size"] = pageSize,
                ["data"] = new JArray(mine.Skip((page - 1) * pageSize).Take(pageSize).Select(m => m.DeepClone()))
            });
        }

        /// <summary>
        /// DELETE "microlessons/1" with {id: [...]}: all the listed lessons of the teacher, or none
        /// when one of them is not his.
        /// </summary>
        private Reply DeleteMicroLessons(Call call)
        {
            UserRecord teacher = UserOf(call);
            JArray ids = call.BodyObject()["id"] as JArray;
            if (ids == null || ids.Count == 0)
            {
                return Error(400, "没有要删除的微课");
            }
            var found = new List<JObject>();
            foreach (JToken id in ids)
            {
                JObject lesson = _microLessons.FirstOrDefault(m => (string)m["id"] == (string)id && (string)m["user_id"] == teacher.Id);
                if (lesson == null)
                {
                    return Error(404, "没有这个微课: " + id);
                }
                found.Add(lesson);
            }
            _microLessons.RemoveAll(found.Contains);
            return Ok();
        }
    }
}

// Plain stand-in of the backend server: the questions and answers area (the teacher's 答疑 tab).
// Students' questions wait in an open pool; a teacher verified for the subject takes one, records
// and posts the answer (then it is solved), or gives it up (back to the pool, at most
// MaxGiveUpsPerDay a day); the teacher's answers can be listed, deleted from the list and, once
// solved, get one follow-up message. The questions are seeded below.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelvoLor.Server
{
    public partial class StubServer
    {
        public const int QuestionPageSize = 10;
        public const int MaxGiveUpsPerDay = 3;

        /// <summary>Replies: "0" open, "2" being answered, "1" solved (as AnswerInfoWrapper reads it).</summary>
        private const string Open = "0", Solving = "2", Solved = "1";

        private sealed class QuestionRecord
        {
            /// <summary>The QuestionInfo / AnswerInfo fields, as the client reads them.</summary>
            public JObject Info;
            public string StageId;
            /// <summary>The answering teacher deleted it from his answers.</summary>
            public bool Deleted;

            public string this[string key]
            {
                get { return (string)Info[key]; }
                set { Info[key] = value; }
            }
        }

        private readonly List<QuestionRecord> _questions = new List<QuestionRecord>();
        private readonly Dictionary<string, int> _giveUps = new Dictionary<string, int>();

        /// <summary>A copy of a question as the client reads it, or null.</summary>
        public JObject Question(string questionId)
        {
            lock (_sync)
            {
                QuestionRecord q = _questions.FirstOrDefault(r => r["question_id"] == questionId);
                return q == null ? null : (JObject)q.Info.DeepClone();
            }
        }

        private void AddQuestionRoutes()
        {
            SeedQuestions();
            Map("GET", "subjects", call =>
            {
                UserOf(call);
                return Ok(_data.Users.SelectMany(u => u.VerifySubjects)
                    .Select(s => (string)s["subject"]["subject_name"]).Distinct().ToList());
            });
            Map("POST", "questions/pad", OpenQuestions);
            Map("GET", "questions/*", QuestionDetail);
            Map("DELETE", "questions/*", DeleteAnswer);
            Map("POST", "answers/mine", MyAnswers);
            Map("POST", "answers/take", TakeQuestion);
            Map("POST", "answers/giveup", GiveUpQuestion);
            Map("POST", "answers/post", PostAnswer);
        }

        /// <summary>
        /// The seed: 12 math questions of 小学 (two pages), one of 初中 with a picture, two English
        /// ones of 初中, all asked by data.json's student.
        /// </summary>
        private void SeedQuestions()
        {
            for (int i = 1; i <= 12; i++)
            {
                AddQuestion("1", "数学", "1", "小学", "计算 " + i + " × " + (i + 1) + " = ?", DateTime.Now.AddHours(-i));
            }
            string id = AddQuestion("1", "数学", "2", "初中", "求图中三角形的面积", DateTime.Now.AddHours(-13));
            ((JArray)_questions.Last().Info["attach_info"]).Add(new JObject { ["imgUrl"] = "question" + id + ".png" });
            AddQuestion("3", "英语", "2", "初中", "Translate: 我每天七点起床。", DateTime.Now.AddHours(-14));
            AddQuestion("3", "英语", "2", "初中", "Fill in: She ___ (go) to school by bus.", DateTime.Now.AddHours(-15));
        }

        /// <summary>
        /// Adds an open question of data.json's student and gives its id.
        /// </summary>
        public string AddQuestion(string subjectId, string subjectName, string stageId, string stageName, string title, DateTime asked)
        {
            lock (_sync)
            {
                UserRecord student = _data.Users.First(u => !u.IsTeacher);
                string id = (_questions.Count + 1).ToString();
                var info = new JObject
                {
                    ["question_id"] = id,
                    ["order_id"] = "10" + id,
                    ["order_sn"] = "SN10" + id,
                    ["post_id"] = id,
                    ["subject_id"] = subjectId,
                    ["subject_name"] = subjectName,
                    ["stages_name"] = stageName,
                    ["grade_name"] = stageName,
                    ["question_title"] = title,
                    ["question_detail"] = "",
                    ["add_time"] = asked.ToString("yyyy-MM-dd HH:mm:ss"),
                    ["published_uid"] = student.Id,
                    ["published_username"] = student.Username,
                    ["published_nickname"] = student.Nickname,
                    ["published_head"] = student.Avatar,
                    ["attach_info"] = new JArray(),
                    ["replies"] = Open,
                    ["confrim"] = "0",
                    ["s_is_comment"] = "0",
                    ["t_is_comment"] = "0",
                    ["classroom_id"] = "0"
                };
                _questions.Add(new QuestionRecord { Info = info, StageId = stageId });
                return id;
            }
        }

        private static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static int PageOf(Call call)
        {
            int page;
            return int.TryParse(call.Request.QueryString["page"], out page) && page > 1 ? page : 1;
        }

        /// <summary>{total_number: pages, item: [...]}, the shape of QuestionListInfo.</summary>
        private static JObject Page(IList<QuestionRecord> records, int page)
        {
            return new JObject
            {
                ["total_number"] = (records.Count + QuestionPageSize - 1) / QuestionPageSize,
                ["item"] = new JArray(records.Skip((page - 1) * QuestionPageSize).Take(QuestionPageSize)
                    .Select(r => r.Info.DeepClone()))
            };
        }

        private static bool Verified(UserRecord teacher, QuestionRecord q)
        {
            return teacher.VerifySubjects.Any(s => (string)s["subject"]["subject_id"] == q["subject_id"]
                && ((s["stage"] as JArray) ?? new JArray()).Any(st => (string)st["stage_id"] == q.StageId));
        }

        /// <summary>
        /// The open questions of the subject and stage (an empty id: any) among those the teacher
        /// is verified for, newest first.
        /// </summary>
        private Reply OpenQuestions(Call call)
        {
            UserRecord teacher = TeacherOf(call);
            JObject body = call.BodyObject();
            string subjectId = (string)body["subject_id"];
            string stageId = (string)body["stage_id"];
            List<QuestionRecord> open = _questions
                .Where(q => q["replies"] == Open && Verified(teacher, q)
                    && (string.IsNullOrEmpty(subjectId) || q["subject_id"] == subjectId)
                    && (string.IsNullOrEmpty(stageId) || q.StageId == stageId))
                .OrderByDescending(q => q["add_time"]).ToList();
            return Ok(Page(open, PageOf(call)));
        }

        private QuestionRecord Find(string questionId)
        {
            QuestionRecord q = _questions.FirstOrDefault(r => r["question_id"] == questionId);
            if (q == null)
            {
                throw new ReplyError(404, "no question " + questionId);
            }
            return q;
        }

        /// <summary>"questions/{id}"; with order_type=3 the answer fields come too (AnswerInfo).</summary>
        private Reply QuestionDetail(Call call)
        {
            QuestionRecord q = Find(call.Rest);
            JObject detail = (JObject)q.Info.DeepClone();
            if (call.Request.QueryString["order_type"] != "3")
            {
                foreach (string key in new[] { "answer_head", "answer_attach_info", "question_answer" })
                {
                    detail.Remove(key);
                }
            }
            return Ok(detail);
        }

        /// <summary>
        /// The teacher's answers: type_id 0 all, 1 solved, 2 still being answered; newest first.
        /// </summary>
        private Reply MyAnswers(Call call)
        {
            UserRecord teacher = TeacherOf(call);
            int type = (int?)call.BodyObject()["type_id"] ?? 0;
            List<QuestionRecord> mine = _questions
                .Where(q => q["answer_uid"] == teacher.Id && !q.Deleted
                    && (type == 0 || q["replies"] == (type == 1 ? Solved : Solving)))
                .OrderByDescending(q => q["answer_timestamp"]).ToList();
            return Ok(Page(mine, PageOf(call)));
        }

        private QuestionRecord Ordered(Call call)
        {
            JObject body = call.BodyObject();
            QuestionRecord q = Find((string)body["question_id"]);
            if (q["order_id"] != (string)body["order_id"])
            {
                throw new ReplyError(400, "order " + body["order_id"] + " is not of question " + body["question_id"]);
            }
            return q;
        }

        /// <summary>An open question of a verified subject becomes the teacher's, being answered.</summary>
        private Reply TakeQuestion(Call call)
        {
            UserRecord teacher = TeacherOf(call);
            QuestionRecord q = Ordered(call);
            if (q["replies"] != Open)
            {
                return q["answer_uid"] == teacher.Id && q["replies"] == Solving ? Ok() : Error(409, "该问题已被其他老师解答");
            }
            if (!Verified(teacher, q))
            {
                return Error(403, "您没有认证该科目");
            }
            q["replies"] = Solving;
            q["answer_uid"] = teacher.Id;
            q["answer_username"] = teacher.Username;
            q["answer_nickname"] = teacher.Nickname;
            q["answer_head"] = teacher.Avatar;
            q["answer_timestamp"] = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString();
            q.Deleted = false;
            return Ok();
        }

        /// <summary>
        /// The teacher's question being answered goes back to the pool; the answer counts the
        /// day's give-ups (exceedmax) and what is left of them (residue_times).
        /// </summary>
        private Reply GiveUpQuestion(Call call)
        {
            UserRecord teacher = TeacherOf(call);
            QuestionRecord q = Ordered(call);
            if (q["answer_uid"] != teacher.Id || q["replies"] != Solving)
            {
                return Error(400, "这不是您正在解答的问题");
            }
            string key = teacher.Id + "/" + DateTime.Today.ToString("yyyy-MM-dd");
            int used;
            _giveUps.TryGetValue(key, out used);
            if (used >= MaxGiveUpsPerDay)
            {
                return Error(403, "今日放弃次数已用完");
            }
            _giveUps[key] = ++used;
            q["replies"] = Open;
            foreach (string field in new[] { "answer_uid", "answer_username", "answer_nickname", "answer_head", "answer_timestamp" })
            {
                q.Info.Remove(field);
            }
            return Ok(new JObject
            {
                ["residue_times"] = (MaxGiveUpsPerDay - used).ToString(),
                ["exceedmax"] = used.ToString()
            });
        }

        /// <summary>
        /// post_type "3": the follow-up message of a solved answer (once); else the answer of the
        /// question the teacher is answering, which is then solved.
        /// </summary>
        private Reply PostAnswer(Call call)
        {
            UserRecord teacher = TeacherOf(call);
            JObject body = call.BodyObject();
            QuestionRecord q = Find((string)body["question_id"]);
            if (q["answer_uid"] != teacher.Id)
            {
                return Error(403, "这不是您的解答");
            }
            if ((string)body["post_type"] == "3")
            {
                if (q["replies"] != Solved || !string.IsNullOrEmpty(q["teacher_append_answer"]))
                {
                    return Error(400, "只能给已完成的解答留言一次");
                }
                q["teacher_append_answer"] = (string)body["question_answer"];
                return Ok();
            }
            if (q["replies"] != Solving)
            {
                return Error(400, "该问题已解答");
            }
            q["replies"] = Solved;
            q["question_answer"] = (string)body["question_answer"];
            q["answer_add_time"] = Now();
            q["answer_timestamp"] = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString();
            q.Info["answer_attach_info"] = new JObject
            {
                ["id"] = q["question_id"],
                ["src"] = (string)body["img_url"],
                ["thumbnail"] = (string)body["img_url"],
                ["video_url"] = (string)body["video_url"],
                ["vedio_url"] = (string)body["voice_url"]
            };
            return Ok();
        }

        /// <summary>
        /// DELETE "questions/1" with {question_id}: a solved answer leaves the teacher's answers.
        /// </summary>
        private Reply DeleteAnswer(Call call)
        {
            UserRecord teacher = TeacherOf(call);
            QuestionRecord q = Find((string)call.BodyObject()["question_id"]);
            if (q["answer_uid"] != teacher.Id || q.Deleted)
            {
                return Error(404, "没有这个解答");
            }
            if (q["replies"] != Solved)
            {
                return Error(400, "未完成的解答不能删除");
            }
            q.Deleted = true;
            return Ok();
        }
    }
}

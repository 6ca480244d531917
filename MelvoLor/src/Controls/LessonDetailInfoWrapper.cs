/*
 * Wraps one VIPLessonDetailInfo and passes most of its values through unchanged, with formatted
 * date and time strings added for display. The student list and the order state are fixed once in
 * the constructor. The Get* methods give the values that the IVipLessonDetail interface asks for:
 * the server's now, the times, the chat room ids, the schedule id (this lesson's Id), the
 * teacher's user name and the course id.
 */
using System;
using System.Collections.Generic;
using MelvoLor.RenbeVel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// A teacher's published lesson (VIP or cloud) as the published list, its detail window and the
    /// classroom read it. CourseOrderState comes from the data: booked when a student took it, and
    /// over, now or waiting by the server's time against the lesson's date and times.
    /// </summary>
    public class LessonDetailInfoWrapper : IVipLessonDetail
    {
        private readonly VIPLessonDetailInfo _info;

        public LessonDetailInfoWrapper(VIPLessonDetailInfo info)
        {
            _info = info;
            // A null list becomes an empty one, so StudentAvatar and StudentName only need the
            // Count check.
            Students = info.Students ?? new List<VIPLessonStudentInfo>();
            // Taken from info.Now at construction, so the state does not advance as time passes;
            // only a new wrapper with a newer Now changes it.
            CourseOrderState = OrderStateOf(info);
        }

        public string Id => _info.Id;
        public string CourseId => _info.CourseId;
        public string CourseName => _info.CourseName;
        public string Name => _info.Name;
        public string CanJoin => _info.CanJoin;
        public string ClassroomRecord => _info.ClassroomRecord;
        public string Desc => _info.Desc;
        public string StageGid => _info.StageGid;
        public string SubjectGid => _info.SubjectGid;
        public string ShowStageName => _info.StageName;
        public string ShowSubjectName => _info.SubjectName;
        public int Num => _info.Num;
        public int Price => _info.Price;
        public int JudgedNum => _info.JudgedNum;
        public int StuMsgTotal => _info.StuMsgTotal;
        public DateTime Date => _info.Date;
        public TimeSpan BeginTime => _info.BeginTime;
        public TimeSpan EndTime => _info.EndTime;
        public List<VIPLessonStudentInfo> Students { get; }
        public CourseOrderState CourseOrderState { get; }

        public string ShowDate => Date.ToString("yyyy年MM月dd日");
        /// <summary>
        /// The colon must be escaped in a custom TimeSpan format; 9 h 5 min shows as 09:05.
        /// </summary>
        public string ShowBeginTime => BeginTime.ToString(@"hh\:mm");
        public string ShowEndTime => EndTime.ToString(@"hh\:mm");

        /// <summary>The first booked student's avatar and name (a VIP lesson has one).</summary>
        public string StudentAvatar => Students.Count > 0 ? Students[0].Avatar : null;
        /// <summary>
        /// Null when nobody has booked.
        /// </summary>
        public string StudentName => Students.Count > 0 ? Students[0].Username : null;

        private static CourseOrderState OrderStateOf(VIPLessonDetailInfo info)
        {
            // Any booking at all counts as ordered.
            bool ordered = info.Num > 0;
            // The lesson's day (its time part dropped by .Date) plus the begin and end times gives
            // the two instants compared below.
            DateTime begin = info.Date.Date + info.BeginTime;
            DateTime end = info.Date.Date + info.EndTime;
            // The end is tested first and both tests include equality. With 10:00–11:00, a Now of
            // 10:00 or 10:30 gives the now state, and a Now of 11:00 gives the over state.
            if (info.Now >= end)
            {
                return ordered ? CourseOrderState.OrderedTimeOut : CourseOrderState.UnorderedTimeout;
            }
            if (info.Now >= begin)
            {
                return ordered ? CourseOrderState.OrderedTimeNow : CourseOrderState.UnorderingTimeNow;
            }
            return ordered ? CourseOrderState.OrderedTimeWaiting : CourseOrderState.UnorderingTimeWaiting;
        }

        public DateTime GetNow() => _info.Now;
        public TimeSpan GetBeginTime() => BeginTime;
        public TimeSpan GetEndTime() => EndTime;
        public string GetChatroomId() => _info.ChatRoomId;
        public string GetOtherChatroomIds() => _info.OtherChatRoomIds;
        public string GetScheduleId() => Id;
        public string GetTeacherName() => _info.Username;
        public string GetCourseId() => CourseId;
    }
}

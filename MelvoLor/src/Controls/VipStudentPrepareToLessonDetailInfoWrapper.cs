using System;
using System.Collections.Generic;
using MelvoLor.RenbeVel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// A lesson the student has booked, as the student's lists, the classroom and the replay read
    /// it. The lesson is booked, so its state is one of the three ordered ones, taken from the
    /// server's "now" against the lesson's day and times: before the start it is waiting, up to
    /// the end it is now, after the end it is over.
    /// </summary>
    public class VipStudentPrepareToLessonDetailInfoWrapper : IVipLessonDetail
    {
        private readonly StudentVIPLessonDetailInfo _info;

        public VipStudentPrepareToLessonDetailInfoWrapper(StudentVIPLessonDetailInfo info)
        {
            _info = info;
            if (info.Now < info.Date.Date + info.BeginTime)
            {
                CourseOrderState = CourseOrderState.OrderedTimeWaiting;
            }
            else if (info.Now <= info.Date.Date + info.EndTime)
            {
                CourseOrderState = CourseOrderState.OrderedTimeNow;
            }
            else
            {
                CourseOrderState = CourseOrderState.OrderedTimeOut;
            }
        }

        public CourseOrderState CourseOrderState { get; private set; }

        /// <summary>The booking's id: the reserve id of its messages and its comment.</summary>
        public string Id => _info.Id;
        public string ScheduleId => _info.ScheduleId;
        public string CourseId => _info.CourseId;
        public string CanJoin => _info.CanJoin;
        /// <summary>The address of the lesson's recording video, empty until it is recorded.</summary>
        public string ClassRoomRecord => _info.ClassroomRecord;
        public string Msg => _info.Msg;
        public string TotalMessages => _info.TotalMessages;
        /// <summary>The teacher's rating, "1" to "10".</summary>
        public string Rating => _info.Rating;
        /// <summary>The student's score of the lesson; "" until the student has rated it.</summary>
        public string Score => _info.Score;
        public string SubjectName => _info.SubjectName;
        public string TeacherAvatar => _info.TeacherAvatar;
        public List<VIPLessonStudentInfo> Students => _info.Students;

        // What the list columns show.
        public DateTime Date => _info.Date;
        public string LessonTime => _info.BeginTime.ToString(@"hh\:mm") + "-" + _info.EndTime.ToString(@"hh\:mm");
        public string TeacherName => _info.Username;

        /// <summary>The lesson is on the server's today (the waiting tab's first list).</summary>
        public bool IsToday => _info.Date.Date == _info.Now.Date;

        /// <summary>The lesson is in the server's week, Monday to Sunday (the over tab's first list).</summary>
        public bool IsThisWeek => _info.Date.Date >= _info.Now.Date.AddDays(-(((int)_info.Now.DayOfWeek + 6) % 7));

        public DateTime GetNow()
        {
            return _info.Now;
        }

        public TimeSpan GetBeginTime()
        {
            return _info.BeginTime;
        }

        public TimeSpan GetEndTime()
        {
            return _info.EndTime;
        }

        public string GetChatroomId()
        {
            return _info.ChatRoomId;
        }

        public string GetOtherChatroomIds()
        {
            return _info.OtherChatRoomIds;
        }

        public string GetScheduleId()
        {
            return _info.ScheduleId;
        }

        /// <summary>The teacher's user name, which is also the teacher's name in the rooms.</summary>
        public string GetTeacherName()
        {
            return _info.Username;
        }

        public string GetCourseId()
        {
            return _info.CourseId;
        }
    }
}

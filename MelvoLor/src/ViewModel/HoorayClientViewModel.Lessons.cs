using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MelvoLor.Controls;
using MelvoLor.RenbeVel;

namespace MelvoLor.ViewModel
{
    /// <summary>
    /// The teacher's 云课堂 lists: the lessons and time slots of a day, the lesson settings (prices),
    /// the published lessons, and the students of a lesson. The Update methods are called from the
    /// screens' handlers on the UI thread.
    /// </summary>
    public partial class HoorayClientViewModel
    {
        private IEnumerable<VipLessonAvailableTimeDetailInfo> _vipLessonAvailableTimeList =
            new List<VipLessonAvailableTimeDetailInfo>();
        private Dictionary<string, StudentNicknameInfo> _studentInfos = new Dictionary<string, StudentNicknameInfo>();

        /// <summary>The published lessons, or the lessons of one cloud course.</summary>
        public ObservableCollection<LessonDetailInfoWrapper> LessonListWrappers { get; } =
            new ObservableCollection<LessonDetailInfoWrapper>();

        /// <summary>The lessons of the day chosen in the VIP settings calendar.</summary>
        public ObservableCollection<VipLessonDetailInfoWrapper> VipLessonListWrappers { get; } =
            new ObservableCollection<VipLessonDetailInfoWrapper>();

        /// <summary>The teacher's lesson settings (prices).</summary>
        public ObservableCollection<VipLessonSettingDetailInfo> VipLessonListForPrice { get; } =
            new ObservableCollection<VipLessonSettingDetailInfo>();

        /// <summary>The time slots of the day chosen in the VIP settings calendar.</summary>
        public IEnumerable<VipLessonAvailableTimeDetailInfo> VipLessonAvailableTimeList
        {
            get { return _vipLessonAvailableTimeList; }
            private set
            {
                _vipLessonAvailableTimeList = value;
                RaisePropertyChanged("VipLessonAvailableTimeList");
            }
        }

        /// <summary>The students of the lesson in class, by user name.</summary>
        public Dictionary<string, StudentNicknameInfo> StudentInfos
        {
            get { return _studentInfos; }
            private set
            {
                _studentInfos = value;
                RaisePropertyChanged("StudentInfos");
            }
        }

        private static string CurrentUserId => UserManager.Instance.CurrentUserDetailInfo?.Id;

        /// <summary>The lessons and time slots of one day (yyyy-MM-dd).</summary>
        public void UpdateVipLessonList(string date)
        {
            var lessons = RenbeVelExchange.Instance.GetVipLessonsInfo(
                new GetTeacherVIPLessonsRequestInfo { TeacherId = CurrentUserId, Date = date });
            Refill(VipLessonListWrappers, lessons?.Select(lesson => new VipLessonDetailInfoWrapper(lesson)));

            var times = RenbeVelExchange.Instance.GetVipLessonsAvailableTimeListInfo(
                new GetVipLessonAvailableTimeRequestInfo { TeacherId = CurrentUserId, Date = date });
            VipLessonAvailableTimeList = times ?? new List<VipLessonAvailableTimeDetailInfo>();
        }

        public void UpdateVipLessonListForPriceFromTeacherId()
        {
            var settings = RenbeVelExchange.Instance.GetVipLessonsSettingInfo(
                new GetTeacherVIPLessonsRequestInfo { TeacherId = CurrentUserId });
            Refill(VipLessonListForPrice, settings);
        }

        /// <summary>The published lessons, with their students: status "0" waiting, "1" over.</summary>
        public void UpdateVipLessonListFromStatus(string status)
        {
            var lessons = RenbeVelExchange.Instance.GetVipLessonsInfo(
                new GetTeacherVIPLessonsRequestInfo { TeacherId = CurrentUserId, Status = status, WithStudent = "1" });
            Refill(LessonListWrappers, lessons?.Select(lesson => new LessonDetailInfoWrapper(lesson)));
        }

        /// <summary>Reloads one lesson, with its students, in place in LessonListWrappers.</summary>
        public void UpdateVipLessonListFromId(string id)
        {
            var lessons = RenbeVelExchange.Instance.GetVipLessonsInfo(
                new GetTeacherVIPLessonsRequestInfo { Id = id, WithStudent = "1" });
            if (lessons == null) return;
            foreach (var lesson in lessons)
            {
                for (int i = 0; i < LessonListWrappers.Count; i++)
                {
                    if (LessonListWrappers[i].Id == lesson.Id)
                    {
                        LessonListWrappers[i] = new LessonDetailInfoWrapper(lesson);
                    }
                }
            }
        }

        /// <summary>The lessons of one cloud course.</summary>
        public void UpdateCloudDetailLessonList(string cloudClassId)
        {
            var course = RenbeVelExchange.Instance.GetCloudLessonsInfo(
                new GetCloudLessonDetaiRequestInfo { CourseId = cloudClassId });
            Refill(LessonListWrappers, course?.Schedules?.Select(lesson => new LessonDetailInfoWrapper(lesson)));
        }

        public void UpdateStudentInfos(string scheduleId)
        {
            var students = RenbeVelExchange.Instance.GetAllStudentsInfo(
                new GetCloudLessonStudentInfo { ScheduleId = scheduleId });
            if (students == null) return;
            var studentInfos = new Dictionary<string, StudentNicknameInfo>();
            foreach (var student in students)
            {
                studentInfos[student.Username] = student;
            }
            StudentInfos = studentInfos;
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.Linq;
using MelvoLor.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.View;

namespace MelvoLor.ViewModel
{
    /// <summary>
    /// The student's lessons and the messages of one booking. The screens call these on the UI
    /// thread and wait for them.
    /// </summary>
    public partial class HoorayClientViewModel
    {
        private readonly ObservableCollection<VipStudentPrepareToLessonDetailInfoWrapper> _vipStudentReservedFutureLessonList =
            new ObservableCollection<VipStudentPrepareToLessonDetailInfoWrapper>();

        private readonly ObservableCollection<VipLessonMessageInfoWrapper> _vipLessonMessagesList =
            new ObservableCollection<VipLessonMessageInfoWrapper>();

        /// <summary>Raised after every UpdateVipLessonMessagesList, when the list is filled.</summary>
        public event EventHandler UpdateVipLessonMessagesListCompleted;

        /// <summary>
        /// The lessons the student booked, of the status last asked for: waiting ("0") soonest
        /// first, or over ("1") latest first. Both tabs list this one collection.
        /// </summary>
        public ObservableCollection<VipStudentPrepareToLessonDetailInfoWrapper> VipStudentReservedFutureLessonList
        {
            get { return _vipStudentReservedFutureLessonList; }
        }

        /// <summary>The messages of the booking last asked for, oldest first.</summary>
        public ObservableCollection<VipLessonMessageInfoWrapper> VipLessonMessagesList
        {
            get { return _vipLessonMessagesList; }
        }

        /// <summary>
        /// Fetches every page of the student's booked lessons of this status ("0" waiting, "1"
        /// over) and keeps those whose subject, teacher or day (yyyy-MM-dd) contains the search
        /// text; an empty text keeps all. A failed fetch leaves the list empty.
        /// </summary>
        public void UpdateStudentLessonList(string status, string search)
        {
            var request = new GetStudentReservedVIPLessonRequestInfo { Status = status };
            int totalPage = RenbeVelExchange.Instance.GetStudentReservedVipLessonsTotalPage(request);
            var lessons = RenbeVelExchange.Instance.GetStudentReservedVipLessonsInfo(status, totalPage);

            var found = (lessons ?? Enumerable.Empty<StudentVIPLessonDetailInfo>()).Where(lesson => Matches(lesson, search));
            found = status == "0"
                ? found.OrderBy(lesson => lesson.Date.Date + lesson.BeginTime)
                : found.OrderByDescending(lesson => lesson.Date.Date + lesson.BeginTime);
            Refill(VipStudentReservedFutureLessonList, found.Select(lesson => new VipStudentPrepareToLessonDetailInfoWrapper(lesson)));
        }

        private static bool Matches(StudentVIPLessonDetailInfo lesson, string search)
        {
            if (string.IsNullOrEmpty(search))
            {
                return true;
            }
            return new[] { lesson.SubjectName, lesson.Username, lesson.Date.ToString("yyyy-MM-dd") }
                .Any(text => text != null && text.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Fetches the messages of one booking into VipLessonMessagesList (a failed fetch leaves
        /// it empty), then raises UpdateVipLessonMessagesListCompleted.
        /// </summary>
        public void UpdateVipLessonMessagesList(string reserveId)
        {
            var messages = RenbeVelExchange.Instance.GetVipLessonMessageDialogueInfos(
                new GetVIPLessonMessagesRequestInfo { ReserverId = reserveId });

            Refill(VipLessonMessagesList, messages?.Select(message => new VipLessonMessageInfoWrapper(message)));
            if (UpdateVipLessonMessagesListCompleted != null)
            {
                UpdateVipLessonMessagesListCompleted(this, EventArgs.Empty);
            }
        }
    }
}

using System.Collections.ObjectModel;
using MelvoLor.RenbeVel;

namespace MelvoLor.ViewModel
{
    /// <summary>
    /// The teacher's 微课 tab: one page of the teacher's published micro-lessons.
    /// </summary>
    public partial class HoorayClientViewModel
    {
        private readonly ObservableCollection<MicroLessonsInfo> _myPublishedMicroLessonsList = new ObservableCollection<MicroLessonsInfo>();
        private int _myPublishedMicroLessonsPageCount;
        private bool _isMyPublishedMicroLessonsListUpdateComplete;

        /// <summary>
        /// 我发布的微课
        /// </summary>
        public ObservableCollection<MicroLessonsInfo> MyPublishedMicroLessonsList
        {
            get { return _myPublishedMicroLessonsList; }
        }

        public int MyPublishedMicroLessonsPageCount
        {
            get { return _myPublishedMicroLessonsPageCount; }
            set
            {
                _myPublishedMicroLessonsPageCount = value;
                RaisePropertyChanged("MyPublishedMicroLessonsPageCount");
            }
        }

        /// <summary>
        /// True once a page of the list has been read from the server.
        /// </summary>
        public bool IsMyPublishedMicroLessonsListUpdateComplete
        {
            get { return _isMyPublishedMicroLessonsListUpdateComplete; }
            set
            {
                _isMyPublishedMicroLessonsListUpdateComplete = value;
                RaisePropertyChanged("IsMyPublishedMicroLessonsListUpdateComplete");
            }
        }

        /// <summary>
        /// Replaces MyPublishedMicroLessonsList with the page (page 0: the server's first page). On
        /// a failed request the list stays empty and the page count keeps its value.
        /// </summary>
        public void UpdateMyPublishedMicroLessonsList(int pageSize, int page)
        {
            var request = new GetMyPublishedMicroLessonListRequestionInfo { PageSize = pageSize.ToString() };
            MyPublishedMicroLessonsListInfo info = RenbeVelExchange.Instance.GetMyPublishedMicroLessonList(request, page);
            Refill(MyPublishedMicroLessonsList, info?.Data);
            if (info == null)
            {
                return;
            }
            MyPublishedMicroLessonsPageCount = info.PageCount;
            IsMyPublishedMicroLessonsListUpdateComplete = true;
        }
    }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using MelvoLor.Controls;
using MelvoLor.RenbeVel;
using Newtonsoft.Json.Linq;

namespace MelvoLor.ViewModel
{
    /// <summary>
    /// The teacher's 答疑 tab: subjects, the open questions of the verified subjects and the
    /// teacher's own answers, one page at a time.
    /// </summary>
    public partial class HoorayClientViewModel
    {
        private List<string> _subjects;
        private JArray _verifySubjectData;
        private IEnumerable<TopTeacherStagesSubjectsInfo> _topTeacherStageSubjects = new List<TopTeacherStagesSubjectsInfo>();
        private string _currentSubject;
        private string _currentStage;
        private readonly ObservableCollection<AnswerInfoWrapper> _questionList = new ObservableCollection<AnswerInfoWrapper>();
        private readonly ObservableCollection<AnswerInfoWrapper> _myAnswerList = new ObservableCollection<AnswerInfoWrapper>();
        private int _questionListPageCount;
        private int _myAnswerListPageCount;

        /// <summary>
        /// 科目列表
        /// </summary>
        public List<string> Subjects
        {
            get { return _subjects; }
            private set
            {
                _subjects = value;
                RaisePropertyChanged("Subjects");
            }
        }

        /// <summary>
        /// 老师认证科目: [{subject:{subject_id, subject_name}, stage:[{stage_id, stage_name}]}]
        /// </summary>
        public JArray VerifySubjectData
        {
            get { return _verifySubjectData; }
            set
            {
                _verifySubjectData = value;
                RaisePropertyChanged("VerifySubjectData");
            }
        }

        /// <summary>
        /// 名师的学段和科目
        /// </summary>
        public IEnumerable<TopTeacherStagesSubjectsInfo> TopTeacherStageSubjects
        {
            get { return _topTeacherStageSubjects; }
            set
            {
                _topTeacherStageSubjects = value;
                RaisePropertyChanged("TopTeacherStageSubjects");
            }
        }

        public string CurrentSubject
        {
            get { return _currentSubject; }
            set
            {
                _currentSubject = value;
                RaisePropertyChanged("CurrentSubject");
            }
        }

        public string CurrentStage
        {
            get { return _currentStage; }
            set
            {
                _currentStage = value;
                RaisePropertyChanged("CurrentStage");
            }
        }

        /// <summary>
        /// 待解答的问题
        /// </summary>
        public ObservableCollection<AnswerInfoWrapper> QuestionList
        {
            get { return _questionList; }
        }

        public int QuestionListPageCount
        {
            get { return _questionListPageCount; }
            set
            {
                _questionListPageCount = value;
                RaisePropertyChanged("QuestionListPageCount");
            }
        }

        /// <summary>
        /// 我的回答
        /// </summary>
        public ObservableCollection<AnswerInfoWrapper> MyAnswerList
        {
            get { return _myAnswerList; }
        }

        public int MyAnswerListPageCount
        {
            get { return _myAnswerListPageCount; }
            set
            {
                _myAnswerListPageCount = value;
                RaisePropertyChanged("MyAnswerListPageCount");
            }
        }

        public void UpdateSubject()
        {
            Subjects = RenbeVelExchange.Instance.GetSubjects();
        }

        /// <summary>
        /// The 答疑 tab calls this before its InitializeComponent and fills its subject list when
        /// the change arrives; so on a thread with a SynchronizationContext (the UI thread) the
        /// new data is in place at once and the change is announced after the caller returns.
        /// </summary>
        public void UpdateVerifySubjectData()
        {
            _verifySubjectData = RenbeVelExchange.Instance.GetVerifySubjects();
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(state => RaisePropertyChanged("VerifySubjectData"), null);
            }
            else
            {
                RaisePropertyChanged("VerifySubjectData");
            }
        }

        public void UpdateTopTeacherSubject()
        {
            var request = new GetTopTeacherDetailRequestInfo { UserId = UserManager.Instance.CurrentUserDetailInfo.Id };
            var detail = RenbeVelExchange.Instance.GetTopTeacherDetailInfo(request);
            TopTeacherStageSubjects = detail != null ? detail.StageSubject : new List<TopTeacherStagesSubjectsInfo>();
        }

        /// <summary>
        /// Replaces QuestionList with the page of open questions of the subject and stage. On a
        /// failed request the list stays empty and the page count keeps its value.
        /// </summary>
        public void UpdateVerifyQuestionList(string subjectId, string stageId, int page)
        {
            var request = new GetVerifyQuestionListRequestionInfo { SubjectId = subjectId, StageId = stageId };
            QuestionListInfo info = RenbeVelExchange.Instance.GetVerifyQuestionsListInfo(request, page);
            Refill(QuestionList, info?.Items.Select(question => new AnswerInfoWrapper(question)));
            if (info == null)
            {
                return;
            }
            QuestionListPageCount = info.TotalPageNumber;
        }

        /// <summary>
        /// Replaces MyAnswerList with the page of the teacher's answers in the given state (page 0:
        /// the server's first page).
        /// </summary>
        public void UpdateMyAnswerList(MyQuestionStatus status, int page)
        {
            AnswerListInfo info = RenbeVelExchange.Instance.GetMyAnswers(new GetMyAskAnswerInfo(status), page);
            Refill(MyAnswerList, info?.Items.Select(answer => new AnswerInfoWrapper(answer)));
            if (info == null)
            {
                return;
            }
            MyAnswerListPageCount = info.TotalPageNumber;
        }
    }
}

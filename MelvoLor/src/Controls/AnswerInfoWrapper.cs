/*
 * Wraps a QuestionInfo as a bindable object for the UI. The constructor hands the source to
 * CopyDataFromAnswerInfo, which copies the question's fields into properties that raise change
 * notifications. It also rebuilds the attachment list with URL prefixes and converted voice
 * lengths, and derives QuestionState and QuestionSolvedState from the Replies, Confrim and
 * SIsComment strings. When the source is also an AnswerInfo, the teacher's head image, answer text
 * and answer attachment are copied too, and a video URL sets AnswerHasViedo. Calling
 * CopyDataFromAnswerInfo again on the same instance updates it in place, so existing bindings pick
 * up the new values through PropertyChanged.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Teldato.Common.Core.MVVM;
using MelvoLor.RenbeVel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// Each setter in this class compares the new value with the stored one and raises
    /// PropertyChanged only when they differ. The property name is passed as a hard-coded string,
    /// so a renamed property needs its string changed too, or bindings to it stop updating.
    /// </summary>
    public class AnswerInfoWrapper : ObservableObject
    {
        /// <summary>
        /// 当前问题的状态
        /// </summary>
        private QuestionState _questionState;

        /// <summary>
        /// 当前问题的状态
        /// </summary>
        public QuestionState QuestionState
        {
            get { return _questionState; }
            set
            {
                // This is an enum comparison, so assigning the state the wrapper already has
                // raises no notification on a repeated copy.
                if (_questionState != value)
                {
                    _questionState = value;
                    RaisePropertyChanged("QuestionState");
                }
            }
        }

        /// <summary>
        /// 当前问题的完成状态
        /// </summary>
        private QuestionSolvedState _questionSolvedState;
        /// <summary>
        /// 当前问题的完成状态
        /// </summary>
        public QuestionSolvedState QuestionSolvedState
        {
            // This is set only on the Replies == "1" branch of CopyDataFromAnswerInfo. The other
            // branches leave whatever value it held before.
            get { return _questionSolvedState; }
            set
            {
                if (_questionSolvedState != value)
                {
                    _questionSolvedState = value;
                    RaisePropertyChanged("QuestionSolvedState");
                }
            }
        }

        /// <summary>
        /// 解答是否带有视频
        /// </summary>
        private bool _answerHasViedo;

        /// <summary>
        /// 解答是否带有视频
        /// </summary>
        public bool AnswerHasViedo
        {
            // Only the answer branch of CopyDataFromAnswerInfo writes this, and only to true, when
            // the answer attachment has a non-empty VideoURL. No code in this class sets it back
            // to false.
            get { return _answerHasViedo; }
            set
            {
                if (_answerHasViedo != value)
                {
                    _answerHasViedo = value;
                    RaisePropertyChanged("AnswerHasViedo");
                }
            }
        }

        /// <summary>
        /// 是否选中状态
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// 是否选中状态
        /// </summary>
        public bool IsSelected
        {
            // No code in this class writes IsSelected. It holds selection state set from outside,
            // and a copy leaves it as it was.
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="question">提问信息</param>
        public AnswerInfoWrapper(QuestionInfo question)
        {
            // A null question throws a NullReferenceException on the first property read inside
            // the copy, so the wrapper cannot be built without a source.
            CopyDataFromAnswerInfo(question);
        }

        /// <summary>
        /// 拷贝QuestionInfo的数据
        /// </summary>
        public void CopyDataFromAnswerInfo(QuestionInfo question)
        {
            // The plain copies come first. String != compares by value, so fields equal to the
            // current ones raise no PropertyChanged when the same question is copied again.
            PostId = question.PostId;
            QuestionId = question.QuestionId;
            OrderId = question.OrderId;
            First = question.First;
            GradeId = question.GradeId;
            SubjectId = question.SubjectId;
            QuestionTitle = question.QuestionTitle;
            QuestionDetail = question.QuestionDetail;
            AddTime = question.AddTime;
            PublishedUid = question.PublishedUid;
            PublishedUsername = question.PublishedUsername;
            PublishedNickname = question.PublishedNickname;
            GradeName = question.GradeName;
            SubjectName = question.SubjectName;
            // The existing collection is cleared first, so calling this method again on one
            // wrapper replaces the attachments rather than listing them again.
            AttachInfo.Clear();
            // A null question.AttachInfo makes this foreach throw after the fields above are
            // copied and the collection cleared, which leaves the wrapper partly updated.
            foreach (MelvoLor.RenbeVel.QuestionAttachInfo info in question.AttachInfo)
            {
                // Each source attachment becomes a new object. Fields that are null or empty in
                // the source stay at the new object's defaults instead of being prefixed or
                // converted.
                QuestionAttachInfo tmpInfo = new QuestionAttachInfo();
                if (!string.IsNullOrEmpty(info.ImgUrl))
                {
                    // Stored paths are joined to the prefix with nothing in between. For example,
                    // an ImgUrl of "q/1.jpg" becomes PrefixAskURL immediately followed by
                    // "q/1.jpg".
                    tmpInfo.ImgUrl = QiniuConfigs.PrefixAskURL + info.ImgUrl;
                }
                if (!string.IsNullOrEmpty(info.VoiceLength))
                {
                    // The raw length string goes through GlobalMethods.GetTimeSecond and is stored
                    // back as the string form of its result.
                    tmpInfo.VoiceLength = GlobalMethods.GetTimeSecond(info.VoiceLength).ToString();
                }
                if (!string.IsNullOrEmpty(info.VoiceURL))
                {
                    // Voice URLs get the same PrefixAskURL join as images.
                    tmpInfo.VoiceURL = QiniuConfigs.PrefixAskURL + info.VoiceURL;
                }
                AttachInfo.Add(tmpInfo);
            }
            AnswerUid = question.AnswerUid;
            AnswerUsername = question.AnswerUsername;
            AnswerNickname = question.AnswerNickname;
            Replies = question.Replies;
            Confrim = question.Confrim;
            SIsComment = question.SIsComment;
            TIsComment = question.TIsComment;

            // This branch reads the wrapper's own Replies, Confrim and SIsComment, so it must stay
            // after those copies; moved earlier, it would test the previous question's values.
            // Only "2" and "1" are recognised, so null or any other string counts as unsolved.
            if (Replies == "2")
            {
                QuestionState = QuestionState.QuestionSolving;
            }
            else if (Replies == "1")
            {
                QuestionState = QuestionState.QuestionSolved;
                // Confirmation outranks comments. Replies "1", Confrim "2", SIsComment "1" gives
                // QuestionConfirmed. Replies "1", Confrim "1", SIsComment "1" gives
                // QuestionCommented. Replies "1" with neither flag gives QuestionSolved.
                if (Confrim == "2")
                {
                    QuestionSolvedState = QuestionSolvedState.QuestionConfirmed;
                }
                else if (SIsComment == "1")
                {
                    QuestionSolvedState = QuestionSolvedState.QuestionCommented;
                }
                else QuestionSolvedState = QuestionSolvedState.QuestionSolved;
            }
            else
            {
                // QuestionSolvedState is not assigned on this branch or on the solving branch. A
                // wrapper recopied from a question whose Replies is no longer "1" therefore keeps
                // the solved sub-state it had before.
                QuestionState = QuestionState.QuestionUnsolved;
            }

            // These copies come after the state mapping and do not feed it, so their position only
            // changes the order in which PropertyChanged events fire.
            AnswerAddTime = question.AnswerAddTime;
            AnswerTimestamp = question.AnswerTimestamp;
            TeacherAppendAnswer = question.TeacherAppendAnswer;
            Content = question.Content;
            Rating = question.Rating;
            CommentTime = question.CommentTime;
            Describe = question.Describe;
            PublishedHead = question.PublishedHead;
            Isfavorite = question.Isfavorite;
            OrderSn = question.OrderSn;
            ClassroomId = question.ClassroomId;

            // The as cast yields null for a source that is not an AnswerInfo. In that case the
            // answer fields keep whatever they held, including an earlier AnswerAttachInfo.
            AnswerInfo tmpAnswer = question as AnswerInfo;
            if (tmpAnswer != null)
            {
                AnswerHead = tmpAnswer.AnswerHead;
                QuestionAnswer = tmpAnswer.QuestionAnswer;
                // A new AnswerAttachInfo replaces the old one on every answer copy, even when the
                // source has no attachment. Bindings then see an object with default fields rather
                // than null.
                AnswerAttachInfo = new AnswerAttachInfo();

                if (tmpAnswer.AnswerAttachInfo != null)
                {
                    // Id and Thumbnail are copied as they are, empty or not. The URL fields below
                    // are copied only when non-empty and, unlike question attachments, get no
                    // PrefixAskURL.
                    AnswerAttachInfo.Id = tmpAnswer.AnswerAttachInfo.Id;
                    AnswerAttachInfo.Thumbnail = tmpAnswer.AnswerAttachInfo.Thumbnail;
                    if (!string.IsNullOrEmpty(tmpAnswer.AnswerAttachInfo.AudioURL))
                    {
                        AnswerAttachInfo.AudioURL = tmpAnswer.AnswerAttachInfo.AudioURL;
                    }
                    if (!string.IsNullOrEmpty(tmpAnswer.AnswerAttachInfo.Src))
                    {
                        AnswerAttachInfo.Src = tmpAnswer.AnswerAttachInfo.Src;
                    }
                    if (!string.IsNullOrEmpty(tmpAnswer.AnswerAttachInfo.VideoURL))
                    {
                        AnswerAttachInfo.VideoURL = tmpAnswer.AnswerAttachInfo.VideoURL;
                        // This sits inside the VideoURL check, so AnswerHasViedo becomes true only
                        // when the answer actually carries a video URL.
                        AnswerHasViedo = true;
                    }
                }
            }
        }
        #region 提问信息,相当于Question
        #region PostId
        /// <summary>
        /// 明细编号
        /// </summary>
        private string _postId;

        /// <summary>
        /// 明细编号
        /// </summary>
        public string PostId
        {
            get { return _postId; }
            set
            {
                if (_postId != value)
                {
                    _postId = value;
                    RaisePropertyChanged("PostId");
                }
            }
        }
        #endregion

        #region QuestionId
        /// <summary>
        /// 编号
        /// </summary>
        private string _questionId;

        /// <summary>
        /// 编号
        /// </summary>
        public string QuestionId
        {
            get { return _questionId; }
            set
            {
                if (_questionId != value)
                {
                    _questionId = value;
                    RaisePropertyChanged("QuestionId");
                }
            }
        }
        #endregion

        #region OrderId
        /// <summary>
        /// 订单Id
        /// </summary>
        private string _orderId;

        /// <summary>
        /// 订单Id
        /// </summary>
        public string OrderId
        {
            get { return _orderId; }
            set
            {
                if (_orderId != value)
                {
                    _orderId = value;
                    RaisePropertyChanged("OrderId");
                }
            }
        }
        #endregion

        #region ClassroomId
        /// <summary>
        /// 教室Id
        /// </summary>
        private string _classroomId;

        /// <summary>
        /// 教室Id
        /// </summary>
        public string ClassroomId
        {
            // ClassroomId and OrderSn are among the last question fields copied, after the state
            // mapping.
            get { return _classroomId; }
            set
            {
                if (_classroomId != value)
                {
                    _classroomId = value;
                    RaisePropertyChanged("ClassroomId");
                }
            }
        }
        #endregion

        #region OrderSn
        /// <summary>
        /// 订单号
        /// </summary>
        private string _orderSn;

        /// <summary>
        /// 订单号
        /// </summary>
        public string OrderSn
        {
            get { return _orderSn; }
            set
            {
                if (_orderSn != value)
                {
                    _orderSn = value;
                    RaisePropertyChanged("OrderSn");
                }
            }
        }
        #endregion

        #region First
        /// <summary>
        /// 优先级
        /// </summary>
        private string _first;

        /// <summary>
        /// 优先级
        /// </summary>
        public string First
        {
            get { return _first; }
            set
            {
                if (_first != value)
                {
                    _first = value;
                    RaisePropertyChanged("First");
                }
            }
        }
        #endregion

        #region GradeId
        /// <summary>
        /// 年级ID
        /// </summary>
        private string _gradeId;

        /// <summary>
        /// 年级ID
        /// </summary>
        public string GradeId
        {
            get { return _gradeId; }
            set
            {
                if (_gradeId != value)
                {
                    _gradeId = value;
                    RaisePropertyChanged("GradeId");
                }
            }
        }
        #endregion

        #region SubjectId
        /// <summary>
        /// 科目ID
        /// </summary>
        private string _subjectId;
        
        /// <summary>
        /// 科目ID
        /// </summary>
        public string SubjectId
        {
            get { return _subjectId; }
            set
            {
                if (_subjectId != value)
                {
                    _subjectId = value;
                    RaisePropertyChanged("SubjectId");
                }
            }
        }
        #endregion

        #region QuestionTitle
        /// <summary>
        /// 问题标题
        /// </summary>
        private string _questionTitle;
        
        /// <summary>
        /// 问题标题
        /// </summary>
        public string QuestionTitle
        {
            get { return _questionTitle; }
            set
            {
                if (_questionTitle != value)
                {
                    _questionTitle = value;
                    RaisePropertyChanged("QuestionTitle");
                }
            }
        }
        #endregion

        #region QuestionDetail
        /// <summary>
        /// 问题详细
        /// </summary>
        private string _questionDetail;

        /// <summary>
        /// 问题详细
        /// </summary>
        public string QuestionDetail
        {
            get { return _questionDetail; }
            set
            {
                if (_questionDetail != value)
                {
                    _questionDetail = value;
                    RaisePropertyChanged("QuestionDetail");
                }
            }
        }
        #endregion

        #region AddTime
        /// <summary>
        /// 添加时间
        /// </summary>
        private string _addTime;
        
        /// <summary>
        /// 添加时间
        /// </summary>
        public string AddTime
        {
            get { return _addTime; }
            set
            {
                if (_addTime != value)
                {
                    _addTime = value;
                    RaisePropertyChanged("AddTime");
                }
            }
        }
        #endregion

        #region PublishedUid
        /// <summary>
        /// 提问者UID
        /// </summary>
        private string _publishedUid;

        /// <summary>
        /// 提问者UID
        /// </summary>
        public string PublishedUid
        {
            get { return _publishedUid; }
            set
            {
                if (_publishedUid != value)
                {
                    _publishedUid = value;
                    RaisePropertyChanged("PublishedUid");
                }
            }
        }
        #endregion

        #region PublishedNickname
        /// <summary>
        /// 提问者的昵称
        /// </summary>
        private string _publishedNickname;

        /// <summary>
        /// 提问者的昵称
        /// </summary>
        public string PublishedNickname
        {
            get { return _publishedNickname; }
            set
            {
                if (_publishedNickname != value)
                {
                    _publishedNickname = value;
                    RaisePropertyChanged("PublishedNickname");
                }
            }
        }
        #endregion

        #region PublishedUsername
        /// <summary>
        /// 提问者的用户名
        /// </summary>
        private string _publishedUsername;

        /// <summary>
        /// 提问者的用户名
        /// </summary>
        public string PublishedUsername
        {
            get { return _publishedUsername; }
            set
            {
                if (_publishedUsername != value)
                {
                    _publishedUsername = value;
                    RaisePropertyChanged("PublishedUsername");
                }
            }
        }
        #endregion

        #region GradeName
        /// <summary>
        /// 年级名称
        /// </summary>
        private string _gradeName;

        /// <summary>
        /// 年级名称
        /// </summary>
        public string GradeName
        {
            get { return _gradeName; }
            set
            {
                if (_gradeName != value)
                {
                    _gradeName = value;
                    RaisePropertyChanged("GradeName");
                }
            }
        }
        #endregion

        #region SubjectName
        /// <summary>
        /// 科目名称
        /// </summary>
        private string _subjectName;

        /// <summary>
        /// 科目名称
        /// </summary>
        public string SubjectName
        {
            get { return _subjectName; }
            set
            {
                if (_subjectName != value)
                {
                    _subjectName = value;
                    RaisePropertyChanged("SubjectName");
                }
            }
        }
        #endregion

        #region AttachInfo
        /// <summary>
        /// 附件信息
        /// </summary>
        private ObservableCollection<QuestionAttachInfo> _attachInfo = new ObservableCollection<QuestionAttachInfo>();

        /// <summary>
        /// 附件信息
        /// </summary>
        public ObservableCollection<QuestionAttachInfo> AttachInfo
        {
            // The property has no setter, so one collection instance lives as long as the wrapper
            // and a binding made once keeps pointing at it. Copies clear and refill it, and the
            // collection reports those changes through its own CollectionChanged event, not
            // through PropertyChanged.
            get { return _attachInfo; }
        }
        #endregion

        #region AnswerUid
        /// <summary>
        /// 解答的老师的Uid
        /// </summary>
        private string _answerUid;

        /// <summary>
        /// 解答的老师的Uid
        /// </summary>
        public string AnswerUid
        {
            // The answering teacher's Uid, Username and Nickname are copied from every source,
            // including a plain QuestionInfo that is not an AnswerInfo.
            get { return _answerUid; }
            set
            {
                if (_answerUid != value)
                {
                    _answerUid = value;
                    RaisePropertyChanged("AnswerUid");
                }
            }
        }
        #endregion

        #region AnswerUsername
        /// <summary>
        /// 解答的老师的用户名
        /// </summary>
        private string _answerUsername;

        /// <summary>
        /// 解答的老师的用户名
        /// </summary>
        public string AnswerUsername
        {
            get { return _answerUsername; }
            set
            {
                if (_answerUsername != value)
                {
                    _answerUsername = value;
                    RaisePropertyChanged("AnswerUsername");
                }
            }
        }
        #endregion

        #region AnswerNickname
        /// <summary>
        /// 解答的老师的昵称
        /// </summary>
        private string _answerNickname;

        /// <summary>
        /// 解答的老师的昵称
        /// </summary>
        public string AnswerNickname
        {
            get { return _answerNickname; }
            set
            {
                if (_answerNickname != value)
                {
                    _answerNickname = value;
                    RaisePropertyChanged("AnswerNickname");
                }
            }
        }
        #endregion

        #region Replies
        /// <summary>
        /// 回复状态
        /// </summary>
        private string _replies;

        /// <summary>
        /// 回复状态
        /// </summary>
        public string Replies
        {
            // Setting Replies directly does not recompute QuestionState or QuestionSolvedState.
            // Those are derived only inside CopyDataFromAnswerInfo, so they change on the next
            // copy.
            get { return _replies; }
            set
            {
                if (_replies != value)
                {
                    _replies = value;
                    RaisePropertyChanged("Replies");
                }
            }
        }
        #endregion

        #region Confrim
        /// <summary>
        /// 学生是否确认，2:已确认
        /// </summary>
        private string _confrim;

        /// <summary>
        /// 学生是否确认，2:已确认
        /// </summary>
        public string Confrim
        {
            // The state mapping tests only for the value "2", and only when Replies is "1".
            get { return _confrim; }
            set
            {
                if (_confrim != value)
                {
                    _confrim = value;
                    RaisePropertyChanged("Confrim");
                }
            }
        }
        #endregion

        #region SIsComment
        /// <summary>
        /// 学生是否评价
        /// </summary>
        private string _sIsComment;

        /// <summary>
        /// 学生是否评价
        /// </summary>
        public string SIsComment
        {
            // The mapping tests this for "1" only after Confrim has failed its "2" check.
            get { return _sIsComment; }
            set
            {
                if (_sIsComment != value)
                {
                    _sIsComment = value;
                    RaisePropertyChanged("SIsComment");
                }
            }
        }
        #endregion

        #region TIsComment
        /// <summary>
        /// 老师是否评价
        /// </summary>
        private string _tIsComment;

        /// <summary>
        /// 老师是否评价
        /// </summary>
        public string TIsComment
        {
            // CopyDataFromAnswerInfo copies this but the state mapping never reads it, so it has
            // no effect on QuestionSolvedState.
            get { return _tIsComment; }
            set
            {
                if (_tIsComment != value)
                {
                    _tIsComment = value;
                    RaisePropertyChanged("TIsComment");
                }
            }
        }
        #endregion

        #region AnswerAddTime
        /// <summary>
        /// 回答的添加时间
        /// </summary>
        private string _answerAddTime;

        /// <summary>
        /// 回答的添加时间
        /// </summary>
        public string AnswerAddTime
        {
            get { return _answerAddTime; }
            set
            {
                if (_answerAddTime != value)
                {
                    _answerAddTime = value;
                    RaisePropertyChanged("AnswerAddTime");
                }
            }
        }
        #endregion

        #region AnswerTimestamp
        /// <summary>
        /// 回答答题时间
        /// </summary>
        private string _answerTimestamp;

        /// <summary>
        /// 回答答题时间
        /// </summary>
        public string AnswerTimestamp
        {
            get { return _answerTimestamp; }
            set
            {
                if (_answerTimestamp != value)
                {
                    _answerTimestamp = value;
                    RaisePropertyChanged("AnswerTimestamp");
                }
            }
        }
        #endregion

        #region TeacherAppendAnswer
        /// <summary>
        /// 老师追加问题的状态,2:是已追加
        /// </summary>
        private string _teacherAppendAnswer;

        /// <summary>
        /// 老师追加问题的状态,2:是已追加
        /// </summary>
        public string TeacherAppendAnswer
        {
            // This is copied as is; nothing in this class reads it.
            get { return _teacherAppendAnswer; }
            set
            {
                if (_teacherAppendAnswer != value)
                {
                    _teacherAppendAnswer = value;
                    RaisePropertyChanged("TeacherAppendAnswer");
                }
            }
        }
        #endregion

        #region Content
        /// <summary>
        /// 消息所带的参数,用于进行给服务器发送ACK
        /// </summary>
        private string _content;

        /// <summary>
        /// 消息所带的参数,用于进行给服务器发送ACK
        /// </summary>
        public string Content
        {
            get { return _content; }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    RaisePropertyChanged("Content");
                }
            }
        }
        #endregion

        #region Rating
        /// <summary>
        /// 学生对老师的评价
        /// </summary>
        private string _rating;

        /// <summary>
        /// 学生对老师的评价
        /// </summary>
        public string Rating
        {
            get { return _rating; }
            set
            {
                if (_rating != value)
                {
                    _rating = value;
                    RaisePropertyChanged("Rating");
                }
            }
        }
        #endregion

        #region CommentTime
        /// <summary>
        /// 评价的时间
        /// </summary>
        private string _commentTime;

        /// <summary>
        /// 评价的时间
        /// </summary>
        public string CommentTime
        {
            get { return _commentTime; }
            set
            {
                if (_commentTime != value)
                {
                    _commentTime = value;
                    RaisePropertyChanged("CommentTime");
                }
            }
        }
        #endregion

        #region Describe
        /// <summary>
        /// 题目描述
        /// </summary>
        private object _describe;

        /// <summary>
        /// 题目描述
        /// </summary>
        public object Describe
        {
            get { return _describe; }
            set
            {
                // Describe is typed object, so != here compares references. Assigning a different
                // instance with equal content still raises PropertyChanged, unlike the string
                // properties, which compare by value.
                if (_describe != value)
                {
                    _describe = value;
                    RaisePropertyChanged("Describe");
                }
            }
        }
        #endregion

        #region PublishedHead
        /// <summary>
        /// 提问者头像
        /// </summary>
        private string _publishedHead;

        /// <summary>
        /// 提问者头像
        /// </summary>
        public string PublishedHead
        {
            // This is copied without the PrefixAskURL join that attachment image and voice URLs
            // receive.
            get { return _publishedHead; }
            set
            {
                if (_publishedHead != value)
                {
                    _publishedHead = value;
                    RaisePropertyChanged("PublishedHead");
                }
            }
        }
        #endregion

        #region Isfavorite
        /// <summary>
        /// 是否已收藏
        /// </summary>
        private string _isfavorite;

        /// <summary>
        /// 是否已收藏
        /// </summary>
        public string Isfavorite
        {
            get { return _isfavorite; }
            set
            {
                if (_isfavorite != value)
                {
                    _isfavorite = value;
                    RaisePropertyChanged("Isfavorite");
                }
            }
        }
        #endregion
        #endregion

        #region 回答信息,相当于Answer

        #region AnswerHead
        /// <summary>
        /// 教师头像
        /// </summary>
        private string _answerHead;

        /// <summary>
        /// 教师头像
        /// </summary>
        public string AnswerHead
        {
            // This is written only when the source is an AnswerInfo. For a plain QuestionInfo it
            // keeps its earlier value, which is null on a new wrapper.
            get { return _answerHead; }
            set
            {
                if (_answerHead != value)
                {
                    _answerHead = value;
                    RaisePropertyChanged("AnswerHead");
                }
            }
        }
        #endregion

        #region QuestionAnswer
        /// <summary>
        /// 教师的回答
        /// </summary>
        private string _questionAnswer;

        /// <summary>
        /// 教师的回答
        /// </summary>
        public string QuestionAnswer
        {
            // Like AnswerHead, this is copied only from an AnswerInfo source.
            get { return _questionAnswer; }
            set
            {
                if (_questionAnswer != value)
                {
                    _questionAnswer = value;
                    RaisePropertyChanged("QuestionAnswer");
                }
            }
        }
        #endregion

        #region AnswerAttachInfo
        /// <summary>
        /// 回答附加信息
        /// </summary>
        private AnswerAttachInfo _answerAttachInfo;

        /// <summary>
        /// 回答附加信息
        /// </summary>
        public AnswerAttachInfo AnswerAttachInfo
        {
            get { return _answerAttachInfo; }
            set
            {
                // CopyDataFromAnswerInfo assigns the new object here before filling it. This
                // wrapper therefore raises PropertyChanged at the swap, while the object's fields
                // are still at their defaults, and not again for the field writes that follow.
                if (_answerAttachInfo != value)
                {
                    _answerAttachInfo = value;
                    RaisePropertyChanged("AnswerAttachInfo");
                }
            }
        }
        #endregion
        #endregion
    }
}

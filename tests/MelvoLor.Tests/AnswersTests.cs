/*
 * Exercises the teacher's question-answering tab end to end. Each test calls the process-wide
 * HoorayClientViewModel and RenbeVelExchange singletons, which work against the server held by the
 * shared ServerFixture, and then reads the outcome back through the view model's lists. xUnit
 * builds a new instance for every test, so the constructor logs the teacher in before each one.
 * The helpers chain the usual steps: add a question on the server, find it in the open list, take
 * it, answer it, then reload the teacher's own answers. Because the server and the singletons
 * outlive each test, every test looks its questions up by their fresh id rather than by their
 * position in a list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelvoLor.Controls;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using Newtonsoft.Json.Linq;
using Teldato.Common.Core;
using Xunit;

namespace MelvoLor.Tests
{
    /// <summary>
    /// The teacher's 答疑 tab, through the view model and the RenbeVelExchange calls its screens
    /// make. Questions that a test changes are added to 数学 初中 by the test; the seeded 数学 小学
    /// page is left as it is.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class AnswersTests
    {
        /// <summary>
        /// Gives the tests direct access to the server, for example to add a question without going
        /// through a screen.
        /// </summary>
        private readonly ServerFixture _fixture;
        /// <summary>
        /// The view model is a singleton, so its lists hold whatever the most recent Update call
        /// loaded; each test reloads a list just before asserting on it.
        /// </summary>
        private static HoorayClientViewModel Model => HoorayClientViewModel.Instance;

        public AnswersTests(ServerFixture fixture)
        {
            _fixture = fixture;
            // Asserting Ok here fails a test at construction if the server refuses the teacher's
            // login, before any call is made without a session.
            Assert.Equal(LoginResult.Ok, ServerFixture.Login("teacher", "teacher123"));
        }

        /// <summary>A new open 数学 初中 question, picked from the list as the 答疑 tab shows it.</summary>
        private AnswerInfoWrapper NewQuestion()
        {
            // The Guid makes each title unique, and the returned id is the only handle the test
            // keeps; the "1"/"2" codes are the same ones the list call below filters on.
            string id = _fixture.Server.AddQuestion("1", "数学", "2", "初中", "题目 " + Guid.NewGuid(), DateTime.Now);
            Model.UpdateVerifyQuestionList("1", "2", 1);
            // Single fails the test unless the new question shows up exactly once on page 1 of
            // that subject and stage.
            return Model.QuestionList.Single(q => q.QuestionId == id);
        }

        private static AnswerTheQuestionRequestion Order(AnswerInfoWrapper q)
        {
            // The request carries both the order id from the list row and the question id; without
            // the order id, GiveUpMyAnswers gives null, as
            // GiveUpMyAnswers_WithoutAnOrderId_SendsNothing checks.
            return new AnswerTheQuestionRequestion { OrderId = q.OrderId, QuestionId = q.QuestionId };
        }

        /// <summary>Takes the question and posts an answer (as the upload callback does).</summary>
        private static void Solve(AnswerInfoWrapper q, string videoUrl = null)
        {
            // The question is taken (code 200) before the answer is posted; a null videoUrl posts
            // an answer with no video.
            Assert.Equal(200, RenbeVelExchange.Instance.AnswerTheQuestion(Order(q)).Code);
            Assert.True(RenbeVelExchange.Instance.PostMyAnswerInfo(new PostAnswerRequestion { QuestionId = q.QuestionId, VideoUrl = videoUrl }));
        }

        private static AnswerInfoWrapper MyAnswer(MyQuestionStatus status, string questionId)
        {
            Model.UpdateMyAnswerList(status, 0);
            // SingleOrDefault gives null when the question is absent, which the give-up and delete
            // tests use to show that an answer left the list.
            return Model.MyAnswerList.SingleOrDefault(a => a.QuestionId == questionId);
        }

        [Fact]
        public void UpdateVerifyQuestionList_ShowsTheSubjectAndStagesOpenQuestionsPageByPage()
        {
            Model.UpdateVerifyQuestionList("1", "1", 1);

            // Worked numbers: there are two pages, the first full at QuestionPageSize and the
            // second holding 2, so the seeded subject and stage hold QuestionPageSize + 2 open
            // questions.
            Assert.Equal(2, Model.QuestionListPageCount);
            Assert.Equal(Server.StubServer.QuestionPageSize, Model.QuestionList.Count);
            Assert.All(Model.QuestionList, q =>
            {
                Assert.Equal("数学", q.SubjectName);
                Assert.Equal(QuestionState.QuestionUnsolved, q.QuestionState);
                Assert.Equal("小明", q.PublishedNickname);
            });
            // Saved so that the second page can be shown to share no id with the first.
            List<string> firstPage = Model.QuestionList.Select(q => q.QuestionId).ToList();

            Model.UpdateVerifyQuestionList("1", "1", 2);

            Assert.Equal(2, Model.QuestionList.Count);
            Assert.Empty(Model.QuestionList.Select(q => q.QuestionId).Intersect(firstPage));
        }

        [Fact]
        public void UpdateVerifySubjectData_HoldsTheTeachersSubjectsAndStages()
        {
            Model.UpdateVerifySubjectData();

            // Sequence equality is ordered, so the subjects and stages must come back in exactly
            // this order, not just as the same set.
            Assert.Equal(new[] { "数学", "英语" }, Model.VerifySubjectData.Select(s => (string)s["subject"]["subject_name"]));
            Assert.Equal(new[] { "小学", "初中" }, Model.VerifySubjectData[0]["stage"].Select(s => (string)s["stage_name"]));
        }

        [Fact]
        public void QuestionDetail_OfAQuestionWithAPicture_GivesThePicturesAddressInTheStorage()
        {
            Model.UpdateVerifyQuestionList("1", "2", 1);
            // Single needs exactly one question with attachments on that page; questions added by
            // other tests must not carry a picture.
            AnswerInfoWrapper withPicture = Model.QuestionList.Single(q => q.AttachInfo.Count > 0);

            // The detail call takes an int id, hence the parse; wrapping the result in
            // AnswerInfoWrapper gives it the same properties as the list row, so the titles can be
            // compared directly.
            var detail = new AnswerInfoWrapper(RenbeVelExchange.Instance.GetQuestionDetailInfo(int.Parse(withPicture.QuestionId)));

            Assert.Equal(withPicture.QuestionTitle, detail.QuestionTitle);
            // The picture's address is the storage prefix followed by its file name, the same
            // prefix the uploaded video's address is built from below.
            Assert.Equal(QiniuConfigs.PrefixAskURL + "question13.png", detail.AttachInfo[0].ImgUrl);
        }

        [Fact]
        public void AnswerTheQuestion_MovesItFromTheOpenListToMyUnfinishedAnswers()
        {
            AnswerInfoWrapper q = NewQuestion();

            ServerResponse response = RenbeVelExchange.Instance.AnswerTheQuestion(Order(q));

            Assert.Equal(200, response.Code);
            Model.UpdateVerifyQuestionList("1", "2", 1);
            // Once taken, the question leaves the open list, so another teacher can no longer pick
            // it.
            Assert.DoesNotContain(Model.QuestionList, w => w.QuestionId == q.QuestionId);
            AnswerInfoWrapper mine = MyAnswer(MyQuestionStatus.Unsolved, q.QuestionId);
            Assert.Equal(QuestionState.QuestionSolving, mine.QuestionState);
            // The answering teacher's display name is filled in from the session logged in by the
            // constructor.
            Assert.Equal("王老师", mine.AnswerNickname);
        }

        [Fact]
        public void AnswerTheQuestion_OfASolvedQuestion_GivesTheServersRefusalToShow()
        {
            AnswerInfoWrapper q = NewQuestion();
            Solve(q);

            ServerResponse response = RenbeVelExchange.Instance.AnswerTheQuestion(Order(q));

            // The refusal must come with a non-empty message, since that text is what the screen
            // shows.
            Assert.NotEqual(200, response.Code);
            Assert.False(string.IsNullOrEmpty(response.Message));
        }

        [Fact]
        public void GiveUpMyAnswers_ReturnsTheQuestionAndCountsDown_UntilTheDaysGiveUpsAreUsed()
        {
            var given = new List<QuestionGiveupInfo>();
            QuestionGiveupInfo info;
            // Each round adds a fresh question, takes it and gives it up, so every give-up applies
            // to a question that is actually held.
            do
            {
                AnswerInfoWrapper q = NewQuestion();
                Assert.Equal(200, RenbeVelExchange.Instance.AnswerTheQuestion(Order(q)).Code);
                info = RenbeVelExchange.Instance.GiveUpMyAnswers(Order(q));
                if (info != null)
                {
                    given.Add(info);
                    Assert.Null(MyAnswer(MyQuestionStatus.All, q.QuestionId));
                    Model.UpdateVerifyQuestionList("1", "2", 1);
                    // A question that is given up returns to the open list in the unsolved state.
                    Assert.Contains(Model.QuestionList, w => w.QuestionId == q.QuestionId && w.QuestionState == QuestionState.QuestionUnsolved);
                }
            }
            while (info != null && given.Count <= Server.StubServer.MaxGiveUpsPerDay);

            Assert.Equal(Server.StubServer.MaxGiveUpsPerDay, given.Count);
            for (int i = 0; i < given.Count; i++)
            {
                // ExceedMax counts the give-ups so far and Residue_Times the ones left. With a
                // limit of 3, the first give-up gives "1"/"2" and the last gives "3"/"0"; both are
                // strings, hence int.Parse.
                Assert.Equal(i + 1, int.Parse(given[i].ExceedMax));
                Assert.Equal(given.Count - i - 1, int.Parse(given[i].Residue_Times));
            }
        }

        [Fact]
        public void GiveUpMyAnswers_WithoutAnOrderId_SendsNothing()
        {
            // The request has a question id but no order id; the assertion checks only that the
            // result is null.
            Assert.Null(RenbeVelExchange.Instance.GiveUpMyAnswers(new AnswerTheQuestionRequestion { QuestionId = "1" }));
        }

        [Fact]
        public void UploadedAnswerVideo_IsStoredAndPostedAsTheAnswer_ThatPlaysFromMyAnswers()
        {
            AnswerInfoWrapper q = NewQuestion();
            Assert.Equal(200, RenbeVelExchange.Instance.AnswerTheQuestion(Order(q)).Code);
            string video = Path.GetTempFileName();
            // The 3000 zero bytes are there only so that the size the storage reports (fsize) can
            // be checked.
            File.WriteAllBytes(video, new byte[3000]);
            // A fresh key keeps repeated runs from colliding with objects already in the bucket.
            string key = Guid.NewGuid() + ".mp4";
            var upload = new QiniuUpload();
            Qiniu.RPC.CallRet finished = null;
            // The lines after PutFile read finished at once, so the test needs PutFinished to have
            // been raised before PutFile returns; otherwise finished is null and reading its
            // Response throws.
            upload.Put.PutFinished += (s, e) => finished = e;

            upload.PutFile(QiniuConfigs.BucketAsk, video, key);

            // What the answer window's PutFinished handler does with the storage's answer.
            var stored = JObject.Parse(finished.Response);
            Assert.True(finished.OK);
            Assert.Equal(3000, (int)stored["fsize"]);
            // The answer's address is built from the key the storage returned, not from the key
            // that was sent.
            string url = QiniuConfigs.PrefixAskURL + (string)stored["key"];
            Assert.True(RenbeVelExchange.Instance.PostMyAnswerInfo(new PostAnswerRequestion { VideoUrl = url, QuestionId = q.QuestionId }));

            // Posting the answer with a video moves the question into the Solved state of the
            // teacher's answers.
            AnswerInfoWrapper mine = MyAnswer(MyQuestionStatus.Solved, q.QuestionId);
            Assert.Equal(QuestionState.QuestionSolved, mine.QuestionState);
            Assert.True(mine.AnswerHasViedo);
            Assert.Equal(url, mine.AnswerAttachInfo.VideoURL);
            Assert.False(string.IsNullOrEmpty(mine.AnswerAddTime));
        }

        /// <summary>
        /// Expected rows: All shows both questions, Solved only the answered one, and Unsolved only
        /// the one that was taken but not yet answered.
        /// </summary>
        [Theory]
        [InlineData((int)MyQuestionStatus.All, true, true)]
        [InlineData((int)MyQuestionStatus.Solved, true, false)]
        [InlineData((int)MyQuestionStatus.Unsolved, false, true)]
        public void UpdateMyAnswerList_ShowsTheAnswersOfTheChosenState(int status, bool showsSolved, bool showsUnfinished)
        {
            AnswerInfoWrapper solved = NewQuestion();
            Solve(solved);
            AnswerInfoWrapper unfinished = NewQuestion();
            Assert.Equal(200, RenbeVelExchange.Instance.AnswerTheQuestion(Order(unfinished)).Code);

            Model.UpdateMyAnswerList((MyQuestionStatus)status, 1);

            Assert.Equal(showsSolved, Model.MyAnswerList.Any(a => a.QuestionId == solved.QuestionId));
            Assert.Equal(showsUnfinished, Model.MyAnswerList.Any(a => a.QuestionId == unfinished.QuestionId));
            // At least one page must be reported, since both new answers exist whatever the
            // filter.
            Assert.True(Model.MyAnswerListPageCount >= 1);
        }

        [Fact]
        public void DeleteMyAnswers_RemovesTheSolvedOnes_AndFailsForAnUnfinishedOneWithoutStoppingTheRest()
        {
            AnswerInfoWrapper unfinished = NewQuestion();
            Assert.Equal(200, RenbeVelExchange.Instance.AnswerTheQuestion(Order(unfinished)).Code);
            AnswerInfoWrapper solved = NewQuestion();
            Solve(solved);

            // The unfinished id is listed first, so the assertions below show that its failure
            // does not stop the solved one from being deleted.
            bool result = RenbeVelExchange.Instance.DeleteMyAnswers(new List<string> { unfinished.QuestionId, solved.QuestionId });

            // A single failed id makes the whole call return false, even though the other id was
            // deleted.
            Assert.False(result);
            Assert.Null(MyAnswer(MyQuestionStatus.All, solved.QuestionId));
            Assert.NotNull(MyAnswer(MyQuestionStatus.All, unfinished.QuestionId));
        }

        [Fact]
        public void DeleteMyAnswers_OfASolvedAnswer_TakesItOutOfMyAnswers()
        {
            AnswerInfoWrapper solved = NewQuestion();
            Solve(solved);

            Assert.True(RenbeVelExchange.Instance.DeleteMyAnswers(new List<string> { solved.QuestionId }));

            Assert.Null(MyAnswer(MyQuestionStatus.Solved, solved.QuestionId));
        }

        [Fact]
        public void FollowUpMessage_OnASolvedAnswer_ShowsInItsDetail_OnlyOnce()
        {
            AnswerInfoWrapper q = NewQuestion();
            Solve(q);
            var message = new PostAnswerRequestion { QuestionId = q.QuestionId, QuestionAnswer = "注意单位", PostType = "3" };

            // The follow-up goes through the same PostMyAnswerInfo call as an answer, with its
            // text in QuestionAnswer and a PostType instead of a video.
            Assert.True(RenbeVelExchange.Instance.PostMyAnswerInfo(message));

            var detail = new AnswerInfoWrapper(RenbeVelExchange.Instance.GetQuestionDetailInfo(int.Parse(q.QuestionId)));
            // The follow-up text comes back in the question's detail as TeacherAppendAnswer.
            Assert.Equal("注意单位", detail.TeacherAppendAnswer);
            // Posting the same follow-up a second time is refused, so an answer holds one
            // follow-up.
            Assert.False(RenbeVelExchange.Instance.PostMyAnswerInfo(message));
        }
    }
}

/*
 * Covers publishing, listing and deleting micro lessons against the shared server. A video goes
 * into the weike bucket through QiniuUpload, and its URL is posted with PostMicroLessonInfo. The
 * view model's published list is then reloaded and read page by page, and lessons are deleted by
 * id. Publish and Listed reload the list after each change, so the checks see the server's state
 * rather than an earlier list. The constructor logs in as the teacher before every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using Qiniu.Conf;
using Teldato.Common.Core;
using Xunit;

namespace MelvoLor.Tests
{
    /// <summary>
    /// The teacher's 微课 tab: publishing (upload to the weike bucket, then PostMicroLessonInfo, as
    /// PublishMicroLessonHelper joins them), the published list of the view model and deleting.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class MicroLessonsTests
    {
        /// <summary>
        /// Gives the upload test the fixture server's storage folder.
        /// </summary>
        private readonly ServerFixture _fixture;
        private static HoorayClientViewModel Model => HoorayClientViewModel.Instance;

        public MicroLessonsTests(ServerFixture fixture)
        {
            _fixture = fixture;
            Assert.Equal(LoginResult.Ok, ServerFixture.Login("teacher", "teacher123"));
        }

        /// <summary>What PublishMicroLesson records for the lesson (price "2", public).</summary>
        private static MicroLessonUpLoadInfo Lesson(string name, string videoUrl, string grade = "七年级", string subject = "数学")
        {
            // The video URL is the weike prefix followed by the file name; grade and subject
            // default unless the upload test passes the ones it read.
            return new MicroLessonUpLoadInfo
            {
                Name = name,
                GradeName = grade,
                CourseName = subject,
                Content = "简介",
                Price = "2",
                Publish = "1",
                VideoUrl = videoUrl
            };
        }

        /// <summary>Posts a lesson and gives it as the first page of the published list shows it.</summary>
        private static MicroLessonsInfo Publish()
        {
            // A GUID in the name lets Single pick this lesson out of all earlier posts; nothing is
            // uploaded, only the lesson info is posted.
            string name = "微课 " + Guid.NewGuid();
            Assert.True(RenbeVelExchange.Instance.PostMicroLessonInfo(Lesson(name, QiniuConfigs.PrefixWeikeURL + name + ".mp4")));
            Model.UpdateMyPublishedMicroLessonsList(10, 0);
            return Model.MyPublishedMicroLessonsList.Single(m => m.Name == name);
        }

        private static bool Listed(string id)
        {
            Model.UpdateMyPublishedMicroLessonsList(10, 0);
            return Model.MyPublishedMicroLessonsList.Any(m => m.Id == id);
        }

        [Fact]
        public async Task PublishedVideo_IsStoredInTheWeikeBucketAndPosted_ThenListedAndPlayable()
        {
            // The forms' grade and subject come from MicroLessonsManager.
            Assert.True(MicroLessonsManager.Instance.GetMicroLessonGrades());
            // Index 7 needs at least eight grades from GetMicroLessonGrades.
            string grade = MicroLessonsManager.Instance.MicroLessonGrades[7].GradesName;
            string subject = MicroLessonsManager.Instance.GetMiroLessonGradesSubjectsByGrade(grade).Last().SubjectName;
            Config.STORAGE_FOLDER = _fixture.Server.StorageFolder;
            string video = Path.GetTempFileName();
            File.WriteAllBytes(video, new byte[5000]);
            string fileName = Guid.NewGuid() + ".mp4";
            var upload = new QiniuUpload();
            Qiniu.RPC.CallRet finished = null;
            // finished is read right after PutFile returns, so the assertion relies on PutFinished
            // having been raised by then.
            upload.Put.PutFinished += (s, e) => finished = e;

            upload.PutFile(QiniuConfigs.BucketWeike, video, fileName);

            // What Put_Finished then does with the recorded info.
            Assert.True(finished.OK);
            string name = "勾股定理 " + fileName;
            Assert.True(RenbeVelExchange.Instance.PostMicroLessonInfo(Lesson(name, QiniuConfigs.PrefixWeikeURL + fileName, grade, subject)));

            Model.UpdateMyPublishedMicroLessonsList(10, 0);
            Assert.True(Model.IsMyPublishedMicroLessonsListUpdateComplete);
            // The list is newest first, so its first entry is the lesson just posted.
            MicroLessonsInfo listed = Model.MyPublishedMicroLessonsList.First();
            Assert.Equal(name, listed.Name);
            Assert.Equal(grade, listed.StageName);
            Assert.Equal(subject, listed.CourseName);
            Assert.Equal("2", listed.Price);
            // A new lesson has no views yet.
            Assert.Equal("0", listed.ViewNumbers);
            using (var http = new HttpClient())
            {
                // Getting all 5000 bytes back from the listed URL shows that the posted URL points
                // at the uploaded file.
                Assert.Equal(5000, (await http.GetByteArrayAsync(listed.VideoUrl)).Length);
            }
        }

        [Fact]
        public void UpdateMyPublishedMicroLessonsList_ShowsTheNewestFirst_PageByPage()
        {
            MicroLessonsInfo first = Publish();
            MicroLessonsInfo second = Publish();
            MicroLessonsInfo third = Publish();

            // With pages of two, page 1 holds the two newest lessons, third then second, and page
            // 2 begins with the third newest, which is first.
            Model.UpdateMyPublishedMicroLessonsList(2, 1);

            Assert.Equal(new[] { third.Id, second.Id }, Model.MyPublishedMicroLessonsList.Select(m => m.Id));
            // At least two pages, because lessons from earlier tests count toward the total as
            // well.
            Assert.True(Model.MyPublishedMicroLessonsPageCount >= 2);

            Model.UpdateMyPublishedMicroLessonsList(2, 2);

            Assert.Equal(first.Id, Model.MyPublishedMicroLessonsList.First().Id);
        }

        [Fact]
        public void DeleteMicroLessons_TakesTheCheckedLessonsOutOfTheList()
        {
            MicroLessonsInfo one = Publish();
            MicroLessonsInfo other = Publish();

            // Both ids go in one call.
            Assert.True(RenbeVelExchange.Instance.DeleteMicroLessons(new List<string> { one.Id, other.Id }));

            Assert.False(Listed(one.Id));
            Assert.False(Listed(other.Id));
        }

        /// <summary>An id that is no number is refused by the client, an unknown one by the server.</summary>
        [Theory]
        [InlineData("abc")]
        [InlineData("999999")]
        public void DeleteMicroLessons_WithABadId_FailsAndDeletesNone(string badId)
        {
            MicroLessonsInfo lesson = Publish();

            // The whole call fails, and the good id in the same list stays listed.
            Assert.False(RenbeVelExchange.Instance.DeleteMicroLessons(new List<string> { lesson.Id, badId }));

            Assert.True(Listed(lesson.Id));
        }

        [Fact]
        public void UpdateMyPublishedMicroLessonsList_WhenTheRequestFails_ShowsNoStaleLessons()
        {
            Publish();
            int pageCount = Model.MyPublishedMicroLessonsPageCount;
            // A spoiled token makes the reload fail; the list comes back empty instead of keeping
            // the last result, while the page count keeps its earlier value.
            UserManager.Instance.CurrentLoginUser.AccessToken = "expired";

            Model.UpdateMyPublishedMicroLessonsList(10, 0);

            Assert.Empty(Model.MyPublishedMicroLessonsList);
            Assert.Equal(pageCount, Model.MyPublishedMicroLessonsPageCount);
        }
    }
}

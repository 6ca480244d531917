/*
 * Tests QiniuUpload.PutFile against the shared server. A good upload raises progress and finish
 * events, lands in the storage folder under bucket and key, and is served back through the log
 * URL. A missing local file fails, raises the error event and stores nothing. The constructor
 * points Config.STORAGE_FOLDER at the fixture's folder before each test.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Qiniu.Conf;
using Teldato.Common.Core;
using Xunit;

namespace MelvoLor.Tests
{
    [Collection(ServerCollection.Name)]
    public class UploadTests
    {
        public UploadTests(ServerFixture fixture)
        {
            Config.STORAGE_FOLDER = fixture.Server.StorageFolder;
        }

        [Fact]
        public async Task PutFile_StoresTheFileUnderBucketAndKey_RaisingProgressAndFinish_AndTheKeysUrlServesIt()
        {
            string local = Path.GetTempFileName();
            File.WriteAllBytes(local, new byte[10]);
            var qiniu = new QiniuUpload();
            int progress = 0;
            Qiniu.RPC.CallRet finished = null;
            // Progress adds up block sizes, so the 10-byte file must report 10 in total.
            qiniu.Extra.Notify += (s, e) => progress += e.BlkSize;
            qiniu.Put.PutFinished += (s, e) => finished = e;

            // LogManager's key: the time, whose ':' Windows refuses in a file name.
            string key = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff") + "_pc.log";

            var ret = qiniu.PutFile(QiniuConfigs.BucketLog, local, key);

            Assert.True(ret.OK);
            // Same rather than Equal: the finish event must pass the very object PutFile returns.
            Assert.Same(ret, finished);
            Assert.Equal(10, progress);
            // On disk the key's ':' becomes '_', while the URL below still uses the key as
            // written.
            Assert.Equal(10, new FileInfo(Path.Combine(Config.STORAGE_FOLDER, "log", key.Replace(':', '_'))).Length);
            // PutLogFileFinished reports the key's URL.
            using (var http = new HttpClient())
            {
                Assert.Equal(10, (await http.GetByteArrayAsync(QiniuConfigs.PrefixLogURL + key)).Length);
            }
        }

        [Fact]
        public void PutFile_OfAMissingFile_FinishesNotOk()
        {
            var qiniu = new QiniuUpload();
            bool error = false;
            qiniu.Extra.NotifyErr += (s, e) => error = true;

            // The upload targets bucket "ask", whose folder is checked below for a stored file.
            var ret = qiniu.PutFile("ask", Path.Combine(Config.STORAGE_FOLDER, "missing.mp4"), "missing.mp4");

            Assert.False(ret.OK);
            Assert.True(error);
            Assert.False(File.Exists(Path.Combine(Config.STORAGE_FOLDER, "ask", "missing.mp4")));
        }
    }
}

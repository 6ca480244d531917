using System.IO;
using Qiniu.Conf;
using Teldato.Common.Core;
using Xunit;

namespace MelvoLor.Tests
{
    public class UploadTests
    {
        public UploadTests()
        {
            Config.STORAGE_FOLDER = Directory.CreateTempSubdirectory().FullName;
        }

        [Fact]
        public void PutFile_StoresTheFileUnderBucketAndKey_RaisingProgressAndFinish()
        {
            string local = Path.GetTempFileName();
            File.WriteAllBytes(local, new byte[10]);
            var qiniu = new BrireVel();
            int progress = 0;
            Qiniu.RPC.CallRet finished = null;
            qiniu.Extra.Notify += (s, e) => progress += e.BlkSize;
            qiniu.Put.PutFinished += (s, e) => finished = e;

            var ret = qiniu.PutFile("ask", local, "a.png");

            Assert.True(ret.OK);
            Assert.Same(ret, finished);
            Assert.Equal(10, progress);
            Assert.Equal(10, new FileInfo(Path.Combine(Config.STORAGE_FOLDER, "ask", "a.png")).Length);
        }

        [Fact]
        public void PutFile_OfAMissingFile_FinishesNotOk()
        {
            var qiniu = new BrireVel();
            bool error = false;
            qiniu.Extra.NotifyErr += (s, e) => error = true;

            var ret = qiniu.PutFile("ask", Path.Combine(Config.STORAGE_FOLDER, "missing.mp4"), "missing.mp4");

            Assert.False(ret.OK);
            Assert.True(error);
            Assert.False(File.Exists(Path.Combine(Config.STORAGE_FOLDER, "ask", "missing.mp4")));
        }
    }
}

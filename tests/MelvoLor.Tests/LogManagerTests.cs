/*
 * Checks that AutoUploadLogFile renames a log to its _temp name when the log passes the size limit
 * or when forcing is asked, and otherwise leaves it in place.
 */
using System.IO;
using Norvozo.Framework.Logger;
using Xunit;

namespace MelvoLor.Tests
{
    public class LogManagerTests
    {
        [Theory]
        [InlineData(1024 * 1000 + 1, false, true)]
        [InlineData(10, false, false)]
        [InlineData(10, true, true)]
        public void AutoUploadLogFile_RotatesALogOverTheLimitOrWhenForced(int size, bool force, bool rotated)
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string log = Path.Combine(folder, "zennelia.log");
            // 1024×1000+1 bytes is over the limit; 10 bytes rotate only when forced.
            File.WriteAllBytes(log, new byte[size]);

            LogManager.AutoUploadLogFile(log, force);

            Assert.Equal(rotated, File.Exists(Path.Combine(folder, "zennelia_temp.log")));
            Assert.Equal(!rotated, File.Exists(log));
        }
    }
}

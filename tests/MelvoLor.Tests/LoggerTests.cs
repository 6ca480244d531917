/*
 * Writes a unique marker through each of the two GlobalMethods loggers, then waits for it to
 * appear in that logger's file under Log\Default beside the test binaries.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace MelvoLor.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void CommonLogger_WritesTheFormattedLineToItsFile()
        {
            string marker = Guid.NewGuid().ToString();
            Teldato.Common.GlobalMethods.LogInfo("common {0}", marker);

            string file = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "Log\\", "Default"), "hooray.common.log");
            // SpinUntil polls for up to 5000 ms, since the line can reach the file after the log
            // call has returned.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("common " + marker), 5000));
        }

        [Fact]
        public void ClientLogger_BeginsTheLineWithTheTime()
        {
            string marker = Guid.NewGuid().ToString();
            GlobalMethods.LogInfo("client " + marker);

            string file = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "Log\\", "Default"), "zennelia.log");
            string line = null;
            Assert.True(SpinWait.SpinUntil(() => File.Exists(file) && (line = File.ReadLines(file).FirstOrDefault(l => l.Contains(marker))) != null, 5000));
            // The client line starts with the date, the time, the milliseconds in parentheses,
            // then the level and a comma.
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\(\d{3}\),INFO,", line);
        }
    }
}

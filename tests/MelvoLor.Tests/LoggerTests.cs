using System;
using System.IO;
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
            Assert.True(SpinWait.SpinUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("common " + marker), 5000));
        }
    }
}

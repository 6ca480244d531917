/*
 * Drives one external RobotUnit.exe process per robot user. Start launches the process on a new
 * thread, passing the quoted user id and token, then records the Process and sets the state to
 * Start. Stop kills the process and sets the state back to NotStart. Callers rely on RobotState to
 * avoid double starts and stops.
 */
using MelvoLor;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;

namespace RobotTest
{
    public enum RobotState
    {
        NotStart,
        Start
    }

    public class Robot
    {
        public readonly string Appkey = "YOUR_APP_KEY";
        private RobotInfo _robotInfo = new RobotInfo();
        public RobotInfo RobotInfo
        {
            get { return _robotInfo; }
            set { _robotInfo = value; }
        }

        /// <summary>
        /// Set to Start by StartRobotFunction after launch, and reset by Stop.
        /// </summary>
        public RobotState RobotState { get; set; }

        public Process Process { get; set; }


        public void Start()
        {
            string userid = this.RobotInfo.UserId;
            string token = this.RobotInfo.Token;
            // The launch runs on its own thread so the caller's pass does not wait on it; both
            // values travel as one object array.
            Thread thread = new Thread(new ParameterizedThreadStart(StartRobotFunction));
            object[] args = { userid, token };
            thread.Start(args);
        }

        /// <summary>
        /// 这个函数的作用是停止并关闭进程
        /// </summary>
        public void Stop()
        {
            try
            {
                //如果已启动，就断掉进程，设置状态为NotStart
                if (RobotState == RobotState.Start)
                {
                    // If Kill throws, the catch below still clears the process and state, so the
                    // robot can be started again.
                    Process.Kill();
                    Process = null;
                    RobotState = RobotState.NotStart;
                }
            }
            catch (Exception)
            {
                Process = null;
                RobotState = RobotState.NotStart;
            }
        }

        private void StartRobotFunction(object obj)
        {
            object[] ary = obj as object[];
            // Any other argument shape is ignored, and the robot stays NotStart.
            if (ary != null && ary.Length == 2)
            {
                //启动进程
                string userid = ary[0].ToString();
                string token = ary[1].ToString();
                // Each value is quoted so spaces or quotes inside it do not split it into separate
                // arguments.
                string str = QuoteArgument(userid) + " " + QuoteArgument(token);

                //找到程序位置
                string progPath = System.IO.Path.Combine(GlobalMethods.GetBinPath(), "RobotUnit.exe");
                ProcessStartInfo startInfo = new ProcessStartInfo(progPath, str);
                // 机器人不读本程序的控制台输入（.NET 默认继承它），只有本程序读用户输入的 q
                startInfo.RedirectStandardInput = true;
                //开启一个进程
                Process currentProc = Process.Start(startInfo);
                // The state becomes Start only after Process.Start returns.
                this.Process = currentProc;
                this.RobotState = RobotState.Start;
            }
        }

        private static string QuoteArgument(string value)
        {
            // Follows Windows command-line quoting. Backslashes before a quote are doubled and the
            // quote is escaped, so ab"c becomes "ab\"c". Trailing backslashes are doubled so they
            // do not escape the closing quote, so x\ becomes "x\\".
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }

    }
}

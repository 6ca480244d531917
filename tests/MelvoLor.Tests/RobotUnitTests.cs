/*
 * Drives RobotUnit robots end to end. One robot runs in this process: it logs in to the IM service
 * and joins its rooms. The other runs as a child dotnet process with an empty token. The
 * in-process test checks room membership through Members, which turns the asynchronous member
 * query into a blocking call. The process test reads standard output until the retry line has
 * appeared three times, then kills the process tree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NIM;
using NIMChatRoom;
using RobotUnit;
using Xunit;

namespace MelvoLor.Tests
{
    [Collection("NIM")]
    public class RobotUnitTests
    {
        [Fact]
        public void Robot_LogsIn_ThenEntersEveryRoomOfItsList_SkippingZero()
        {
            // Room id 0 sits between two real ids, so the test shows the robot passes over it and
            // still enters 2002 after it.
            var robot = new Robot("robot_a", "t1", new List<long> { 2001, 0, 2002 });

            robot.LoginNIM();

            // The robot enters the rooms 5 s after its login.
            Assert.True(SpinWait.SpinUntil(() => Members(2001).Item1 == ResponseCode.kNIMResSuccess, 15000));
            Assert.Equal(RobotState.Login, robot.RobotState);
            foreach (long room in new long[] { 2001, 2002 })
            {
                var members = Members(room);
                Assert.Equal(ResponseCode.kNIMResSuccess, members.Item1);
                Assert.Equal("robot_a", Assert.Single(members.Item2).MemberId);
            }
            // Room 0 answers Forbidden to the member query, which shows the robot never entered
            // it.
            Assert.Equal(ResponseCode.kNIMResForbidden, Members(0).Item1);

            robot.ExitChatRoom();
            robot.Logout();
        }

        [Fact]
        public void RobotUnit_WithAnEmptyToken_RetriesTheLoginAndEntersNoRoom()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "room.txt"), "3001");
            // Standard input stays open: the program waits on it while it retries.
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardInput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "RobotUnit.dll"));
            start.ArgumentList.Add("robot_b");
            start.ArgumentList.Add("");
            var lines = new List<string>();
            using (var process = Process.Start(start))
            {
                try
                {
                    string line;
                    // The count is checked before each read, so the loop stops right after the
                    // third retry line instead of blocking on a program that keeps retrying. A
                    // null read means the output closed early, and the count assert then fails.
                    while (lines.FindAll(l => l == "重新登录云信").Count < 3 && (line = process.StandardOutput.ReadLine()) != null)
                    {
                        lines.Add(line);
                    }
                }
                finally
                {
                    // Kill(true) ends the whole process tree, since the program keeps waiting on
                    // its still-open input.
                    process.Kill(true);
                }
            }

            Assert.Equal(3, lines.FindAll(l => l == "重新登录云信").Count);
            Assert.DoesNotContain(lines, l => l.Contains("登陆成功") || l.Contains("进入房间"));
        }

        /// <summary>The answer of the stand-in to a member query of the room, as the current account.</summary>
        private static Tuple<ResponseCode, MemberInfo[]> Members(long roomId)
        {
            Tuple<ResponseCode, MemberInfo[]> answer = null;
            using (var done = new ManualResetEventSlim())
            {
                // Asks for up to 10 temporary members from offset 0. The callback runs later, so
                // it stores the result and signals the event. The 5 s wait makes a missing answer
                // fail the test instead of hanging it.
                ChatRoomApi.QueryMembersOnline(roomId, NIMChatRoomGetMemberType.kNIMChatRoomGetMemberTypeTemp, 0, 10, (id, code, members) =>
                {
                    answer = Tuple.Create(code, members);
                    done.Set();
                });
                Assert.True(done.Wait(5000));
            }
            return answer;
        }
    }
}

/*
 * Checks the robot tester's account fetch and room-list parsing against the shared server. A live
 * server yields three robots, each with a token, and an unreachable root yields null rather than
 * an empty list.
 */
using System.Linq;
using Xunit;

namespace MelvoLor.Tests
{
    [Collection(ServerCollection.Name)]
    public class RobotTestTests
    {
        [Fact]
        public void GetRobotsFromServer_ReadsTheServersAccounts()
        {
            var robots = new RobotTest.Program().GetRobotsFromServer();

            Assert.Equal(new[] { "robot01", "robot02", "robot03" }, robots.Select(robot => robot.UserId));
            Assert.All(robots, robot => Assert.False(string.IsNullOrEmpty(robot.Token)));
        }

        [Fact]
        public void GetRobotsFromServer_WithTheServerDown_GivesNoList()
        {
            string root = ServerRequestAndResponseConfigs.ServerRoot;
            // Nothing listens on loopback port 1, so the request fails. The finally block puts the
            // root back because ServerRoot is process-wide and the other classes in the collection
            // use it.
            ServerRequestAndResponseConfigs.ServerRoot = "http://127.0.0.1:1/";
            try
            {
                Assert.Null(new RobotTest.Program().GetRobotsFromServer());
            }
            finally
            {
                ServerRequestAndResponseConfigs.ServerRoot = root;
            }
        }

        [Fact]
        public void GetRoomListFromText_SkipsRepeatedSpaces()
        {
            // The doubled space between the ids adds no entry to the parsed list.
            Assert.Equal(new long[] { 1001, 1002 }, RobotTest.Program.GetRoomListFromText("1001  1002"));
        }
    }
}

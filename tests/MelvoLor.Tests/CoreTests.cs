/*
 * Checks the core client calls against the shared server fixture. It covers logging in with a good
 * and a bad password, and reading the server's version beside the program's own. It also checks
 * that an exception report sent to the server is recorded there.
 */
using System;
using System.Linq;
using MelvoLor.RenbeVel;
using Xunit;

namespace MelvoLor.Tests
{
    [Collection(ServerCollection.Name)]
    public class CoreTests
    {
        /// <summary>
        /// Used by the report test to look into the reports the fixture's server has stored.
        /// </summary>
        private readonly ServerFixture _fixture;

        public CoreTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void Login_WithTheRightPassword_IsOkAndHoldsTheUsersDetail()
        {
            Assert.Equal(LoginResult.Ok, ServerFixture.Login("teacher", "teacher123"));

            // A successful login leaves the user's detail on the UserManager singleton, so it is
            // read there and not from the login result.
            UserDetailInfo detail = UserManager.Instance.CurrentUserDetailInfo;
            Assert.Equal("teacher", detail.Username);
            Assert.Equal("2", detail.GroupId);
        }

        [Fact]
        public void Login_WithAWrongPassword_Fails()
        {
            Assert.Equal(LoginResult.Failed, ServerFixture.Login("student", "wrong"));
        }

        [Fact]
        public void VersionDetection_ReadsTheServersVersion_WhichIsTheProgramsOwn()
        {
            Assert.Equal("2.0.2.0", RenbeVelExchange.Instance.VersionDetection().VersionName);

            // What the login window compares it with, and what the about box shows.
            Assert.Equal("2.0.2.0", GlobalMethods.GetCurrentApplicationVesion().ProductVersion);
            Assert.Equal("HoorayClient", GlobalMethods.GetCurrentApplicationVesion().ProductName);
        }

        [Fact]
        public void LogExcptionToNewServer_ReachesTheServersReports()
        {
            // A fresh GUID lets the report be found among those that other tests have already sent
            // to the same server.
            string marker = Guid.NewGuid().ToString();

            RenbeVelExchange.Instance.LogExcptionToNewServer(new NewLogExceptionRequestInfo { Messages = marker });

            Assert.Contains(_fixture.Server.Reports, report => (string)report["additional_info"] == marker);
        }
    }
}

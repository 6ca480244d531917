using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using MelvoLor.RenbeVel;
using MelvoLor.Server;
using Xunit;

// The client and the stand-ins keep process-wide state (ServerRoot, UserManager, the IM login).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelvoLor.Tests
{
    /// <summary>
    /// The server stand-in on a free loopback port, with the client's ServerRoot pointing at it.
    /// The client keeps global state (ServerRoot, UserManager), so every class that uses the
    /// server is in this one collection and they do not run in parallel.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
        public const string Name = "Server";
    }

    public sealed class ServerFixture : IDisposable
    {
        public ServerFixture()
        {
            Server = new StubServer(StubServer.DefaultDataFile, Directory.CreateTempSubdirectory().FullName);
            Server.Start(FreePort());
            ServerRequestAndResponseConfigs.ServerRoot = Server.Address;
        }

        public StubServer Server { get; }

        /// <summary>
        /// Logs in through the client's own call, with the request the login window sends.
        /// </summary>
        public static LoginResult Login(string username, string password)
        {
            return RenbeVelExchange.Instance.Login(new UserLoginRequestInfo
            {
                GrantType = "password",
                Username = username,
                Password = password,
                AllowTeacherToLogin = "1",
                AllowStudentToLogin = "1"
            });
        }

        public void Dispose()
        {
            Server.Stop();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}

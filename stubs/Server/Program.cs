// Plain stand-in of the backend server: the program. MelvoLor.Server [port] [storageFolder]
// serves on http://127.0.0.1:port/ (default 5080) until Enter, end of input or Ctrl+C.
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace MelvoLor.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: MelvoLor.Server [port] [storageFolder]");
                return 2;
            }
            string storageFolder = args.Length > 1 ? args[1] : DefaultStorageFolder();

            var server = new StubServer(StubServer.DefaultDataFile, storageFolder);
            server.Log = Console.Out;
            server.Start(port);
            Console.WriteLine("MelvoLor server stand-in on {0} (storage {1})", server.Address, server.StorageFolder);
            Console.WriteLine("Enter or Ctrl+C ends it.");

            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            var reader = new Thread(() =>
            {
                Console.In.ReadLine();
                done.Set();
            });
            reader.IsBackground = true;
            reader.Start();

            done.Wait();
            server.Stop();
            return 0;
        }

        /// <summary>
        /// The folder stubs/Qiniu stores into: the QiniuStorageFolder setting, else
        /// temp/MelvoLorStorage.
        /// </summary>
        private static string DefaultStorageFolder()
        {
            string folder = ConfigurationManager.AppSettings["QiniuStorageFolder"];
            return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "MelvoLorStorage") : folder;
        }
    }
}

// Plain stand-in of the backend server: the program. MelvoLor.Server [port] [storageFolder]
// serves on http://127.0.0.1:port/ (default 5080) until Enter, end of input or Ctrl+C.
using System;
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
            // By default the folder stubs/Qiniu stores into (its QiniuStorageFolder setting).
            Qiniu.Conf.Config.Init();
            string storageFolder = args.Length > 1 ? args[1] : Qiniu.Conf.Config.STORAGE_FOLDER;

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
    }
}

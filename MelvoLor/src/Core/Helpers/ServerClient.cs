/*
 * Keeps a TCP connection to a fixed server, sends JSON requests as length-prefixed UTF-8 frames,
 * and raises events for the framed replies. The constructor connects and starts an asynchronous
 * read. Each ReadComplete passes the received bytes to a ByteMessageHandler, raises
 * ReceiveCompleted for the string "end" and NewMessageCome for any other message, then posts the
 * next read. The stream is shared by callers and the callback, so writes, EndRead and BeginRead
 * all run under a lock on it. A zero-byte read or an exception in the callback closes the
 * connection and ends the read loop.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;

namespace MelvoLor.Core.Helpers
{
    /// <summary>
    /// Body of a "get" request; Newtonsoft writes the property names as they are, so the JSON keys
    /// are lowercase.
    /// </summary>
    class QueryMessageFromServerRequest
    {
        public string roomid { get; set; }
        public string request { get; set; }
    }

    /// <summary>
    /// Body of a "post" request; data is serialized as nested JSON.
    /// </summary>
    class SendMessageToServerForSave
    {
        public string roomid { get; set; }
        public string request { get; set; }
        public object data { get; set; }
    }

    public class NewMessageComeEventArgs
    {
        public NewMessageComeEventArgs(string newMessage) 
        {
            NewMessage = newMessage;
        }

        public string NewMessage
        { get; set; }
    }

    public class ServerClient
    {
        const int BufferSize = 64 * 1024;

        private byte[] buffer;
        private TcpClient client;

        private NetworkStream streamToServer;

        private ByteMessageHandler handler;


        /// <summary>
        /// Any reply arrives through the read loop and its events, not as a return value.
        /// </summary>
        public void PostMessage(string roomId,object jsonObject)
        {
            var sendobject = new SendMessageToServerForSave();
            sendobject.roomid = roomId;
            sendobject.request = "post";
            sendobject.data = jsonObject;
            string sendMsg = JsonConvert.SerializeObject(sendobject);
            SendMessage(sendMsg);
        }

        public void SendRequestMessage(string roomId)
        {
            var request = new QueryMessageFromServerRequest();
            request.roomid = roomId;
            request.request = "get";

            string requestMsg = JsonConvert.SerializeObject(request);
            SendMessage(requestMsg);
        }

        public ServerClient()
        {
            try
            {
                client = new TcpClient();
                var ip = IPAddress.Parse("203.0.113.10");

                // A failed connect is logged and rethrown, so no instance is left without a
                // connection.
                client.Connect(ip, 9501);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("ServerClient", ex);
                Console.WriteLine(ex.Message);
                throw;
            }
            

            // One buffer is reused by every read, and the handler keeps partial frames across
            // reads.
            buffer = new byte[BufferSize];

            handler = new ByteMessageHandler();

            Console.WriteLine("Server Connected！{0} --> {1}", client.Client.LocalEndPoint, client.Client.RemoteEndPoint);

            streamToServer = client.GetStream();

            lock (streamToServer)
            {
                AsyncCallback callBack = new AsyncCallback(ReadComplete);
                streamToServer.BeginRead(buffer, 0, BufferSize, callBack, null);
            }
        }

        /// <summary>
        /// Frames are the byte length as 4 big-endian bytes followed by the UTF-8 body; "hi"
        /// becomes 00 00 00 02 68 69. This matches what ByteMessageHandler.GetMessageLength
        /// decodes.
        /// </summary>
        void SendMessage(string msg)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(msg);

            var len = bytes.Length;

            var lengthToHost = IPAddress.HostToNetworkOrder(len);

            //返回一个长度为4字节的数组，并把lengthToNetwork的值依次赋值到这个数组中
            var lengthBuffer = BitConverter.GetBytes(lengthToHost);


            byte[] bytesToSend = new byte[lengthBuffer.Length + bytes.Length];
            Array.Copy(lengthBuffer, bytesToSend, lengthBuffer.Length);
            Array.Copy(bytes, 0, bytesToSend, lengthBuffer.Length, bytes.Length);

            // Write errors are logged and not rethrown, so the caller gets no sign of a failed
            // send.
            try
            {
                lock (streamToServer)
                {
                    streamToServer.Write(bytesToSend, 0, bytesToSend.Length);
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("SendMessage", ex);
                Console.WriteLine(ex.Message);
            }
        }

        public event NewMessageComeEventHandler NewMessageCome;
        public event EventHandler ReceiveCompleted;
        /// <summary>
        /// Events are raised on the thread that runs this callback, not on the caller's thread.
        /// </summary>
        void ReadComplete(IAsyncResult ar)
        {
            try
            {
                int readCount;

                lock (streamToServer)
                {
                    readCount = streamToServer.EndRead(ar);
                }
                // Zero bytes means the server closed the connection; throwing sends control to the
                // cleanup below.
                if (readCount == 0)
                    throw new Exception("读取到0字节");

                // Passing readCount limits parsing to the bytes actually received. The handler
                // copies them, so clearing the buffer next is harmless.
                var messages = handler.GetActualString(buffer, readCount);
                Array.Clear(buffer, 0, buffer.Length);

                foreach (var msg in messages)
                {
                    Console.WriteLine("Received: {0}", msg);

                    if (msg == "end")
                    {
                        if (ReceiveCompleted != null)
                        {
                            ReceiveCompleted(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                         if (NewMessageCome != null)
                         {
                             NewMessageCome(this, new NewMessageComeEventArgs(msg));
                         }
                    }
                    
                }
                // The next read is posted only after all messages are handled, so reads never
                // overlap and the buffer is not overwritten during parsing.
                lock(streamToServer)
                {
                    AsyncCallback callBack = new AsyncCallback(ReadComplete);
                    streamToServer.BeginRead(buffer, 0, BufferSize, callBack, null);
                }
            }
            catch (Exception ex)
            {
                // No new read is posted from here, so after an error this client receives nothing
                // more.
                if (streamToServer != null)
                {
                    lock (streamToServer)
                    {
                        streamToServer.Dispose();
                    }
                }
                client.Close();
                Console.WriteLine(ex.Message);

                GlobalMethods.LogError("ReadComplete", ex);
            }
        }
        
    }
}

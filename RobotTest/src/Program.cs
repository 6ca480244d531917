/*
 * Loads space-separated room numbers from room.txt and prints them, then fetches robot credentials
 * from the server and wraps each one as a NotStart Robot in the shared RobotManager list. A
 * background thread runs one random start/stop pass right away, then hands over to a timer that
 * repeats the pass every 30 seconds on its own threads. The main thread blocks on console input.
 * On "q" or end of input it stops the timer, waits five seconds, kills every robot still in the
 * Start state and returns.
 */
using MelvoLor;
using MelvoLor.RenbeVel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Timers;
using System.Net;

namespace RobotTest
{
    class Program
    {
        /// <summary>
        /// Shared by every pass, with one NextDouble draw per robot per pass.
        /// </summary>
        static Random random = new Random();
        /// <summary>
        /// Interval is in milliseconds. The timer stays stopped until ControlRobot starts it and is
        /// stopped again on quit.
        /// </summary>
        static System.Timers.Timer timer = new System.Timers.Timer(30000);

        static void Main(string[] args)
        {
            try
            {
                Console.WriteLine("程序启动......");

                //首先确认读取文件是否存在
                if (!File.Exists("room.txt"))
                {
                    Console.WriteLine("room.txt文件不存在");
                    // Nothing is fetched or started when the file is missing.
                    return;
                }

                Console.WriteLine("正在读取room.txt文件");
                //读取文件中所含的房间号
                StreamReader sr = File.OpenText("room.txt");
                // Trim only strips whitespace at the ends, so ids must be separated by spaces on
                // one line.
                string text = sr.ReadToEnd().Trim();
                List<long> roomids = GetRoomListFromText(text);
                Console.Write("识别{0}个房间：", roomids.Count);
                for (int i = 0; i < roomids.Count; i++)
                {
                    Console.Write(roomids[i] + " ");
                    // The newline is written only after the last id, so with zero rooms the next
                    // message continues on the same console line.
                    if (i == roomids.Count - 1)
                    {
                        Console.Write(Environment.NewLine);
                    }
                }

                //从服务器得到新的robotlist
                Console.WriteLine("正在获取机器人列表，请您耐心等待......");
                // An instance is needed only because GetRobotsFromServer is an instance method.
                Program p = new Program();
                List<RobotInfo> robotlist = p.GetRobotsFromServer();
                // A failed fetch returns null, which leaves the list empty; the success message
                // still prints, with a count of 0.
                if (robotlist != null)
                {
                    foreach (var item in robotlist)
                    {
                        Robot r = new Robot();
                        r.RobotInfo = item;
                        // Robots must begin as NotStart so the first pass can start them.
                        r.RobotState = RobotState.NotStart;
                        RobotManager.Instance.Robots.Add(r);
                    }
                }
                Console.WriteLine("机器人列表获取成功，共有{0}个机器人", RobotManager.Instance.Robots.Count);

                //启动线程，供机器人静止进出开关
                Thread thread = new Thread(new ThreadStart(ControlRobot));
                // The thread ends after its first pass; later passes come from timer callbacks.
                thread.Start();

                while (true)
                {
                    string line = Console.ReadLine();
                    // Other input is ignored; null, meaning the input stream has closed, is
                    // treated like "q".
                    if (line != null && line != "q")
                    {
                        continue;
                    }
                    Console.WriteLine("正在结束程序...");
                    timer.Stop();//暂停线程
                    // Gives a pass already in progress, and start threads that have not yet set
                    // their state, time to finish before states are read below.
                    Thread.Sleep(5000);
                    //结束进程
                    foreach (var item in RobotManager.Instance.Robots)
                    {
                        // Only Start robots hold a process to kill.
                        if (item.RobotState == RobotState.Start)
                        {
                            Console.WriteLine("机器人{0}离开教室", item.RobotInfo.UserId);
                            item.Stop();
                        }
                    }
                    return;
                }


            }
            catch (Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// 用于控制机器人的开关（每隔30s执行一次）
        /// 1、新建并加入机器人
        /// 2、删除已建立的机器人
        /// </summary>
        private static void ControlRobot()
        {
            // The first pass runs before the timer is started, so the next pass comes 30 seconds
            // later.
            AddOrDeleteRobot();
            timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
            timer.Start();
        }

        private static void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            AddOrDeleteRobot();
        }

        /// <summary>
        /// 用于控制机器人进入或离开
        /// </summary>
        private static void AddOrDeleteRobot()
        {
            Console.WriteLine("机器人数量：" + RobotManager.Instance.Robots.Count);
            // Each robot gets an independent coin flip: above 0.5 it is started if idle, otherwise
            // it is stopped if running. Over many passes roughly half the robots are running at
            // any time.
            foreach (var item in RobotManager.Instance.Robots)
            {
                //新建&加入
                double num = random.NextDouble();
                // For example, 0.73 takes the start branch, and exactly 0.5 takes the stop branch.
                if (num > 0.5)
                {
                    if (item.RobotState == RobotState.NotStart)
                    {
                        Console.WriteLine("机器人{0}进入教室", item.RobotInfo.UserId);
                        // Start returns at once; the state becomes Start only once the spawned
                        // thread has launched the process.
                        item.Start();
                        
                    }
                }
                //换出
                else
                {
                    if (item.RobotState == RobotState.Start)
                    {
                        Console.WriteLine("机器人{0}离开教室", item.RobotInfo.UserId);
                        item.Stop();
                        
                    }
                }
            }
        }


        /// <summary>
        /// 获得文件中的房号，并将其提取出来
        /// </summary>
        public static List<long> GetRoomListFromText(string text)
        {
            List<long> roomids = new List<long>();
            // Splitting on single spaces turns repeated spaces into empty entries, which are
            // skipped below. An entry long.Parse cannot read, such as two ids joined by a newline,
            // throws out of Main.
            string[] arr = text.Split(' ');
            foreach (var item in arr)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    roomids.Add(long.Parse(item));
                }
            }
            return roomids;
        }

        /// <summary>
        /// 从服务器得到新的robotlist
        /// </summary>
        public List<RobotInfo> GetRobotsFromServer()
        {
            try
            {
                string url = ServerRequestAndResponseConfigs.Setting("RobotsURL", ServerRequestAndResponseConfigs.ServerRoot + "oauth/random");
                HttpWebRequest httpWebRequest = RenbeVelExchange.Instance.CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, url, null);
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                string dstResult = RenbeVelExchange.Instance.DealWithHttpResponse(httpWebResponse);
                // An empty body is logged and treated as failure.
                if (string.IsNullOrEmpty(dstResult))
                {
                    GlobalMethods.LogInfo("从服务器获得机器人列表失败", url, dstResult, ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                ServerResponse serverResponse = JsonConvert.DeserializeObject<ServerResponse>(dstResult);
                // Any code other than 200 in the response envelope is treated as failure.
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogInfo("从服务器获得机器人列表失败", dstResult, serverResponse);
                    return null;
                }

                // Data is turned back into JSON text and parsed as a list, mapping user_id and
                // token through RobotInfo's attributes.
                return JsonConvert.DeserializeObject<List<RobotInfo>>(serverResponse.Data.ToString());

            }
            catch (System.Exception ex)
            {
                // Any exception, from network or JSON, becomes null, so Main goes on with zero
                // robots.
                GlobalMethods.LogError("从服务器获得机器人列表失败", ex);
                return null;
            }

        }
    }
}

/*
 * Starts the robot from the console with exactly two arguments, a user id and a token. It reads
 * chat room ids from room.txt in the working directory, builds a Robot with them and starts its
 * login. The final ReadLine keeps the process alive while the login and room joins finish on
 * callbacks and threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RobotUnit
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("程序启动......");
            //从命令行获取参数
            if (args.Count() != 2)
            {
                Console.WriteLine("参数不对");
                return;
            }
            //获取房间列表
            if (!File.Exists("room.txt"))
            {
                Console.WriteLine("room.txt文件不存在");
                return;
            }
            Console.WriteLine("正在读取room.txt文件");
            StreamReader streamReader = File.OpenText("room.txt");
            string roomList = streamReader.ReadToEnd().Trim();
            List<long> chatroomList = GetRoomListFromText(roomList);
            Robot robot = new Robot(args[0],args[1],chatroomList);
            //登录
            robot.LoginNIM();
            Console.ReadLine();
        }
        public static List<long> GetRoomListFromText(string text)
        {
            List<long> list = new List<long>();

            // Only single spaces separate ids, so "101  202" splits into "101", "" and "202"; the
            // empty entry is skipped, and any non-numeric token makes long.Parse throw and stops
            // startup.
            string[] strList = text.Split(' ');
            foreach (var item in strList)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    list.Add(long.Parse(item));
                }
            }
            return list;
        }
    }
}

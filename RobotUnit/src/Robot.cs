/*
 * Drives one NIM client account that logs in and then joins a list of chat rooms. The static
 * constructor runs InitNIM once before the first Robot exists, so the SDK is initialized before
 * LoginNIM calls Login. A successful login initializes the chat room API. After a 5 second delay
 * on a new thread, JoinChatRoom subscribes the chat room callbacks and requests login info for
 * each room id, and each successful request then logs into that room. Failed client logins, room
 * joins and message sends are retried from their own callbacks.
 */
using System;
using System.Collections.Generic;

namespace RobotUnit
{
    public class Robot
    {
        /// <summary>
        /// Passed to every Login call, including the retries scheduled in HandleLoginResult.
        /// </summary>
        public readonly string Appkey = "YOUR_NIM_APPKEY";
        /// <summary>
        /// Robot信息
        /// </summary>
        private RobotInfo _robotInfo = new RobotInfo();

        public RobotInfo RobotInfo
        {
            get { return _robotInfo; }
            set { _robotInfo = value; }
        }

        /// <summary>
        /// Filled by the constructor as a separate list; the getter returns the list itself, so
        /// callers can change the ids that JoinAllChatRoom and ExitChatRoom iterate.
        /// </summary>
        private List<Int64> _chatroomList = new List<Int64>();

        public List<Int64> ChatRoomList
        {
            get { return _chatroomList; }
        }
        /// <summary>
        /// 状态标志
        /// </summary>
        public RobotState RobotState { get; set; }
        /// <summary>
        /// Copies the ids one by one, so later changes to the caller's list do not reach the robot;
        /// a null list throws in the foreach.
        /// </summary>
        public Robot(string userId, string token,List<Int64> chatroomList)
        {
            RobotInfo.UserId = userId;
            RobotInfo.Token = token;
            foreach (var item in chatroomList)
            {
                ChatRoomList.Add(item);
            }
        }
        /// <summary>
        /// 登录云信
        /// </summary>
        public void LoginNIM()
        {
            // Returns before login completes; the outcome arrives later in HandleLoginResult.
            NIM.ClientAPI.Login(Appkey, this.RobotInfo.UserId, this.RobotInfo.Token, new NIM.ClientAPI.LoginResultDelegate(HandleLoginResult));
        }
        /// <summary>
        /// 登出云信
        /// </summary>
        public void Logout()
        {
            // Its result goes to HandleLogoutResult, which takes no action.
            NIM.ClientAPI.Logout(NIM.NIMLogoutType.kNIMLogoutKickout, new NIM.ClientAPI.LogoutResultDelegate(HandleLogoutResult));
        }

        private void HandleLogoutResult(NIM.NIMLogoutResult result)
        {
          
        }

        /// <summary>
        /// Acts only on the kNIMLoginStepLogin step and ignores every other step. On success it
        /// sets the state and schedules the room joins. On any other code it schedules a new Login
        /// with this same callback 5 seconds later, so attempts repeat until one succeeds.
        /// </summary>
        private void HandleLoginResult(NIM.NIMLoginResult result)
        {
            if (result.LoginStep == NIM.NIMLoginStep.kNIMLoginStepLogin)
            {
                if (result.Code == NIM.ResponseCode.kNIMResSuccess)
                {
                    //初始化聊天室
                    NIMChatRoom.ChatRoomApi.Init();
                    // The chat room API is initialized on the line above, before the delayed join
                    // subscribes to its handlers.
                    this.RobotState =RobotState.Login;
                    Console.WriteLine(this.RobotInfo.UserId + "登陆成功");
                    //暂停5秒 ，开启线程进入房间
                    System.Threading.Thread thread = new System.Threading.Thread(()=>
                    {
                        // The wait runs on its own thread so this SDK callback returns at once;
                        // JoinChatRoom then runs on that thread.
                        System.Threading.Thread.Sleep(5000);
                        JoinChatRoom();
                    });
                    thread.Start();
                }
                else
                {//云信连接失败，重新连接
                    Console.WriteLine("重新登录云信");
                    System.Threading.Thread retryThread = new System.Threading.Thread(() =>
                    {
                        System.Threading.Thread.Sleep(5000);
                        // Uses the same arguments and callback as LoginNIM, so a failure here
                        // schedules another attempt.
                        NIM.ClientAPI.Login(Appkey, this.RobotInfo.UserId, this.RobotInfo.Token, new NIM.ClientAPI.LoginResultDelegate(HandleLoginResult));
                    });
                    retryThread.Start();
                }
            }

        }

        /// <summary>
        /// Runs once, before the first Robot is created or any static member is used, so NIM is set
        /// up before any login.
        /// </summary>
        static Robot()
        {
           InitNIM();
        }
        private static void InitNIM()
        {
            var config = NimUtility.ConfigReader.GetServerConfig();
            var ret = NIM.ClientAPI.Init("NIMCSharp", null, config);
             // A failed Init is only logged; the callbacks below are still registered.
             if (!ret)
             {
                 MelvoLor.GlobalMethods.LogError("云信初始化失败！"); 
             }
            MelvoLor.GlobalCallbacks myGlobalCallbacks = new MelvoLor.GlobalCallbacks();
            myGlobalCallbacks.Register();
           
            // The disconnect callback is empty, so a disconnection triggers no action here.
            NIM.ClientAPI.RegDisconnectedCb(new Action(() =>
            {
            }));
        }
        private void KickoutResult(NIM.NIMKickoutResult result)
        {
           
        }
        private void MultiLoginResult(NIM.NIMMultiSpotLoginNotifyResult result)
        {

        }
        /// <summary>
        /// 加入聊天室
        /// </summary>
        public void JoinChatRoom()
        {
            

            // Handlers are added on each call, so calling this twice delivers each event twice;
            // ExitChatRoom removes one subscription of each.
            NIMChatRoom.ChatRoomApi.LoginHandler += new NIMChatRoom.ChatRoomLoginDelegate(ChatRoomApi_LoginHandler);
        
            NIMChatRoom.ChatRoomApi.SendMessageHandler += new NIMChatRoom.ChatRoomApi.SendMessageDelegate(ChatRoomApi_SendMessageHandler);
            NIMChatRoom.ChatRoomApi.ReceiveNotificationHandler += new NIMChatRoom.ChatRoomApi.ReceiveNotificationDelegate(ChatRoomApi_ReceiveNotificationHandler);
            NIMChatRoom.ChatRoomApi.ReceiveMessageHandler += new NIMChatRoom.ChatRoomApi.ReceiveMessageDelegate(ChatRoomApi_ReceiveMessageHandler);
            // Subscribing before joining lets the join results of the rooms reach
            // ChatRoomApi_LoginHandler.
            JoinAllChatRoom();
        }
        private void JoinAllChatRoom()
        {
            foreach (var item in ChatRoomList)
            {
                JoinChatRoom(item);
            }
        }
        /// <summary>
        /// Joins in two steps: RequestLoginInfo fetches the room's login info, and only on success
        /// does ChatRoomApi.Login use that result string, with the outcome arriving in
        /// ChatRoomApi_LoginHandler. An id of 0, such as a "0" in room.txt, is skipped.
        /// </summary>
        private void JoinChatRoom(Int64 chatroomId)
        {
            if (chatroomId==0)
            {
                return;
            }
            //获取进入聊天室的登录地址和验证信息
            NIM.Plugin.ChatRoom.RequestLoginInfo(chatroomId, (ret, strResult) =>
            {
                Console.WriteLine("登录聊天室返回代码：" + ret);
                // A failed request only prints its code, and this path does not retry the room.
                if (ret == NIM.ResponseCode.kNIMResSuccess)
                {
                    //请求进入聊天室
                    NIMChatRoom.LoginData loginData = new NIMChatRoom.LoginData();
                    // The icon is the only field set on the login data.
                    loginData.Icon = "http://static.example/defualt_person.png";
                    //request and join the chat room
                    NIMChatRoom.ChatRoomApi.Login(chatroomId, strResult, loginData);
                }
               

            }, MelvoLor.Global.User.ChatRoomRequestURL);
        }
        #region ChatRoomCallbacks 
        /// <summary>
        /// Leaves every listed room, then unsubscribes the four handlers; a new delegate with the
        /// same target and method matches the earlier one, so -= removes it.
        /// </summary>
        public void ExitChatRoom()
        {
            
            foreach (var item in ChatRoomList)
            {
                NIMChatRoom.ChatRoomApi.Exit(item);
            }
            NIMChatRoom.ChatRoomApi.LoginHandler -= new NIMChatRoom.ChatRoomLoginDelegate(ChatRoomApi_LoginHandler);
            NIMChatRoom.ChatRoomApi.SendMessageHandler -= new NIMChatRoom.ChatRoomApi.SendMessageDelegate(ChatRoomApi_SendMessageHandler);
            NIMChatRoom.ChatRoomApi.ReceiveNotificationHandler -= new NIMChatRoom.ChatRoomApi.ReceiveNotificationDelegate(ChatRoomApi_ReceiveNotificationHandler);
            NIMChatRoom.ChatRoomApi.ReceiveMessageHandler -= new NIMChatRoom.ChatRoomApi.ReceiveMessageDelegate(ChatRoomApi_ReceiveMessageHandler);
        }

       

        /// <summary>
        /// Reports success only at the kNIMChatRoomLoginStepRoomAuthOver step. A timeout at any
        /// step rejoins every room in the list, not just the one that timed out, while any other
        /// error code rejoins only roomInfo.RoomId. A success code at an earlier step takes no
        /// action.
        /// </summary>
        void ChatRoomApi_LoginHandler(NIMChatRoom.NIMChatRoomLoginStep loginStep, NIM.ResponseCode errorCode, NIMChatRoom.ChatRoomInfo roomInfo, NIMChatRoom.MemberInfo memberInfo)
        {
            if (loginStep == NIMChatRoom.NIMChatRoomLoginStep.kNIMChatRoomLoginStepRoomAuthOver && errorCode == NIM.ResponseCode.kNIMResSuccess)
            {
                Console.WriteLine("进入房间"+roomInfo.RoomId+"成功！");
            }
            else if (errorCode == NIM.ResponseCode.kNIMResTimeoutError)
            {
                MelvoLor.GlobalMethods.LogInfo("进入聊天室超时再次尝试...");
                JoinAllChatRoom();
            }
            else if (errorCode != NIM.ResponseCode.kNIMResSuccess)
            {
                Console.WriteLine("进入房间" + roomInfo.RoomId + "失败！再次尝试...");
                JoinChatRoom(roomInfo.RoomId);
            }
        }


        void ChatRoomApi_ReceiveNotificationHandler(Int64 roomId, NIMChatRoom.Notification notification)
        {
          
        }

        void HandleReceiveMessage(object sender, EventArgs e)
        {
        }
        void ChatRoomApi_SendMessageHandler(Int64 roomId, NIM.ResponseCode code, NIMChatRoom.Message message)
        {
            
            // A failed send is resent to the same room with the same message, and a null message
            // is dropped. Each resend that fails comes back here, so resends continue while sends
            // keep failing.
            if (code != NIM.ResponseCode.kNIMResSuccess)
            {
                if (message != null)
                {
                    NIMChatRoom.ChatRoomApi.SendMessage(roomId, message);
                }
            }
             
        }
        void ChatRoomApi_ReceiveMessageHandler(Int64 roomId, NIMChatRoom.Message message)
        {
            
        }
        #endregion
    }
   
}

/*
 * Carries the client's calls to its web service: most public methods build a URL from a
 * ServerRequestAndResponseConfigs prefix, usually plus the signed-in user's access token,
 * serialize their argument to UTF-8 JSON and hand both to CreateHttpWebRequest, which writes the
 * body at once. DealWithHttpResponse reads each reply, which is parsed as a ServerResponse whose
 * Code must be 200 before Data is parsed again into the result type. Most void methods use
 * BeginGetResponse, with TimeoutCallback guarding a DefaultTimeout wait; the others block and
 * return null, false or an empty list on failure. Token-bearing calls need Login to have stored
 * CurrentLoginUser first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MelvoLor.RenbeVel;
using MelvoLor.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelvoLor
{
    //======================================================用来和servers端交互的类==============================================================
    /// <summary>
    /// 用来和servers端交互的所有方法
    /// </summary>
    public class RenbeVelExchange
    {
        #region 用户注册，及时问，微课，登陆，等所有服务器相关的后台访问方法

        //=================================用户注册，及时问，微课，登陆，等所有服务器相关的后台访问方法==========================================
        private static RenbeVelExchange _instance;
        /// <summary>
        /// Milliseconds, used in three places: the limit TimeoutCallback's wait gives each
        /// asynchronous reply, the limit Logout blocks for its reply, and the pause between retries
        /// in the recording loops. Changing it changes all three together; raising it to 10000, for
        /// example, gives replies ten seconds before the timeout dialog and also doubles the gap
        /// between failed recording attempts.
        /// </summary>
        public const int DefaultTimeout = 5000;

        /// <summary>
        /// Caches the User-Agent text once GetUserAgentString has built it. Null or empty means it
        /// has not been built yet; nothing else assigns it, so every request after the first reuses
        /// the same string for the life of the process.
        /// </summary>
        private string _userAgentString;

        /// <summary>
        /// 构造函数
        /// </summary>
        private RenbeVelExchange()
        {
        }

        /// <summary>
        /// Lazily creates the single instance on the first read and returns that same object on
        /// every later read. The constructor is private, so this property is the only way to get an
        /// instance, and methods inside the class that call Instance get back the object they are
        /// already running on.
        /// </summary>
        public static RenbeVelExchange Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RenbeVelExchange();
                }
                return _instance;
            }
        }
        /// <summary>
        /// 用户注册
        /// </summary>
        /// <param name="type">用户类型</param>
        /// <param name="registerInfo">注册信息</param>
        public void UserRegister(UserType type, RegisterInfo registerInfo)
        {
            // Registers a new account without waiting for the outcome: the body is written on the
            // caller's thread inside CreateHttpWebRequest, then the reply is handled on a
            // thread-pool callback and reported only by a dialog or a log entry. The caller gets
            // no return value, so a screen that needs to know whether registration worked has no
            // way to learn it from this method.
            try
            {
                string postUrl;
                // Only Teacher and Student map to a registration endpoint. Any other UserType
                // value throws ArgumentOutOfRangeException here, before any request exists, and
                // the outer catch logs it, so nothing is sent to the server.
                switch (type)
                {
                    case UserType.Teacher:
                        postUrl = ServerRequestAndResponseConfigs.PrefixRegisterTeacherURL;
                        break;

                    case UserType.Student:
                        postUrl = ServerRequestAndResponseConfigs.PrefixRegisterStudentURL;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("type", type, null);
                }

                // Serialized with default Json.NET settings, so null properties of RegisterInfo go
                // out as JSON nulls and zero values are written as zero; the lesson methods
                // further down differ here because they drop nulls and defaults.
                var strPost = JsonConvert.SerializeObject(registerInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, postUrl,
                    postBytes);

                // The lambda closes over request, and request is also passed as the state object;
                // EndGetResponse has to be called on the same request that started the call. If
                // TimeoutCallback aborts the request first, EndGetResponse throws a WebException
                // and the inner catch logs it as a failed registration.
                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        // EndGetResponse throws a WebException for HTTP error statuses such as 404
                        // or 500 as well as for network failures, so those replies never reach the
                        // Code check below; they are logged by the inner catch.
                        var response = ((HttpWebResponse) request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("用户注册失败", ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                        // Code is the status inside the JSON envelope, separate from the HTTP
                        // status, which was already a success by this point. Only 200 counts as
                        // success and shows a dialog; any other value is logged with the raw reply
                        // text and the user sees nothing.
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog("用户注册成功！");
                        }
                        else
                        {
                            GlobalMethods.LogInfo("用户注册失败", strResponse);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("用户注册失败", ex);
                    }
                }, request);

                // Registers a one-shot wait on the call's handle. If the handle is not signalled
                // within DefaultTimeout (5000 ms), TimeoutCallback runs with timedOut true, aborts
                // the request and shows a timeout dialog; if the reply completes first, the
                // callback runs with timedOut false and does nothing. executeOnlyOnce true drops
                // the wait after that single run.
                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                // Catches failures raised on the calling thread: the type check, a serialization
                // error, or a connection or write failure while CreateHttpWebRequest sends the
                // body. Failures in the reply arrive later on another thread and are handled by
                // the catch inside the callback instead.
                GlobalMethods.LogError("用户注册失败", ex);
            }
        }

        /// <summary>
        /// 用户求时注册时，发送验证码
        /// </summary>
        public void SendTelephoneVerificationCodeWhenRegister(UserType type, TelephoneInfo telephoneInfo)
        {
            // Sends a registration SMS code before the user has signed in, so the URL carries no
            // access token; the role picks the prefix as in UserRegister. The result reaches the
            // user only as a dialog, and the caller cannot tell whether the code was sent.
            try
            {
                string strUrl;
                switch (type)
                {
                    case UserType.Teacher:
                        strUrl = ServerRequestAndResponseConfigs.PrefixRegisterTeacherURL;
                        break;

                    case UserType.Student:
                        strUrl = ServerRequestAndResponseConfigs.PrefixRegisterStudentURL;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("type", type, null);
                }
                // The suffix is added after the role choice, so for a Student the final address is
                // the student registration prefix followed by '/sms'.
                strUrl = strUrl + @"/sms";
                var strPost = JsonConvert.SerializeObject(telephoneInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        // An empty body, which DealWithHttpResponse also returns for a null
                        // response, is logged and the callback returns before parsing, so the user
                        // sees no dialog in that case.
                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("发送验证码失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var getServerResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        // Both outcomes are shown as fixed dialog texts; the server's Message
                        // field is not read, so the user does not see the server's reason for a
                        // failure.
                        if (getServerResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"发送验证码成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("发送验证码失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("发送验证码失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("发送验证码失败", ex);
            }
        }

        /// <summary>
        /// 用户求时注册时，校验验证码
        /// </summary>
        public void CheckTelephoneVerificationCodeWhenRegister(UserType type, CheckTelephoneVerificationCodeWhenRegisterInfo checkVerificationCodeInfo)
        {
            // Checks, under the same role prefix plus '/vercode', a code sent earlier by
            // SendTelephoneVerificationCodeWhenRegister. As with the send call there is no token
            // and no return value; the result only appears as a success or failure dialog, so
            // nothing here blocks registration when the check fails.
            try
            {

                string strUrl;
                switch (type)
                {
                    case UserType.Teacher:
                        strUrl = ServerRequestAndResponseConfigs.PrefixRegisterTeacherURL;
                        break;

                    case UserType.Student:
                        strUrl = ServerRequestAndResponseConfigs.PrefixRegisterStudentURL;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("type", type, null);
                }
                strUrl = strUrl + @"/vercode";
                var strPost = JsonConvert.SerializeObject(checkVerificationCodeInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("校验验证码失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var getServerResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (getServerResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"校验验证码成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("校验验证码失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("校验验证码失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("校验验证码失败", ex);
            }
        }
        /// <summary>
        /// 用户求时注册时，验证是否被重复绑定
        /// </summary>
        public void CheckUsernameAvailable(UserType type, UsernameInfo usernameInfo)
        {
            // Asks the role's registration endpoint under '/checkname' whether the name in
            // usernameInfo is free. Code 200 is shown as the name not being bound yet, and any
            // other Code as already bound; nothing is returned, so the outcome cannot gate a later
            // call in code.
            try
            {
                string strUrl;
                switch (type)
                {
                    case UserType.Teacher:
                        strUrl = ServerRequestAndResponseConfigs.PrefixRegisterTeacherURL;
                        break;

                    case UserType.Student:
                        strUrl = ServerRequestAndResponseConfigs.PrefixRegisterStudentURL;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("type", type, null);
                }
                strUrl = strUrl + @"/checkname";
                var strPost = JsonConvert.SerializeObject(usernameInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            // An empty reply is logged under the already-bound text but returns
                            // before any dialog, so the user gets no message in that case.
                            GlobalMethods.LogInfo("已经绑定", strUrl, strResponse, ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        // The dialog is chosen only by Code; for instance a reply with Code 422
                        // produces the already-bound text even if the server meant some other
                        // error.
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"没有绑定");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("已经绑定");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("程序运行异常", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("程序运行异常", ex);
            }
        }
        /// <summary>
        /// 找回密码时发送验证码
        /// </summary>
        /// <param name="findPasswordBackInfo"></param>
        public void FindPasswordBackBySms(FindPasswordBackInfo findPasswordBackInfo)
        {
            // Starts password recovery by SMS. The user is not signed in at this point, so the URL
            // is the recovery prefix plus '/sms' with no token. The reply only drives a success or
            // failure dialog, and empty replies are logged without one.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixFindPasswordBackURL+@"/sms";

                var strPost = JsonConvert.SerializeObject(findPasswordBackInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("已经绑定", strUrl, strResponse, ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"发送验证码成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("发送验证码失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("程序运行异常", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("程序运行异常", ex);
            }
        }
        /// <summary>
        /// 找回密码时校验验证码
        /// </summary>
        /// <param name="findPasswordBackInfo"></param>
        public void CheckFindPasswordBackBySms(CheckFindPasswordBackInfo findPasswordBackInfo)
        {
            // Sends the recovery code check in CheckFindPasswordBackInfo and shows whether the
            // server accepted it; like the other pre-sign-in calls it adds no access token and
            // returns nothing to the caller.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixFindPasswordBackURL;

                var strPost = JsonConvert.SerializeObject(findPasswordBackInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("已经绑定", strUrl, strResponse, ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"校验验证码成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("校验验证码失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("程序运行异常", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("程序运行异常", ex);
            }
        }

        /// <summary>
        /// 登陆
        /// </summary>
        public LoginResult Login(UserLoginRequestInfo userLoginRequestInfo)
        {
            // Signs in and blocks until the server answers. It returns Ok only when the reply
            // parses, carries Code 200 and non-null user data; every other path returns Failed.
            // Because GetResponse is synchronous, DefaultTimeout does not apply here, only the
            // request's own Timeout, which CreateHttpWebRequest leaves at its default.
            try
            {
                var strPost = JsonConvert.SerializeObject(userLoginRequestInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);


                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    ServerRequestAndResponseConfigs.UserLoginURL,
                    postBytes);

                // The address is logged before the call, so a hang or exception further on can be
                // matched to the URL that was tried.
                GlobalMethods.LogInfo("向服务器发起登陆验证请求，请求地址：{0}", ServerRequestAndResponseConfigs.UserLoginURL);

                // GetResponse blocks the calling thread until the reply headers arrive, and throws
                // a WebException for an HTTP error status or a network failure.
                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                // An empty reply is logged twice and ends the attempt with Failed before any parse
                // is tried.
                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("登陆验证请求返回值为null，请求地址：{0}", ServerRequestAndResponseConfigs.UserLoginURL);
                    GlobalMethods.LogError("登录失败:" + ServerRequestAndResponseConfigs.UserLoginURL + strResponse +
                                           ServerRequestAndResponseConfigs.HttpPostMethodName);
                    return LoginResult.Failed;
                }

                var getServerResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (getServerResponse.Code == 200)
                {
                   // Data is turned back into JSON text and parsed a second time into
                   // UserLoginReturnData. If that yields null, control falls through to the
                   // failure logging below rather than returning Ok.
                   var getLoginReturnData = JsonConvert.DeserializeObject<UserLoginReturnData>(getServerResponse.Data.ToString());

                    if (getLoginReturnData != null)
                    {
                        // Order matters: CurrentLoginUser must be stored first because
                        // GetCurrentUserDetailInfo builds its URL from
                        // CurrentLoginUser.AccessToken. That second call also blocks, so a
                        // successful Login costs two round trips; if it fails it returns null,
                        // that null is stored, and Login still reports Ok.
                        UserManager.Instance.CurrentLoginUser = getLoginReturnData;
                        UserManager.Instance.CurrentUserDetailInfo = Instance.GetCurrentUserDetailInfo();
                        // The view model receives the same details object that UserManager holds,
                        // so UI bound to it shows the newly signed-in user.
                        HoorayClientViewModel.Instance.CurrentUserDetailInfo = UserManager.Instance.CurrentUserDetailInfo;

                        return LoginResult.Ok;
                    }
                }

                GlobalMethods.LogError("登陆验证请求返回值非200，请求地址：{0}，返回数据：{1}",
                    ServerRequestAndResponseConfigs.UserLoginURL, strResponse);
                GlobalMethods.LogError("登录失败:" + strResponse, strResponse);
                return LoginResult.Failed;
            }
            catch (Exception ex)
            {
                // Every exception, including a WebException for an HTTP error status and a JSON
                // error from a malformed body, becomes Failed, so the return value alone cannot
                // tell a rejected sign-in from a network fault; the log keeps the detail.
                GlobalMethods.LogError("登录失败", ex);
                return LoginResult.Failed;
            }
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        public void Logout()
        {
            // Builds a GET URL from the current login's token, so calling it when CurrentLoginUser
            // is null throws a NullReferenceException that the outer catch logs. The reply is only
            // checked so that failures get logged; nothing here clears CurrentLoginUser or other
            // local session state.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixLogoutURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName,
                    strUrl);

                // The callback only logs; a successful logout produces no dialog or log line.
                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogError("退出登录失败:" + strResponse + ServerRequestAndResponseConfigs.HttpGetMethodName,
                                strUrl,
                                ServerRequestAndResponseConfigs.HttpGetMethodName);
                            return;
                        }

                        var getServerResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        // Unlike most callbacks here, a null envelope is tested before Code, so a
                        // body consisting of the JSON literal null is logged rather than throwing.
                        if (getServerResponse == null || getServerResponse.Code != 200)
                        {
                            GlobalMethods.LogError("退出登录失败:" + strResponse,
                                strResponse);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("退出登录失败", ex);
                    }
                }, request);

                // The timeout wait is still registered even though the code below blocks on the
                // same handle, so an unanswered request is aborted by TimeoutCallback at about the
                // moment the blocking wait gives up, and the timeout dialog can appear during
                // shutdown.
                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
                // The program shuts down right after logging out, so the answer is waited for.
                result.AsyncWaitHandle.WaitOne(DefaultTimeout);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("退出登录失败", ex);
            }
        }

        /// <summary>
        /// 修改用户昵称提交
        /// </summary>
        /// <param name="setUserNicknameInfo"></param>
        public void SetUserNickname(SetUserNicknameInfo setUserNicknameInfo)
        {
            // Posts the new nickname with the session token in the query. The call returns once
            // the body is written; the outcome is a dialog on Code 200 and a log entry otherwise,
            // so UI that shows the nickname must be refreshed separately.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixUserNicknameURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(setUserNicknameInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("设置昵称失败", ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                        // Code 200 shows a dialog; anything else is logged together with the reply
                        // and the request body, so a rejected nickname can be traced from the log
                        // alone.
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog("设置昵称成功！");
                        }
                        else
                        {
                            GlobalMethods.LogInfo("设置昵称失败", strResponse, strPost);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("设置昵称失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("设置昵称失败", ex);
            }
        }

        /// <summary>
        /// 修改用户个人简介提交
        /// </summary>
        /// <param name="setUserProfileInfo"></param>
        public void SetUserProfile(SetUserProfileInfo setUserProfileInfo)
        {
            // Same flow as SetUserNickname against the profile endpoint: token in the query,
            // SetUserProfileInfo as the JSON body, a dialog for Code 200, and a log entry holding
            // both the reply and the sent body for any other Code.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixUserProfileURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(setUserProfileInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("设置个人简介失败", ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog("设置个人简介成功！");
                        }
                        else
                        {
                            GlobalMethods.LogInfo("设置个人简介失败", strResponse, strPost);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("设置个人简介失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("设置个人简介失败", ex);
            }
        }

        /// <summary>
        /// 设置老师的教学特色
        /// </summary>
        /// <param name="setUserCharacteristicsInfo"></param>
        public void SetUserCharacteristics(SetUserCharacteristicsInfo setUserCharacteristicsInfo)
        {
            // Posts the teacher's teaching-feature data. Success is announced by dialog, but a
            // rejected value is only written to the log, so the user is not told when the server
            // refuses it.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixTeacherFeatureURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(setUserCharacteristicsInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("设置教学特色失败", ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog("设置教学特色成功！");
                        }
                        else
                        {
                            GlobalMethods.LogInfo("设置教学特色失败", strResponse, strPost);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("设置教学特色失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("设置教学特色失败", ex);
            }
        }

        /// <summary>
        /// 设置老师的所属年级
        /// </summary>
        /// <param name="setUserGradeInfo"></param>
        public void SetUserGrade(SetUserGradeInfo setUserGradeInfo)
        {
            // Posts the grade selection and returns as soon as the body has been written, so a
            // screen that reloads user details straight after calling this may still read the old
            // grade if the reply has not arrived yet.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixUserGradeURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(setUserGradeInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("设置所属年级失败", ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog("设置所属年级成功！");
                        }
                        else
                        {
                            GlobalMethods.LogInfo("设置所属年级失败", strResponse, strPost);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("设置所属年级失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("设置所属年级失败", ex);
            }
        }

        /// <summary>
        /// 设置用户头像
        /// </summary>
        public void SetUserAvatar(SetUserAvatarInfo setUserAvatarInfo)
        {
            // Sends whatever SetUserAvatarInfo already holds as JSON; no image bytes are read or
            // uploaded in this method. Like the other profile setters, success shows a dialog and
            // failure is only logged.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixUserAvatarURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(setUserAvatarInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("设置用户头像失败", ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog("设置用户头像成功！");
                        }
                        else
                        {
                            GlobalMethods.LogInfo("设置用户头像失败", strResponse, strPost);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("设置用户头像失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("设置用户头像失败", ex);
            }
        }

        /// <summary>
        /// 用户更改所在地区
        /// </summary>
        /// <param name="setUserAreaInfo"></param>
        public void SetUserArea(SetUserAreaInfo setUserAreaInfo)
        {
            // Posts the area choice with the token in the query. Unlike the nickname-style setters
            // it returns early on an empty reply, and it reports failure by dialog as well as
            // success, so the user is told either way once a parsable reply arrives.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixSetUserAreaURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var strPost = JsonConvert.SerializeObject(setUserAreaInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request =
                    CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("设置所属地区失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        // Only Code decides the dialog; the server's Message is not shown, so a
                        // failure always reads as the same fixed text.
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"设置所属地区成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("设置所属地区失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("设置所属地区失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("设置所属地区失败", ex);
            }
        }

        /// <summary>
        /// 用户更改所属学校
        /// </summary>
        /// <param name="setUserSchoolInfo"></param>
        public void SetUserSchool(SetUserSchoolInfo setUserSchoolInfo)
        {
            // Posts the school choice with the same shape as SetUserArea: empty replies are logged
            // and dropped, Code 200 and any other Code each show a fixed dialog, and nothing is
            // returned to the caller.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixSetUserSchoolURL + ServerRequestAndResponseConfigs.AccessTokenString + UserManager.Instance.CurrentLoginUser.AccessToken;
                var strPost = JsonConvert.SerializeObject(setUserSchoolInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request =
                    CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("设置所属学校失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"设置所属学校成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("设置所属学校失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("设置所属学校失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("设置所属学校失败", ex);
            }
        }

        //=====================签到相关方法#########################
        /// <summary>
        /// 用户签到，获得哇哇豆
        /// </summary>
        public void UserCheckin()
        {
            // Check-in is a POST with no body: CreateHttpWebRequest is given no bytes, so it sets
            // no ContentLength and writes no request stream before BeginGetResponse. The token in
            // the query is the only thing identifying the user.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.UserCheckinURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("签到失败", strUrl, strResponse, ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var getServerResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        // Data is compared as text with 'signed_already'. Code 200 with any other
                        // Data is a fresh check-in; Data equal to that text, whatever the Code,
                        // means the user already checked in today; any other pairing, such as Code
                        // 400 with different Data, shows no dialog. A null Data makes ToString
                        // throw, which the inner catch logs.
                        if (getServerResponse.Code == 200 && getServerResponse.Data.ToString() != "signed_already")
                        {
                            GlobalMethods.ShowDialog(@"签到成功");
                        }
                        else if (getServerResponse.Data.ToString() == "signed_already")
                        {
                            GlobalMethods.ShowDialog("您当日已经签到。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("签到失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout, true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("签到失败", ex);
            }
        }

        /// <summary>
        /// 获得用户的签到信息
        /// </summary>
        /// <returns>成功返回签到信息，失败返回null</returns>
        public UserCheckinInfo GetUserCheckinInfo()
        {
            // Blocking GET that returns the parsed check-in record, or null for an empty reply, a
            // non-200 Code or any exception, so callers must test for null before reading it.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.GetUserCheckinInfoURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获得用户签到信息失败" + strUrl, strUrl, strResponse,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                // A non-200 Code is logged with the URL and reply text and gives null, the same
                // result as an empty reply, so the caller cannot tell the two apart.
                if (serverResponse.Code == 200)
                {
                    var getUserCheckinInfo = JsonConvert.DeserializeObject<UserCheckinInfo>(serverResponse.Data.ToString());
                    return getUserCheckinInfo;
                }

                GlobalMethods.LogError("获得用户签到信息失败" + strUrl, strUrl, strResponse,
                    ServerRequestAndResponseConfigs.HttpGetMethodName);
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得用户签到信息失败", ex);
                return null;
            }
        }

        
        //#####################################我的收藏相关方法============================================================

        /// <summary>
        /// 将求时或者微课加入收藏
        /// </summary>
        /// <param name="addFavoriteInfo"></param>
        public void AddFavorite(AddFavoriteInfo addFavoriteInfo)
        {
            // Adds a question or micro lesson, as described by AddFavoriteInfo, to the user's
            // favorites. The outcome reaches the user only as a dialog; any favorites list already
            // on screen is not updated here, so it must be fetched again with
            // GetCurrentUserFavoriteList.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixAddFavoriteURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var strPost = JsonConvert.SerializeObject(addFavoriteInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request =
                    CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("添加收藏失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"添加收藏成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("添加收藏失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("添加收藏失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("添加收藏失败", ex);
            }
        }

        /// <summary>
        /// 将求时或者微课去掉收藏
        /// </summary>
        /// <param name="cancelFavoriteInfo"></param>
        public void CancelFavorite(CancelFavoriteInfo cancelFavoriteInfo)
        {
            // Mirror of AddFavorite using the cancel endpoint and a CancelFavoriteInfo body, with
            // the same dialogs for Code 200 and other Codes and the same silent return on an empty
            // reply.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixCancelFavoriteURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var strPost = JsonConvert.SerializeObject(cancelFavoriteInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request =
                    CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("取消收藏失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"取消收藏成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("取消收藏失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("取消收藏失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("取消收藏失败", ex);
            }
        }

        /// <summary>
        /// 获得当前用户的收藏列表
        /// </summary>
        /// <param name="getFavoriteListInfo">获取收藏列表时的参数,类型有全部(all)、微课(vlesson)和求时(question)</param>
        /// <param name="page">页数</param>
        /// <returns>返回收藏列表，获取失败时返回null</returns>
        public FavoriteListInfo GetCurrentUserFavoriteList(GetFavoriteListInfo getFavoriteListInfo,int page = 0)
        {
            // Blocking POST for one page of favorites. The kind filter travels in the JSON body
            // while the page number goes in the query string; any failure, including a thrown
            // WebException, returns null.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetFavoriteListsURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                // Page 0, the default, leaves the page parameter out so the server uses its own
                // default page; any other value, for example 2, adds '&page=2' after the token,
                // relying on the token part having already opened the query string.
                if (page != 0)
                {
                    strUrl = strUrl + @"&page=" + page;
                }

                var strPost = JsonConvert.SerializeObject(getFavoriteListInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("获得用户收藏列表失败", strUrl, ServerRequestAndResponseConfigs.HttpPostMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code == 200)
                {
                    // Data is turned back into text and parsed into FavoriteListInfo; the
                    // envelope's Code and Message are not carried into the result.
                    var favoriteListInfo = JsonConvert.DeserializeObject<FavoriteListInfo>(serverResponse.Data.ToString());

                    return favoriteListInfo;
                }

                GlobalMethods.LogInfo("获得用户收藏列表失败", strResponse);
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得用户收藏列表失败", ex);
                return null;
            }
        }

        //#####################################我的任务相关方法============================================================
        /// <summary>
        /// 获得用户的任务信息
        /// </summary>
        /// <returns>成功返回任务信息，失败返回null</returns>
        public UserTaskInfo GetUserTaskInfo()
        {
            // Blocking GET for the user's task progress. It returns null for an empty reply, a
            // non-200 Code or an exception, and logs each case before returning.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.GetUserTaskInfoURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("获得用户任务完成情况失败", strUrl, strResponse,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code == 200)
                {
                    var getUserTaskInfo = JsonConvert.DeserializeObject<UserTaskInfo>(serverResponse.Data.ToString());
                    return getUserTaskInfo;
                }

                GlobalMethods.LogInfo("获得用户任务完成情况失败", strUrl, strResponse,
                    ServerRequestAndResponseConfigs.HttpGetMethodName);
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得用户任务完成情况失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 做任务相关接口
        /// </summary>
        /// <param name="doTaskInfo"></param>
        public void DoTask(DoTaskInfo doTaskInfo)
        {
            // Reports a task action described by DoTaskInfo and shows success or failure in a
            // dialog. It does not refresh any task state, so GetUserTaskInfo must be called again
            // to see the effect.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixDoTaskURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var strPost = JsonConvert.SerializeObject(doTaskInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request =
                    CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("做任务失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"做任务成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("做任务失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("做任务失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("做任务失败", ex);
            }
        }

        /// <summary>
        /// 获得老师认证科目列表
        /// </summary>
        /// <returns></returns>
        public JArray GetVerifySubjects()
        {
            // Blocking GET for the subjects a teacher can be verified in, returned as a raw JArray
            // rather than a typed list, so callers read the items by key themselves.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetVerifySubjectsURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获得老师认证科目列表失败" + strUrl + strResponse,
                        strUrl, strResponse,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获得老师认证科目列表失败" + strUrl + strResponse, strResponse);
                    return null;
                }

                // The untyped DeserializeObject overload yields a JToken, and the 'as JArray' cast
                // gives null when Data is an object or a scalar, so a null return can also mean an
                // unexpected shape rather than a failed request.
                var subjecsArray = JsonConvert.DeserializeObject(serverResponse.Data.ToString()) as JArray;
                return subjecsArray;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得老师认证科目列表失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 老师申请科目认证
        /// </summary>
        public void ApplyForAuthentication()
        {
            // Sends a GET carrying only the token, so the server works out the applicant from the
            // session. Results go to the log only, never to a dialog, so the user gets no feedback
            // beyond the shared timeout message.
            try
            {
                GlobalMethods.LogInfo("老师申请科目认证");

                string strUrl = ServerRequestAndResponseConfigs.PrefixApplyForAuthenticationURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;


                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogError("老师申请科目认证失败" + strUrl + strResponse,
                                ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                                ServerRequestAndResponseConfigs.HttpGetMethodName);
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.LogInfo("老师申请科目认证成功", strUrl, ServerRequestAndResponseConfigs.HttpGetMethodName);
                        }
                        else
                        {
                            GlobalMethods.LogError("老师申请科目认证失败" + strUrl + strResponse);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("老师申请科目认证失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("老师申请科目认证失败", ex);
            }
        }
        //=======================================用户属性获取与设置相关方法===============================
        /// <summary>
        /// 登陆成功之后得到用户的详细信息
        /// </summary>
        public UserDetailInfo GetCurrentUserDetailInfo()
        {
            // Blocking GET for the signed-in user's profile. Login calls it right after storing
            // CurrentLoginUser, whose token this URL needs; returns null for an empty reply, a
            // non-200 Code or an exception.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixUserInfoURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获得用户基本信息失败" + strUrl + strResponse,
                        strUrl,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                UserDetailInfo userInfo;

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                // A non-200 Code is logged with the reply and returns null before any parse of
                // Data is attempted.
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获得用户基本信息失败" + strUrl + strResponse, strResponse);
                    return null;
                }
                userInfo = JsonConvert.DeserializeObject<UserDetailInfo>(serverResponse.Data.ToString());
                // An empty or null Avatar is replaced by a fixed local file name so image code
                // always receives some value. If Data was the JSON null, userInfo is null, the
                // Avatar read throws, and the catch returns null.
                if (String.IsNullOrEmpty(userInfo.Avatar))
                    userInfo.Avatar = "defualt_person.png";
                return userInfo;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得用户基本信息失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 获得充值哇哇豆列表
        /// </summary>
        /// <returns>成功返回充值列表信息，失败返回空列表</returns>
        public List<CoinCardInfo> GetCoinCardList()
        {
            // Unlike most getters this does not return null on failure: an empty reply, a non-200
            // Code or an exception each yield a new empty list, so callers can bind or enumerate
            // the result directly. A non-200 Code also shows a dialog, which the empty-reply path
            // does not.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetUserCoinCardInfoURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("获取失败", strUrl, strResponse, ServerRequestAndResponseConfigs.HttpPostMethodName);
                    return new List<CoinCardInfo>();
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code == 200)
                {
                    // If Data is the JSON null this parses to null and that null is returned, the
                    // one path on which the caller does not get a list.
                    List<CoinCardInfo> getServerCoinCardInfo = JsonConvert.DeserializeObject<List<CoinCardInfo>>(serverResponse.Data.ToString());
                    return getServerCoinCardInfo;
                }
                GlobalMethods.ShowDialog(@"获取失败。");
                return new List<CoinCardInfo>();
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获取失败", ex);
                return new List<CoinCardInfo>();
            }
        }

        /// <summary>
        /// 获得充值哇哇豆的转换比率
        /// </summary>
        /// <returns>成功返回充值的转换比率，失败返回null</returns>
        public CoinRateInfo GetCoinRate()
        {
            // Blocking GET for the coin conversion rate. It returns null on every failure path and
            // also shows a dialog when the server answers with a non-200 Code.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetUserCoinRateInfoURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("获取失败", strUrl, strResponse, ServerRequestAndResponseConfigs.HttpPostMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code == 200)
                {
                    var getServerCoinRateInfo = JsonConvert.DeserializeObject<CoinRateInfo>(serverResponse.Data.ToString());
                    return getServerCoinRateInfo;
                }
                GlobalMethods.ShowDialog(@"获取失败。");
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获取失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 获得哇哇豆交易记录
        /// </summary>
        /// <param name="type">交易类型</param>
        /// <param name="page">页码</param>
        /// <returns>成功则返回交易记录信息，失败返回null</returns>
        public UserTradeInfo GetUserTradeInfo(TradeType type = TradeType.All,int page = 0)
        {
            // The trade type picks the path: All uses the bare prefix, Income adds '/income' and
            // Pay adds '/outgo', each followed by the token. For example Income with page 3 gives
            // prefix, '/income', token part, then '&page=3'.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetUserTradeInfoURL;

                switch (type)
                {
                        case TradeType.All:
                        strUrl = strUrl + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                        break;

                        case TradeType.Income:
                        strUrl = strUrl + "/income" + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                        break;

                        case TradeType.Pay:
                        strUrl = strUrl + "/outgo" + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                        break;

                    default:
                        // An enum value outside the three cases throws here; the outer catch logs
                        // it and the method returns null without sending anything.
                        throw new ArgumentOutOfRangeException("type", type, null);
                }

                // Page 0 omits the parameter, so the server picks its default page; any nonzero
                // value is appended after the token.
                if (page != 0)
                {
                    strUrl = strUrl + @"&page=" + page;
                }

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("取得用户哇哇豆交易记录失败", strUrl, strResponse,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code == 200)
                {
                    var getUserTradeInfo = JsonConvert.DeserializeObject<UserTradeInfo>(serverResponse.Data.ToString());

                    return getUserTradeInfo;
                }
                GlobalMethods.LogInfo("取得用户哇哇豆交易记录失败",strUrl,strResponse,
                    ServerRequestAndResponseConfigs.HttpGetMethodName);
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("取得用户哇哇豆交易记录失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 用户绑定手机时，发送验证码
        /// </summary>
        public void SendTelephoneVerificationCode(TelephoneInfo telephoneInfo)
        {
            // Phone-binding variant for a signed-in user: unlike
            // SendTelephoneVerificationCodeWhenRegister the URL is a dedicated prefix plus the
            // access token, with no role choice. The outcome is a dialog; empty replies are only
            // logged.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixSendTelephoneVerificationCodeURL +
                               ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(telephoneInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse) request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("发送验证码失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var getServerResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (getServerResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"发送验证码成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("发送验证码失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("发送验证码失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("发送验证码失败", ex);
            }
        }

        /// <summary>
        /// 用户绑定手机时，校验验证码
        /// </summary>
        public void CheckTelephoneVerificationCode(CheckTelephoneVerificationCodeInfo checkVerificationCodeInfo)
        {
            // Checks the code sent by SendTelephoneVerificationCode for the same signed-in user.
            // The result is a dialog only; nothing here records that the phone passed the check,
            // and BindTelephone does not consult it.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixCheckTelephoneVerificationCodeURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(checkVerificationCodeInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse) request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("校验验证码失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var getServerResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (getServerResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"校验验证码成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("校验验证码失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("校验验证码失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("校验验证码失败", ex);
            }
        }
        /// <summary>
        /// 更改登陆密码
        /// </summary>
        public void ChangePassword(ChangePasswordInfo changePasswordInfo)
        {
            // Posts ChangePasswordInfo with the current token. Whatever the server answers, the
            // local session is left untouched, so the same token keeps being used by later calls.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixChangePasswordURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(changePasswordInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse) request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("修改密码失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var getServerResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (getServerResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"修改密码成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("修改密码失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("修改密码失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("修改密码失败", ex);
            }
        }

        /// <summary>
        /// 校验手机号码是否可用
        /// </summary>
        /// <param name="telephoneInfo"></param>
        public void CheckTelephoneAvailable(TelephoneInfo telephoneInfo)
        {
            // Reads Code the same way as CheckUsernameAvailable: 200 is shown as the number not
            // yet bound, any other Code as already bound, and an empty reply is logged without a
            // dialog.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixCheckTelephoneURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(telephoneInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse) request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("已经绑定", strUrl, strResponse, ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"没有绑定");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("已经绑定");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("程序运行异常", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("程序运行异常", ex);
            }
        }

        /// <summary>
        /// 绑定电话
        /// </summary>
        /// <param name="telephoneInfo"></param>
        public void BindTelephone(TelephoneInfo telephoneInfo)
        {
            // Binds the phone number in telephoneInfo to the signed-in account; success shows a
            // fixed text, while failure shows the server's own Message.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixBindTelephoneURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(telephoneInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse) request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("未获得返回结果，请检查网络连接是否正常。", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog("绑定成功");
                        }
                        else
                        {
                            // On a non-200 Code the server's Message is shown as it is, so the
                            // user sees the server's reason rather than a fixed text.
                            GlobalMethods.ShowDialog(serverResponse.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("程序运行异常", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("程序运行异常", ex);
            }
        }

        /// <summary>
        /// 校验email是否可用
        /// </summary>
        /// <param name="emailInfo"></param>
        public void CheckEmailAvailable(EmailInfo emailInfo)
        {
            // Email counterpart of CheckTelephoneAvailable with the same mapping from Code to
            // dialog. Nothing here enforces an order between the availability check, code send,
            // code check and bind calls; each is an independent request whose result only appears
            // on screen.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixCheckEmailURL + ServerRequestAndResponseConfigs.AccessTokenString +
                               UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(emailInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("已经绑定", strUrl, strResponse, ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"没有绑定");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("已经绑定");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("程序运行异常", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("程序运行异常", ex);
            }
        }

        /// <summary>
        /// 用户绑定邮箱时，发送验证码
        /// </summary>
        public void SendEmailVerificationCode(EmailInfo emailInfo)
        {
            // Asks the server to mail a verification code to the address in emailInfo, using the
            // token to identify the account; the result is a fixed dialog text.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixSendEmailVerificationCodeURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(emailInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse) request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("发送验证码失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var getServerResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (getServerResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"发送验证码成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("发送验证码失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("发送验证码失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("发送验证码失败", ex);
            }
        }
        /// <summary>
        /// 用户绑定邮箱时，校验验证码
        /// </summary>
        public void CheckEmailVerificationCode(CheckEmailVerificationCodeInfo checkEmailVerificationCodeInfo)
        {
            // Checks the emailed code with the same dialog-only reporting as
            // CheckTelephoneVerificationCode; nothing is kept locally about whether the check
            // passed.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixCheckEmailVerificationCodeURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(checkEmailVerificationCodeInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse) request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("校验验证码失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var getServerResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (getServerResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog(@"校验验证码成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("校验验证码失败。");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("校验验证码失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("校验验证码失败", ex);
            }
        }


        /// <summary>
        /// 绑定email
        /// </summary>
        /// <param name="emailInfo"></param>
        public void BindEmail(EmailInfo emailInfo)
        {
            // Like BindTelephone, shows a fixed text on success and the server's Message on
            // failure, and only logs an empty reply.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixBindEmailURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(emailInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse) request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("未获得返回结果，请检查网络连接是否正常。", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog("绑定成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog(serverResponse.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("程序运行异常", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("程序运行异常", ex);
            }
        }

        /// <summary>
        /// 获取地区列表
        /// </summary>
        /// <param name="getAreaListsInfo"></param>
        /// <returns></returns>
        public List<CityInfo> GetAreaLists(GetAreaListsInfo getAreaListsInfo)
        {
            // Blocking POST that returns the cities matching the area query. Failure yields an
            // empty list rather than null, and a non-200 Code also shows a dialog.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetAreaListsURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(getAreaListsInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("获取失败", strUrl, strResponse,
                        ServerRequestAndResponseConfigs.HttpPostMethodName);
                    return new List<CityInfo>();
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code == 200)
                {
                    var getCityInfos = JsonConvert.DeserializeObject<List<CityInfo>>(serverResponse.Data.ToString());
                    return getCityInfos;
                }
                GlobalMethods.ShowDialog(@"获取失败。");
                return new List<CityInfo>();
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获取失败", ex);
                return new List<CityInfo>();
            }
        }

       
        /// <summary>
        /// 搜索学校
        /// </summary>
        /// <param name="searchSchoolInfo"></param>
        /// <returns></returns>
        public List<SchoolInfo> SearchAreaSchool(SearchSchoolInfo searchSchoolInfo)
        {
            // Blocking POST that searches schools; the same empty-list-on-failure rule as
            // GetAreaLists applies, so callers can bind the result without a null check unless
            // Data itself was null.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixSearchSchoolURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(searchSchoolInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("获取失败", strUrl, strResponse,
                        ServerRequestAndResponseConfigs.HttpPostMethodName);
                    return new List<SchoolInfo>();
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code == 200)
                {
                    var getSchoolInfos = JsonConvert.DeserializeObject<List<SchoolInfo>>(serverResponse.Data.ToString());
                    return getSchoolInfos;
                }
                GlobalMethods.ShowDialog(@"获取失败。");
                return new List<SchoolInfo>();
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获取失败", ex);
                return new List<SchoolInfo>();
            }
        }

        //=======================================课程相关方法===============================
        /// <summary>
        /// 获得科目列表,请求类型为get
        /// </summary>
        /// <returns>成功返回科目列表，失败返回null</returns>
        public List<string> GetSubjects()
        {
            // Blocking GET that returns subject names as plain strings, or null on an empty reply,
            // a non-200 Code or an exception.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetSubjectsURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("获得科目列表失败", strUrl, strResponse,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogInfo("获得科目列表失败", strResponse);
                    return null;
                }

                var getSubjects = JsonConvert.DeserializeObject<List<string>>(serverResponse.Data.ToString());

                return getSubjects;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得科目列表失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 获得科目等级列表，请求类型为post
        /// </summary>
        /// <returns>获取科目等级列表成功返回列表，失败返回null</returns>
        public List<string> GetSubjectLevels(string strSubject)
        {
            // Uses the same prefix and token as GetSubjects; the differences are the POST method
            // and the subject name carried in the body. A null strSubject is serialized as a JSON
            // null.
            try
            {
                var subjectLevelInfo = new SubjectLevelRequestInfo();
                subjectLevelInfo.Subject = strSubject;

                var strPost = JsonConvert.SerializeObject(subjectLevelInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetSubjectsURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("获得科目等级失败", strUrl, strResponse,
                        ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogInfo("获得科目等级失败", strResponse, strPost);
                    return null;
                }

                var getSubjects = JsonConvert.DeserializeObject<List<string>>(serverResponse.Data.ToString());

                return getSubjects;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得科目等级失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 获得学段信息,请求类型为get
        /// </summary>
        /// <returns>成功返回学段，失败返回null</returns>
        public List<StagesSubjectsInfo> GetStageSubjectInfo()
        {
            // Adds '/stages' to the subjects prefix before the token part, giving prefix,
            // '/stages', then the token query.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetSubjectsURL + @"/stages" + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("失败", strUrl, strResponse,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code == 200)
                {
                    var getStagesSubjectsInfo = JsonConvert.DeserializeObject<List<StagesSubjectsInfo>>(
                        serverResponse.Data.ToString());
                    return getStagesSubjectsInfo;
                }

                GlobalMethods.LogInfo("失败", strUrl, strResponse,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 获得学段下的科目信息,请求类型为get
        /// </summary>
        /// <returns>成功返回学段科目列表，失败返回null</returns>
        public List<GradesSubjectsInfo> GetGradeSubjectInfo()
        {
            // Adds '/grades' to the subjects prefix and appends no token; this method does not
            // read CurrentLoginUser, so it works without a signed-in user.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetSubjectsURL + @"/grades";

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("失败", strUrl, strResponse,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code == 200)
                {
                    var getStagesSubjectsInfo = JsonConvert.DeserializeObject<List<GradesSubjectsInfo>>(
                        serverResponse.Data.ToString());
                    return getStagesSubjectsInfo;
                }
                GlobalMethods.LogInfo("失败", strUrl, strResponse,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("失败", ex);
                return null;
            }
        }

        //=================================问题列表相关方法=========================================
        /// <summary>
        /// 获得问题列表
        /// </summary>
        /// <param name="page">问题列表页码，默认从1开始</param>
        /// <param name="getQuestionListInfo"></param>
        /// <returns>成功返回问题列表，失败返回null</returns>
        public QuestionListInfo GetQuestionsListInfo(GetQuestionListRequestionInfo getQuestionListInfo, int page = 0)
        {
            // Blocking POST that returns one page of questions matching the filter carried in the
            // JSON body, or null on any failure after logging it.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetQuestionsURL;
                if (page != 0)
                {
                    strUrl = strUrl + ServerRequestAndResponseConfigs.AccessTokenString +
                             UserManager.Instance.CurrentLoginUser.AccessToken +
                             @"&page=" + page;
                }

                var strPost = JsonConvert.SerializeObject(getQuestionListInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获得问题列表失败" + strUrl + strResponse,
                        strUrl,
                        ServerRequestAndResponseConfigs.HttpPostMethodName,
                        strPost);
                    return null;
                }

                QuestionListInfo questionListInfo;

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获得问题列表失败" + strUrl + strResponse, strResponse);
                    return null;
                }
                // Only Data survives into the returned object; the envelope's Code and Message are
                // dropped.
                questionListInfo = JsonConvert.DeserializeObject<QuestionListInfo>(serverResponse.Data.ToString());
                
                return questionListInfo;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得问题列表失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 获得认证科目的问题列表
        /// </summary>
        /// <param name="page">问题列表页码，默认从1开始</param>
        /// <param name="getQuestionListInfo"></param>
        /// <returns>成功返回问题列表，失败返回null</returns>
        public QuestionListInfo GetVerifyQuestionsListInfo(GetVerifyQuestionListRequestionInfo getQuestionListInfo,
            int page = 0)
        {
            // Unlike GetQuestionsListInfo, the page is always written, even 0, and the token
            // parameter name is spelled out here rather than taken from
            // ServerRequestAndResponseConfigs. For page 2 the address ends in
            // '/pad?page=2&access-token=' followed by the token.
            try
            {
                var url = ServerRequestAndResponseConfigs.PrefixGetQuestionsURL + "/pad?page=" + page + "&access-token=" + UserManager.Instance.CurrentLoginUser.AccessToken;
                var strPost = JsonConvert.SerializeObject(getQuestionListInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获得认证科目及时问列表失败" + url + strResponse,
                        url,
                        ServerRequestAndResponseConfigs.HttpPostMethodName,
                        strPost);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获得认证科目及时问列表失败" + url + strResponse, strResponse);
                    return null;
                }
                var questionListInfo = JsonConvert.DeserializeObject<QuestionListInfo>(serverResponse.Data.ToString());
                return questionListInfo;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得认证科目及时问列表失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 获得问题详情
        /// </summary>
        /// <param name="questionId">问题Id</param>
        /// <param name="getAnswerDetail">是否获得问题的回答详情</param>
        /// <returns>成功返回及时问详情信息，失败返回null</returns>
        public QuestionInfo GetQuestionDetailInfo(int questionId, bool getAnswerDetail = false)
        {
            // Blocking GET for one question. The declared return type is QuestionInfo, but when
            // getAnswerDetail is true the object built is an AnswerInfo, which callers such as
            // GetMyAnswers recover with an 'as' cast.
            try
            {
                // No token is added; the id is a path segment, so id 57 gives the prefix plus
                // '/57', and with answer details the prefix plus '/57?order_type=3'.
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetQuestionsURL + "/" + questionId;
                if (getAnswerDetail)
                {
                    strUrl = strUrl + "?order_type=3";
                }

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获得及时问详情失败" + strUrl + strResponse,
                        strUrl,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获得及时问详情失败" + strUrl + strResponse, strResponse);
                    return null;
                }

                // With answer details the payload is first loaded as a JObject so one field can be
                // reshaped before typed parsing.
                if (getAnswerDetail)
                {
                    var answerDictionary = (JObject) JsonConvert.DeserializeObject(serverResponse.Data.ToString());
                    var attachInfo = answerDictionary["answer_attach_info"];
                    // When answer_attach_info arrives as an array only its first element is kept,
                    // so it parses into AnswerInfo's single attachment. An empty array makes
                    // attachInfo[0] throw, which the catch turns into a null return; a missing
                    // field or a non-array value is left unchanged.
                    if (attachInfo != null && attachInfo.Type == JTokenType.Array)
                    {
                        answerDictionary["answer_attach_info"] = attachInfo[0];
                    }

                    // The reshaped object is written back to text and parsed as AnswerInfo;
                    // returning it through the QuestionInfo signature means AnswerInfo derives
                    // from QuestionInfo.
                    var answerResult = JsonConvert.DeserializeObject<AnswerInfo>(answerDictionary.ToString());

                    return answerResult;
                }
                else
                {
                    var questionResult = JsonConvert.DeserializeObject<QuestionInfo>(serverResponse.Data.ToString());

                    return questionResult;
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得及时问详情失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 获得我的回答列表
        /// </summary>
        /// <param name="page">及时问详情列表页码，默认从1开始</param>
        /// <returns>成功则返回我的回答列表信息，失败返回null</returns>
        public AnswerListInfo GetMyAnswers(GetMyAskAnswerInfo getMyAskAnswerInfo, int page = 0)
        {
            // Fetches the list of questions the user answered, then makes one further blocking
            // GetQuestionDetailInfo call per item to get the answer itself, so a page of 10 items
            // costs 11 round trips on the calling thread.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetMyAnswersURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                if (page != 0)
                {
                    strUrl = strUrl + @"&page=" + page;
                }

                var strPost = JsonConvert.SerializeObject(getMyAskAnswerInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获得我的回答列表失败" + strUrl + strResponse,
                        strUrl,
                        ServerRequestAndResponseConfigs.HttpPostMethodName,
                        strPost);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获得我的回答列表失败" + strUrl + strResponse, strResponse);
                    return null;
                }

                var questionListInfo =
                    JsonConvert.DeserializeObject<QuestionListInfo>(serverResponse.Data.ToString());

                var answerList = new AnswerListInfo();
                
                // Each QuestionId goes through int.Parse; a non-numeric id throws FormatException,
                // the catch returns null and the answers gathered so far are lost. Items whose
                // detail fetch returns null are skipped, so the result can hold fewer items than
                // the page.
                foreach (var item in questionListInfo.Items)
                {
                    var answerInfo =
                        GetQuestionDetailInfo(int.Parse(item.QuestionId), true) as AnswerInfo;
                    if (answerInfo != null)
                    {
                        // ClassroomId is copied from the list item, not taken from the detail
                        // reply, onto each answer that is kept.
                        answerInfo.ClassroomId = item.ClassroomId;
                        answerList.Items.Add(answerInfo);
                    }
                }

                // TotalPageNumber comes from the question list, so paging follows the server's
                // page count even when some items were skipped.
                answerList.TotalPageNumber = questionListInfo.TotalPageNumber;
                return answerList;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得我的回答列表失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 提交我的回答
        /// </summary>
        /// <returns>成功返回true，失败返回false</returns>
        public bool PostMyAnswerInfo(PostAnswerRequestion answerRequestion)
        {
            // Blocking POST of an answer; returns true only for a non-empty reply with Code 200,
            // and false for an empty reply, any other Code or an exception.
            try
            {
                var strPost = JsonConvert.SerializeObject(answerRequestion);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                string strUrl = ServerRequestAndResponseConfigs.PrefixUpLoadAnswersURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("上传答案失败" + strUrl + strResponse, strUrl, strPost,
                        ServerRequestAndResponseConfigs.HttpPostMethodName);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogInfo("上传答案失败", strResponse);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("上传答案失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 上传问题
        /// </summary>
        /// <returns>成功返回true，失败返回false</returns>
        public bool PostQuestionInfo(PostQuestionRequestion questionRequestion)
        {
            // Blocking POST of a new question with the same true-only-on-Code-200 rule as
            // PostMyAnswerInfo; a non-200 reply is logged with its text.
            try
            {
                var strPost = JsonConvert.SerializeObject(questionRequestion);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                string strUrl = ServerRequestAndResponseConfigs.PrefixUpLoadQuestionURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("上传失败", strUrl, strPost,
                        ServerRequestAndResponseConfigs.HttpPostMethodName);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogInfo("上传失败", strResponse);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("上传失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 我想回答
        /// </summary>
        /// <returns>返回服务器的响应，失败返回null</returns>
        public ServerResponse AnswerTheQuestion(AnswerTheQuestionRequestion answerTheQuestionRequestion)
        {
            // Returns the parsed envelope itself, including when Code is not 200, so callers must
            // read Code and Message; null means no usable reply, an empty body or an exception.
            try
            {
                var strPost = JsonConvert.SerializeObject(answerTheQuestionRequestion);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                string strUrl = ServerRequestAndResponseConfigs.PrefixAnswerTheQuestionURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("回答请求失败" + strUrl + strResponse,
                        strUrl, strPost,
                        ServerRequestAndResponseConfigs.HttpPostMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                // A non-200 Code is logged here but does not change what is returned; the caller
                // receives the same envelope either way.
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("回答请求失败" + strUrl + strResponse,
                        strResponse);
                }
                return serverResponse;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("回答请求失败", ex);
                return null;
            }
        }

        /// <summary>
        /// Blocking request to give up an answer. It returns null at once, without sending
        /// anything, when OrderId or QuestionId is null, and returns null after logging for an
        /// empty reply or an exception.
        /// </summary>
        public QuestionGiveupInfo GiveUpMyAnswers(AnswerTheQuestionRequestion answerTheQuestionRequestion)
        {
            try
            {
                if (answerTheQuestionRequestion.OrderId == null || answerTheQuestionRequestion.QuestionId == null)
                    return null;

                var strPost = JsonConvert.SerializeObject(answerTheQuestionRequestion);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                string strUrl = ServerRequestAndResponseConfigs.PrefixGiveUpAnswerURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("放弃解答失败" + strUrl + strResponse,
                        strUrl, strPost,
                        ServerRequestAndResponseConfigs.HttpPostMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("放弃解答失败" + strUrl + strResponse,
                        strResponse);
                }
                var quesitonGiveupInfo = JsonConvert.DeserializeObject<QuestionGiveupInfo>(serverResponse.Data.ToString());

                return quesitonGiveupInfo;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("放弃解答失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 删除我的回答列表中的指定回答条目
        /// </summary>
        /// <param name="questionIdList">要删除的问题Id列表</param>
        /// <returns></returns>
        public bool DeleteMyAnswers(List<string> questionIdList)
        {
            // Sends one DELETE per id, reusing one request object and changing only QuestionId
            // each time. result starts true and turns false when a reply is empty or not Code 200,
            // but the loop carries on. An empty list sends nothing and returns true.
            try
            {
                bool result = true;
                var deleteRequest = new AnswerDeleteRequestion();
                foreach (var questionId in questionIdList)
                {
     
                    // A non-numeric id throws here, which stops the loop and makes the method
                    // return false even though deletions made earlier in the loop may have
                    // succeeded.
                    var convertQuestionId = int.Parse(questionId);
                    deleteRequest.QuestionId = convertQuestionId;

                    var strPost = JsonConvert.SerializeObject(deleteRequest);

                    var postBytes = Encoding.UTF8.GetBytes(strPost);

                    string strUrl = ServerRequestAndResponseConfigs.PrefixGetQuestionsURL + @"/1" +
                                    ServerRequestAndResponseConfigs.AccessTokenString +
                                    UserManager.Instance.CurrentLoginUser.AccessToken;

                    var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpDeleteMethodName,
                        strUrl, postBytes);

                    var response = ((HttpWebResponse) request.GetResponse());

                    var strResponse = DealWithHttpResponse(response);

                    if (string.IsNullOrEmpty(strResponse))
                    {
                        GlobalMethods.LogError("删除我的回答列表失败" + strUrl + strResponse,
                            strUrl, strPost,
                            ServerRequestAndResponseConfigs.HttpDeleteMethodName);
                        result = false;
                    }

                    var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                    if (serverResponse.Code != 200)
                    {
                        GlobalMethods.LogError("删除我的回答列表失败" + strUrl + strResponse, strResponse);
                        result = false;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("删除我的回答列表失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 更新问题的房间号和问题的Id，更改问题的状态为回答中
        /// </summary>
        /// <param name="RoomId"></param>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public bool UpdateClassroomId(string RoomId, string OrderId)
        {
            // RoomId must parse as an int, otherwise false comes back with no request sent. The
            // body carries the room as ClassroomId while OrderId goes into the query unchanged.
            try
            {
                int id;
                if (int.TryParse(RoomId, out id))
                {
                    var updateclassroomIdRequestion = new UpdateClassroomIdRequestion();
                    updateclassroomIdRequestion.ClassroomId = id;

                    var strPost = JsonConvert.SerializeObject(updateclassroomIdRequestion);
                    var postBytes = Encoding.UTF8.GetBytes(strPost);

                    // For OrderId '88' the address ends with the token part followed by '&id=88';
                    // OrderId is not escaped, so it must already be valid in a query string.
                    string strUrl = ServerRequestAndResponseConfigs.PrefixAnswerTheQuestionURL + @"/update" +
                                    ServerRequestAndResponseConfigs.AccessTokenString +
                                    UserManager.Instance.CurrentLoginUser.AccessToken + @"&id=" + OrderId;

                    var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                        postBytes);

                    var response = ((HttpWebResponse) request.GetResponse());

                    var strResponse = DealWithHttpResponse(response);

                    if (string.IsNullOrEmpty(strResponse))
                    {
                        GlobalMethods.LogInfo("更新问题房间号失败", strUrl, strPost,
                            ServerRequestAndResponseConfigs.HttpDeleteMethodName);
                        return false;
                    }

                    var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                    if (serverResponse.Code != 200)
                    {
                        GlobalMethods.LogInfo("更新问题房间号失败", strResponse);
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                // Exceptions are swallowed without logging, so false here can also mean a network
                // or parse failure, and the log holds no trace of it.
                return false;
            }
        }
        //================================微课列表相关方法=========================================

        /// <summary>
        /// 获得当前用户购买的微课列表
        /// </summary>
        /// <param name="page">购买的微课列表页码，默认从1开始</param>
        /// <param name="getBoughtMicroLessonListInfo"></param>
        /// <returns>成功返回微课列表，失败返回null</returns>
        public MyBoughtMicroLessonsListInfo GetMyBoughtMicroLessonList(
            GetMyBoughtMicroLessonListRequestionInfo getBoughtMicroLessonListInfo,
            int page = 1)
        {
            // Page defaults to 1 and is sent explicitly as '&page=1'; only a caller passing 0
            // leaves the parameter out and lets the server choose.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixMyBoughtMicroLessonListURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                if (page != 0)
                {
                    strUrl = strUrl + @"&page=" + page;
                }

                var strPost = JsonConvert.SerializeObject(getBoughtMicroLessonListInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl,
                    postBytes);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("获得问题列表失败", strUrl, ServerRequestAndResponseConfigs.HttpPostMethodName,
                        strPost);
                    return null;
                }
                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogInfo("获得科目列表失败", strResponse);
                    return null;
                }

                var myBoughtMicroLessonListInfo =
                    JsonConvert.DeserializeObject<MyBoughtMicroLessonsListInfo>(serverResponse.Data.ToString());

                return myBoughtMicroLessonListInfo;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得问题列表失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 获得当前用户上传的微课列表
        /// </summary>
        /// <param name="page">发布的微课列表页码，默认从1开始</param>
        /// <param name="getPublishedMicroLessonListInfo"></param>
        /// <returns>成功返回返回微课列表，失败返回null</returns>
        public MyPublishedMicroLessonsListInfo GetMyPublishedMicroLessonList(
            GetMyPublishedMicroLessonListRequestionInfo getPublishedMicroLessonListInfo, int page = 1)
        {
            // Same paging rule as GetMyBoughtMicroLessonList: default page 1 is written into the
            // query, page 0 is omitted. Returns null on an empty reply, a non-200 Code or an
            // exception.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixMyPublishedMicroLessonListURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                if (page != 0)
                {
                    strUrl = strUrl + @"&page=" + page;
                }

                var strPost = JsonConvert.SerializeObject(getPublishedMicroLessonListInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl,
                    postBytes);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获得获得我发布的微课列表失败" + strUrl + strResponse,
                        strUrl,
                        ServerRequestAndResponseConfigs.HttpPostMethodName,
                        strPost);
                    return null;
                }
                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获得获得我发布的微课列表失败" + strUrl + strResponse, strResponse);
                    return null;
                }

                var getMyPublishMicroLessonListInfo =
                    JsonConvert.DeserializeObject<MyPublishedMicroLessonsListInfo>(serverResponse.Data.ToString());

                return getMyPublishMicroLessonListInfo;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得获得我发布的微课列表失败", ex);
                return null;
            }
        }
        /// <summary>
        /// 用户上传新的微课
        /// </summary>
        /// <param name="microlesson"></param>
        /// <returns></returns>
        public bool PostMicroLessonInfo(MicroLessonUpLoadInfo microlesson)
        {
            // Posts the lesson description in MicroLessonUpLoadInfo; true means the server
            // accepted it with Code 200. No media bytes are sent by this method.
            try
            {
                var strPost = JsonConvert.SerializeObject(microlesson);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                string strUrl = ServerRequestAndResponseConfigs.PrefixMicroLessonsURL + ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("上传微课失败" + strUrl + strResponse,
                        strUrl, strPost,
                        ServerRequestAndResponseConfigs.HttpPostMethodName);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("上传微课失败" + strUrl + strResponse, strResponse);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("上传微课失败", ex);
                return false;
            }
        }
        /// <summary>
        /// 更改当前用户的微课的发布状态
        /// </summary>
        public void ChangeMicroLessonPublishState(ChangeMicroLessonPublishStateRequestion changePublishState)
        {
            // Changes a lesson's publish state without waiting; both outcomes show a dialog, and
            // the caller's lesson list is not refreshed here.
            try
            {
                var strUrl = ServerRequestAndResponseConfigs.PrefixChangeMicroLessonsStateURL +
                             ServerRequestAndResponseConfigs.AccessTokenString +
                             UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(changePublishState);
                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //发送状态更改请求
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse) request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("更改微课状态失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.ShowDialog("更改微课状态成功");
                        }
                        else
                        {
                            GlobalMethods.ShowDialog("更改微课状态失败");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("更改微课状态失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request,
                    DefaultTimeout, true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("更改微课状态失败", ex);
            }
        }

        /// <summary>
        /// 更新微课的浏览次数
        /// </summary>
        public void UpdateMicroLessonViewNumber(UpdateMicroLessonViewNumber updateMicroLessonViewNumber)
        {
            // Bumps a lesson's view count without waiting. Success is silent and only failures are
            // logged, though a slow reply still brings up the shared timeout dialog.
            try
            {
                var strUrl = ServerRequestAndResponseConfigs.PrefixUpdateMicroLessonsViewNumberURL +
                             ServerRequestAndResponseConfigs.AccessTokenString +
                             UserManager.Instance.CurrentLoginUser.AccessToken;

                var strPost = JsonConvert.SerializeObject(updateMicroLessonViewNumber);
                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //发送状态更改请求
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl,
                    postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse) request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogInfo("更新微课浏览次数失败", strUrl, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName);
                            return;
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);
                        if (serverResponse.Code != 200)
                        {
                            GlobalMethods.LogError("更新微课浏览次数失败");
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("更新微课浏览次数失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request,
                    DefaultTimeout, true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("更新微课浏览次数失败", ex);
            }
        }
        /// <summary>
        /// 删除当前用户发布的微课
        /// </summary>
        /// <param name="lstMicroLessonId"></param>
        /// <returns>成功返回true，失败返回false</returns>
        public bool DeleteMicroLessons(List<string> lstMicroLessonId)
        {
            // Parses every id before any request, so one bad id throws FormatException and nothing
            // is deleted. All ids then go in a single DELETE body as the id list, so the outcome
            // is one true or false for the whole batch.
            try
            {
                var microLessonRequestion = new MicroLessonDeleteRequestion();

                var convertLstMicroLessonId = new List<int>();
                // An empty input list produces an empty id array in the body and still sends the
                // request.
                foreach (var item in lstMicroLessonId)
                {
                    convertLstMicroLessonId.Add(int.Parse(item));
                }

                microLessonRequestion.id = convertLstMicroLessonId;

                var strPost = JsonConvert.SerializeObject(microLessonRequestion);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                string strUrl = ServerRequestAndResponseConfigs.PrefixMicroLessonsURL + @"/1" +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpDeleteMethodName, strUrl,
                    postBytes);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("删除微课列表失败" + strUrl + strResponse, strUrl,
                        strPost, ServerRequestAndResponseConfigs.HttpDeleteMethodName);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("删除微课列表失败" + strUrl + strResponse, strResponse);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("删除微课列表失败", ex);
                return false;
            }
        }

        //=================================微课中心相关方法======================================

        /// <summary>
        /// 获得老师网盘列表
        /// </summary>
        /// <returns></returns>
        public TeacherFilesList GetTeacherFilesListInfo(int currentPage = 1)
        {
            // Blocking GET for one page of the teacher's stored files. Page 1, the default, is
            // left out of the URL; any other page, for example 4, adds '&page=4' after the token.
            try
            {
                var strUrl = ServerRequestAndResponseConfigs.PrefixTeacherFilesListURL +
                              ServerRequestAndResponseConfigs.AccessTokenString +
                              UserManager.Instance.CurrentLoginUser.AccessToken;

                if (currentPage != 1)
                {
                    strUrl += "&page=" + currentPage;
                }

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);


                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获得老师文件列表" + strUrl + strResponse,
                        strUrl,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获得老师文件列表" + strUrl + strResponse, strResponse);
                    return null;
                }

                var teacherFilesListInfo = JsonConvert.DeserializeObject<TeacherFilesList>(serverResponse.Data.ToString());

                return teacherFilesListInfo;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得老师文件列表失败" ,ex);
                return null;
            }
        }

        /// <summary>
        /// 通过ID读取当前老师文件信息
        /// </summary>
        public TeacherFileDetails GetCurTeacherFilesInfo(string key)
        {
            // key is placed in the query without URL encoding, so it must already be safe there;
            // the token parameter name is written out here rather than taken from the
            // configuration. Returns null on every failure path.
            try
            {
                var strUrl = ServerRequestAndResponseConfigs.PrefixTeacherFileInfoURL + "?id="+ key +
                              "&access-token=" +
                              UserManager.Instance.CurrentLoginUser.AccessToken;

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);


                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("通过ID读取当前老师文件信息" + strUrl + strResponse,
                        strUrl,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("通过ID读取当前老师文件信息" + strUrl + strResponse, strResponse);
                    return null;
                }

                var teacherFilesListInfo = JsonConvert.DeserializeObject<TeacherFileDetails>(serverResponse.Data.ToString());

                return teacherFilesListInfo;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("通过ID读取当前老师文件信息", ex);
                return null;
            }
        }
        //================================老师直播相关方法==========================================

        /// <summary>
        /// 老师提交开课信息
        /// </summary>
        /// <param name="setVipLessonRequestInfo"></param>
        public void SetVipLessonInfo(SetVIPLessonRequestInfo setVipLessonRequestInfo)
        {
            // Posts lesson settings without waiting; success and failure are both logged only, so
            // the user sees nothing except a possible timeout dialog. DirectSetVipLessonInfo is
            // the blocking version.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixVIPLessonSettingURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;


                // These settings drop null properties and any property equal to its type's
                // default, so an int of 0 or a bool of false never appears in the JSON. The server
                // then sees the field as absent, and a caller cannot send an explicit 0 or false
                // through this path.
                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;
                var strPost = JsonConvert.SerializeObject(setVipLessonRequestInfo, setting);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogError("老师设置开课信息失败" + strUrl + strResponse,
                                ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.LogInfo("老师设置开课信息成功", strUrl,
                                ServerRequestAndResponseConfigs.HttpGetMethodName);
                        }
                        else
                        {
                            GlobalMethods.LogError("老师设置开课信息失败" + strUrl + strResponse, strResponse,
                                strPost);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("老师设置开课信息失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("老师设置开课信息失败", ex);
            }
        }

        /// <summary>
        /// 老师提交开课信息(直接传返回布尔值)
        /// </summary>
        /// <param name="setVipLessonRequestInfo"></param>
        public bool DirectSetVipLessonInfo(SetVIPLessonRequestInfo setVipLessonRequestInfo)
        {
            // Blocking twin of SetVipLessonInfo with the same URL and serializer settings, so 0,
            // false and null fields are likewise left out; returns true only for Code 200.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixVIPLessonSettingURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;


                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;
                var strPost = JsonConvert.SerializeObject(setVipLessonRequestInfo, setting);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("老师设置开课信息失败" + strUrl + strResponse,
                        ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                        ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code == 200)
                {
                    return true;
                }
                else
                {
                    GlobalMethods.LogError("老师设置开课信息失败" + strUrl + strResponse, strResponse,
                        strPost);
                    return false;
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("老师设置开课信息失败", ex);
                return false;
            }
        }
        /// <summary>
        /// 老师删除开课信息
        /// </summary>
        /// <param name="deleteVipLessonRequestInfo"></param>
        public void DeleteVipLessonInfo(DeleteVIPLessonRequestInfo deleteVipLessonRequestInfo)
        {
            // Posts a lesson delete without waiting, with nulls and defaults left out of the body;
            // outcomes are logged only. DeleteCloudLessonInfo posts to the same endpoint but
            // blocks and returns the result.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixDeleteVIPLessonSettingURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;


                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;
                var strPost = JsonConvert.SerializeObject(deleteVipLessonRequestInfo, setting);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogError("老师删除开课信息失败" + strUrl + strResponse,
                                ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.LogInfo("老师删除开课信息成功", strUrl,
                                ServerRequestAndResponseConfigs.HttpGetMethodName);
                        }
                        else
                        {
                            GlobalMethods.LogError("老师删除开课信息失败" + strUrl + strResponse, strResponse,
                                strPost);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("老师删除开课信息失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("老师删除开课信息失败", ex);
            }
        }

        /// <summary>
        /// 保存课程设置
        /// </summary>
        /// <param name="cloudClassRequestInfo"></param>
        public void SaveCloudClassInfo(SaveClassSettingRequestInfo cloudClassRequestInfo)
        {
            // Blocks for the reply but returns nothing, so the caller cannot tell whether the
            // settings were saved; problems only appear in the log. A different overload of the
            // same name, taking SaveCloudClassRequestInfo, returns the parsed result.
            try
            {
                var url = ServerRequestAndResponseConfigs.PrefixCloudClassSettingAndPublishURL + ServerRequestAndResponseConfigs.AccessTokenString +
                          UserManager.Instance.CurrentLoginUser.AccessToken;
                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;

                var strPost = JsonConvert.SerializeObject(cloudClassRequestInfo, setting);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);
                var response = ((HttpWebResponse) request.GetResponse());
                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("课堂设置保存" + url + strResponse, url,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);

                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("课堂设置保存失败" + url + strResponse, strResponse);

                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("课堂设置保存失败", ex);
            }
        }

        /// <summary>
        /// 获得某位老师的所有开课信息
        /// </summary>
        /// <returns></returns>
        public List<VIPLessonDetailInfo> GetVipLessonsInfo(GetTeacherVIPLessonsRequestInfo getTeacherVipLessonsRequestInfo)
        {
            // Returns null without sending anything when CurrentUserDetailInfo is unset, which
            // Login fills in; otherwise posts the filter and returns the teacher's lessons, or
            // null on failure.
            try
            {
                if (UserManager.Instance.CurrentUserDetailInfo == null)
                {
                    return null;
                }
                var url = ServerRequestAndResponseConfigs.PrefixGetVIPLessonsInfoURL + ServerRequestAndResponseConfigs.AccessTokenString +
                          UserManager.Instance.CurrentLoginUser.AccessToken;
                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;

                var strPost = JsonConvert.SerializeObject(getTeacherVipLessonsRequestInfo, setting);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);
                var response = ((HttpWebResponse) request.GetResponse());
                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获取某位老师的所有开课信息为空" + url + strResponse,
                        url,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获取某位老师的所有开课信息失败" + url + strResponse, strResponse);
                    return null;
                }

                var vipLessions = JsonConvert.DeserializeObject<List<VIPLessonDetailInfo>>(serverResponse.Data.ToString());

                return vipLessions;
            }
            catch (SocketException ex)
            {
                GlobalMethods.LogError("某位老师的所有开课信息", ex);
                return null;
            }
            catch(Exception ex)
            {
                GlobalMethods.LogError("某位老师的所有开课信息", ex);
                return null;
            }
        }
        /// <summary>
        /// 获得某位老师的课堂设置信息
        /// </summary>
        /// <returns></returns>
        public List<VipLessonSettingDetailInfo> GetVipLessonsSettingInfo(GetTeacherVIPLessonsRequestInfo getTeacherVipLessonsRequestInfo)
        {
            // Same precondition and serializer settings as GetVipLessonsInfo, against the
            // lesson-settings endpoint.
            try
            {
                if (UserManager.Instance.CurrentUserDetailInfo == null)
                {
                    return null;
                }
                var url = ServerRequestAndResponseConfigs.PrefixGetLessonsSettingInfoURL + ServerRequestAndResponseConfigs.AccessTokenString +
                          UserManager.Instance.CurrentLoginUser.AccessToken;
                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;

                var strPost = JsonConvert.SerializeObject(getTeacherVipLessonsRequestInfo, setting);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);
                var response = ((HttpWebResponse)request.GetResponse());
                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获取某位老师的所有课程设置信息为空" + url + strResponse,
                        url,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获取某位老师的所有课程设置信息失败" + url + strResponse, strResponse);
                    return null;
                }

                var vipLessions = JsonConvert.DeserializeObject<VipLessonSettingDetailPagedInfo>(serverResponse.Data.ToString());
                // The reply is a paged wrapper and only its Course list is returned, so the
                // wrapper's paging data is dropped. A null wrapper makes the Course read throw,
                // and the catch returns null.
                var vipLessonList = vipLessions.Course;
                return vipLessonList;
            }
            catch (SocketException ex)
            {
                GlobalMethods.LogError("某位老师的所有课程设置信息", ex);
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("某位老师的所有课程设置信息", ex);
                return null;
            }
        }

        /// <summary>
        /// 删除某位老师的课堂设置信息
        /// </summary>
        public void DeleteVipLessonSettingInfo(DeleteVIPLessonRequestInfo deleteVipLessonRequestInfo)
        {
            // Deletes a lesson setting without waiting; results are logged only, with nulls and
            // defaults left out of the body.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixGetLessonDeleteInfoURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;


                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;
                var strPost = JsonConvert.SerializeObject(deleteVipLessonRequestInfo, setting);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        var strResponse = DealWithHttpResponse(response);

                        if (string.IsNullOrEmpty(strResponse))
                        {
                            GlobalMethods.LogError("老师删除课堂设置信息失败" + strUrl + strResponse,
                                ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                        }

                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                        if (serverResponse.Code == 200)
                        {
                            GlobalMethods.LogInfo("老师删除课堂设置信息成功", strUrl,
                                ServerRequestAndResponseConfigs.HttpGetMethodName);
                        }
                        else
                        {
                            GlobalMethods.LogError("老师删除课堂设置信息失败" + strUrl + strResponse, strResponse,
                                strPost);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("老师删除课堂设置信息失败", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("老师删除课堂设置信息失败", ex);
            }
        }

        /// <summary>
        /// 设置老师的可用时间
        /// </summary>
        /// <param name="setVipLessonRequestInfo"></param>
        public bool SetVipLessonAvailableTimeInfo(SetVipLessonAvailableTimeRequestInfo setVipLessonRequestInfo)
        {
            // Blocking POST of the teacher's available time; returns true only for Code 200.
            // Default-valued fields are omitted from the body, as in the other lesson methods.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixSetLessonAvailableTimeInfoURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;


                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;
                var strPost = JsonConvert.SerializeObject(setVipLessonRequestInfo, setting);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("老师设置可用时间信息失败" + strUrl + strResponse,
                                ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code == 200)
                {
                    return true;
                }
                else
                {
                    GlobalMethods.LogError("老师设置可用时间信息失败" + strUrl + strResponse, strResponse,
                                strPost);
                    return false;
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("老师设置可用时间信息失败", ex);
                return false;
            }
        }
        /// <summary>
        /// 删除老师的可用时间
        /// </summary>
        /// <param name="deleteVipLessonRequestInfo"></param>
        public bool DeleteVipLessonAvailableTimeInfo(DeleteVipLessonAvailableTimeRequestInfo deleteVipLessonRequestInfo)
        {
            // Blocking counterpart for removing available time, with the same
            // true-only-on-Code-200 rule and the same omission of null and default fields.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixDeleteLessonAvailableTimeInfoURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;


                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;
                var strPost = JsonConvert.SerializeObject(deleteVipLessonRequestInfo, setting);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("老师删除可用时间信息失败" + strUrl + strResponse,
                                ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                                ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code == 200)
                {
                    return true;
                }
                else
                {
                    GlobalMethods.LogError("老师删除可用时间信息失败" + strUrl + strResponse, strResponse,
                                strPost);
                    return false;
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("老师删除可用时间信息失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 获得某位老师的可用时间信息
        /// </summary>
        /// <returns></returns>
        public List<VipLessonAvailableTimeDetailInfo> GetVipLessonsAvailableTimeListInfo(GetVipLessonAvailableTimeRequestInfo getTeacherVipLessonsRequestInfo)
        {
            // Returns null without a request when CurrentUserDetailInfo is unset; otherwise
            // returns the teacher's available time slots, or null on failure.
            try
            {
                if (UserManager.Instance.CurrentUserDetailInfo == null)
                {
                    return null;
                }
                var url = ServerRequestAndResponseConfigs.PrefixGetLessonAvailableTimeInfoURL + ServerRequestAndResponseConfigs.AccessTokenString +
                          UserManager.Instance.CurrentLoginUser.AccessToken;
                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;

                var strPost = JsonConvert.SerializeObject(getTeacherVipLessonsRequestInfo, setting);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);
                var response = ((HttpWebResponse)request.GetResponse());
                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获取某位老师的可用时间信息为空" + url + strResponse,
                        url,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获取某位老师的可用时间信息失败" + url + strResponse, strResponse);
                    return null;
                }

                var vipLessionsList = JsonConvert.DeserializeObject<List<VipLessonAvailableTimeDetailInfo>>(serverResponse.Data.ToString());

                return vipLessionsList;
            }
            catch (SocketException ex)
            {
                GlobalMethods.LogError("某位老师的可用时间信息", ex);
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("某位老师的可用时间信息", ex);
                return null;
            }
        }

        /// <summary>
        /// 获得某位学生的已定课程信息
        /// </summary>
        /// <returns></returns>
        public List<StudentVIPLessonDetailInfo> GetStudentReservedVipLessonsInfo(string status, int totalpage)
        {
            // Collects all of a student's reserved lessons by requesting every page from totalpage
            // down to 1 and joining the results; totalpage usually comes from
            // GetStudentReservedVipLessonsTotalPage. Returns null when CurrentUserDetailInfo is
            // unset or an exception occurs.
            try
            {
                if (UserManager.Instance.CurrentUserDetailInfo == null)
                {
                    return null;
                }
                var url = ServerRequestAndResponseConfigs.PrefixGetStudentReservedVIPLessonsInfoURL + ServerRequestAndResponseConfigs.AccessTokenString +
                          UserManager.Instance.CurrentLoginUser.AccessToken;

                // A totalpage of 0 or less skips the loop and returns this empty list, which is
                // also the result when the total-page call failed and returned 0.
                var rsult = new List<StudentVIPLessonDetailInfo>();
                while (totalpage > 0)
                {
                    // Post-decrement sends the current value then lowers it, so totalpage 3
                    // requests pages 3, 2 and 1 in that order, and results are appended in that
                    // order too.
                    var getStudentReservedVIPLessonRequestInfo = new GetStudentReservedVIPLessonRequestInfo
                    {
                        Status = status,
                        Page = totalpage--
                    };

                    var strPost = JsonConvert.SerializeObject(getStudentReservedVIPLessonRequestInfo);
                    var postBytes = Encoding.UTF8.GetBytes(strPost);
                    var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);
                    var response = ((HttpWebResponse)request.GetResponse());
                    var strResponse = DealWithHttpResponse(response);

                    // A page with an empty reply or a non-200 Code is skipped silently and the
                    // loop moves on, so the list can be missing whole pages with nothing logged.
                    if (!string.IsNullOrEmpty(strResponse))
                    {
                        var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                        if (serverResponse.Code == 200)
                        {
                            var currPageData = JsonConvert.DeserializeObject<List<StudentVIPLessonDetailInfo>>(serverResponse.Data.ToString());
                            rsult.AddRange(currPageData);
                        }
                    }
                }

                return rsult;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获取学生已约的所有课程信息失败", ex);
                return null;
            }
        }
        /// <summary>
        /// 获得某位学生的已定课程信息的总页数
        /// </summary>
        /// <returns></returns>
        public int GetStudentReservedVipLessonsTotalPage(GetStudentReservedVIPLessonRequestInfo getStudentReservedVipLessonRequestInfo)
        {
            // Asks the paged endpoint for the page count; every failure returns 0, which makes
            // GetStudentReservedVipLessonsInfo return an empty list when given that value.
            try
            {
                if (UserManager.Instance.CurrentUserDetailInfo == null)
                {
                    return 0;
                }
                var url = ServerRequestAndResponseConfigs.PrefixGetStudentReservedVIPLessonsPagedInfoURL + ServerRequestAndResponseConfigs.AccessTokenString +
                          UserManager.Instance.CurrentLoginUser.AccessToken;
                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;

                var strPost = JsonConvert.SerializeObject(getStudentReservedVipLessonRequestInfo, setting);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);
                var response = ((HttpWebResponse)request.GetResponse());
                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获取学生已约的所有课程信息总页数为空" + url + strResponse,
                        url,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return 0;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获取学生已约的所有课程信息总页数失败" + url + strResponse, strResponse);
                    return 0;
                }

                var vipLessionTotalPage = JsonConvert.DeserializeObject<StudentVipLessonDetailPagedInfo>(serverResponse.Data.ToString());
                // Only TotalPage is read from the paged wrapper; the wrapper's other data is
                // discarded.
                var totalpage = vipLessionTotalPage.TotalPage;
                return totalpage;
            }
            catch (SocketException ex)
            {
                GlobalMethods.LogError("获取学生已约的所有课程信息总页数失败", ex);
                return 0;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获取学生已约的所有课程信息总页数失败", ex);
                return 0;
            }
        }

        /// <summary>
        /// 获得某课程的留言文件列表
        /// </summary>
        /// <returns></returns>
        public List<VIPLessonMessageDialogueInfo> GetVipLessonMessageDialogueInfos(GetVIPLessonMessagesRequestInfo getVipLessonMessagesRequestInfo)
        {
            // Blocking POST for a lesson's message and file list; returns null on an empty reply,
            // a non-200 Code or an exception, and logs each case.
            try
            {
                var url = ServerRequestAndResponseConfigs.PrefixGetVipLessonMessagesURI + ServerRequestAndResponseConfigs.AccessTokenString +
                          UserManager.Instance.CurrentLoginUser.AccessToken;
                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;

                var strPost = JsonConvert.SerializeObject(getVipLessonMessagesRequestInfo, setting);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);
                var response = ((HttpWebResponse)request.GetResponse());
                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获得留言文件列表" + url + strResponse,
                        url,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获得留言文件列表" + url + strResponse, strResponse);
                    return null;
                }

                var vipLessionMessageList = JsonConvert.DeserializeObject<List<VIPLessonMessageDialogueInfo>>(serverResponse.Data.ToString());

                return vipLessionMessageList;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得留言文件列表失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 老师开始上课
        /// </summary>
        /// <param name="id"></param>
        /// <param name="classroomId"></param>
        /// <param name="classroomRecord"></param>
        public bool VipLessonTeacherBegin(string id,string classroomId, string classroomRecord = null)
        {
            // Tells the server the teacher has started the lesson in the given classroom; returns
            // true only for Code 200.
            try
            {
                var vipStartInfo = new VIPLessonStartInfo();
                vipStartInfo.Id = id;
                vipStartInfo.ClassroomId = classroomId;
                vipStartInfo.ClassroomRecord = classroomRecord;

                // classroomRecord defaults to null, and default serializer settings write it as a
                // JSON null rather than leaving the field out.
                var strPost = JsonConvert.SerializeObject(vipStartInfo);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var strUrl = ServerRequestAndResponseConfigs.PrefixVIPLessonsTeacherStartURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("老师开始上课失败" + strUrl + strResponse,
                        strUrl, strPost,
                        ServerRequestAndResponseConfigs.HttpDeleteMethodName);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("老师开始上课失败" + strUrl + strResponse, strResponse);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("老师开始上课失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 学生上课时心跳
        /// </summary>
        /// <param name="id"></param>
        public void CloudLessonStudentBeat(string id)
        {
            // Heartbeat: the reply body is read and thrown away, and only exceptions are logged.
            // Each call starts an independent request with its own timeout wait, so a caller
            // ticking faster than DefaultTimeout can have several in flight, and a slow reply
            // shows the timeout dialog.
            try
            {
                var studentBeatInfo = new VipLessonStudentBeatInfo();
                studentBeatInfo.ScheduleId = id;

                var strPost = JsonConvert.SerializeObject(studentBeatInfo);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var strUrl = ServerRequestAndResponseConfigs.PrefixCloudLessonStudentBeatURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);
                var result = request.BeginGetResponse(ar =>
                {
                    try
                    {
                        var response = ((HttpWebResponse)request.EndGetResponse(ar));

                        // The body is read so the response stream is consumed and closed; its
                        // content is not inspected.
                        var strResponse = DealWithHttpResponse(response);
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.LogError("学生心跳", ex);
                    }
                }, request);

                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, DefaultTimeout,
                    true);
                return;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("学生心跳", ex);
                return;
            }
        }
        /// <summary>
        /// 学生进入课堂
        /// </summary>
        /// <param name="id"></param>
        public bool VipLessonStudentBegin(string id)
        {
            // Tells the server the student has entered the scheduled lesson id; returns true only
            // for Code 200, false for an empty reply, any other Code or an exception.
            try
            {
                var vipStudentBegin = new VipLessonStudentStartInfo();
                vipStudentBegin.ScheduleId = id;

                var strPost = JsonConvert.SerializeObject(vipStudentBegin);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var strUrl = ServerRequestAndResponseConfigs.PrefixVipLessonStudentStartURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("学生进入课堂失败" + strUrl + strResponse,
                        strUrl, strPost,
                        ServerRequestAndResponseConfigs.HttpDeleteMethodName);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("学生进入课堂失败" + strUrl + strResponse, strResponse);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("学生进入课堂失败", ex);
                return false;
            }
        }
        /// <summary>
        /// 设置留言
        /// </summary>
        /// <param name="reserveId"></param>
        /// <param name="content"></param>
        public bool SetVipLessonMessage(string reserveId, string content)
        {
            // Posts a message for reserveId, which is stored in ReserverId as given; returns true
            // only for Code 200.
            try
            {
                var vipMessageSet = new SetVipLessonMessageRequestInfo();
                vipMessageSet.ReserverId = reserveId;
                vipMessageSet.Content = content;

                var strPost = JsonConvert.SerializeObject(vipMessageSet);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var strUrl = ServerRequestAndResponseConfigs.PrefixSetVipLessonMessageURI +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("设置留言失败" + strUrl + strResponse,
                        strUrl, strPost,
                        ServerRequestAndResponseConfigs.HttpDeleteMethodName);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("设置留言失败" + strUrl + strResponse, strResponse);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("设置留言失败", ex);
                return false;
            }
        }
        /// <summary>
        /// 评价课程
        /// </summary>
        /// <param name="setCommentRequestInfo"></param>
        public bool SetVipLessonComment(SetVipLessonCommentRequestInfo setCommentRequestInfo)
        {
            // Posts a lesson rating; GetVIPLessonCommentInfo uses the same URL, so the two calls
            // differ only in the body sent and in how the reply is read.
            try
            {
                var strPost = JsonConvert.SerializeObject(setCommentRequestInfo);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var strUrl = ServerRequestAndResponseConfigs.PrefixGetorSetVIPLessonCommentURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("设置评价失败" + strUrl + strResponse,
                        strUrl, strPost,
                        ServerRequestAndResponseConfigs.HttpDeleteMethodName);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("设置评价失败" + strUrl + strResponse, strResponse);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("设置评价失败", ex);
                return false;
            }
        }
        /// <summary>
        /// 获得学生的评价
        /// </summary>
        /// <returns></returns>
        public VIPLessonCommentInfo GetVIPLessonCommentInfo(GetVIPLessonCommentRequestInfo getVipLessonCommentRequestInfo)
        {
            // Reads the student's rating for a lesson from the shared comment URL, with nulls and
            // defaults omitted from the body; returns null on every failure path.
            try
            {
                var url = ServerRequestAndResponseConfigs.PrefixGetorSetVIPLessonCommentURL + ServerRequestAndResponseConfigs.AccessTokenString +
                          UserManager.Instance.CurrentLoginUser.AccessToken;
                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;

                var strPost = JsonConvert.SerializeObject(getVipLessonCommentRequestInfo, setting);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);
                var response = ((HttpWebResponse) request.GetResponse());
                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获得学生评价" + url + strResponse,
                        url,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获得学生评价" + url + strResponse, strResponse);
                    return null;
                }

                var vipLessionStudentComment = JsonConvert.DeserializeObject<VIPLessonCommentInfo>(serverResponse.Data.ToString());

                return vipLessionStudentComment;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得学生评价失败", ex);
                return null;
            }
        }

       
        //================================名师堂相关方法==========================================

        /// <summary>
        /// 获得名师堂老师详细信息
        /// </summary>
        /// <returns></returns>
        public TopTeacherDetailInfo GetTopTeacherDetailInfo(GetTopTeacherDetailRequestInfo postTeacherDetailInfo)
        {
            // Posts to the teacher-detail endpoint without a token; this method does not read
            // CurrentLoginUser, so it works without a signed-in user. Returns null on failure.
            try
            {
                var strUrl = ServerRequestAndResponseConfigs.PrefixGetTopTeacherDetailURL;

                var convertDetailInfo = JsonConvert.SerializeObject(postTeacherDetailInfo);
                var strPost = Encoding.UTF8.GetBytes(convertDetailInfo);

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, strUrl, strPost);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获得名师堂老师详细信息失败" + strUrl + strResponse,
                        strUrl,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获得名师堂老师详细信息失败" + strUrl + strResponse, strResponse);
                    return null;
                }

                var cloudClassInfo = JsonConvert.DeserializeObject<TopTeacherDetailInfo>(serverResponse.Data.ToString());

                return cloudClassInfo;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得名师堂老师详细信息失败", ex);
                return null;
            }
        }
        /// <summary>
        /// 保存云课堂课程（此接口未作用）
        /// </summary>
        /// <returns></returns>
        public CloudClassInfo SaveCloudClassInfo(SaveCloudClassRequestInfo cloudClassRequestInfo)
        {
            // Overload of SaveCloudClassInfo chosen by argument type; it posts to the same
            // settings-and-publish URL but returns the parsed CloudClassInfo, or null on failure.
            try
            {

                var url = ServerRequestAndResponseConfigs.PrefixCloudClassSettingAndPublishURL + ServerRequestAndResponseConfigs.AccessTokenString +
                          UserManager.Instance.CurrentLoginUser.AccessToken;
                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;

                var strPost = JsonConvert.SerializeObject(cloudClassRequestInfo, setting);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);
                var response = ((HttpWebResponse) request.GetResponse());
                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("云课堂保存课程" + url + strResponse,
                        url,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("云课堂保存课程失败" + url + strResponse, strResponse);
                    return null;
                }

                var cloudClassInfo = JsonConvert.DeserializeObject<CloudClassInfo>(serverResponse.Data.ToString());

                return cloudClassInfo;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("云课堂保存课程失败", ex);
                return null;
            }
        }
        /// <summary>
        /// 老师提交开课信息(返回"true"、"false"或服务器的提示信息)
        /// </summary>
        /// <param name="setVipLessonRequestInfo"></param>
        public string DirectSetCloudLessonInfo(SetCloudLessonRequestInfo setVipLessonRequestInfo)
        {
            // Returns text instead of a bool: 'true' for Code 200, 'false' for an empty reply or
            // an exception, otherwise the server's Message. It posts to the same URL as
            // SetVipLessonInfo, with nulls and defaults omitted.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixVIPLessonSettingURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;


                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;
                var strPost = JsonConvert.SerializeObject(setVipLessonRequestInfo, setting);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("老师设置开课信息失败" + strUrl + strResponse,
                        ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                        ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                    return "false";
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                // Callers compare the returned text, so a success must be checked against the
                // exact string 'true'.
                if (serverResponse.Code == 200)
                {
                    return "true";
                }
                else
                {
                    GlobalMethods.LogError("老师设置开课信息失败" + strUrl + strResponse, strResponse,
                                strPost);
                    return serverResponse.Message;
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("老师设置开课信息失败", ex);
                return "false";
            }
        }
        /// <summary>
        /// 发布课程
        /// </summary>
        /// <param name="publishCloudClassRequestInfo"></param>
        /// <returns></returns>
        public bool PublishCloudClassInfo(PublishCloudClassRequestInfo publishCloudClassRequestInfo)
        {
            // Posts to the same settings-and-publish URL as SaveCloudClassInfo; only the body type
            // differs. Returns true only for Code 200.
            try
            {
                var url = ServerRequestAndResponseConfigs.PrefixCloudClassSettingAndPublishURL + ServerRequestAndResponseConfigs.AccessTokenString +
                          UserManager.Instance.CurrentLoginUser.AccessToken;
                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;

                var strPost = JsonConvert.SerializeObject(publishCloudClassRequestInfo, setting);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);
                var response = ((HttpWebResponse)request.GetResponse());
                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("云课堂发布课程" + url + strResponse,
                        url,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("云课堂发布课程失败" + url + strResponse, strResponse);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("云课堂保存或发布课程失败", ex);
                return false;
            }
        }
        /// <summary>
        /// 发布课程(返回具体原因)
        /// </summary>
        /// <param name="publishCloudLessonRequestInfo"></param>
        /// <returns></returns>
        public bool PublishCloudLessonInfo(PublishCloudLessonRequestInfo publishCloudLessonRequestInfo, out string ret)
        {
            // Publishes a lesson and reports why through ret: true only for Code 200, with a
            // message in ret on every path.
            try
            {
                var url = ServerRequestAndResponseConfigs.PrefixCloudLessonPublishURL + ServerRequestAndResponseConfigs.AccessTokenString +
                          UserManager.Instance.CurrentLoginUser.AccessToken;
                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;

                var strPost = JsonConvert.SerializeObject(publishCloudLessonRequestInfo, setting);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);
                var response = ((HttpWebResponse)request.GetResponse());
                var strResponse = DealWithHttpResponse(response);
                // ret is set to the success text before any check and overwritten on each failure
                // path, so the out parameter always holds the message matching the returned bool.
                ret = "云课堂发布成功！";
                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("云课堂发布课程,服务器返回为空！" + url + strResponse,
                        url,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    ret="服务器返回为空！";
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("云课堂发布课程失败" + url + strResponse, strResponse);
                    ret = serverResponse.Message;
                    return false;
                }

                
                return true;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("云课堂发布课程失败", ex);
                ret = "云课堂发布课程失败";
                return false;
            }
        }

        /// <summary>
        /// 老师删除云课堂
        /// </summary>
        /// <param name="deleteVipLessonRequestInfo"></param>
        public bool DeleteCloudLessonInfo(DeleteVIPLessonRequestInfo deleteVipLessonRequestInfo)
        {
            // Posts to the same delete endpoint as DeleteVipLessonInfo but blocks and returns true
            // only for Code 200, logging both outcomes.
            try
            {
                string strUrl = ServerRequestAndResponseConfigs.PrefixDeleteVIPLessonSettingURL +
                                ServerRequestAndResponseConfigs.AccessTokenString +
                                UserManager.Instance.CurrentLoginUser.AccessToken;


                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;
                var strPost = JsonConvert.SerializeObject(deleteVipLessonRequestInfo, setting);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                //post数据
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName,
                    strUrl, postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("老师删除云课堂信息失败" + strUrl + strResponse,
                            ServerRequestAndResponseConfigs.UserLoginURL, strResponse,
                            ServerRequestAndResponseConfigs.HttpPostMethodName, strPost);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code == 200)
                {
                    GlobalMethods.LogInfo("老师删除云课堂信息成功", strUrl,
                            ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return true;
                }
                else
                {
                    GlobalMethods.LogError("老师删除云课堂信息失败" + strUrl + strResponse, strResponse,
                            strPost);
                    return false;
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("老师删除云课堂信息失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 获得老师的云课堂详细信息
        /// </summary>
        /// <returns></returns>
        public CloudLessonDetailInfo GetCloudLessonsInfo(GetCloudLessonDetaiRequestInfo getCloudLessonDetailRequestInfo)
        {
            // Returns null without a request when CurrentUserDetailInfo is unset; otherwise
            // returns the parsed lesson details, or null on failure.
            try
            {
                if (UserManager.Instance.CurrentUserDetailInfo == null)
                {
                    return null;
                }
                var url = ServerRequestAndResponseConfigs.PrefixGetCloudLessonDetailInfoURL + ServerRequestAndResponseConfigs.AccessTokenString +
                          UserManager.Instance.CurrentLoginUser.AccessToken;
                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;

                var strPost = JsonConvert.SerializeObject(getCloudLessonDetailRequestInfo, setting);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);
                var response = ((HttpWebResponse)request.GetResponse());
                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获取老师详细云课堂信息为空" + url + strResponse,
                        url,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获取老师详细云课堂信息失败" + url + strResponse, strResponse);
                    return null;
                }

                var cloudLesson = JsonConvert.DeserializeObject<CloudLessonDetailInfo>(serverResponse.Data.ToString());

                return cloudLesson;
            }
            catch (SocketException ex)
            {
                GlobalMethods.LogError("获取老师详细云课堂信息失败", ex);
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获取老师详细云课堂信息失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 获得学生的用户和昵称
        /// </summary>
        /// <returns></returns>
        public List<StudentNicknameInfo> GetAllStudentsInfo(GetCloudLessonStudentInfo getCloudLessonStudentInfo)
        {
            // Unlike its neighbours this does not check CurrentUserDetailInfo, only
            // CurrentLoginUser through the token, and returns the students' user names and
            // nicknames or null on failure.
            try
            {
                var url = ServerRequestAndResponseConfigs.PrefixGetCloudLessonStudentsInfoURL + ServerRequestAndResponseConfigs.AccessTokenString +
                          UserManager.Instance.CurrentLoginUser.AccessToken;
                var setting = new JsonSerializerSettings();
                setting.NullValueHandling = NullValueHandling.Ignore;
                setting.DefaultValueHandling = DefaultValueHandling.Ignore;

                var strPost = JsonConvert.SerializeObject(getCloudLessonStudentInfo, setting);
                var postBytes = Encoding.UTF8.GetBytes(strPost);
                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, url, postBytes);
                var response = ((HttpWebResponse)request.GetResponse());
                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("获得学生用户名和昵称为空" + url + strResponse,
                        url,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("获得学生用户名和昵称失败" + url + strResponse, strResponse);
                    return null;
                }

                var studentInfo = JsonConvert.DeserializeObject<List<StudentNicknameInfo>>(serverResponse.Data.ToString());

                return studentInfo;
            }
            catch (SocketException ex)
            {
                GlobalMethods.LogError("获得学生用户名和昵称失败", ex);
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("获得学生用户名和昵称失败", ex);
                return null;
            }
        }

        //=================================异常信息上传到服务器相关方法==========================================
        public void LogExcptionToServer(LogExceptionRequestInfo logExceptionRequestInfo)
        {
            // Sends an exception report to the log server and waits for the reply, whose content
            // is ignored. The address is read before the try, so only the request itself is
            // covered by the catch.
            var postUrl = ServerRequestAndResponseConfigs.LogExceptionURL;
            try
            {
                var strPost = JsonConvert.SerializeObject(logExceptionRequestInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                // Uses the log-server builder, which adds its own header pair from the
                // configuration and its own content type and sends no User-Agent.
                var request = CreateHttpWebRequestForLogServer(ServerRequestAndResponseConfigs.HttpPostMethodName, postUrl,
                    postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                // Reading the reply consumes and closes the response stream; the text returned is
                // not checked.
                DealWithHttpResponse(response);
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("LogExcptionToServer", ex);
            }
        }

        /// <summary>
        /// 上传异常信息到新的日志服务器，失败时不做处理
        /// </summary>
        /// <param name="logExceptionRequestInfo"></param>
        public void LogExcptionToNewServer(NewLogExceptionRequestInfo logExceptionRequestInfo)
        {
            // Sends a report to the newer log server through the normal request builder. Every
            // exception is swallowed and nothing is logged, so a failure here leaves no trace
            // anywhere.
            var postUrl = ServerRequestAndResponseConfigs.NewLogServerURL;
            try
            {
                var strPost = JsonConvert.SerializeObject(logExceptionRequestInfo);

                var postBytes = Encoding.UTF8.GetBytes(strPost);

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpPostMethodName, postUrl,
                    postBytes);

                var response = ((HttpWebResponse)request.GetResponse());

                DealWithHttpResponse(response);
            }
            catch (Exception)
            {
            }
        }

        //=================================提高程序使用的方法==========================================
        /// <summary>
        /// 返回七牛图片资源的image控件
        /// </summary>
        /// <param name="strUrl">图片资源http地址（不包括http://）</param>
        /// <param name="stretch"></param>
        /// <returns></returns>
        public Image GetOfficeImageView(string strUrl, Stretch stretch)
        {
            // No error handling: the Uri constructor throws UriFormatException for a relative or
            // malformed address and that reaches the caller. BitmapImage starts loading from the
            // URI, so the picture may appear after the control is returned.
            var uriSource = new Uri(strUrl);
            var tempImage = new Image { Stretch = stretch, Source = new BitmapImage(uriSource) };
            return tempImage;
        }
        /// <summary>
        /// 返回七牛图片资源的image资源
        /// </summary>
        /// <param name="strUrl">图片资源http地址（不包括http://）</param>
        /// <returns></returns>
        public ImageSource GetImageSourceFromQiniuByString(string strUrl)
        {
            // Returns a bitmap for the address; any failure while building it is logged and
            // replaced by a placeholder image packed into the application.
            try
            {
                var uriSource = new Uri(strUrl);

                return new BitmapImage(uriSource);
            }
            catch (Exception exception)
            {
                GlobalMethods.LogError("URI地址出错", exception);
                
                // The pack URI loads the placeholder from the application's own resources, so it
                // does not depend on the network.
                return new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/VideoNull.png"));

            }
        }
        /// <summary>
        /// 返回七牛图片资源的image控件
        /// </summary>
        /// <param name="strUrl">图片资源http地址（不包括http://）</param>
        /// <returns></returns>
        public Image GetImageView(string strUrl, Stretch stretch)
        {
            // Always returns an Image control. A malformed address gets the placeholder; any other
            // exception is logged and the control is returned with no Source, so it shows nothing.
            var tempImage = new Image {Stretch = stretch};

            
            try
            {
                var uriSource = new Uri(strUrl);
                var temporaryImage = new BitmapImage(uriSource);
                tempImage.Source = temporaryImage.Clone();
            }
            catch (UriFormatException formatException)
            {
                GlobalMethods.LogError("URI地址出错:" + strUrl, formatException);
                // Only this handler sets the placeholder; the broader handler below leaves the
                // Source empty.
                tempImage.Source = new BitmapImage(new Uri("pack://application:,,,/HoorayClient;component/Images/VideoNull.png"));
            }
            catch (Exception exception)
            {
                GlobalMethods.LogError("URI地址出错", exception);
            }
            return tempImage;
        }
        
        /// <summary>
        /// 返回七牛图片控件
        /// </summary>
        /// <param name="strUrl">七牛图片地址</param>
        /// <param name="stretch"></param>
        /// <returns></returns>
        public Image GetImage(string strUrl, Stretch stretch)
        {
            // Alias that forwards to GetImageView with the same address and stretch.
            return Instance.GetImageView(strUrl, stretch);
        }

        /// <summary>
        /// 返回调整为指定大小后的七牛图片控件
        /// </summary>
        /// <param name="strUrl">七牛图片地址</param>
        /// <param name="nWidth">宽度</param>
        /// <param name="nHight">高度</param>
        /// <param name="stretch"></param>
        /// <returns></returns>
        public Image GetImage(string strUrl, int nWidth, int nHight, Stretch stretch)
        {
            string newUrl;
            if (strUrl.Contains("?"))
            {
                newUrl = strUrl + string.Format(@"/w/{0:D}/h/{1:D}/", nWidth, nHight);
            }
            else
            {
                newUrl = strUrl + string.Format(@"?imageView2/2/w/{0:D}/h/{1:D}/", nWidth, nHight);
            }

            return Instance.GetImageView(newUrl, stretch);
        }

        /// <summary>
        /// 返回文件指定页转换后的图片控件
        /// </summary>
        /// <param name="inputBucket">存储空间</param>
        /// <param name="itemsKey">文件key</param>
        /// <param name="page">页码</param>
        /// <param name="stretch"></param>
        /// <returns></returns>
        public Image GetFileImage(string inputBucket, string itemsKey, int page, Stretch stretch)
        {
            // Builds the address from bucket and key and inserts the page number as given; the
            // other conversion parameters are fixed. Neither bucket nor key is escaped, so both
            // must already be valid in a URL.
            string newUrl = "http://" + inputBucket + ".jallafen.net/" + itemsKey + "?odconv/png/page/" + page + "/density/150/quality/80/resize/800";
            return Instance.GetImageView(newUrl, stretch);
        }
        
        /// <summary>
        /// 检测服务器是否更新
        /// </summary>
        /// <returns>服务器更新</returns>
        public VersionInfo VersionDetection()
        {
            // Blocking GET with no token, so it can run before sign-in; returns the parsed
            // VersionInfo or null on an empty reply, a non-200 Code or an exception.
            try
            {
                var postUrl = ServerRequestAndResponseConfigs.PrefixVersionDetectionURL;

                var request = CreateHttpWebRequest(
                    ServerRequestAndResponseConfigs.HttpGetMethodName, postUrl);

                var response = ((HttpWebResponse) request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogInfo("版本检测失败", postUrl, strResponse,
                        ServerRequestAndResponseConfigs.HttpGetMethodName);
                    return null;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                // A non-200 Code is logged together with the parsed envelope and returns null
                // before Data is read.
                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogInfo("版本检测失败", strResponse, serverResponse);
                    return null;
                }

                return JsonConvert.DeserializeObject<VersionInfo>(serverResponse.Data.ToString());
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("版本检测失败", ex);
                return null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when a registered wait ends. Every asynchronous method here
        /// passes its request as state, which is what lets this static method abort the right call.
        /// </summary>
        private static void TimeoutCallback(object state, bool timedOut)
        {
            // timedOut false means the handle was signalled because the call finished, and nothing
            // is done.
            if (timedOut)
            {
                var request = state as HttpWebRequest;
                if (request != null)
                {
                    // Aborting makes the pending EndGetResponse in the method's callback throw a
                    // WebException, which that callback's catch logs.
                    request.Abort();
                }
                // This dialog appears for every asynchronous call that times out, including silent
                // ones such as the heartbeat and the view-count update.
                GlobalMethods.ShowDialog("连接超时", "网络连接不正确，请检查网络后请重新尝试！");
            }
        }

        /// <summary>
        /// 生成http请求头中发送给服务器的头信息，包括平台、设备、系统版本等信息
        /// </summary>
        /// <returns></returns>
        private string GetUserAgentString()
        {
            // Built only on the first call; later calls return the cached text.
            if (string.IsNullOrEmpty(_userAgentString))
            {
                // Joined with ';' into three segments, for example 'os/<os
                // text>;device/pc;version/<app version>'.
                var list = new List<string>
                {
                    "os/" + GlobalMethods.GetCurrentOsVersion(),
                    "device/"+@"pc",
                    "version/" + GlobalMethods.GetCurrentApplicationVesionString()
                };

                // A header holds ASCII only (.NET refuses the request otherwise), and the OS part
                // ends in "64位", so the bytes of other characters go percent-encoded.
                var userAgent = new StringBuilder();
                foreach (byte b in Encoding.UTF8.GetBytes(string.Join(@";", list)))
                {
                    // ASCII bytes pass through, so 'o' (0x6F) stays 'o'; any byte from 0x80 up
                    // becomes '%' plus two hex digits, so a character encoded as three UTF-8 bytes
                    // turns into nine ASCII characters such as '%E4%BD%8D'.
                    userAgent.Append(b < 0x80 ? ((char)b).ToString() : "%" + b.ToString("X2"));
                }
                _userAgentString = userAgent.ToString();
            }
            return _userAgentString;
        }
        /// <summary>
        /// 创建一个HttpWebRequest类
        /// </summary>
        /// <param name="methodName">方法</param>
        /// <param name="strUrl">地址</param>
        /// <param name="postBytes">post数据（如果有的话）</param>
        /// <returns></returns>
        public HttpWebRequest CreateHttpWebRequest(string methodName, string strUrl, byte[] postBytes = null)
        {
            // Sets the shared headers for the main service: keep-alive over HTTP/1.1, the cached
            // User-Agent, and content type and accept values from the configuration. Timeout is
            // left at its default, which is what bounds the blocking methods.
            var request = (HttpWebRequest)WebRequest.Create(strUrl);
            request.KeepAlive = true;
            request.ProtocolVersion = HttpVersion.Version11;
            request.Method = methodName;
            request.UserAgent = GetUserAgentString();
            request.ContentType = ServerRequestAndResponseConfigs.RequestContentTypeString;
            request.Accept = ServerRequestAndResponseConfigs.RequestAcceptString;

            // The body is sent now, not when the response is requested: ContentLength must be set
            // before GetRequestStream, and once the stream is written headers can no longer
            // change, so callers only start the response afterwards. GET callers pass null,
            // because HttpWebRequest refuses a body on GET.
            if (postBytes != null)
            {
                request.ContentLength = postBytes.Length;

                // GetRequestStream connects and blocks, so even the asynchronous methods wait for
                // the connection on the caller's thread, and connection failures surface in their
                // outer catch.
                var reqStream = request.GetRequestStream();

                reqStream.Write(postBytes, 0, postBytes.Length);
                // Closing the stream finishes the upload of the declared ContentLength bytes.
                reqStream.Close();
            }
            return request;
        }

        /// <summary>
        /// 创建一个发往日志服务器的HttpWebRequest类
        /// </summary>
        /// <param name="methodName">方法</param>
        /// <param name="strUrl">地址</param>
        /// <param name="postBytes">post数据（如果有的话）</param>
        /// <returns></returns>
        private HttpWebRequest CreateHttpWebRequestForLogServer(string methodName, string strUrl, byte[] postBytes = null)
        {
            // Differs from CreateHttpWebRequest in three ways: it sets two custom headers from the
            // configuration, uses the log server's content type, and sends no User-Agent. The body
            // is written at once in the same way.
            var request = (HttpWebRequest)WebRequest.Create(strUrl);
            request.KeepAlive = true;
            request.ProtocolVersion = HttpVersion.Version11;
            request.Method = methodName;
            request.Headers.Set(ServerRequestAndResponseConfigs.LogServerReqHeaderUsrnme,
                ServerRequestAndResponseConfigs.LogServerReqHeaderUsrnmeValue);
            request.Headers.Set(ServerRequestAndResponseConfigs.LogServerReqHeaderPaswrd,
                ServerRequestAndResponseConfigs.LogServerReqHeaderPaswrdValue);
            request.ContentType = ServerRequestAndResponseConfigs.LogServerReqContentTypeString;
            request.Accept = ServerRequestAndResponseConfigs.RequestAcceptString;

            if (postBytes != null)
            {
                request.ContentLength = postBytes.Length;

                var reqStream = request.GetRequestStream();

                reqStream.Write(postBytes, 0, postBytes.Length);
                reqStream.Close();
            }
            return request;
        }

        /// <summary>
        /// 处理服务器响应的http返回
        /// </summary>
        /// <param name="response"></param>
        /// <returns>string类型的返回数据</returns>
        public string DealWithHttpResponse(HttpWebResponse response)
        {
            // A null response gives an empty string, which every caller treats as a failed call.
            if (response == null)
            {
                return string.Empty;
            }

            string strResult;

            // StreamReader reads UTF-8 unless a byte-order mark says otherwise; disposing it also
            // closes the response stream.
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                strResult = reader.ReadToEnd();
            }

            return strResult;
        }

        /// <summary>
        /// Returns at once and runs the start request on a new dedicated thread. Each call starts
        /// its own thread and retry loop, so two calls for the same room retry independently; the
        /// thread is a foreground thread by default, so while retrying it keeps the process alive.
        /// </summary>
        public void StartRecord(string roomid)
        {
            Thread t = new Thread(InternalStartRecord);
            t.Start(roomid);
        }
        private void InternalStartRecord(object roomid)
        {
            // The thread entry takes object because Thread.Start passes its argument that way, so
            // roomid is turned back into text for each attempt.
            var result =  Instance.CallServerStartRecord(roomid.ToString());
            // A failed attempt is retried on this same thread after waiting DefaultTimeout.
            // Attempts repeat until the server reports success.
            while (!result) //调用失败进行再次开始录制
            {
                // Sleeping blocks only this dedicated thread; the caller of StartRecord is never
                // held up.
                Thread.Sleep(DefaultTimeout);
                result = Instance.CallServerStartRecord(roomid.ToString());
            }
        }

        /// <summary>
        /// Blocking GET that appends roomid directly to the start URL, with no token and no body;
        /// returns true only for a non-empty reply with Code 200.
        /// </summary>
        public bool CallServerStartRecord(string roomid)
        {
            try
            {
            var strUrl = ServerRequestAndResponseConfigs.StartRecordURL + roomid;

            var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

            var response = ((HttpWebResponse)request.GetResponse());

            var strResponse = DealWithHttpResponse(response);

            if (string.IsNullOrEmpty(strResponse))
            {
                GlobalMethods.LogError("调用服务器开始录制失败" + strUrl + strResponse);
                return false;
            }

            var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

            // A non-200 Code is logged with the URL and reply, then returns false, which makes
            // InternalStartRecord wait and try again.
            if (serverResponse.Code != 200)
            {
                GlobalMethods.LogError("调用服务器开始录制失败" + strUrl + strResponse);
                return false;
            }

            return true;
            }
            catch (SocketException ex)
            {
                GlobalMethods.LogError("调用服务器开始录制失败", ex);
                return false;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("调用服务器开始录制失败", ex);
                return false;
            }
        }

        /// <summary>
        /// Same threading as StartRecord for the stop request: returns immediately and retries on
        /// its own foreground thread.
        /// </summary>
        public void StopRecord(string roomid)
        {
            Thread t = new Thread(InternalStopRecord);
            t.Start(roomid);
        }
        private void InternalStopRecord(object roomid)
        {
            // Both the first attempt and each retry go through Instance, the same object this
            // method runs on.
            var result = Instance.CallServerStopRecord(roomid.ToString());
            // As with recording start, attempts repeat on this thread after DefaultTimeout until
            // the server reports success.
            while (!result) //调用失败进行再次结束录制
            {
                Thread.Sleep(DefaultTimeout);
                result = Instance.CallServerStopRecord(roomid.ToString());
            }
        }
        /// <summary>
        /// Blocking GET that appends roomid directly to the stop URL; true only for a non-empty
        /// reply with Code 200, false otherwise so the loop retries.
        /// </summary>
        public bool CallServerStopRecord(string roomid)
        {
            try
            {
                var strUrl = ServerRequestAndResponseConfigs.StopRecordURL + roomid;

                var request = CreateHttpWebRequest(ServerRequestAndResponseConfigs.HttpGetMethodName, strUrl);

                var response = ((HttpWebResponse)request.GetResponse());

                var strResponse = DealWithHttpResponse(response);

                if (string.IsNullOrEmpty(strResponse))
                {
                    GlobalMethods.LogError("调用服务器结束录制失败" + strUrl + strResponse);
                    return false;
                }

                var serverResponse = JsonConvert.DeserializeObject<ServerResponse>(strResponse);

                if (serverResponse.Code != 200)
                {
                    GlobalMethods.LogError("调用服务器结束录制失败" + strUrl + strResponse);
                    return false;
                }

                return true;
            }
            catch (SocketException ex)
            {
                GlobalMethods.LogError("调用服务器结束录制失败", ex);
                return false;
            }
            catch (Exception ex)
            {
                GlobalMethods.LogError("调用服务器结束录制失败", ex);
                return false;
            }
            
        }
        #endregion

    }
}

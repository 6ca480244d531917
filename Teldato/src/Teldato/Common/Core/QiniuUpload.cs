/*
 * Uploads local files to Qiniu cloud storage through the SDK's resumable uploader, and exposes
 * observable progress fields for a view. The constructor pushes the static keys into the SDK's
 * global configuration and builds one ResumablePut together with its ResumablePutExtra. PutFile
 * signs its own upload token from a bucket policy. PutFileWithToken uses a token the caller
 * supplies and attaches a callback parameter. Both return the SDK's CallRet for the caller to
 * check.
 */
using System;
using Qiniu.Auth.digest;
using Qiniu.Conf;
using Qiniu.IO.Resumable;
using Qiniu.RPC;
using Qiniu.RS;
using Teldato.Common.Core.MVVM;
using System.Collections.Specialized;
using Qiniu.IO;

namespace Teldato.Common.Core
{
    public class QiniuUpload : ObservableObject
    {
        public QiniuUpload()
        {
            // The keys are copied into the SDK's static configuration at construction. They must
            // be assigned before the first instance is built, and later changes take effect only
            // at the next construction.
            Config.ACCESS_KEY = AccessKey;
            Config.SECRET_KEY = SecretKey;
            Config.Init();
            //设置分块上传时的块大小，支持的上传类与 下载类请参考文档
            _setting = new Settings(4194304, 3);

            // The same extra object is passed to the uploader and exposed through Extra. Changes
            // to it, such as the callback parameters set in PutFileWithToken, are made on the very
            // instance _put was given.
            _putExtra = new ResumablePutExtra();
            _put = new ResumablePut(_setting, _putExtra);
        }


        public static string AccessKey = "YOUR_ACCESS_KEY";
        public static string SecretKey = "YOUR_SECRET_KEY";

        private Settings _setting;
        private ResumablePutExtra _putExtra;
        private ResumablePut _put;
        private PutRet _putFile;
        private double _fileStreamMaxLength = 0;
        /// <summary>
        /// The setter raises PropertyChanged only when the value actually changes.
        /// </summary>
        public double FileStreamMaxLength
        {
            get { return _fileStreamMaxLength; }
            set
            {
                if (_fileStreamMaxLength != value)
                {
                    _fileStreamMaxLength = value;
                    RaisePropertyChanged("FileStreamMaxLength");
                }
            }
        }

        private double _fileStreamProgressLength = 0;
        public double FileStreamProgressLength
        {
            get { return _fileStreamProgressLength; }
            set
            {
                if (_fileStreamProgressLength != value)
                {
                    _fileStreamProgressLength = value;
                    RaisePropertyChanged("FileStreamProgressLength");
                }
            }
        }

        private string _LessonName;
        public string LessonName
        {
            get { return _LessonName; }
            set
            {
                if (_LessonName != value)
                {
                    _LessonName = value;
                    RaisePropertyChanged("LessonName");
                }
            }
        }

        /// <summary>
        /// Put and Extra expose the uploader objects that both upload methods use.
        /// </summary>
        public ResumablePut Put
        {
            get { return _put; }
        }
        public ResumablePutExtra Extra
        {
            get { return _putExtra; }
        }

        /// <summary>
        /// Signs a new one-hour token for the bucket on every call and uploads localFile under key.
        /// </summary>
        public CallRet PutFile(string bucket, string localFile, String key)
        {
            PutPolicy putPloicy = new PutPolicy(bucket, 3600);//bucket 上传空间名字 3600 上传有效时间 1小时
            string upToken = putPloicy.Token(null);//mac 需要验证对象--可以为null
            //使用参数urlbase64(fileName)作为资源名，返回的uptoken就是私有上传模式需要的token
            return _put.PutFile(upToken, localFile, key);
        }

        public CallRet PutFileWithToken(string upToken, string localFile, String key)
        {
            NameValueCollection _CallbackParams = new NameValueCollection();
            _CallbackParams.Add("x:title", key);
            // Replaces the callback parameters on the shared extra, and they stay set on it after
            // this call returns. For example, key "lesson1.mp4" sends x:title=lesson1.mp4.
            _putExtra.CallbackParams = _CallbackParams;
            //使用参数urlbase64(fileName)作为资源名，返回的uptoken就是私有上传模式需要的token
            return _put.PutFile(upToken, localFile, key);
        }

    }
}

/*
 * Tracks file uploads to Qiniu storage for a WPF UI through one shared instance. Each upload
 * request creates a QiniuUpload and queues work on the application dispatcher. That work records
 * the file size and lesson name, attaches the caller's progress, error and finish handlers, and
 * adds the upload to the bound list and to two lookup maps keyed by its Put and Extra objects. It
 * then starts a background thread that performs the transfer. Removal also runs through the
 * dispatcher, and each of the three RemoveItem overloads clears an upload from all three
 * collections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using Teldato.Common.Core.MVVM;
using Qiniu.IO;
using Qiniu.IO.Resumable;
using Qiniu.RPC;
using System.Threading;
using System;
using System.IO;

namespace Teldato.Common.Core.Helpers
{
    public class UploadManagerViewModel : ObservableObject
    {
        /// <summary>
        /// This class changes the list only inside dispatcher callbacks, so its change
        /// notifications are raised on the UI thread.
        /// </summary>
        private readonly ObservableCollection<QiniuUpload> _qiniuList = new ObservableCollection<QiniuUpload>();

        /// <summary>
        /// Finds an upload's entry from its ResumablePut and is used by RemoveItem(ResumablePut).
        /// Adding a Put that is already a key makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<ResumablePut, QiniuUpload> PutQiniuMap = new Dictionary<ResumablePut, QiniuUpload>();

        /// <summary>
        /// Finds an upload's entry from its ResumablePutExtra and is used by
        /// RemoveItem(ResumablePutExtra).
        /// </summary>
        public Dictionary<ResumablePutExtra, QiniuUpload> ExtraQiniuMap = new Dictionary<ResumablePutExtra, QiniuUpload>();

        /// <summary>
        /// The constructor is private, so instances come only from the static field or the Instance
        /// getter.
        /// </summary>
        private UploadManagerViewModel()
        {
        }

        public ObservableCollection<QiniuUpload> QiniuList
        {
            get { return _qiniuList; }
        }

        public static UploadManagerViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UploadManagerViewModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns at once, before the queued setup has run, so the returned object's size, lesson
        /// name and handlers are set later. If localFile cannot be opened, the exception is thrown
        /// inside the dispatcher callback: nothing is registered, no upload starts, and the caller
        /// sees no error.
        /// </summary>
        public QiniuUpload UploadFile(string bucket, string localFile, string key, EventHandler<PutNotifyEvent> extraNotify, EventHandler<PutNotifyErrorEvent> extraNotifyErr, string LessonName, EventHandler<CallRet> putFinished)
        {
            QiniuUpload qiniu = new QiniuUpload();
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
               ()=>
               {
                    // The stream is opened only to read the file length and is closed at the end
                    // of the block.
                    using (FileStream fs = File.OpenRead(localFile))
                    {
                        qiniu.FileStreamMaxLength = fs.Length;
                        qiniu.LessonName = LessonName;
                    }

                    // Handlers are attached before the thread starts, so they are in place before
                    // the transfer can raise any notification.
                    qiniu.Extra.Notify += extraNotify;
                    qiniu.Extra.NotifyErr += extraNotifyErr;
                    qiniu.Put.PutFinished += putFinished;
                    QiniuList.Add(qiniu);
                    PutQiniuMap.Add(qiniu.Put, qiniu);
                    ExtraQiniuMap.Add(qiniu.Extra, qiniu);

                    // The transfer runs on its own STA thread and leaves the dispatcher free. The
                    // order of the array must match the unpacking in PutFile.
                    Thread thread = new Thread(PutFile);
                    thread.SetApartmentState(ApartmentState.STA);
                    object[] obj = new object[] { qiniu, bucket, localFile, key };
                    thread.Start(obj);
               }));
            
            return qiniu;
        }

        /// <summary>
        /// Works like UploadFile but takes a prepared upload token instead of a bucket name, and
        /// its thread runs PutFileWithToken.
        /// </summary>
        public QiniuUpload UploadFileWithToken(string upToken,string localFile, string key, EventHandler<PutNotifyEvent> extraNotify, EventHandler<PutNotifyErrorEvent> extraNotifyErr, string LessonName, EventHandler<CallRet> putFinished)
        {
            QiniuUpload qiniu = new QiniuUpload();
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
               () =>
                   {
                       using (FileStream fs = File.OpenRead(localFile))
                       {
                           qiniu.FileStreamMaxLength = fs.Length;
                           qiniu.LessonName = LessonName;
                       }

                       qiniu.Extra.Notify += extraNotify;
                       qiniu.Extra.NotifyErr += extraNotifyErr;
                       qiniu.Put.PutFinished += putFinished;
                       QiniuList.Add(qiniu);
                       PutQiniuMap.Add(qiniu.Put, qiniu);
                       ExtraQiniuMap.Add(qiniu.Extra, qiniu);

                       Thread thread = new Thread(PutFileWithToken);
                       thread.SetApartmentState(ApartmentState.STA);
                       object[] obj = new object[] { qiniu, upToken, localFile, key };
                       thread.Start(obj);
                   }));

            return qiniu;

        }

        /// <summary>
        /// Thread entry point that expects [upload, bucket, file, key]. Any other argument shape is
        /// ignored, so no upload starts.
        /// </summary>
        private void PutFile(object obj)
        {
            object[] msgs = obj as object[];
            if (msgs != null && msgs.Length == 4)
            {
                QiniuUpload qiniu = msgs[0] as QiniuUpload;
                string bucket = msgs[1] as string;
                string localFile = msgs[2] as string;
                string key = msgs[3] as string;
                qiniu.PutFile(bucket, localFile, key);
            }
        }

        /// <summary>
        /// Thread entry point that expects [upload, token, file, key], in the order built by
        /// UploadFileWithToken.
        /// </summary>
        private void PutFileWithToken(object obj)
        {
            object[] msgs = obj as object[];
            if (msgs != null && msgs.Length == 4)
            {
                QiniuUpload qiniu = msgs[0] as QiniuUpload;
                string upToken = msgs[1] as string;
                string localFile = msgs[2] as string;
                string key = msgs[3] as string;
                qiniu.PutFileWithToken(upToken, localFile, key);
            }
        }

        /// <summary>
        /// Removes the entry without checking membership. The collections' Remove calls return
        /// false for missing entries, so a repeated call has no effect.
        /// </summary>
        public void RemoveItem(QiniuUpload item)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
               () =>
               {
                   Instance.QiniuList.Remove(item);
                   Instance.PutQiniuMap.Remove(item.Put);
                   Instance.ExtraQiniuMap.Remove(item.Extra);
               }));
           
        }

        /// <summary>
        /// Resolves the entry through its Put. An unknown Put leaves all three collections
        /// unchanged.
        /// </summary>
        public void RemoveItem(ResumablePut put)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
               () =>
               {
                   if (Instance.PutQiniuMap.ContainsKey(put))
                   {
                       QiniuUpload item = Instance.PutQiniuMap[put];
                       Instance.QiniuList.Remove(item);
                       Instance.ExtraQiniuMap.Remove(item.Extra);
                       Instance.PutQiniuMap.Remove(item.Put);
                   }
               }));
           

        }

        /// <summary>
        /// Resolves the entry through its Extra, mirroring the Put overload.
        /// </summary>
        public void RemoveItem(ResumablePutExtra extra)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
               () =>
               {
                   if (Instance.ExtraQiniuMap.ContainsKey(extra))
                   {
                       QiniuUpload item = Instance.ExtraQiniuMap[extra];
                       Instance.QiniuList.Remove(item);
                       Instance.PutQiniuMap.Remove(item.Put);
                       Instance.ExtraQiniuMap.Remove(item.Extra);
                   }
               }));
           
        }

        /// <summary>
        /// Created when the type is initialized, so Instance normally returns this object without
        /// building another.
        /// </summary>
        private static UploadManagerViewModel _instance = new UploadManagerViewModel();
    }
}

/*
 * Single shared instance that tracks Qiniu resumable uploads for the UI. UploadFile registers each
 * upload in an observable list and in two maps keyed by its Put and Extra objects, then runs the
 * transfer on a new thread. All changes to the list and maps are queued onto the WPF dispatcher,
 * so they happen on the UI thread. The RemoveItem overloads drop an entry starting from the upload
 * itself or from its Put or Extra object, and they keep the list and both maps in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using MelvoLor.MVVM;
using Qiniu.IO.Resumable;
using Qiniu.RPC;

namespace MelvoLor.ViewModel
{
    public class UploadManagerViewModel : ObservableObject
    {
        private readonly ObservableCollection<QiniuUpload> _qiniuList = new ObservableCollection<QiniuUpload>();

        /// <summary>
        /// These are reverse lookups from an upload's Put or Extra object back to the upload.
        /// Entries are added and removed together with QiniuList.
        /// </summary>
        public Dictionary<ResumablePut,QiniuUpload> PutQiniuMap = new Dictionary<ResumablePut, QiniuUpload>();
        public Dictionary<ResumablePutExtra,QiniuUpload> ExtraQiniuMap = new Dictionary<ResumablePutExtra, QiniuUpload>();

        private static UploadManagerViewModel _instance= new UploadManagerViewModel();
        private UploadManagerViewModel()
        {
        }
        public ObservableCollection<QiniuUpload> QiniuList
        {
            get
            {
                return _qiniuList;
            }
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

        public QiniuUpload UploadFile(string bucket,string localFile,string key,EventHandler<PutNotifyEvent> extraNotify,EventHandler<PutNotifyErrorEvent>extraNotifyErr,string LessonName,EventHandler<CallRet> putFinished)
        {
            QiniuUpload qiniu=new QiniuUpload();
            // BeginInvoke queues the work and returns at once. The returned upload may not yet
            // have its length, lesson name, handlers or list entry when the caller gets it.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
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
                // Dictionary.Add throws if the same Put or Extra object is already registered.
                PutQiniuMap.Add(qiniu.Put,qiniu);
                ExtraQiniuMap.Add(qiniu.Extra,qiniu);
                Thread thread = new Thread(PutFile);
                // Each upload runs on its own STA thread. Its four arguments travel in an object
                // array that PutFile unpacks by position.
                thread.SetApartmentState(ApartmentState.STA);
                object[] paras=new object[]{qiniu,bucket,localFile,key};
                thread.Start(paras);
            }));

            return qiniu;
        }
        
        private void PutFile(object obj)
        {
            object[] paras = obj as object[];
            // Anything other than a four-element array is silently ignored.
            if (paras != null && paras.Length == 4)
            {
                QiniuUpload qiniu = paras[0] as QiniuUpload;
                string bucket = paras[1] as string;
                string localFile = paras[2] as string;
                string key = paras[3] as string;
                qiniu.PutFile(bucket, localFile, key);
            }
        }

        public void RemoveItem(QiniuUpload item)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                Instance.QiniuList.Remove(item);
                Instance.PutQiniuMap.Remove(item.Put);
                Instance.ExtraQiniuMap.Remove(item.Extra);
            }));
        }

        public void RemoveItem(ResumablePut put)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The key check makes a repeated removal, or one for an unregistered put, do
                // nothing.
                if (Instance.PutQiniuMap.ContainsKey(put))
                {
                    QiniuUpload qiniu = Instance.PutQiniuMap[put];
                    Instance.QiniuList.Remove(qiniu);
                    Instance.ExtraQiniuMap.Remove(qiniu.Extra);
                    Instance.PutQiniuMap.Remove(qiniu.Put);    
                }
               
            }));
        }
        public void RemoveItem(ResumablePutExtra extra)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (Instance.ExtraQiniuMap.ContainsKey(extra))
                {
                    QiniuUpload qiniu = Instance.ExtraQiniuMap[extra];
                    Instance.QiniuList.Remove(qiniu);
                    Instance.PutQiniuMap.Remove(qiniu.Put);
                    Instance.ExtraQiniuMap.Remove(qiniu.Extra);
                }
            }));
        }

    }
}

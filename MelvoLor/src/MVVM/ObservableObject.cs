/*
 * Base class for view models that raises INotifyPropertyChanged notifications, either from a
 * property name string or from a lambda that names a property. Both paths end in
 * OnPropertyChanged, which derived classes can override.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;

namespace MelvoLor.MVVM
{
    [Serializable]
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        /// <summary>
        /// NonSerialized on the event's backing field keeps subscribers out of serialization of
        /// this Serializable object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion  

        protected void RaisePropertyChanged<T>(Expression<Func<T>>propertyExpresssion )
        {
            var propertyName = PropertySupport.ExtractPropertyName(propertyExpresssion);
            RaisePropertyChanged(propertyName);
        }  
        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }  

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(String propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
            }
        } 
    }
}

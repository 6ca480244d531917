/*
 * Gives view-model classes a PropertyChanged event and helpers that raise it. Callers raise by
 * name, either as a string or as a lambda such as () => Title that
 * PropertySupport.ExtractPropertyName turns into a name, and both routes end in the virtual
 * OnPropertyChanged. VerifyPropertyName is a separate debug-only check that the raise methods do
 * not call, so callers must call it themselves.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.ComponentModel;

namespace Teldato.Common.Core.MVVM
{ 
    [Serializable]
    public abstract class ObservableObject : INotifyPropertyChanged
    {

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The event's backing field is left out of binary serialization, so the subscribers are
        /// not serialized along with the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The delegate is copied to a local first, so a subscriber removed on another thread
            // between the null test and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (null != handler)
                handler(this, e);
        }

        /// <summary>
        /// The property is named through a lambda rather than a string literal, so the compiler
        /// checks it when the property is renamed.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpresssion)
        {
            var propertyName = PropertySupport.ExtractPropertyName(propertyExpresssion);
            RaisePropertyChanged(propertyName);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled away in builds
        /// without DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (null == TypeDescriptor.GetProperties(this)[propertyName])
                Debug.Fail("Invalid property name: " + propertyName);
        }
        #endregion
    }

}

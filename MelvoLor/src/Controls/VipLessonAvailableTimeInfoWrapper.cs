/*
 * Holds a slot's id, date and times, copied from the server info at construction. Only BeginTime
 * and EndTime raise change notifications, and only when the value really changes; a derived class
 * can react to them through OnPropertyChanged. The protected constructor and setters let a
 * subclass fill Id and Date itself.
 */
using System;
using MelvoLor.RenbeVel;
using Teldato.Common.Core.MVVM;

namespace MelvoLor.Controls
{
    /// <summary>
    /// One time slot of a teacher's day as the slot cells show it (VipLessonTime, the delete button).
    /// </summary>
    public class VipLessonAvailableTimeInfoWrapper : ObservableObject
    {
        private TimeSpan _beginTime;
        private TimeSpan _endTime;

        protected VipLessonAvailableTimeInfoWrapper()
        {
        }

        public VipLessonAvailableTimeInfoWrapper(VipLessonAvailableTimeDetailInfo info)
        {
            Id = info.Id;
            Date = info.Date;
            _beginTime = info.BeginTime;
            // Setting the fields rather than the properties means construction raises no
            // notifications.
            _endTime = info.EndTime;
        }

        public string Id { get; protected set; }

        public DateTime Date { get; protected set; }

        public TimeSpan BeginTime
        {
            get { return _beginTime; }
            set
            {
                // An equal value returns early, so listeners hear nothing.
                if (_beginTime == value) return;
                _beginTime = value;
                RaisePropertyChanged("BeginTime");
            }
        }

        public TimeSpan EndTime
        {
            get { return _endTime; }
            set
            {
                if (_endTime == value) return;
                _endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }
    }
}

using System.ComponentModel;
using MelvoLor.RenbeVel;

namespace MelvoLor.Controls
{
    /// <summary>
    /// One lesson of a teacher's day in the VIP settings list. It is also the row's time slot, so the
    /// slot cells take it as their VipLessonAvailableTimeInfoWrapper. A change of the times or the
    /// price marks the row IsEdited, which the publish button sends; IsEditing (the selected row)
    /// shows the editors.
    /// </summary>
    public class VipLessonDetailInfoWrapper : VipLessonAvailableTimeInfoWrapper
    {
        private int _price;
        private bool _isEditing;
        private bool _isEdited;

        public VipLessonDetailInfoWrapper(VIPLessonDetailInfo info)
        {
            Id = info.Id;
            Date = info.Date;
            BeginTime = info.BeginTime;
            EndTime = info.EndTime;
            Limit = info.Limit;
            Num = info.Num;
            Price = info.Price;
            SubjectName = info.SubjectName;
            IsEdited = false;
        }

        /// <summary>Students the lesson takes.</summary>
        public int Limit { get; set; }

        /// <summary>Students who booked it.</summary>
        public int Num { get; set; }

        /// <summary>Empty until a student books the slot with a subject.</summary>
        public string SubjectName { get; set; }

        public int Price
        {
            get { return _price; }
            set
            {
                if (_price == value) return;
                _price = value;
                RaisePropertyChanged("Price");
            }
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (_isEditing == value) return;
                _isEditing = value;
                RaisePropertyChanged("IsEditing");
            }
        }

        public bool IsEdited
        {
            get { return _isEdited; }
            set
            {
                if (_isEdited == value) return;
                _isEdited = value;
                RaisePropertyChanged("IsEdited");
            }
        }

        public bool IsDelete { get; set; }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Price" || e.PropertyName == "BeginTime" || e.PropertyName == "EndTime")
            {
                IsEdited = true;
            }
            base.OnPropertyChanged(e);
        }
    }
}

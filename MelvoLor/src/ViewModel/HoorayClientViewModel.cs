using System.Collections.Generic;
using System.Collections.ObjectModel;
using MelvoLor.RenbeVel;
using Teldato.Common.Core.MVVM;

namespace MelvoLor.ViewModel
{
    /// <summary>
    /// The program's shared state, which the screens bind to; each screen's lists and their
    /// Update methods are in the other parts of this class. Older code names it ZenneLiaViewModel.
    /// </summary>
    public partial class HoorayClientViewModel : ObservableObject
    {
        private static readonly HoorayClientViewModel _instance = new HoorayClientViewModel();

        private UserDetailInfo _currentUserDetailInfo;

        private HoorayClientViewModel()
        {
        }

        public static HoorayClientViewModel Instance
        {
            get { return _instance; }
        }

        public UserDetailInfo CurrentUserDetailInfo
        {
            get { return _currentUserDetailInfo; }
            set
            {
                _currentUserDetailInfo = value;
                RaisePropertyChanged("CurrentUserDetailInfo");
            }
        }

        /// <summary>
        /// Replaces the list's items; null leaves it empty.
        /// </summary>
        private static void Refill<T>(ObservableCollection<T> list, IEnumerable<T> items)
        {
            list.Clear();
            if (items == null) return;
            foreach (var item in items)
            {
                list.Add(item);
            }
        }
    }
}

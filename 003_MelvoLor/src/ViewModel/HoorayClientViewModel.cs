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
    }
}

namespace MelvoLor.ViewModel
{
    public partial class HoorayClientViewModel
    {
        private short _networkQuality;

        /// <summary>
        /// The live audio/video network quality the classroom last reported (0 = broken, 1..7 =
        /// smooth to very poor).
        /// </summary>
        public short NetworkQuality
        {
            get { return _networkQuality; }
            set
            {
                _networkQuality = value;
                RaisePropertyChanged("NetworkQuality");
            }
        }
    }
}

/*
 * Keeps the logged-in user and their details in one instance created at startup. It also builds
 * resized image URLs from the stored system URL prefix.
 */
using System.Windows.Media;
using MelvoLor.RenbeVel;

namespace MelvoLor
{
    class UserManager
    {
        private static UserManager _instance =  new UserManager();

        UserLoginReturnData _currentLoginUser;  //当前登录用户

        UserDetailInfo _currentUserDetailInfo = null; //当前登录用户的详细信息

        private UserManager()
        {
        }

        public static UserManager Instance
        {
            get { return _instance; }
        }

        public UserLoginReturnData CurrentLoginUser
        {
            get { return _currentLoginUser; }
            set { _currentLoginUser = value; }
        }

        public UserDetailInfo CurrentUserDetailInfo
        {
            get { return _currentUserDetailInfo; }
            set { _currentUserDetailInfo = value; }
        }

        public ImageSource GetCurrentUserAvatar(int nWidth,int nHight)
        {
            // Requires CurrentUserDetailInfo to be set; this method does not check for null.
            return GetUserAvatarByAvatarString(CurrentUserDetailInfo.Avatar,nWidth,nHight);
        }

        public ImageSource GetCurrentUserRating(int nWidth,int nHight)
        {
            return GetUserRatingByUserRatingString(CurrentUserDetailInfo.Rating, nWidth, nHight);
        }

        public ImageSource GetUserRatingByUserRatingString(string rating,int nWidth,int nHight)
        {
            // Adds a resize query after the prefix and name, e.g. 64 and 48 give
            // "?imageView2/2/w/64/h/48".
            string reqUrl = QiniuConfigs.PrefixSystemURL + rating + string.Format("?imageView2/2/w/{0:D}/h/{1:D}",nWidth,nHight);
            return RenbeVelExchange.Instance.GetImageSourceFromQiniuByString(reqUrl);
        }

        public ImageSource GetUserAvatarByAvatarString(string avatar, int nWidth, int nHight)
        {
            // Same URL as the rating image, except that this query ends with a trailing slash.
            string reqUrl = QiniuConfigs.PrefixSystemURL + avatar + string.Format("?imageView2/2/w/{0:D}/h/{1:D}/", nWidth, nHight);
            return RenbeVelExchange.Instance.GetImageSourceFromQiniuByString(reqUrl);
        }
    }
}

/*
 * Declares a view model deriving from ObservableObject that adds no fields or properties of its
 * own.
 */
using Teldato.Common.Core.MVVM;

namespace MelvoLor.ViewModel
{
    public class UserInfoShowViewMode : ObservableObject
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public UserInfoShowViewMode()
        {
        }

    }

}

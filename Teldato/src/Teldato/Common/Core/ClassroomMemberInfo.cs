/*
 * Observable record of one classroom member: name, avatar, member type and state. Each setter
 * stores the value and raises PropertyChanged only when the value actually changes, so assigning
 * the same value again causes no UI update. Clone makes an independent copy, which
 * ClassroomManager uses for its per-state lists.
 */
using Teldato.Common.Core.MVVM;
using Teldato.Common.Enums;

namespace Teldato.Common.Core
{
    public class ClassroomMemberInfo:ObservableObject
    {
        #region field
        private string _avatar;
        private ClassroomMemberState _classroomMemberState;
        private MemberType _memberType;
        private string _username;
        #endregion

        #region public property
        public string Avatar
        {
            get
            {
                return this._avatar;
            }
            set
            {
                // Strings are compared by value, so assigning the same text again raises no event.
                if (this._avatar != value)
                {
                    this._avatar = value;
                    RaisePropertyChanged("Avatar");
                }
            }
        }
        public ClassroomMemberState ClassroomMemberState
        {
            get
            {
                return this._classroomMemberState;
            }
            set
            {
                if (this._classroomMemberState != value)
                {
                    this._classroomMemberState = value;
                    RaisePropertyChanged("ClassroomMemberState");
                }
            }
        }

        public MemberType MemberType
        {
            get
            {
                return this._memberType;
            }
            set
            {
                if (this._memberType != value)
                {
                    this._memberType = value;
                    RaisePropertyChanged("MemberType");
                }
            }
        }

        public string Username
        {
            get
            {
                return this._username;
            }
            set
            {
                if (this._username != value)
                {
                    this._username = value;
                    RaisePropertyChanged("Username");
                }
            }
        }

        #endregion

        /// <summary>
        /// Copies the four properties into a new object. The copy raises its own notifications, and
        /// later changes to either object do not reach the other. ClassroomManager uses Username to
        /// pair the copy with its master.
        /// </summary>
        public ClassroomMemberInfo Clone()
        {
            ClassroomMemberInfo result = new ClassroomMemberInfo();
            result.Avatar = Avatar;
            result.ClassroomMemberState = ClassroomMemberState;
            result.MemberType = MemberType;
            result.Username = Username;

            return result;
        }

    }
}

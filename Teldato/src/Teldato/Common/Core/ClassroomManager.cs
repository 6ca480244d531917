/*
 * Tracks the students in a classroom and which of them raise a hand or hold authorization, for
 * binding to a view. Students holds the master ClassroomMemberInfo objects. AuthorizationStudents,
 * HandupStudents and NonHandupStudents hold separate copies, made with Clone or built new, which
 * are paired with masters by Username, not by reference. Each mutating method takes SycObject,
 * updates the master's ClassroomMemberState, and then moves the matching copy into the list for
 * its new state. AuthorizationStudent points at the authorized master, or is null.
 */
using Teldato.Common.Core.MVVM;
using Teldato.Common.Enums;
using System.Collections.ObjectModel;
namespace Teldato.Common.Core
{
    public class ClassroomManager : ObservableObject
    {
        /// <summary>
        /// The setter stamps the assigned object as Teacher, so assigning null throws. Assigning
        /// the same instance again does nothing and raises no event.
        /// </summary>
        public ClassroomMemberInfo TeacherInfo
        {
            get
            {
                return _teacherInfo;
            }
            set
            {
                if (!object.ReferenceEquals(_teacherInfo, value))
                {
                    _teacherInfo = value;
                    _teacherInfo.MemberType = MemberType.Teacher;
                    RaisePropertyChanged("TeacherInfo");
                }

            }
        }
        /// <summary>
        /// Holds the master instance from Students, not the copy in AuthorizationStudents, and only
        /// this class can change it.
        /// </summary>
        public ClassroomMemberInfo AuthorizationStudent
        {
            get
            {
                return _authorizationStudent;
            }
            private set
            {
                if (!object.ReferenceEquals(_authorizationStudent, value))
                {
                    _authorizationStudent = value;
                    RaisePropertyChanged("AuthorizationStudent");
                }

            }
        }

        //Members
        private ClassroomMemberInfo _teacherInfo = new ClassroomMemberInfo();
        /// <summary>
        /// Starts as an empty placeholder until SetAuthorizationStudent or ResetStudentsState
        /// replaces it.
        /// </summary>
        private ClassroomMemberInfo _authorizationStudent = new ClassroomMemberInfo();

        /// <summary>
        /// Returns every student to the None state. All three state lists are emptied, and
        /// NonHandupStudents is rebuilt with one fresh copy per master, in Students order.
        /// </summary>
        public void ResetStudentsState()
        {
            lock (SycObject)
            {
                AuthorizationStudents.Clear();
                NonHandupStudents.Clear();
                HandupStudents.Clear();

                foreach (ClassroomMemberInfo student in Students)
                {
                    student.ClassroomMemberState = ClassroomMemberState.None;
                    // The clone is taken after the state is set, so the copy is also None.
                    NonHandupStudents.Add(student.Clone());
                }

                AuthorizationStudent = null;
            }
        }

        /// <summary>
        /// A null or empty name revokes authorization; any other name gives that student sole
        /// authorization. Example: with Bob authorized and Alice in HandupStudents, calling with
        /// "Alice" sets Bob's master to None and moves his copy to NonHandupStudents. It also
        /// removes Alice's copy from HandupStudents and leaves AuthorizationStudents holding one
        /// new Alice entry that carries her avatar.
        /// </summary>
        public void SetAuthorizationStudent(string studentName)
        {
            lock (SycObject)
            {
                if (string.IsNullOrEmpty(studentName))
                {
                    foreach (ClassroomMemberInfo student in Students)
                    {
                        if (student.ClassroomMemberState == ClassroomMemberState.Authorization)
                        {
                            student.ClassroomMemberState = ClassroomMemberState.None;
                        }
                    }
                    AuthorizationStudent = null;

                    // Iterating backward keeps the indices valid while entries are removed. Each
                    // revoked entry returns as a fresh copy in the None state.
                    for (int i = AuthorizationStudents.Count - 1; i >= 0; i--)
                    {
                        ClassroomMemberInfo temp = AuthorizationStudents[i];
                        temp.ClassroomMemberState = ClassroomMemberState.None;

                        AuthorizationStudents.Remove(temp);
                        NonHandupStudents.Add(temp.Clone());
                    }
                }
                else
                {
                    // If no master matches the name, this stays None and AuthorizationStudent is
                    // left as it was.
                    ClassroomMemberState preState = ClassroomMemberState.None;

                    foreach (ClassroomMemberInfo student in Students)
                    {
                        if (student.Username == studentName)
                        {
                            preState = student.ClassroomMemberState;
                            student.ClassroomMemberState = ClassroomMemberState.Authorization;
                            AuthorizationStudent = student;
                        }
                        else if (student.ClassroomMemberState == ClassroomMemberState.Authorization)
                        {
                            student.ClassroomMemberState = ClassroomMemberState.None;
                        }
                    }

                    for (int i = AuthorizationStudents.Count - 1; i >= 0; i--)
                    {
                        ClassroomMemberInfo temp = AuthorizationStudents[i];
                        // The entry of a student being re-authorized is kept here and is replaced
                        // in the Authorization branch below.
                        if (preState == ClassroomMemberState.Authorization && temp.Username == studentName)
                        {
                            continue;
                        }

                        AuthorizationStudents.Remove(temp);
                        temp.ClassroomMemberState = ClassroomMemberState.None;
                        NonHandupStudents.Add(temp);
                    }

                    // Built from scratch, so only the name, state and avatar carry over, and
                    // MemberType keeps its default.
                    ClassroomMemberInfo cInfo = new ClassroomMemberInfo();
                    cInfo.ClassroomMemberState = ClassroomMemberState.Authorization;
                    cInfo.Username = studentName;
                    // Removes the student's old copy from the list that matches the previous state
                    // and takes its avatar. If no copy is found, the new entry has no avatar.
                    if (preState == ClassroomMemberState.None)
                    {
                        for (int i = NonHandupStudents.Count - 1; i >= 0; i--)
                        {
                            ClassroomMemberInfo temp = NonHandupStudents[i];
                            if (temp.Username == studentName)
                            {
                                NonHandupStudents.Remove(temp);
                                cInfo.Avatar = temp.Avatar;
                                break;
                            }
                        }
                    }
                    else if (preState == ClassroomMemberState.Handup)
                    {
                        for (int i = HandupStudents.Count - 1; i >= 0; i--)
                        {
                            ClassroomMemberInfo temp = HandupStudents[i];
                            if (temp.Username == studentName)
                            {
                                HandupStudents.Remove(temp);
                                cInfo.Avatar = temp.Avatar;
                                break;
                            }
                        }
                    }
                    else if (preState == ClassroomMemberState.Authorization)
                    {
                        for (int i = AuthorizationStudents.Count - 1; i >= 0; i--)
                        {
                            ClassroomMemberInfo temp = AuthorizationStudents[i];
                            if (temp.Username == studentName)
                            {

                                AuthorizationStudents.Remove(temp);
                                cInfo.Avatar = temp.Avatar;
                                break;
                            }
                        }
                    }

                    // Clear makes sure the list holds exactly one entry, whatever was left in it
                    // above.
                    AuthorizationStudents.Clear();
                    AuthorizationStudents.Add(cInfo);
                }
            }
        }

        /// <summary>
        /// Moves the named student to Handup, whether they were None or authorized;
        /// AuthorizationStudent is not changed. Empty names return before the lock is taken.
        /// </summary>
        public void StudentHandup(string studentName)
        {
            if (string.IsNullOrEmpty(studentName))
            {
                return;
            }
            lock (SycObject)
            {
                foreach (ClassroomMemberInfo student in Students)
                {
                    if (student.Username == studentName)
                    {
                        student.ClassroomMemberState = ClassroomMemberState.Handup;
                        break;
                    }
                }

                // The copy itself is moved, not cloned, so it keeps its avatar and simply takes
                // the new state.
                for (int i = NonHandupStudents.Count - 1; i >= 0; i--)
                {
                    ClassroomMemberInfo temp = NonHandupStudents[i];
                    if (temp.Username == studentName)
                    {
                        NonHandupStudents.Remove(temp);

                        temp.ClassroomMemberState = ClassroomMemberState.Handup;
                        HandupStudents.Add(temp);
                        break;
                    }
                }

                for (int i = AuthorizationStudents.Count - 1; i >= 0; i--)
                {
                    ClassroomMemberInfo temp = AuthorizationStudents[i];
                    if (temp.Username == studentName)
                    {
                        AuthorizationStudents.Remove(temp);

                        temp.ClassroomMemberState = ClassroomMemberState.Handup;
                        HandupStudents.Add(temp);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reverse of StudentHandup: the named student returns to None from either Handup or
        /// Authorization, and the copy moves to NonHandupStudents. AuthorizationStudent is not
        /// changed.
        /// </summary>
        public void StudentUnhandup(string studentName)
        {
            if (string.IsNullOrEmpty(studentName))
            {
                return;
            }
            lock (SycObject)
            {
                foreach (ClassroomMemberInfo student in Students)
                {
                    if (student.Username == studentName)
                    {
                        student.ClassroomMemberState = ClassroomMemberState.None;
                        break;
                    }
                }

                for (int i = HandupStudents.Count - 1; i >= 0; i--)
                {
                    ClassroomMemberInfo temp = HandupStudents[i];
                    if (temp.Username == studentName)
                    {
                        HandupStudents.Remove(temp);

                        temp.ClassroomMemberState = ClassroomMemberState.None;
                        NonHandupStudents.Add(temp);
                        break;
                    }
                }

                for (int i = AuthorizationStudents.Count - 1; i >= 0; i--)
                {
                    ClassroomMemberInfo temp = AuthorizationStudents[i];
                    if (temp.Username == studentName)
                    {
                        AuthorizationStudents.Remove(temp);

                        temp.ClassroomMemberState = ClassroomMemberState.None;
                        NonHandupStudents.Add(temp);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A name already in Students is ignored, so calling twice adds the student once. The
        /// master and its NonHandupStudents copy both start as a Student in the None state.
        /// </summary>
        public void AddStudent(string studentName, string avatar)
        {
            lock (SycObject)
            {
                foreach (var item in Students)
                {
                    if (item.Username == studentName) return;
                }

                ClassroomMemberInfo student = new ClassroomMemberInfo();
                student.ClassroomMemberState = ClassroomMemberState.None;
                student.Username = studentName;
                student.Avatar = avatar;
                student.MemberType = MemberType.Student;

                Students.Add(student);
                NonHandupStudents.Add(student.Clone());
            }

        }

        /// <summary>
        /// Removes the master and the first copy with that name from each state list. A name that
        /// is not present changes nothing.
        /// </summary>
        public void RemoveStudent(string studentName)
        {
            lock (SycObject)
            {
                for (int i = Students.Count - 1; i >= 0; i--)
                {
                    ClassroomMemberInfo student = Students[i];
                    if (student.Username == studentName)
                    {
                        // Compared by reference because SetAuthorizationStudent stores the master
                        // object itself.
                        if (object.ReferenceEquals(AuthorizationStudent, student))
                        {
                            AuthorizationStudent = null;
                        }
                        Students.Remove(student);
                        break;
                    }
                }
                for (int i = AuthorizationStudents.Count - 1; i >= 0; i--)
                {
                    ClassroomMemberInfo student = AuthorizationStudents[i];
                    if (student.Username == studentName)
                    {
                        AuthorizationStudents.Remove(student);
                        break;
                    }
                }

                for (int i = HandupStudents.Count - 1; i >= 0; i--)
                {
                    ClassroomMemberInfo student = HandupStudents[i];
                    if (student.Username == studentName)
                    {
                        HandupStudents.Remove(student);
                        break;
                    }
                }
                for (int i = NonHandupStudents.Count - 1; i >= 0; i--)
                {
                    ClassroomMemberInfo student = NonHandupStudents[i];
                    if (student.Username == studentName)
                    {
                        NonHandupStudents.Remove(student);
                        break;
                    }
                }
            }
        }

        //同步Member
        public object SycObject = new object();

        /// <summary>
        /// All four collections are created once and exposed read-only, so a view can bind to them
        /// for the object's lifetime. Inside this class they are changed only under SycObject.
        /// </summary>
        private ObservableCollection<ClassroomMemberInfo> _students = new ObservableCollection<ClassroomMemberInfo>();
        public ObservableCollection<ClassroomMemberInfo> Students
        {
            get { return this._students; }
        }

        private ObservableCollection<ClassroomMemberInfo> _authorizationStudents = new ObservableCollection<ClassroomMemberInfo>();
        public ObservableCollection<ClassroomMemberInfo> AuthorizationStudents
        {
            get { return this._authorizationStudents; }
        }

        private ObservableCollection<ClassroomMemberInfo> _handupStudents = new ObservableCollection<ClassroomMemberInfo>();
        public ObservableCollection<ClassroomMemberInfo> HandupStudents
        {
            get { return this._handupStudents; }
        }

        private ObservableCollection<ClassroomMemberInfo> _nonHandupStudents = new ObservableCollection<ClassroomMemberInfo>();
        public ObservableCollection<ClassroomMemberInfo> NonHandupStudents
        {
            get { return this._nonHandupStudents; }
        }

    }
}

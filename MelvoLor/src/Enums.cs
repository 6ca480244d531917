namespace MelvoLor
{
    public enum RecordState
    {
        NotBegin,
        Recording,
        Pause,
        Over
    }

    public enum MessageOwner
    {
        Me,
        Others
    }

    /// <summary>
    /// The values are the user groups: a student's GroupId is "1", a teacher's "2".
    /// </summary>
    public enum WhiteBoardUserType
    {
        LittleStudent = 1,
        LittleTeacher = 2
    }
}

namespace MelvoLor.Controls
{
    /// <summary>
    /// The picture size of a micro-lesson in a list (see MicroLessonConfigs).
    /// </summary>
    public enum MicroVideoViewType
    {
        Small,
        Middle,
        Big
    }
}

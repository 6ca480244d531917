namespace MelvoLor.RenbeVel
{
    public enum UserType
    {
        Teacher,
        Student
    }

    public enum LoginResult
    {
        Ok,
        Failed
    }

    /// <summary>
    /// The buttons of the message box.
    /// </summary>
    public enum HoorayMessageBoxType
    {
        OK,
        OK_CANCEL
    }

    /// <summary>
    /// The answer of the message box.
    /// </summary>
    public enum HoorayDialogResult
    {
        OK,
        CANCEL
    }

    /// <summary>
    /// What the whiteboard window is opened for.
    /// </summary>
    public enum AnswerBoardMode
    {
        QuestionAnswer,
        MicroLesson,
        CloudLesson
    }

    /// <summary>
    /// Which of the teacher's answers to list; the value is sent as type_id.
    /// </summary>
    public enum MyQuestionStatus
    {
        All = 0,
        Solved = 1,
        Unsolved = 2
    }

    public enum QuestionState
    {
        QuestionUnsolved,
        QuestionSolving,
        QuestionSolved
    }

    public enum QuestionSolvedState
    {
        QuestionSolved,
        QuestionConfirmed,
        QuestionCommented
    }

    /// <summary>
    /// A lesson slot: booked or not, and whether its time is over, now or still to come.
    /// </summary>
    public enum CourseOrderState
    {
        OrderedTimeOut,
        OrderedTimeNow,
        OrderedTimeWaiting,
        UnorderedTimeout,
        UnorderingTimeNow,
        UnorderingTimeWaiting
    }

    public enum TradeType
    {
        All,
        Income,
        Pay
    }

    /// <summary>
    /// A student's rating of a lesson: Nice is sent as "2", Good as "1", Normal as "0".
    /// </summary>
    public enum CommentState
    {
        Good,
        Nice,
        Normal
    }
}

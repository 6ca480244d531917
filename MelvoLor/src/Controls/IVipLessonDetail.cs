/*
 * Declares the accessors an implementer supplies: the current time, the lesson begin and end times
 * as TimeSpans, chatroom, schedule and course ids, and the teacher name.
 */
using System;

namespace MelvoLor.Controls
{
    public interface IVipLessonDetail
    {
          DateTime GetNow();
          TimeSpan GetBeginTime();
          TimeSpan GetEndTime();
          string GetChatroomId();
          string GetOtherChatroomIds();
          string GetScheduleId();
          string GetTeacherName();
         /// <summary>
         /// CloudLesson使用此方法获取id
         /// </summary>
         /// <returns></returns>
         string GetCourseId() ;
    }
}

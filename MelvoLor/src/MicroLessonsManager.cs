/*
 * Holds the current user's published micro-lessons and the grade-subject list that came from the
 * server. A lazily created shared instance is reached through Instance. The fetch methods replace
 * the stored lists and report whether any entries came back. GetMiroLessonGradesSubjectsByGrade
 * then looks up subjects in the stored grade list.
 */
using MelvoLor.RenbeVel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelvoLor
{
    public class MicroLessonsManager
    {
        private List<MicroLessonsInfo> m_curMicroLessons;

        private List<GradesSubjectsInfo> m_microLessonGrades;

        private static MicroLessonsManager s_Instance = null;

        private int m_nCurTotalPageNumber;

        public MicroLessonsManager()
        {
            m_curMicroLessons = new List<MicroLessonsInfo>();
            m_microLessonGrades = new List<GradesSubjectsInfo>();
        }


        /// <summary>
        /// Created on first access. The public setter and constructor also allow another instance
        /// to be put in place.
        /// </summary>
        public static MicroLessonsManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new MicroLessonsManager();
                }
                return s_Instance;
            }
            set { s_Instance = value; }
        }

        public List<MicroLessonsInfo> MicroLessons
        {
            get { return m_curMicroLessons; }
            set { m_curMicroLessons = value; }
        }

        public List<GradesSubjectsInfo> MicroLessonGrades
        {
            get { return m_microLessonGrades; }
            set { m_microLessonGrades = value; }
        }

        public int CurTotalPageNumber
        {
            get { return m_nCurTotalPageNumber; }
            set { m_nCurTotalPageNumber = value; }
        }

        /// <summary>
        /// Asks for one page of 25 lessons. A null response sets the list to null and the page
        /// count to 0. The method returns false when the list is null or empty, so callers must
        /// check it before using MicroLessons.
        /// </summary>
        public bool GetMicroLessonsFromHttp(int nPageNO = 0)
        {
            MyPublishedMicroLessonsListInfo microLessonsData = RenbeVelExchange.Instance.GetMyPublishedMicroLessonList(new GetMyPublishedMicroLessonListRequestionInfo
            {
                PageSize = "25",
            }, nPageNO);
            if (microLessonsData == null)
            {
                m_curMicroLessons = null;
                m_nCurTotalPageNumber = 0;
            }
            else
            {
                m_curMicroLessons = microLessonsData.Data;
                m_nCurTotalPageNumber = microLessonsData.PageCount;
            }
            if (m_curMicroLessons == null || m_curMicroLessons.Count <= 0)
            {
                GlobalMethods.LogInfo("没有微课列表");
                return false;
            }
            return true;
        }

        public bool GetMicroLessonGrades()
        {
            m_microLessonGrades = RenbeVelExchange.Instance.GetGradeSubjectInfo();
            if (m_microLessonGrades == null || m_microLessonGrades.Count <= 0)
            {
                GlobalMethods.LogInfo("没有微课年级和科目列表");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the subjects of the first grade whose name matches exactly, or null if the list
        /// is empty or nothing matches.
        /// </summary>
        public List<SubjectInfo> GetMiroLessonGradesSubjectsByGrade(string strMicroGrade)
        {
            if (m_microLessonGrades == null || m_microLessonGrades.Count <= 0) return null;
            foreach (GradesSubjectsInfo com in m_microLessonGrades)
            {
                if (com.GradesName == strMicroGrade) return com.Subjects;
            }
            return null;
        }
    }
}

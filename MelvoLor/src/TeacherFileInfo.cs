/*
 * Plain holder for a document URL, total page count and source.
 */
namespace MelvoLor
{
    public class TeacherFileInfo
    {
        public string PptFileUrl;
        public int TotalPageNumber;
        public string Source; 
    }
}

namespace MelvoLor.RenbeVel
{
    public class MicroLessonPlayInfo
    {
        public string name;
        public string video_url;
    }
}

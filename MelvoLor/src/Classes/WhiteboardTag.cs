/*
 * Defines the string keys used in whiteboard message dictionaries (mode, pen, position, image and
 * UI-command fields), a set of command prefixes ending in a colon, and pieces of HTTP paths.
 * makeHttpNet builds a full address by putting SERVERURL in front of a path. Some fields are
 * static but not readonly, so they can be reassigned at runtime. makeHttpNet reads SERVERURL on
 * each call, so a reassignment affects every later call.
 */
using MelvoLor.Classes;
using MelvoLor.View;

namespace MelvoLor.Classes
{
    /**
     * 消息常量
     */
    public class WhiteboardTag
    {
        /// <summary>
        /// The string values, not the field names, are the dictionary keys. Renaming a field is
        /// harmless, but changing a value changes which entries the lookups that use it will find.
        /// </summary>
        public static readonly string XMPP_DATA = "xmppdata";
        public static readonly string XMPP_USERNAME = "xmppusername";
        public static readonly string MSGMODE = "msgmode";
        public static readonly string PAINTMODE = "paintmode";
        public static readonly string UNPAINTMODE = "unpaintmode";
        public static readonly string UICMDMODE = "uicmdmode";
        public static readonly string MSGTYPE = "msgtype";
        public static readonly string PAGENUM = "pagenum";

        public static string VIDEO_LOCATION = "video_url";

        // add for dynamicwhiteboard
        public static readonly string PENSIZE = "pensize";
        public static readonly string EARSESIZE = "earsesize";
        public static readonly string PENCOLOR = "pencolor";
        public static readonly string PENSTYLE = "penstyle";
        public static readonly string PENSHAPE = "penshape";
        public static readonly string PENTYPE = "pentype";

        /// <summary>
        /// Single-letter keys. A default Dictionary compares string keys case-sensitively, so "X"
        /// and "x" would be different entries.
        /// </summary>
        public static readonly string POSITIONX = "X"; // the position for X
        public static readonly string POSITIONY = "Y"; // the position for Y

        public static readonly string SCREENWIDTH = "screenwidth"; // the sreen
        // width
        public static readonly string SCREENHEIGHT = "screenheight"; // the sreen
        // height

        public static readonly string VIEWTAG = "viewtag";
        public static readonly string VIEWMOTION = "viewmotion";
        public static readonly string POSITION_OFFX = "offx"; // the position for
        // X
        public static readonly string POSITION_OFFY = "offy"; // the position for
        // Y

        // the info of image
        public static readonly string IMAGE_LEFT = "imageleft";
        public static readonly string IMAGE_TOP = "imagetop";
        public static readonly string IMAGE_WIDTH = "imagewidth";
        public static readonly string IMAGE_HEIGHT = "imageheight";
        public static readonly string IMAGEHTTPURI = "imagehttpuri";

        // control imags event
        public const string IMAGEOPERATION= "imageOP";
        public const string IMAGEBEGIN = "begin";
        public const string IMAGELOAD = "load";
        public const string IMAGEMOVE = "move";
        public const string IMAGERESIZE = "resize";
        public const string IMAGEEND = "end";
        public const string IMAGEDELETE = "delete";
	
        // add for UICmd
        public static readonly string UICMD_BUTTON_ID = "buttonid";
        public static readonly string UICMD_CHECK_ID = "checkid";
        public static readonly string UICMD_CHECK_VALUE = "checkvalue";
        public static readonly string UICMD_PPT_FILE_URI = "pptfileurl";
        
        public static readonly string COURSE = "course";
        public static readonly string SECTION = "section";
        public static readonly string TITLE = "title";
        public static readonly string TEACHERNAME = "teacherName";
        public static readonly string SECTION_ID = "section_id";
        public static readonly string PROBLEM_ICON_URL = "problemiconurl";
        public static string QUESTION_ID = "question_id";
        public static string ORDER_ID = "order_id";
        public static string FILE_LOCATION = "file_location";
        public static string FILE_NAME = "file_name";
        public static string SECTION_FILE = "file";

        public static readonly int MSG_UPLOAD_HANDLER= 1;
		
        /// <summary>
        /// Each prefix ends with a colon, which keeps similar prefixes apart in a prefix test. For
        /// example, "authorization:" is not a prefix of "authorizationstart:...", though
        /// "authorization" would be.
        /// </summary>
        public static readonly string XMPP_RESET_LESSON_STATE = "resetlessonstate:";
        public static readonly string XMPP_AUTHORIZATION = "authorization:";
        public static readonly string XMPP_AUTHORIZATION_START = "authorizationstart:";
        public static readonly string XMPP_AUTHORIZATION_STOP = "authorizationstop:";
        public static readonly string XMPP_SPEEK = "speek:";
        public static readonly string XMPP_START_SPEEK = "startspeak:";
        public static readonly string XMPP_STOP_SPEEK = "stopspeak:";
        public static readonly string XMPP_REQUEST_SPEEK = "requestspeek:";
        public static readonly string XMPP_JOIN_LESSON_OBSERVER = "joinlessonobserver:";
        public static readonly string XMPP_LESSON_OFFICE_URI = "lessonofficeuri:";
	    
        /// <summary>
        /// makeHttpNet uses none of these path pieces; it only joins SERVERURL with the path it is
        /// given.
        /// </summary>
        public static string HTTP_TEACHER_OFFICE_FILE="/v1/teacher-files/index"; 
        public static string HTTP_TEACHER_OFFICE_HEAD="http://teacher-files.example/";
        public static string HTTP_TEACHER_OFFICE_MID="?odconv/jpg/page/";
	    public static string OFFICE_PHOTO_IMG="/density/120/quality/100/resize/";
        public static string SERVERURL =  "http://mbandroid.example";
        /// <summary>
        /// Key read by MessageConstants.getMessageTimestamp, which parses its value as a decimal
        /// string.
        /// </summary>
        public static readonly string TIMESTAMP = "ts";

        public static readonly string CANCELNUMS = "nums";
        
        /// <summary>
        /// Plain string concatenation with no separator handling. SERVERURL has no trailing slash,
        /// so path should begin with '/': "/v1/a" gives SERVERURL followed by "/v1/a". A null path
        /// is treated as empty and returns SERVERURL alone.
        /// </summary>
        public static string makeHttpNet(string path)
        {
            return SERVERURL + path;
        }
    }
}

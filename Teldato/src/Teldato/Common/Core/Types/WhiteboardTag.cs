namespace Teldato.Common.Core.Types
{
    /// <summary>
    /// Wire names shared by every message type here. The string constants are JSON keys or values,
    /// so renaming one breaks exchange with any client still using the old text. The MSG_ integers
    /// are message type codes. Send types carry them as strings, for example msgtype "2" for
    /// MSG_TOUCHMOVE, and most receive types read them back as int, which Json.NET converts from
    /// the quoted number. Keys differ in case ("pagemoveIndex", "totalPages", "X", "imageId") and
    /// must be kept as written. Json.NET falls back to a case-insensitive match when reading, but
    /// it always serializes exactly these names. Several keys, such as pagenum, whiteboard_width
    /// and whiteboard_height, repeat across almost every message, and pagenum also appears inside
    /// each entry of an image list. The msgtype key is a string in some classes and an int in
    /// others, so a receiver reading it as int throws if the sender wrote a non-numeric value.
    /// </summary>
    public class WhiteboardTag
    {
        /// <summary>
        /// 白板触屏按下
        /// </summary>
        public static readonly int MSG_TOUCHDOWN = 1;
        /// <summary>
        /// 白板触屏移动
        /// </summary>
        public const int MSG_TOUCHMOVE = 2;
        /// <summary>
        /// 白板触屏抬起
        /// </summary>
        public const int MSG_TOUCHUP = 3;
        /// <summary>
        /// 插入新页
        /// </summary>
        public const int MSG_INSERT_NEW_PAGE = 10;
        /// <summary>
        /// 切换页码
        /// </summary>
        public const int MSG_VIEWPAGER_MOVE = 16;
        /// <summary>
        /// 上传PPT文件
        /// </summary>
        public const int MSG_UPLOAD_OFFICE = 17;
        /// <summary>
        /// 下课
        /// </summary>
        public const int MSG_LESSON_OVER = 18;

        /// <summary>
        /// 切换页码
        /// </summary>
        public const string CHANGEPAGEINDEX = "pagemoveIndex";
        /// <summary>
        /// 授权白板
        /// </summary>
        public const string AUTHORIZATION_START = "authorizationstart";
        /// <summary>
        /// 取消授权白板
        /// </summary>
        public const string AUTHORIZATION_STOP = "authorizationstop";
        /// <summary>
        /// 重置教室状态
        /// </summary>
        public const string RESET_LESSON_STATE = "resetlessonstate";
        /// <summary>
        /// 同步页码
        /// </summary>
        public const string SYNC_INDEX = "syncIndex";
        /// <summary>
        /// 同步图片集合
        /// </summary>
        public const string SYNC_IMAGE_LIST = "syncimagelist";
        /// <summary>
        /// 同步笔迹集合
        /// </summary>
        public const string SYNC_PATH = "syncpath";
        /// <summary>
        /// 打开视频
        /// </summary>
        public const string OPEN_VIDEO = "openvideo";
        /// <summary>
        /// 关闭视频
        /// </summary>
        public const string CLOSE_VIDEO = "closevideo";
        /// <summary>
        /// 举手
        /// </summary>
        public const string HANDUP = "handup";
        /// <summary>
        /// 取消举手
        /// </summary>
        public const string UNHANDUP = "unhandup";

        /// <summary>
        /// 消息的类型
        /// </summary>
        public const string MSGTYPE = "msgtype";
        /// <summary>
        /// 教师端页码
        /// </summary>
        public const string TEACHERINDEX = "teaindex";
        /// <summary>
        /// 学生端页码
        /// </summary>
        public const string STUDENTINDEX = "stuindex";
        /// <summary>
        /// 消息要切换的用户名
        /// </summary>
        public const string USERNAME = "username";
        /// <summary>
        /// 页码数字段标识符
        /// </summary>
        public const string PAGENUM = "pagenum";
        /// <summary>
        /// 共计页码段标识符
        /// </summary>
        public const string TOTALPAGES = "totalPages";
        /// <summary>
        /// 白板高度字段标识符
        /// </summary>
        public const string WHITEBOARDHEIGHT = "whiteboard_height";
        /// <summary>
        /// 白板宽度字段标识符
        /// </summary>
        public const string WHITEBOARDWIDTH = "whiteboard_width";
        /// <summary>
        /// 用户请内容事件类型字段标识符
        /// </summary>
        public const string UICMDMODE = "uicmdmode";
        /// <summary>
        /// 白板消息类型字段标识符
        /// </summary>
        public const string MSGMODE = "msgmode";
        /// <summary>
        /// 白板消息转发数据段标识符
        /// </summary>
        public const string XMPP_DATA = "xmppdata";
        /// <summary>
        /// 白板消息发起人名称段标识符
        /// </summary>
        public const string XMPP_USERNAME = "xmppusername";
        /// <summary>
        /// 子页码段标识符
        /// </summary>
        public const string PAGE_SUB_NUM = "pagesubnum";
        /// <summary>
        /// 消息时间段标识符
        /// </summary>
        public const string TIMESTAMP = "ts";
        /// <summary>
        /// ppt uri 段标识符
        /// </summary>
        public const string UICMD_PPT_FILE_URI = "pptfileurl";
        /// <summary>
        /// ppt 总页的段标识符
        /// </summary>
        public const string PPT_FILE_TOTAL_NUM = "totalnum";
        /// <summary>
        /// ppt 来源段标识符
        /// </summary>
        public const string PPT_FILE_SOURCE = "source";
        /// <summary>
        /// 同步笔迹事件的数据段标识符
        /// </summary>
        public const string SYNC_PATH_DATA = "path";
        /// <summary>
        /// 同步笔迹事件中的坐标对段标识符
        /// </summary>
        public const string SYNC_PATH_DATA_POINTS = "points";
        /// <summary>
        /// 同步图片集合事件的数据段标识符
        /// </summary>
        public const string SYNC_IMAGE_LIST_DATA = "imageList";
        /// <summary>
        /// 同步图片集合事件中类型段标识符
        /// </summary>
        public const string SYNC_IMAGE_TYPE = "imageType";
        /// <summary>
        /// 同步图片集合事件中状态段标识符
        /// </summary>
        public const string SYNC_IMAGE_STATE = "state";
        /// <summary>
        /// 同步类型数据段标识符，图片
        /// </summary>
        public const string SYNC_IMAGE_TYPE_IMG = "IMG";
        /// <summary>
        /// 同步类型数据段标识符，ppt
        /// </summary>
        public const string SYNC_IMAGE_TYPE_PPT = "PPT";
        /// <summary>
        /// 笔记大小段标识符
        /// </summary>
        public const string PENSIZE = "pensize";
        /// <summary>
        /// 橡皮大小段标识符
        /// </summary>
        public const string EARSESIZE = "earsesize";
        /// <summary>
        /// 笔记颜色段标识符
        /// </summary>
        public const string PENCOLOR = "pencolor";
        /// <summary>
        /// 笔记样式段标识符
        /// </summary>
        public const string PENSTYLE = "penstyle";
        /// <summary>
        /// 笔记线条段标识符
        /// </summary>
        public const string PENSHAPE = "penshape";
        /// <summary>
        /// 笔迹类型（典线、笔记、荧光笔、橡皮）段标识
        /// </summary>
        public const string PENTYPE = "pentype";
        /// <summary>
        /// 坐标X段标识符
        /// </summary>
        public const string POSITIONX = "X";
        /// <summary>
        /// 坐标Y段标识符
        /// </summary>
        public const string POSITIONY = "Y";
        /// <summary>
        /// 图片操作坐标X段
        /// </summary>
        public const string OPERATION_IMAGE_POSITION_X = "imagePosX";
        /// <summary>
        /// 图片操作坐标Y段
        /// </summary>
        public const string OPERATION_IMAGE_POSITION_Y = "imagePosY";
        /// <summary>
        /// 图片操作宽段
        /// </summary>
        public const string OPERATION_IMAGE_WIDTH = "imagewidth";
        /// <summary>
        /// 图片操作高段
        /// </summary>
        public const string OPERATION_IMAGE_HEIGHT = "imageheight";
        /// <summary>
        /// 图片操作ID段
        /// </summary>
        public const string OPERATION_IMAGE_ID = "imageId";
        /// <summary>
        /// 图片操作类型段
        /// </summary>
        public const string OPERATION_IMAGE_TYPE = "imageOP";
        /// <summary>
        /// 文件地址段
        /// </summary>
        public const string IMAGEHTTPURI = "imagehttpuri";
        /// <summary>
        /// 笔迹模式
        /// </summary>
        public const string PAINTMODE = "paintmode";
        /// <summary>
        /// 非笔迹模式
        /// </summary>
        public const string UNPAINTMODE = "unpaintmode";
        /// <summary>
        /// 图片操作开始事件标识
        /// </summary>
        public const string IMAGEBEGIN = "begin";
        /// <summary>
        /// 图片操作加载事件标识
        /// </summary>
        public const string IMAGELOAD = "load";
        /// <summary>
        /// 图片操作移动事件标识
        /// </summary>
        public const string IMAGEMOVE = "move";
        /// <summary>
        /// 图片操作尺寸调整事件标识
        /// </summary>
        public const string IMAGERESIZE = "resize";
        /// <summary>
        /// 图片操作结束事件标识
        /// </summary>
        public const string IMAGEEND = "end";
        /// <summary>
        /// 图片操作删除事件标识
        /// </summary>
        public const string IMAGEDELETE = "delete";
        /// <summary>
        /// 按钮编号
        /// </summary>
        public const string UICMD_BUTTON_ID = "buttonid";
    }
}

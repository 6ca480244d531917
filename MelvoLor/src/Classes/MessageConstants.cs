/*
 * Holds shared constants for whiteboard messaging: two action strings, integer message-type codes,
 * integer ids for toolbar and tool controls, and one helper. getMessageTimestamp reads the entry
 * stored under WhiteboardTag.TIMESTAMP from a message dictionary, so it depends on the key defined
 * in WhiteboardTag. Every field is static readonly, so the class is used without an instance.
 */
using System.Collections.Generic;

namespace MelvoLor.Classes
{
    public class MessageConstants
    {
		
       /// <summary>
       /// Action names are compared as plain strings, so the exact text inside the quotes, not the
       /// field name, is what any comparison sees.
       /// </summary>
       public static readonly string ACTION_LOGINSUCESS= "client.LOGINSUCESS";
		public static readonly string ACTION_NETCONNECTWEAK = "client.NETCONNECTWEAK ";
		
		
		/// <summary>
		/// Message-type codes. Because they are static readonly rather than const, they cannot be
		/// used as case labels in a switch, so they have to be compared with if/else or a lookup.
		/// Each value appears once in this class, but the values are not contiguous: they jump
		/// after 10, 19 and 25.
		/// </summary>
		public static readonly int MSG_TOUCHDOWN= 1;
		public static readonly int MSG_TOUCHMOVE= 2;
		public static readonly int MSG_TOUCHUP= 3;
		public static readonly int MSG_ADDIMAGE= 4;
		public static readonly int MSG_ADDIMAGEURI= 5;		
		public static readonly int MSG_IMAGEPRESS= 6;				
		public static readonly int MSG_IMAGEREMOVE= 7;	
		public static readonly int MSG_BUTTON_CLICK= 8;					
		public static readonly int MSG_CHECKBOX_CLICK= 9;			
		public static readonly int MSG_INSERT_NEW_PAGE = 10;		
		
		public static readonly int MSG_VIEWPAGER_MOVE= 16;							
		public static readonly int MSG_UPLOAD_OFFICE= 17;	
						
		public static readonly int MSG_LESSON_OVER= 18;	
		public static readonly int MSG_PROBLEM_IMAGE_URI= 19;
		
		public static readonly int MSG_MUL_MEMBER_UPDATA= 21;
		public static readonly int MSG_MUL_CONTENT_UPDATA= 22;
		
		public static readonly int MSG_AUTH_TO_STUDENT = 23;
		public static readonly int MSG_CANCEL_AUTH_STUDENT = 24;
		
		public static readonly int MSG_DONOT_START_LESSON = 25;
		public static readonly int MSG_ALLOW_STUDENT_SPEEK = 32;	
		public static readonly int MSG_DISALLOW_STUDENT_SPEEK = 33;	
		public static readonly int MSG_MUL_MEMBER_KIKED = 34;	
		public static readonly int MSG_ENTER_AUDIO_ROOM_ERROR = 35;	
		public static readonly int MSG_ENTER_AUDIO_ROOM_BREAK = 36;
		
		public static readonly int MSG_LESSON_TRYLISTEN_OVER= 37;	

        public static readonly int MSG_NO_REQUEST_EXPLORER = 38;
		
		public static readonly int MSG_TRYLISTEN_COURSE_BUY = 39;	  
		


        /// <summary>
        /// Returns the timestamp stored under the "ts" key, or 0 when that entry holds null. The
        /// key must be present, because the Dictionary indexer throws KeyNotFoundException
        /// otherwise. The value must be a string, since the cast throws InvalidCastException for,
        /// say, a boxed long. long.Parse then needs decimal digits within the long range, so
        /// "12345" gives 12345.
        /// </summary>
        public static long getMessageTimestamp(Dictionary<string, object> typeMap)
        {
            object obj = typeMap[WhiteboardTag.TIMESTAMP];
            if (obj != null)
            {
                return long.Parse((string)obj);
            }
            else
                return 0;
        }
        

		

        
        /// <summary>
        /// Control ids written in hexadecimal with decimal-looking digits. After 0x1100009 comes
        /// 0x1100010, so 0x110000A–0x110000F are skipped, as are 0x110001A–F and 0x110002A–F. The
        /// thirty values are all distinct.
        /// </summary>
        public static readonly int R_id_imb_white_board_prev_id= 0x1100001;
        public static readonly int R_id_imb_white_board_next_id= 0x1100002;
        public static readonly int R_id_imb_white_board_undo_id= 0x1100003;
        public static readonly int R_id_imb_white_board_redo_id= 0x1100004;
        public static readonly int R_id_imb_white_board_control_id= 0x1100005;
        public static readonly int R_id_rbtn_white_board_pen_id= 0x1100006;
        public static readonly int R_id_rbtn_white_board_earse_id= 0x1100007;
        public static readonly int R_id_rbtn_white_board_photo_id= 0x1100008;
        public static readonly int R_id_rbtn_white_board_office_id= 0x1100009;
        public static readonly int R_id_imb_white_board_clear_id= 0x1100010;
        public static readonly int R_id_rbtn_tool_color1_id= 0x1100011;
        public static readonly int R_id_rbtn_tool_color2_id= 0x1100012;
        public static readonly int R_id_rbtn_tool_color3_id= 0x1100013;
        public static readonly int R_id_rbtn_tool_color4_id= 0x1100014;
        public static readonly int R_id_rbtn_tool_color5_id= 0x1100015;
        public static readonly int R_id_rbtn_tool_color6_id= 0x1100016;
        public static readonly int R_id_rbtn_tool_color7_id= 0x1100017;
        public static readonly int R_id_rbtn_tool_color8_id= 0x1100018;
        public static readonly int R_id_rbtn_tool_color9_id= 0x1100019;
        public static readonly int R_id_rbtn_tool_shape1_id= 0x1100020;
        public static readonly int R_id_rbtn_tool_shape2_id= 0x1100021;
        public static readonly int R_id_rbtn_tool_shape3_id= 0x1100022;
        public static readonly int R_id_rbtn_tool_shape4_id= 0x1100023;
        public static readonly int R_id_rbtn_tool_shape5_id= 0x1100024;
        public static readonly int R_id_rbtn_tool_shape1f_id= 0x1100025;
        public static readonly int R_id_rbtn_tool_shape2f_id= 0x1100026;
        public static readonly int R_id_rbtn_tool_shape3f_id= 0x1100027;
        public static readonly int R_id_rbtn_tool_shape4f_id= 0x1100028;
        public static readonly int R_id_rbtn_tool_shape5f_id= 0x1100029;
        public static readonly int R_id_sk_tool_pensize_select_id= 0x1100030; 
       
    }
}

namespace MelvoLor.Classes
{
    /// <summary>
    /// Every region code has bit 0 set, like IMAGE_CLICK_OUT, so compare region codes by equality,
    /// not by masking. IMAGE_MOVE (32) and IMAGE_DELETE (64) are single bits.
    /// </summary>
    public class WhiteboardImgTag
    {
        // judge the click pos for the img
        public static readonly int IMAGE_CLICK_OUT = 0x00000001; // out the range of
        // img
        public static readonly int IMAGE_CENTER_LEFT = 0x00000003; // center_left
        public static readonly int IMAGE_CENTER_RIGHT = 0x00000005; // center_right
        public static readonly int IMAGE_CENTER_TOP = 0x00000009; // center_top
        public static readonly int IMAGE_CENTER_BOTTOM = 0x00000011; // center_bottom
        public static readonly int IMAGE_LEFT_TOP = 0x0000000B; // left_top
        public static readonly int IMAGE_LEFT_BOTTOM = 0x00000013; // left_bottom
        public static readonly int IMAGE_RIGHT_BOTTOM = 0x00000015; // right_bottom
        public static readonly int IMAGE_RIGHT_TOP = 0x00000017; // right_top
        public static readonly int IMAGE_MOVE = 0x00000001 << 5; // whole img
        public static readonly int IMAGE_DELETE = 0x00000001 << 6; // delete img
    }
}

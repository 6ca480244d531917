/*
 * Shared static progress values and flags that any code can read or set.
 */
namespace MelvoLor
{
    public class ProgressStatus
    {
        public static bool isProgressing = false;
        public static double progressTotal = 0;
        public static double progressCurr = 0;
        public static bool progressWait = false;
        public static bool progressBreak = false;
    }
}

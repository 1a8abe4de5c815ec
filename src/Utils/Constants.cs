/*
 * Holds one shared value, CommentViewOffset, set to 16. It is a writable static field, so any code
 * can change it.
 */
namespace Spreadsheet.Utils
{
    public static class Constants
    {
        public static double CommentViewOffset = 16;
    }
}

/*
 * Wraps the WPF Clipboard so that each read or write is tried up to ten times, sleeping 10 ms
 * after each failed attempt, because clipboard calls can throw while another process holds the
 * clipboard open. No exception escapes these wrappers. After the last failure, readers return
 * false or null and writers return false, so a caller can't tell an empty clipboard from an
 * unavailable one. The file also holds an unrelated name constant.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Threading;

namespace Spreadsheet.Utils
{
    public class ExcelClipboard
    {
        public static void clear()
        {
            // Ten attempts with 10 ms sleeps add up to about 100 ms of waiting in the worst case.
            // Since clear reports nothing, a final failure goes unnoticed.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    Clipboard.Clear();
                    return;
                }
                catch { }
                // Reached only when the attempt threw, since the bare catch swallows every
                // exception type.
                Thread.Sleep(10);
            }

        }

        public static bool isCurrent(DataObject obj)
        {
            // A null object returns false at once, without touching the clipboard.
            if (obj != null)
            {
                for (int i = 0; i < 10; i++)
                {
                    try
                    {
                        // The first attempt that doesn't throw returns its answer, true or false.
                        // Only a throw leads to another try.
                        return Clipboard.IsCurrent(obj);
                    }
                    catch { }
                    Thread.Sleep(10);
                }
            }
            return false;
        }

        public static bool containsText(TextDataFormat format)
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    return Clipboard.ContainsText(format);
                }
                catch { }
                Thread.Sleep(10);
            }

            return false;
        }

        public static string getText(TextDataFormat format)
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    return Clipboard.GetText(format);

                }
                catch { }
                Thread.Sleep(10);
            }

            // This null comes from ten failed attempts, not from a successful read.
            return null;
        }

        public static object getData(string format)
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    return Clipboard.GetData(format);
                }
                catch { }
                Thread.Sleep(10);
            }
            return null;
        }

        public static bool containsData(string format)
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    return Clipboard.ContainsData(format);
                }
                catch { }
                Thread.Sleep(10);
            }
            return false;
        }

        public static System.Windows.Media.Imaging.BitmapSource getImage()
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    return Clipboard.GetImage();
                }
                catch { }
                Thread.Sleep(10);
            }

            return null;
        }

        public static bool containsImage()
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    return Clipboard.ContainsImage();
                }
                catch { }
                Thread.Sleep(10);
            }

            return false;
        }

        /// <summary>
        /// Returns true as soon as one SetDataObject call succeeds, and false only after all ten
        /// attempts threw.
        /// </summary>
        public static bool setDataObject(object obj)
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    Clipboard.SetDataObject(obj);
                    return true;
                }
                catch { }
                Thread.Sleep(10);
            }
            return false;
        }
        /// <summary>
        /// Defaults to UnicodeText and reports success or failure the same way as setDataObject.
        /// </summary>
        public static bool setText(string str, TextDataFormat format = TextDataFormat.UnicodeText)
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    Clipboard.SetText(str, format);
                    return true;
                }
                catch { }
                Thread.Sleep(10);
            }
            return false;
        }
    }

    /// <summary>
    /// Has nothing to do with the clipboard and only exposes a fixed string as a compile-time
    /// constant.
    /// </summary>
    public class DriveApplicationName
    {
        public const string Name = "spreadsheets";
    }
}

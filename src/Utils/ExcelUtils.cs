/*
 * Converts between file name extensions and the numeric file-type codes, and tests whether a
 * string's first code point lies in one of the ranges listed in g_RTLranges. The two conversions
 * are not exact inverses: codes 9 and 10 also produce extensions, and those map back to 3 and 2.
 * startsWithRTL binary-searches the sorted table and reads it as consecutive pairs of inclusive
 * bounds, with a single-value range written as the same number twice.
 */
using System;
using System.Collections.Generic;

namespace Spreadsheet.Utils
{
    class ExcelUtils
    {
        /// <summary>
        /// Expects the extension itself, with its dot, not a full file name. Matching is
        /// case-sensitive under the dictionary's default comparer, so ".XLSX" gives 0, as does any
        /// unknown or null input. The table is rebuilt on every call.
        /// </summary>
        public static int FileExtToFileType(string name)
        {
            Dictionary<string, int> dictExtList = new Dictionary<string, int>()
            {
                {".csv", 1},
                {".xls", 2},
                {".xlsx", 3},
                {".xltx", 4},
                {".xlsm", 5},
                {".ods", 6},
                {".xlt", 7},
                {".xltm", 8},
            };

            try
            {
                return dictExtList[name];
            }
            catch (KeyNotFoundException)
            {
                return 0;
            }
            catch (ArgumentNullException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Unknown codes, 0 included, give an empty string.
        /// </summary>
        public static string FileTypeToFileExt(int fileType)
        {
            switch (fileType)
            {
                case 1:
                    return ".csv";
                case 2:
                    return ".xls";
                case 3:
                    return ".xlsx";
                case 4:
                    return ".xltx";
                case 5:
                    return ".xlsm";
                case 6:
                    return ".ods";
                case 7:
                    return ".xlt";
                case 8:
                    return ".xltm";
                case 9:
                    return ".xlsx";
                case 10:
                    return ".xls";
                default:
                    return "";
            }
        }

        //CrMeld1574 Right to Left copy&paste problems
        public static bool startsWithRTL(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            // Takes the first code point, combining a surrogate pair into one value. An unpaired
            // surrogate at the start makes ConvertToUtf32 throw.
            int ch = Char.ConvertToUtf32(text, 0);

            // A hit on any bound means the code point is inside a range.
            int pos = Array.BinarySearch(g_RTLranges, ch);
            if (0 <= pos)
                return true;

            // On a miss, BinarySearch returns the complement of the insertion index, which is the
            // slot of the first larger entry. An even slot, 0 included, lies before a lower bound,
            // so the method returns false before pos - 1 is read; an odd slot lies between a lower
            // bound and its upper bound. For 0x05D5 the slot is 9, between 0x05D0 and 0x05EA, so
            // the result is true. For 0x05C1 the slot is 4, so the result is false.
            pos = -(pos + 1);
            if (0 == (pos & 1) || g_RTLranges[pos - 1] >= ch)
                return false;

            return true;
        }

        /// <summary>
        /// The table must stay sorted ascending, with each range written as its lower bound
        /// followed by its upper bound, because the parity test in startsWithRTL depends on both.
        /// </summary>
        static int[] g_RTLranges =
        {
            0x05BE,
            0x05BE,
            0x05C0,
            0x05C0,
            0x05C3,
            0x05C3,
            0x05C6,
            0x05C6,
            0x05D0,
            0x05EA,
            0x05F0,
            0x05F4,
            0x0608,
            0x0608,
            0x060B,
            0x060B,
            0x060D,
            0x060D,
            0x061B,
            0x061B,
            0x061E,
            0x064A,
            0x066D,
            0x066F,
            0x0671,
            0x06D5,
            0x06E5,
            0x06E6,
            0x06EE,
            0x06EF,
            0x06FA,
            0x070D,
            0x0710,
            0x0710,
            0x0712,
            0x072F,
            0x074D,
            0x07A5,
            0x07B1,
            0x07B1,
            0x07C0,
            0x07EA,
            0x07F4,
            0x07F5,
            0x07FA,
            0x07FA,
            0x0800,
            0x0815,
            0x081A,
            0x081A,
            0x0824,
            0x0824,
            0x0828,
            0x0828,
            0x0830,
            0x083E,
            0x0840,
            0x0858,
            0x085E,
            0x085E,
            0x200F,
            0x200F,
            0xFB1D,
            0xFB1D,
            0xFB1F,
            0xFB28,
            0xFB2A,
            0xFB36,
            0xFB38,
            0xFB3C,
            0xFB3E,
            0xFB3E,
            0xFB40,
            0xFB41,
            0xFB43,
            0xFB44,
            0xFB46,
            0xFBC1,
            0xFBD3,
            0xFD3D,
            0xFD50,
            0xFD8F,
            0xFD92,
            0xFDC7,
            0xFDF0,
            0xFDFC,
            0xFE70,
            0xFE74,
            0xFE76,
            0xFEFC,
            0x10800,
            0x10805,
            0x10808,
            0x10808,
            0x1080A,
            0x10835,
            0x10837,
            0x10838,
            0x1083C,
            0x1083C,
            0x1083F,
            0x10855,
            0x10857,
            0x1085F,
            0x10900,
            0x1091B,
            0x10920,
            0x10939,
            0x1093F,
            0x1093F,
            0x10A00,
            0x10A00,
            0x10A10,
            0x10A13,
            0x10A15,
            0x10A17,
            0x10A19,
            0x10A33,
            0x10A40,
            0x10A47,
            0x10A50,
            0x10A58,
            0x10A60,
            0x10A7F,
            0x10B00,
            0x10B35,
            0x10B40,
            0x10B55,
            0x10B58,
            0x10B72,
            0x10B78,
            0x10B7F,
        };
    }
}

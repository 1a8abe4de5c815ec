/*
 * Serves a spreadsheet copy or cut to the WPF clipboard as an IDataObject whose payloads ExcelLib
 * produces on demand. GetFormats asks ExcelLib for the offered format names and seeds
 * _availableData with a null entry for each one. GetData later fills an entry on the UI thread
 * with the string ExcelLib returns, which is either a file path or inline bytes flagged by a
 * leading char 1, and turns it into a stream or an image. clearData swaps in a fresh map and hands
 * the old one to clearDataIdle, which deletes the files at idle priority. The rectangle members
 * read the marked range's geometry from ExcelLib for drawing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using ExcelLibInterop;

namespace Spreadsheet.Utils
{
    public class ExcelCopyObject : IDataObject
    {
        /// <summary>
        /// Maps each format name to its cached result: null until GetData produces it, then either
        /// a file path or a string whose first char is 1 and which carries inline bytes.
        /// </summary>
        Dictionary<string, string> _availableData;
        bool _cut;
        DataObject _clipboardDataObj = null;
        /// <summary>
        /// Holds the last geometry fetched from ExcelLib. CopyCutClipRect reads it as is and gives
        /// Rect.Empty while it is still null.
        /// </summary>
        SelectionPosAndVisibility _copyCutRectRect = null;
        /// <summary>
        /// While this is false, every CopyCutRect read fetches the rectangle from ExcelLib again;
        /// invalidateRect sets it back to false.
        /// </summary>
        bool _validRect;
        /// <summary>
        /// Holds the DPI seen by the last GetData call. It starts at 0, so the first GetData on a
        /// nonzero DPI clears cached payloads while keeping the format names.
        /// </summary>
        int _lastDPI;

        private Rect CopyCutRect
        {
            get
            {
                if (!_validRect)
                    _copyCutRectRect = ExcelLib.getCopyCutRect();
                return _copyCutRectRect.Rect;
            }
        }

        /// <summary>
        /// Returns a clip in the rectangle's own coordinates, with origin 0,0. A hidden left or top
        /// edge moves the origin in by 3, and a hidden right or bottom edge takes 7 off the size.
        /// For a 100x50 rectangle with only the right and bottom hidden, the result is (0,0,93,43).
        /// With no visible edge, or no fetched rectangle, it is Rect.Empty.
        /// </summary>
        public Rect CopyCutClipRect
        {
            get
            {
                if (_copyCutRectRect != null && !_copyCutRectRect.Rect.IsEmpty &&
                    (_copyCutRectRect.LeftVisible || _copyCutRectRect.RightVisible || _copyCutRectRect.TopVisible || _copyCutRectRect.BottomVisible))
                {
                    return new Rect(
                        _copyCutRectRect.LeftVisible ? 0 : 3,
                        _copyCutRectRect.TopVisible ? 0 : 3,
                        _copyCutRectRect.Rect.Width - (_copyCutRectRect.RightVisible ? 0 : 7),
                        _copyCutRectRect.Rect.Height - (_copyCutRectRect.BottomVisible ? 0 : 7)
                        );
                }
                return Rect.Empty;
            }
        }

        public ExcelCopyObject(bool cut)
        {
            _cut = cut;
            _availableData = new Dictionary<string, string>();
            SkipLarge = false;
        }

        public bool Cutting { get { return _cut; } }
        public bool SkipLarge { get; set; }

        /// <summary>
        /// True only while the clipboard still holds the DataObject last passed to
        /// setClipboardDataObject.
        /// </summary>
        public bool isCurrent()
        {
            return ExcelClipboard.isCurrent(_clipboardDataObj);
        }

        public void setClipboardDataObject(DataObject dataObj)
        {
            _clipboardDataObj = dataObj;
        }

        public void invalidateRect()
        {
            _validRect = false;
        }

        public double Left { get { return CopyCutRect.Left; } }
        public double Top { get { return CopyCutRect.Top; } }
        /// <summary>
        /// Size leaves out one unit of the rectangle, and anything 1 or less becomes 0. A width of
        /// 10 reports 9 and a width of 1 reports 0, which VisibleOnSheet treats as not visible.
        /// </summary>
        public double Width { get { return CopyCutRect.Width > 1 ? CopyCutRect.Width - 1 : 0; } }
        public double Height { get { return CopyCutRect.Height > 1 ? CopyCutRect.Height - 1 : 0; } }

        public bool VisibleOnSheet
        {
            get
            {
                return ExcelLib.hasCopyCutRange(false) && Width > 0 && Height > 0;
            }
        }

        /// <summary>
        /// Deletes the payload files of a detached map at ApplicationIdle priority, so it never
        /// runs before this call returns. Inline and empty entries are only set to null, and
        /// missing files are logged and left alone. A file that fails to delete, for example while
        /// a stream or image from GetData still holds it open, is counted, and the whole pass is
        /// queued again with n one lower. Entries already deleted are null by then and get skipped.
        /// clearData's n of 1000 allows up to 1001 passes.
        /// </summary>
        void clearDataIdle(Dictionary<string, string> availableData, int n)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                // Walking a copy of the keys lets the loop overwrite values in the same dictionary
                // it is reading.
                string[] keys = new string[availableData.Count];
                availableData.Keys.CopyTo(keys, 0);

                int remains = 0;
                int i = keys.Length;
                while (i-- > 0)
                {
                    if (string.IsNullOrEmpty(keys[i]))
                        continue;

                    string fname = availableData[keys[i]];

                    if (string.IsNullOrEmpty(fname) || fname[0] == 1)
                    {
                        availableData[keys[i]] = null;
                        continue;
                    }

                    if (!File.Exists(fname))
                    {
                        MobiSystems.Logging.Log.WriteDebug("clearDataIdle", "file <" + fname + "> does not exist and not deleted!");
                        continue;
                    }

                    try
                    {
                        File.Delete(fname);
                        availableData[keys[i]] = null;
                    }
                    catch
                    {
                        remains++;
                    }
                }

                if (remains != 0 && n > 0)
                    clearDataIdle(availableData, n - 1);
            }));
        }

        /// <summary>
        /// Swapping in a new map means GetData never reads an entry whose file is being deleted.
        /// With preserveFormats the same format names come back as null, so GetDataPresent still
        /// answers true and the next GetData asks ExcelLib again. Only a full clear forgets the
        /// clipboard DataObject; a clear driven by a DPI change keeps it.
        /// </summary>
        void clearData(bool preserveFormats)
        {
            if (!preserveFormats)
                _clipboardDataObj = null;

            if (_availableData != null && _availableData.Count > 0)
            {
                Dictionary<string, string> availableData = _availableData;
                _availableData = new Dictionary<string, string>();

                if (preserveFormats)
                {
                    foreach (var format in availableData.Keys)
                    {
                        _availableData[format] = null;
                    }
                }

                clearDataIdle(availableData, 1000);
            }
        }

        /// <summary>
        /// Empties the system clipboard only when it still holds this copy, so a newer clipboard
        /// content is left alone. It then drops every cached payload and calls
        /// ExcelLib.setCopyCutRange(true).
        /// </summary>
        public void clear()
        {
            if (isCurrent())
            {
                _clipboardDataObj = null;
                ExcelClipboard.clear();
            }

            clearData(false);

            ExcelLib.setCopyCutRange(true);
        }

        #region IDataObject methods

        public void SetData(object data)
        {

            MobiSystems.Logging.Log.WriteRelease("ExcelCopyObject", "SetData(object)");
            throw new NotImplementedException();
        }

        public void SetData(Type format, object data)
        {
            MobiSystems.Logging.Log.WriteRelease("ExcelCopyObject", "SetData(Type" + format + ", object)");
            throw new NotImplementedException();
        }

        public void SetData(string format, object data)
        {
            MobiSystems.Logging.Log.WriteRelease("ExcelCopyObject", "SetData(" + format + ", object)");
            throw new NotImplementedException();
        }

        public void SetData(string format, object data, bool autoConvert)
        {
            MobiSystems.Logging.Log.WriteRelease("ExcelCopyObject", "SetData(" + format + ", object, " + autoConvert + ")");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Type-based requests are not served: GetData(Type) returns null and GetDataPresent(Type)
        /// returns false, after logging the call.
        /// </summary>
        public object GetData(Type format)
        {
            MobiSystems.Logging.Log.WriteRelease("ExcelCopyObject", "GetData(Type " + format + ")");
            return null;
        }

        public bool GetDataPresent(Type format)
        {
            MobiSystems.Logging.Log.WriteRelease("ExcelCopyObject", "GetDataPresent(Type " + format + ")");
            return false;
        }

        public bool GetDataPresent(string format)
        {
            return GetDataPresent(format, true);
        }

        /// <summary>
        /// Answers from the seeded keys only and ignores autoConvert. Before GetFormats has run,
        /// every format reports false.
        /// </summary>
        public bool GetDataPresent(string format, bool autoConvert)
        {
            return _availableData.ContainsKey(format);
        }

        public string[] GetFormats()
        {
            return GetFormats(true);
        }

        /// <summary>
        /// Returns null when ExcelLib offers no format list. Existing entries, cached payloads
        /// included, are kept, and names no longer offered stay in the map.
        /// </summary>
        public string[] GetFormats(bool autoConvert)
        {
            var formats = ExcelLib.getCopyFormats();
            if (formats == null)
                return null;

            string[] strings = new string[formats.Count];

            int i = 0;
            foreach (var format in formats)
            {
                strings[i++] = format;
                if (!_availableData.ContainsKey(format))
                    _availableData[format] = null;
            }
            
            return strings;
        }

        public object GetData(string format)
        {
            return GetData(format, true);
        }

        /// <summary>
        /// Runs the lookup on the UI thread through Dispatcher.Invoke, which blocks the caller
        /// until it finishes. The returned string is decoded afterwards on the calling thread.
        /// </summary>
        public object GetData(string format, bool autoConvert)
        {
            string fname = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
                int dpi = MSAppNS.Utils.UIHelper.GetCurrentDPI();
                // A DPI change drops the cached payloads but keeps the format names, so each
                // payload is produced again.
                if (_lastDPI != dpi)
                {
                    _lastDPI = dpi;
                    clearData(true);
                }

                // Names that GetFormats did not seed are refused.
                if (!_availableData.TryGetValue(format, out fname))
                {
                    MobiSystems.Logging.Log.WriteRelease("ExcelCopyObject", "asking for unsupported format " + format);
                    return;
                }

                // Only a null entry triggers a call to ExcelLib. An empty string that ExcelLib
                // returned stays cached and ends in the "no data" path.
                if (fname == null)
                {
                    _availableData[format] = fname = ExcelLib.getCopyCutData(format, _cut, 96, SkipLarge);
                }
            });

            if (!string.IsNullOrEmpty(fname))
            {
                // A leading char 1 marks inline data. The low byte of every later char is copied
                // and a 0 byte is appended, so a three-char string of char 1, 'A', 'B' becomes the
                // bytes 0x41, 0x42, 0x00.
                if (fname[0] == 1)
                {
                    byte[] data = new byte[fname.Length];
                    data[fname.Length - 1] = 0;
                    for (int i = fname.Length; i-- > 1; )
                    {
                        data[i - 1] = (byte)(fname[i] & 0xFF);
                    }
                    return new MemoryStream(data);
                }

                if (!File.Exists(fname))
                {
                    MobiSystems.Logging.Log.WriteRelease("ExcelCopyObject", "File " + fname + " does not exist!");
                }
                else
                {
                    try
                    {
                        // Bitmap is returned as a System.Drawing image loaded from the file, and
                        // every other format as a read-only FileStream. Either one keeps the file
                        // open until it is disposed, and that is what clearDataIdle's retries wait
                        // on.
                        if (format == DataFormats.Bitmap)
                            return System.Drawing.Image.FromFile(fname);
                        return new FileStream(fname, FileMode.Open, FileAccess.Read);
                    }
                    catch
                    {
                        MobiSystems.Logging.Log.WriteRelease("ExcelCopyObject", "can't read from " + fname);
                    }
                }
            }
            MobiSystems.Logging.Log.WriteRelease("ExcelCopyObject", "no data for " + format + " at all");
            return null;
        }

        #endregion
    }
}

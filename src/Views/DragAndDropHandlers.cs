using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using ExcelLibInterop;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.SideBars.PivotTables;
using Point = System.Windows.Point;

namespace Spreadsheet.Views
{
    /// <summary>
    /// One kind of data that can be dropped on the sheet view. The view asks each handler in turn
    /// whether it can take the dragged data and lets the first one that can do the drop.
    /// </summary>
    internal abstract class DragAndDropHandler
    {
        protected readonly ExcelView view;

        protected DragAndDropHandler(ExcelView view)
        {
            this.view = view;
        }

        public abstract bool CanDrop(IDataObject data);

        public abstract void Drop(Point position, IDataObject data);

        public virtual DragDropEffects GetDragAndDropEffects() => DragDropEffects.Copy;

        /// <summary>
        /// Whether the dropped items can be laid out along a row instead of down a column.
        /// </summary>
        public virtual bool SupportsOrientationDrop() => false;

        /// <summary>
        /// Whether the cell under the pointer is highlighted as the drop target.
        /// </summary>
        public virtual bool WantCellsSelection() => true;

        /// <summary>
        /// A new file in the temp folder, for data that the sheet takes only as a file.
        /// </summary>
        protected static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }
    }

    /// <summary>
    /// Files dragged from the shell; only the spreadsheet formats the application opens are
    /// inserted.
    /// </summary>
    internal class FilesDragAndDropHandler : DragAndDropHandler
    {
        public FilesDragAndDropHandler(ExcelView view) : base(view) { }

        public override bool CanDrop(IDataObject data) => SupportedFiles(data).Count > 0;

        public override void Drop(Point position, IDataObject data)
        {
            view.DropFilesAtPoint(position, SupportedFiles(data));
        }

        public override bool SupportsOrientationDrop() => true;

        private static List<string> SupportedFiles(IDataObject data)
        {
            var files = data.GetDataPresent(DataFormats.FileDrop) ? data.GetData(DataFormats.FileDrop) as string[] : null;
            return (files ?? new string[0])
                .Where(f => SheetsSupportedExtensions.AllSupportedExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .ToList();
        }
    }

    /// <summary>
    /// A file dragged out of another program (a mail attachment, for example) that exists only
    /// as data: it is saved under its own name in the temp folder and inserted as a file.
    /// </summary>
    internal class FileContentsDragAndDropHandler : DragAndDropHandler
    {
        private const string Descriptor = "FileGroupDescriptorW", Contents = "FileContents";

        public FileContentsDragAndDropHandler(ExcelView view) : base(view) { }

        public override bool CanDrop(IDataObject data)
        {
            var name = FileName(data);
            return name != null && data.GetDataPresent(Contents) &&
                SheetsSupportedExtensions.AllSupportedExtensions.Contains(Path.GetExtension(name).ToLowerInvariant());
        }

        public override void Drop(Point position, IDataObject data)
        {
            if (data.GetData(Contents) is MemoryStream contents)
            {
                string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, Path.GetFileName(FileName(data)));
                File.WriteAllBytes(file, contents.ToArray());
                view.DropFilesAtPoint(position, new List<string> { file });
            }
        }

        /// <summary>
        /// The name of the first file in the descriptor: a file count, then 592-byte entries whose
        /// name field starts at byte 72.
        /// </summary>
        private static string FileName(IDataObject data)
        {
            if (!data.GetDataPresent(Descriptor) || !(data.GetData(Descriptor) is MemoryStream stream))
                return null;

            byte[] bytes = stream.ToArray();
            if (bytes.Length < 4 + 592 || BitConverter.ToInt32(bytes, 0) < 1)
                return null;

            string name = Encoding.Unicode.GetString(bytes, 4 + 72, 520);
            int end = name.IndexOf('\0');
            return end > 0 ? name.Substring(0, end) : null;
        }
    }

    /// <summary>
    /// Text in one clipboard format, imported at the drop cell.
    /// </summary>
    internal class TextDragAndDropHandler : DragAndDropHandler
    {
        private readonly string format;

        public TextDragAndDropHandler(string format, ExcelView view) : base(view)
        {
            this.format = format;
        }

        public override bool CanDrop(IDataObject data) => data.GetDataPresent(format);

        public override void Drop(Point position, IDataObject data)
        {
            var value = data.GetData(format);
            // Comma separated values come as a stream of text.
            string text = value is MemoryStream stream ? Encoding.Default.GetString(stream.ToArray()).TrimEnd('\0') : value as string;
            if (!string.IsNullOrEmpty(text))
            {
                view.DropTextAtPoint(position, text);
            }
        }
    }

    /// <summary>
    /// A device independent bitmap, saved as a .bmp file and inserted as a picture.
    /// </summary>
    internal class DibDragAndDropHandler : DragAndDropHandler
    {
        public DibDragAndDropHandler(ExcelView view) : base(view) { }

        public override bool CanDrop(IDataObject data) => data.GetDataPresent(DataFormats.Dib);

        public override void Drop(Point position, IDataObject data)
        {
            if (data.GetData(DataFormats.Dib) is MemoryStream stream)
            {
                string file = TempFile(".bmp");
                File.WriteAllBytes(file, ToBmp(stream.ToArray()));
                view.DropBitmapAtPoint(position, file);
            }
        }

        /// <summary>
        /// Puts the 14-byte file header in front of the DIB. The pixels start after the info
        /// header, the colour masks of a 40-byte BI_BITFIELDS header and the colour table.
        /// </summary>
        private static byte[] ToBmp(byte[] dib)
        {
            int headerSize = BitConverter.ToInt32(dib, 0);
            int bitCount = BitConverter.ToInt16(dib, 14);
            int compression = BitConverter.ToInt32(dib, 16);
            int colorsUsed = BitConverter.ToInt32(dib, 32);
            int colors = colorsUsed != 0 ? colorsUsed : (bitCount <= 8 ? 1 << bitCount : 0);
            int masks = compression == 3 && headerSize == 40 ? 12 : 0;

            var bmp = new byte[14 + dib.Length];
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
            BitConverter.GetBytes(14 + headerSize + masks + colors * 4).CopyTo(bmp, 10);
            dib.CopyTo(bmp, 14);
            return bmp;
        }
    }

    /// <summary>
    /// A bitmap, saved as a .png file and inserted as a picture.
    /// </summary>
    internal class BitmapDragAndDropHandler : DragAndDropHandler
    {
        public BitmapDragAndDropHandler(ExcelView view) : base(view) { }

        public override bool CanDrop(IDataObject data) => data.GetDataPresent(DataFormats.Bitmap);

        public override void Drop(Point position, IDataObject data)
        {
            if (data.GetData(DataFormats.Bitmap) is BitmapSource bitmap)
            {
                string file = TempFile(".png");
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (var stream = File.Create(file))
                {
                    encoder.Save(stream);
                }
                view.DropBitmapAtPoint(position, file);
            }
        }
    }

    /// <summary>
    /// A field dragged out of the pivot table side bar of this document: dropping it on the sheet
    /// removes it from its area, as dropping it back on the field list does.
    /// </summary>
    internal class PivotFieldDragAndDropHandler : DragAndDropHandler
    {
        public PivotFieldDragAndDropHandler(ExcelView view) : base(view) { }

        public override bool CanDrop(IDataObject data) =>
            data.GetExternalAppId() == ExcelLib.GetDocId() && data.GetDataPresent(InternalDataFormats.PivotField);

        public override void Drop(Point position, IDataObject data)
        {
            if (data.GetData(InternalDataFormats.PivotField) is ListBoxDragSourceInfo info &&
                info.SourceItem.DataContext is AxisField field && field.Owner != null)
            {
                field.Owner.DeleteField(field, false);
                ViewModelsFactory.PivotTableSideBarViewModel.ApplyChanges();
            }
        }

        public override DragDropEffects GetDragAndDropEffects() => DragDropEffects.Move;

        public override bool WantCellsSelection() => false;
    }
}

/*
 * Defines the payload types carried by the notifications in GlobalControlEvents. A raiser builds
 * one, fills its fields or properties and passes it to an On... method, and every handler of that
 * raise gets the same object. Most types are plain holders with no validation, so any value, null
 * references included, passes through unchanged. The two reference argument types can also format
 * their scalar fields into one string through ToDebugString.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ExcelLibInterop;
using Spreadsheet.ViewModels;

namespace Spreadsheet.EventSources
{
    /// <summary>
    /// Passed by both OnCancelModeRequested and OnEnterModeRequested. mode is a public field with
    /// no constructor, so it holds the default CurrentMode value until the raiser assigns it.
    /// </summary>
    internal class ModeEventArgs
    {
        public CurrentMode mode;
    }

    internal class OutlineSelectionEventArgs
    {
        public bool IsForRows { get; set; }
        public int Index { get; set; }
    }

    public class ProgressEventArgs : EventArgs
    {
        public int progressIncrement;
    }

    internal class RectEventArgs : EventArgs
    {
        internal System.Windows.Rect Rect { get; set; }
    }

    internal class ReferencePickedArgs : EventArgs
    {
        internal TableSelection sel;
        internal int Pos;
        internal int Length;
        internal string SheetName;
        internal bool Add;

        /// <summary>
        /// Stores each argument as given. The parameter order differs from ReferenceReplacedArgs,
        /// whose constructors take position and length before the selection.
        /// </summary>
        internal ReferencePickedArgs(TableSelection selection, int position, int length, string sheetName, bool add)
        {
            sel = selection;
            Pos = position;
            Length = length;
            SheetName = sheetName;
            Add = add;
        }

        /// <summary>
        /// Writes the four scalar fields, each after a space, and leaves out sel. For example, Pos
        /// 3, Length 2, SheetName Sheet1 and Add true give " pos=3 length=2 SheetName=Sheet1
        /// add=True". A null SheetName appends nothing after its label.
        /// </summary>
        internal string ToDebugString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(" pos=").Append(Pos);
            builder.Append(" length=").Append(Length);
            builder.Append(" SheetName=").Append(SheetName);
            builder.Append(" add=").Append(Add);
            return builder.ToString();
        }
    }

    /// <summary>
    /// Carried by both ReferenceReplaced and ReferenceChanged, so those two events deliver the same
    /// fields.
    /// </summary>
    internal class ReferenceReplacedArgs : EventArgs
    {
        internal TableSelection sel;
        internal int pos;
        internal int length;
        internal string SheetName;
        internal string newRefRange;

        /// <summary>
        /// Sets newRefRange to an empty string rather than null, so ToDebugString then ends with "
        /// newRefRange=" and nothing after it.
        /// </summary>
        internal ReferenceReplacedArgs(int position, int len, TableSelection selection, string sheetName)
        {
            sel = selection;
            pos = position;
            length = len;
            SheetName = sheetName;
            newRefRange = string.Empty;
        }

        internal ReferenceReplacedArgs(int position, int len, TableSelection selection, string sheetName, string refRange)
        {
            sel = selection;
            pos = position;
            length = len;
            SheetName = sheetName;
            newRefRange = refRange;
        }

        internal string ToDebugString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(" pos=").Append(pos);
            builder.Append(" length=").Append(length);
            builder.Append(" SheetName=").Append(SheetName);
            builder.Append(" newRefRange=").Append(newRefRange);
            return builder.ToString();
        }
    }

    internal class ReferencesStateChangedArgs : EventArgs
    {
        internal ReferenceNotificationType event_type { get; set; }
    }

    internal class ReferernceBorderClickedEventArgs : EventArgs
    {
        public int Side;
        public System.Windows.Rect BoundingBox;

        public ReferernceBorderClickedEventArgs(int side, System.Windows.Rect bb)
        {
            Side = side;
            BoundingBox = bb;
        }
    }

    /// <summary>
    /// Passed through OnRequestCellEditing, which can drop the request before any handler sees it.
    /// EditMode is a nullable bool, so it has three states. InitialText stays null when the caller
    /// omits it.
    /// </summary>
    public class RequestCellEditingEventArgs : EventArgs
    {
        public bool? EditMode { get; set; }
        public string InitialText { get; set; }
        public CellAddress Cell { get; set; }

        public RequestCellEditingEventArgs(CellAddress cell, bool? a_editMode, string a_initialText = null)
        {
            Cell = cell;
            EditMode = a_editMode;
            InitialText = a_initialText;
        }
    }

    /// <summary>
    /// position starts at -1 unless the raiser assigns it, and items stays null until a list is
    /// assigned.
    /// </summary>
    internal class RequestDragAndDropSheetsArgs
    {
        internal List<SheetTabItem> items;
        internal int position = -1;
    }

    /// <summary>
    /// Shared by RequestInsertFunction and RequestInsertAutoSumFunction. The setters are open, so a
    /// handler can set Handled, and the raiser that holds the same object sees it once the invoke
    /// returns.
    /// </summary>
    internal class RequestInsertFunctionEventArgs
    {
        internal string Name { get; set; }
        internal bool SentByPopup { get; set; }
        internal bool Handled { get; set; }
    }

    public class RequestMovePageBreakArg
    {
        public System.Windows.Point startMousePoint;
        public bool IsVertical { get; set; }
        public CellAddress startCell { get; set; }
        public int MinRC { get; set; }
        public int MaxRC { get; set; }
        public int StartPos { get; set; }
        public int MinPos { get; set; }
        public int MaxPos { get; set; }
    }

    /// <summary>
    /// startMousePoint is a WPF point, while StartPoint, MinPoint and MaxPoint use the
    /// ExcelLibInterop Point type.
    /// </summary>
    public class RequestResizePrintAreaArg
    {
        public System.Windows.Point startMousePoint;
        public CellAddress startCell { get; set; }
        public CellAddress minCell { get; set; }
        public CellAddress maxCell { get; set; }
        public ExcelLibInterop.Point StartPoint { get; set; }
        public ExcelLibInterop.Point MinPoint { get; set; }
        public ExcelLibInterop.Point MaxPoint { get; set; }
        public HitTestKind HitKind { get; set; }
    }

    public class RequestRowColumnResizeArg
    {
        public System.Windows.Point StartPoint { get; set; }
        public bool IsRow { get; set; }
        public int ItemPosition { get; set; }
        public int MinimalPosition { get; set; }
        public int Index { get; set; }
        public int MaximalPosition { get; set; }
        public double Offset { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public bool Changed;
        public bool Updated;

        public SelectionChangedEventArgs(bool changed, bool updated)
        {
            Changed = changed;
            Updated = updated;
        }
    }

    internal class SelectionExpandedEventArgs
    {
        internal TableSelection Selection { get; set; }

        public SelectionExpandedEventArgs(TableSelection sel)
        {
            Selection = sel;
        }
    }

    public class SelectionWillChangeEventArgs : EventArgs
    {
        public TableSelection Selection;
    }

    public class SheetDeletedEventArgs
    {
        public int DeletedSheetIndex;
    }

    public class SheetInsertedEventArgs : EventArgs
    {
        public int InsertedSheetIndex;
    }

    /// <summary>
    /// Shared by UndoRedoEvent, UndoRedoFinished and FormulaBoxUndoRedo. IsUndo is false when the
    /// raiser leaves it unset.
    /// </summary>
    internal class UndoRedoEventArgs : EventArgs
    {
        public bool IsUndo { get; set; }
    }

    internal class UndoRedoStateEventArgs : EventArgs
    {
        public bool CanUndo { get; set; }
        public bool CanRedo { get; set; }
    }
}

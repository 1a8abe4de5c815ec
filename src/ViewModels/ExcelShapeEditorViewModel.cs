/*
 * View-model layer that lets ribbon commands and bindings edit the text inside spreadsheet shapes,
 * built on the shared shape-editor base. Command handlers for clipboard, undo/redo, font,
 * underline and alignment call the shapes sheet editor or the native library, mostly wrapped in
 * the base EditText or EditTextProps. Read-side properties take their values from the base text
 * properties and return null, false or zero while HasTextProps is false. Most availability flags
 * depend on IsEditingText. OnTextPropsChanged re-raises change notifications for every derived
 * property, and a static sidebar event keeps the last fill colour binding current.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using MobiSystems.Wpf.Controls;
using TextEditing;
using ExcelLibInterop;
using System.Windows;
using DocumentLibrary;
using System.ComponentModel;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using Execute = System.Windows.Input.ExecutedRoutedEventArgs;
using CanExecute = System.Windows.Input.CanExecuteRoutedEventArgs;
using System.Runtime.InteropServices;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace Spreadsheet.ViewModels
{
    public class ExcelShapeEditorViewModel : ShapeEditorViewModel, IFontFormat
    {
        /// <summary>
        /// Every callback is optional and is passed to the base unchanged. The constructor also
        /// subscribes this instance to the static sidebar event, so fill-colour changes made there
        /// reach LastUsedCellColor.
        /// </summary>
        public ExcelShapeEditorViewModel(ICommonShapeEditor implementer, Action afterBeginChanges = null, Action afterCommitChanges = null, Func<bool> canEditDocument = null,
        Action beforeShapeSelect = null, Action<bool> afterShapeSelect = null, Action afterShapeChange = null, Action afterSheetChange = null,
        Func<bool> canGroup = null, Func<ShapeIdType, bool> isMedia = null, Func<bool> isInsideRootShape = null, Func<List<ShapeIdType>> selectedShapeIds = null,
        Action switchToRootShapeSelection = null, Action<Point, int, bool> sheetHit = null):
            base(implementer, afterBeginChanges, afterCommitChanges, canEditDocument, beforeShapeSelect, afterShapeSelect, afterShapeChange, afterSheetChange,
            canGroup, isMedia, isInsideRootShape, selectedShapeIds, switchToRootShapeSelection, sheetHit)
        {
            GlobalControlEvents.ShapeSidebarChanged += OnShapeSidebarChanged;
        }

        /// <summary>
        /// Cached result of LastUsedFontColor. _hasLastFontColor marks whether the cache holds a
        /// colour from the editor; clearing the flag makes the next read query the editor again.
        /// </summary>
        private Color _lastUsedFontColor;
        private bool _hasLastFontColor;

        /// <summary>
        /// Starts as "Underline". DoToggleUnderline and DoToggleDoubleUnderline overwrite it with
        /// their own command id.
        /// </summary>
        private string lastUsedUnderlineCommandId = "Underline";

        #region Copy/Paste
        /// <summary>
        /// Copying needs text editing to be active and a copyable selection. Cutting additionally
        /// needs the selection to be removable.
        /// </summary>
        public bool CanCopy { get { return CanExecute && CanCopyText; } }
        public bool CanCut { get { return CanCopy && CanCutText; } }

        /// <summary>
        /// For drawing and cells
        /// </summary>
        public bool CanPaste
        {
            // Either clipboard format is enough, because DoPaste falls back from Unicode text to
            // plain text.
            get { return CanExecute &&
              (ExcelClipboard.containsText(System.Windows.TextDataFormat.UnicodeText) || ExcelClipboard.containsText(System.Windows.TextDataFormat.Text)); }
        }

        public void DoCopy(object sender, Execute e)
        {
            DocumentLibrary.String text = ShapesSheetEditor.getSelectedText();
            // The clipboard object held by the selection view model is cleared first, and only
            // then is the selected shape text written as Unicode text.
            ViewModelsFactory.SelectionViewModel.DoClearClipboardObject();
            ExcelClipboard.setText(text.toString(), System.Windows.TextDataFormat.UnicodeText);
        }

        public void DoCut(object sender, Execute e)
        {
            // The copy runs before CutText, so the selected text is already on the clipboard when
            // it is removed from the shape.
            DoCopy(sender, e);
            CutText();
        }

        public void DoPaste(object sender, Execute e)
        {
            string s = ExcelClipboard.getText(System.Windows.TextDataFormat.UnicodeText);
            // Unicode text is preferred. Plain text is read only when no Unicode text is present.
            if (s == null)
                s = ExcelClipboard.getText(System.Windows.TextDataFormat.Text);
            // If neither format yields text, the shape is left unchanged, but the event is still
            // marked handled.
            if (s != null)
            {
                EditText(() => ExcelLib.pastePlainTextInShape(s));
            }

            // A null argument is accepted, so the method can also be called directly from code
            // rather than only as a command handler.
            if (e != null)
                e.Handled = true;
            }

        #endregion

        #region Undo/Redo

        internal void CanUndo(object sender, CanExecute e)
        {
            // The event is handled only while shape text is being edited. Otherwise it is left
            // untouched so routing can reach other undo handlers; ContinueRouting is set to false
            // to stop that routing once this handler answers.
            if (IsEditingText)
            {
                e.CanExecute = ExcelLib.canUndoTextEditShape();
                e.Handled = true;
                e.ContinueRouting = false;
            }
        }

        internal void DoUndo(object sender, Execute e)
        {
            // Runs inside EditText, like paste, so the undo goes through the same text-edit
            // handling as any other shape text change.
            EditText(() => { ExcelLib.undoTextEditShape(); });

            e.Handled = true;
        }

        internal void CanRedo(object sender, CanExecute e)
        {
            // Mirrors CanUndo: it answers only during text editing and otherwise leaves routing
            // open.
            if (IsEditingText)
            {
                e.CanExecute = ExcelLib.canRedoTextEditShape();
                e.Handled = true;
                e.ContinueRouting = false;
            }
        }

        internal void DoRedo(object sender, Execute e)
        {
            EditText(() => { ExcelLib.redoTextEditShape(); });

            e.Handled = true;
        }

        internal void CommonCanExecute(object sender, CanExecute e)
        {
            // Commands bound to this handler are enabled only while shape text is being edited.
            e.CanExecute = CanExecute;
        }

        #endregion

        #region FormatText

        public string LastUsedUnderlineCommandId
        {
            get => lastUsedUnderlineCommandId;
            set
            {
                // Change notification is raised only when the id actually changes, so repeating
                // the same underline command does not notify.
                if (value != lastUsedUnderlineCommandId)
                {
                    lastUsedUnderlineCommandId = value;
                    RaisePropertyChanged(nameof(LastUsedUnderlineCommandId));
                }
            }
        }

        public bool Bold { get { return IsBold; } set { } }
        public bool Italic { get { return IsItalic; } set { } }
        public bool StrikeThrough
        {
            get { return IsStrikethrough; }
            // The new value goes through EditTextProps, which applies the change to the current
            // text formatting.
            set { EditTextProps(() => { ShapesSheetEditor.setStrikethrough(value); }); }
        }

        public bool IsUnderline { get { return base.IsUnderline; } set { } }

        public bool IsDoubleUnderline
        {
            get { return false; }
            set { }
        }

        public bool Underline
        {
            get { return base.IsUnderline; }
            // Both the getter and the setter use the base underline state, so reading this
            // property right after a toggle reflects what the editor applied.
            set { EditTextProps(() => { ShapesSheetEditor.setUnderline(value); }); }
        }

        public bool DoubleUnderline
        {
            get { return false; }
            set { EditTextProps(() => { ShapesSheetEditor.setUnderline(value); }); }
        }

        public bool DoubleOrSingleUnderline
        {
            get { return Underline; }
            set { }
        }

        public bool CanChangeUnderline
        {
            get { return IsEditingText; }
        }

        /// <summary>
        /// This method is necessary to work with the ribbon as it sets
        /// the font name to a particular FontName_Cell
        /// and not a FontName_Whole_SpreadSheet in case of a shape
        /// </summary>
        public string RibbonFontName
        {
            get
            {
                return FontName;
            }
            set { FontName = value; }
        }

        /// <summary>
        /// Sets  like FontName_Whole_SpreadSheet
        /// </summary>
        public string FontName
        {
            get
            {
                // Returning null while no text properties are available leaves bound font-name
                // controls empty instead of showing a stale name.
                if (!HasTextProps)
                    return null;

                return base.FontName;
            }
            set { base.FontName = value; }
        }

        public bool Wrap
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// overridden to do nothing 
        /// since we should not allign dipending on whole shhet
        /// </summary>
        public ICommand ApplyFontNameCommand
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// FontSizeRibbon
        /// hosewer we only override this property so that the ribion
        /// is able to update the font size 
        /// </summary>
        public double FontSizeRibbon
        {
            // Reports 0 when there are no text properties, matching the null returned by FontSize
            // in the same case.
            get { return HasTextProps ? base.FontSize : 0f; }
            set
            {
                // Zero or negative sizes are ignored, and sizes within 0.0001 of the current size
                // are not written. The change notification fires either way, so a binding re-reads
                // the size that is actually in effect.
                if (value > 0 && Math.Abs(base.FontSize - value) > 0.0001)
                {
                    base.FontSize = (float)value;
                }

                RaisePropertyChanged("FontSizeRibbon");
            }
        }

        /// <summary>
        /// FontSizes
        /// sets FontSizes on the ribbonbar
        /// </summary>
        public List<string> FontSizes
        {
            get
            {
                return ViewModelsFactory.FontFormatViewModel.FontSizes;
            }
        }
 
        public List<float> FontSizesF
        {
            get
            {
                return ViewModelsFactory.FontFormatViewModel.FontSizesF;
            }
        }

        public string SelectedFontSizeItem
        {
          get
          {
            return FontSize;
          }
          set
          {
            // The size is passed on only when its text differs from the current one. The FontSize
            // setter then parses it and ignores text that is not a number.
            if (value != FontSize)
            {
              FontSize = value;
              RaisePropertyChanged("SelectedFontSizeItem");
            }
          }
        }

        public bool CanChangeFontName
        {
            get
            {
                return IsEditingText;
            }
        }
        public bool CanChangeFontSize
        {
            get
            {
                return IsEditingText;
            }
        }
        public bool CanExecute
        {
            get
            {
                return IsEditingText;
            }
        }

        /// <summary>
        /// Sets  like FontSize_Whole_SpreadSheet
        /// </summary>
        public string FontSize
        {
            get
            {
                // Null is returned while no text properties exist. Callers that parse this value,
                // such as the font-size commands, then treat the size as 0.
                if (!HasTextProps)
                    return null;

                return base.FontSize.ToString();
            }
            set
            {
                float size;
                // The size is written only when the text parses as a float and differs from the
                // current size. For example, "abc" or an unchanged "11" writes nothing and raises
                // no notification.
                if (float.TryParse(value, out size) && size != base.FontSize)
                {
                    base.FontSize = size;
                    RaisePropertyChanged("FontSize");
                }
            }
        }

        EFontUnderline IFontFormat.UnderlineKind { get { return EFontUnderline.eufuNone; } set { } }
        bool IFontFormat.DoubleUnderline { get { return false; } set { } }
        int IFontFormat.Weight { get { return 0; } set { } }
        Color IFontFormat.Color { get { return Color.FromArgb(255, 255, 0, 0); } set { } }
        byte IFontFormat.ColorIndex { get { return 0; } set { } }
        int IFontFormat.Scheme { get { return 0; } set { } }
        byte IFontFormat.CharSet { get { return 0; } set { } }
        bool IFontFormat.Outline { get { return false; } set { } }
        bool IFontFormat.Shadow { get { return false; } set { } }
        EFontVertAlign IFontFormat.VerticalAlign { get { return EFontVertAlign.evaNone; } set { } }

        internal void DoToggleDoubleUnderline(object sender, Execute e)
        {
            // The command id is recorded before toggling. The sibling underline properties are
            // then re-raised because they all read the same base underline state.
            LastUsedUnderlineCommandId = "DoubleUnderline";

            DoubleUnderline = !DoubleUnderline;
            RaisePropertyChanged(nameof(Underline));
            RaisePropertyChanged(nameof(DoubleOrSingleUnderline));
        }
        internal void DoToggleUnderline(object sender, Execute e)
        {
            // The value written is the negation of the current base underline state, applied
            // through the Underline setter. DoubleUnderline and DoubleOrSingleUnderline are
            // re-raised because they share that state.
            LastUsedUnderlineCommandId = "Underline";

            Underline = !Underline;
            RaisePropertyChanged(nameof(DoubleUnderline));
            RaisePropertyChanged(nameof(DoubleOrSingleUnderline));
        }

        private double toDouble(string s)
        {
            double d;
            // Text that does not parse, including a null size, counts as 0.
            return double.TryParse(s, out d) ? d : 0;
        }

        internal void DoFontIncrease(object sender, Execute e)
        {
            var curFSize = toDouble(SelectedFontSizeItem);
            // Selects the first listed size that is strictly larger than the current one. With
            // sizes 8, 9, 10, 11, 12 and a current 10.5, it picks 11; at 12, nothing is larger, so
            // the size is left unchanged.
            int index = FontSizes.FindIndex(x => toDouble(x) > curFSize);
            if (index >= 0)
                SelectedFontSizeItem = FontSizes[index];
        }
        internal void DoFontDecrease(object sender, Execute e)
        {
            var curFSize = toDouble(SelectedFontSizeItem);
            int index = -1;
            // The loop stops at the first entry that is not smaller than the current size, so it
            // finds the largest smaller size only if FontSizes is in ascending order. With 8, 9,
            // 10, 11, 12 and a current 10.5, it stops at 11 and picks 10; at 8, the index stays -1
            // and nothing changes.
            for (int i = 0; i < FontSizes.Count && toDouble(FontSizes[i]) < curFSize; ++i)
              index = i;
            if (index >= 0)
                SelectedFontSizeItem = FontSizes[index];
        }
        internal void DoSetFontSize(object sender, Execute e)
        {
            var curFSize = toDouble(SelectedFontSizeItem);
            int index = -1;
            // The loop snaps the current size down to the largest listed size not above it. A
            // current 10.5 becomes 10, 12 stays 12, and a size below the first entry leaves the
            // index at -1, so nothing is applied.
            for (int i = 0; i < FontSizes.Count && toDouble(FontSizes[i]) <= curFSize; ++i)
                index = i;
            if (index >= 0)
                SelectedFontSizeItem = FontSizes[index];
        }
        internal void DoSetFontName(object sender, Execute e)
        {
            // The command parameter is expected to be the font name. A parameter of any other type
            // becomes null through the as-cast.
            FontName = e.Parameter as string;
        }

        #endregion
        #region Format cell content
        public bool IsLeftAlignment
        {
          get { return AlignmentType == DocumentLibrary.TextAlignment.LEFT; }
        }

        public bool IsHCenterAlignment
        {
          get { return AlignmentType == DocumentLibrary.TextAlignment.H_CENTER; }
        }

        public bool IsRightAlignment
        {
          get { return AlignmentType == DocumentLibrary.TextAlignment.RIGHT; }
        }

        internal void DoAlignLeft(object sender, Execute e)
        {
          // All three horizontal flags are re-raised after each alignment command, because setting
          // one alignment changes the values of the other two.
          Align(DocumentLibrary.TextAlignment.LEFT);
          RaisePropertyChanged("IsLeftAlignment");
          RaisePropertyChanged("IsHCenterAlignment");
          RaisePropertyChanged("IsRightAlignment");
        }
        internal void DoAlignHCenter(object sender, Execute e)
        {
          Align(DocumentLibrary.TextAlignment.H_CENTER);
          RaisePropertyChanged("IsLeftAlignment");
          RaisePropertyChanged("IsHCenterAlignment");
          RaisePropertyChanged("IsRightAlignment");
        }
        internal void DoAlignRight(object sender, Execute e)
        {
          Align(DocumentLibrary.TextAlignment.RIGHT);
          RaisePropertyChanged("IsLeftAlignment");
          RaisePropertyChanged("IsHCenterAlignment");
          RaisePropertyChanged("IsRightAlignment");
        }

        public bool CanChangeTextColor
        {
            get
            {
                return IsEditingText;
            }
        }

        public Color AutomaticTextColor
        {
            get
            {
                return Colors.White;
            }
        }

        public Color LastUsedFontColor
        {
            get
            {
                if (!_hasLastFontColor)
                {
                    // The null-conditional call covers a missing shapes editor. If the editor or
                    // its colour is null, the property returns white and leaves the flag false, so
                    // the next read tries the editor again.
                    var clr = ViewModelsFactory.SelectionViewModel.ShapesSheetEditor?.getLastUsedFontColor();
                    _hasLastFontColor = clr != null;
                    _lastUsedFontColor = _hasLastFontColor ? SelectionViewModel.ToWindowsColor(clr) : Colors.White;
                }
                return _lastUsedFontColor;
            }
            set
            {
                _lastUsedFontColor = value;
            }
        }

        internal void DoSetFontColor(object sender, Execute e)
        {
            // The parameter must be a Color, because the unboxing cast throws for any other type.
            // The cache flag is cleared so that the next LastUsedFontColor read fetches the colour
            // the editor now reports.
            FontColor = new ColorItem((Color)e.Parameter);
            _hasLastFontColor = false;
            RaisePropertyChanged("LastUsedFontColor");
        }

        public Color AutomaticBGColor
        {
            get
            {
                return System.Windows.Media.Colors.Blue;
            }
        }

        public bool CanChangeCellColor
        {
            get
            {
                // Cell colour can change only when the formula box is not being edited and the
                // native library allows cell formatting. Shape text editing is not checked here.
                return !ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited && ExcelLib.CanApplyCellFormat();
            }
        }


        public Color LastUsedCellColor
        {
            get
            {
                // Every link in the sidebar chain may be missing. If any is, the property returns
                // Transparent instead of throwing.
                if (ViewModelsFactory.ShapeFormatViewModel?.SideBarShapeFillEditor?.Solid?.LastShapeFillColor != null)
                    return ViewModelsFactory.ShapeFormatViewModel.SideBarShapeFillEditor.Solid.LastShapeFillColor.Color;
                return System.Windows.Media.Colors.Transparent;
            }
            set
            {
                // The setter dereferences the same chain without null checks. It writes the solid
                // fill colour, and the sidebar then reports its last fill colour back through
                // OnShapeSidebarChanged.
                ViewModelsFactory.ShapeFormatViewModel.SideBarShapeFillEditor.Solid.FillColor = new ColorItem(value);
            }
        }
        #endregion

        #region Alignment
        private DocumentLibrary.VerticalTextAlignment VAlignmentType
        {
            get
            {
                // Reads the editor directly on every access. The public getters below check
                // HasTextProps before calling it.
                return ShapesSheetEditor.getTextVerticalAlignment();
            }
        }

        public bool IsBottomAlignment
        {
            get
            {
                if (!HasTextProps)
                    return false;
                return VAlignmentType == VerticalTextAlignment.BOTTOM;
            }
        }

        public bool IsVCenterAlignment
        {
            get
            {
                if (!HasTextProps)
                    return false;
                return VAlignmentType == VerticalTextAlignment.V_CENTER;
            }
        }

        public bool IsTopAlignment
        {
            get
            {
                if (!HasTextProps)
                    return false;
                return VAlignmentType == VerticalTextAlignment.TOP;
            }
        }

        private void setValign(VerticalTextAlignment valign)
        {
            // While text is being edited, the change goes through EditTextProps. Otherwise the
            // alignment applies to the selected shape, wrapped in a BeginChanges/CommitChanges
            // pair so it is recorded as one document change.
            if (IsEditingText)
                EditTextProps(() => { ShapesSheetEditor.setTextVerticalAlignment(valign); });
            else
            {
                BeginChanges();
                ShapesSheetEditor.setTextVerticalAlignment(valign);
                CommitChanges();
            }

            // All three vertical flags are re-raised because exactly one of them changes from the
            // others.
            RaisePropertyChanged("IsBottomAlignment");
            RaisePropertyChanged("IsVCenterAlignment");
            RaisePropertyChanged("IsTopAlignment");
        }

        internal void DoAlignBottom(object sender, Execute e)
        {
            setValign(VerticalTextAlignment.BOTTOM);
        }

        internal void DoAlignVCenter(object sender, Execute e)
        {
            setValign(VerticalTextAlignment.V_CENTER);
        }

        internal void DoAlignTop(object sender, Execute e)
        {
            setValign(VerticalTextAlignment.TOP);
        }

        internal void CanDoVAlign(object sender, CanExecute e)
        {
            // Vertical alignment commands need only text properties, not active text editing,
            // which matches setValign's handling of the non-editing case.
            e.CanExecute = HasTextProps;
        }
        #endregion  //Format cell content

        protected override void OnTextPropsChanged()
        {
            // The base refresh runs first. Then every property in this class that derives from
            // text properties or editing state is re-announced, so ribbon controls re-read it.
            base.OnTextPropsChanged();

            RaisePropertyChanged(nameof(Bold));
            RaisePropertyChanged(nameof(Italic));
            RaisePropertyChanged(nameof(StrikeThrough));
            RaisePropertyChanged(nameof(Underline));
            RaisePropertyChanged(nameof(DoubleUnderline));
            RaisePropertyChanged(nameof(DoubleOrSingleUnderline));

            RaisePropertyChanged("FontName");
            RaisePropertyChanged("FontSize");
            RaisePropertyChanged("SelectedFontSizeItem");

            RaisePropertyChanged("IsLeftAlignment");
            RaisePropertyChanged("IsHCenterAlignment");
            RaisePropertyChanged("IsRightAlignment");
            RaisePropertyChanged("CanChangeCellColor");
            RaisePropertyChanged("CanChangeUnderline");
            RaisePropertyChanged("CanChangeFontName");
            RaisePropertyChanged("CanChangeFontSize");
            RaisePropertyChanged("CanChangeTextColor");
            RaisePropertyChanged("IsBottomAlignment");
            RaisePropertyChanged("IsVCenterAlignment");
            RaisePropertyChanged("IsTopAlignment");
            RaisePropertyChanged("RibbonFontName");
            RaisePropertyChanged("FontSizeRibbon");
            // The cached font colour is dropped, so the notification that follows makes the next
            // read query the editor again.
            _hasLastFontColor = false;
            RaisePropertyChanged("LastUsedFontColor");
        }

        public void unselectText()
        {
            // Raises the base text-unselected notification with empty arguments.
            this.OnTextUnselected(EventArgs.Empty);
        }

        public void OnShapeSidebarChanged(object sender, PropertyChangedEventArgs e)
        {
            // Null arguments are treated as a full refresh. Otherwise only a change to the
            // sidebar's last fill colour re-announces LastUsedCellColor.
            if (e == null || e.PropertyName == "LastShapeFillColor")
                RaisePropertyChanged("LastUsedCellColor");
        }
    }
}

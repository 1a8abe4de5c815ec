// Stand-in for the shape and text editing library (TextEditing): plain editor state over the DocumentLibrary stand-in, nothing is drawn.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DocumentLibrary;

namespace TextEditing
{
    public interface ICommonShapeEditor { }

    public sealed class ShapeSelection
    {
        public ShapeSelection(ShapeIdType shapeId, Point topLeft) { ShapeId = shapeId; TopLeft = topLeft; }
        public ShapeIdType ShapeId { get; }
        public Point TopLeft { get; }
    }

    public class TextEditor : Canvas
    {
        public virtual GeneralTransform UIToModel => Transform.Identity;
    }

    public class ShapeEditor : TextEditor
    {
        ShapeEditorViewModel _editorViewModel;

        public static bool CtrlDown => Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        public static bool ShiftDown => Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

        public ShapeEditorViewModel EditorViewModel
        {
            get => _editorViewModel;
            set { _editorViewModel = value; EditorViewModelChanged(); }
        }

        protected List<ShapeSelection> Selections { get; } = new List<ShapeSelection>();
        protected Image HoverShape { get; set; }
        protected Point? DragStart { get; set; }
        protected Point? TouchUIPoint { get; set; }
        protected Point UIPoint => TouchUIPoint ?? Mouse.GetPosition(this);
        protected Point ModelPoint => UIToModel.Transform(UIPoint);
        protected Point OffsetInModel => DragStart is Point start ? (Point)(ModelPoint - UIToModel.Transform(start)) : new Point();
        protected Point TopLeft => new Point();
        protected bool MultiSelection => CtrlDown || ShiftDown;
        protected bool ClickOnShapeGroup => false;
        protected virtual bool CanExecuteTextCommand => EditorViewModel != null;
        protected virtual Point KeyboardContextMenuPosition => TopLeft;

        protected virtual void EditorViewModelChanged() => UpdateSelections();
        protected virtual void Draw() => DrawSelections();
        protected virtual void DrawSelections() { }
        protected virtual void WillDisplayContextMenu() { }
        protected virtual (string item1, string item2) ContextHit() => (null, null);

        protected void AddTextCommandBinding(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandBindings.Add(new CommandBinding(command, executed, (s, e) => { if (CanExecuteTextCommand) canExecute(s, e); }));
        }

        protected void AddShapeSelection(int clickCount)
        {
            EditorViewModel?.SheetHit(ModelPoint, clickCount, MultiSelection);
            UpdateSelections();
        }

        protected void DoShapeSelection() => AddShapeSelection(1);

        protected void RemoveShapeSelection()
        {
            EditorViewModel?.ModifyShapeSelection(null, new List<ShapeIdType>());
            UpdateSelections();
        }

        protected void BeginChangingShape() => EditorViewModel?.BeginChanges();
        protected void CommitChangingShape() => EditorViewModel?.CommitChanges();

        void UpdateSelections()
        {
            Selections.Clear();
            if (EditorViewModel != null)
                foreach (ShapeIdType id in EditorViewModel.SelectedShapeIds)
                    Selections.Add(new ShapeSelection(id, TopLeft));
        }
    }

    public class TextEditorViewModel : INotifyPropertyChanged
    {
        readonly TextProps _ownText = new TextProps();

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler TextSelected;

        internal virtual TextProps Text => _ownText;

        public bool IsEditingText { get; private set; }
        public bool IsPerformingChanges { get; private set; }
        public virtual bool HasSelectedShape => false;
        public virtual bool CanEditText => HasSelectedShape;
        public bool HasTextProps => IsEditingText || HasSelectedShape;
        // The stand-in keeps no text, so there is never selected text to copy or cut.
        public bool CanCopyText => false;
        public bool CanCutText => false;

        public bool IsBold => Text.Bold;
        public bool IsItalic => Text.Italic;
        public bool IsStrikethrough => Text.Strikethrough;
        public bool IsUnderline => Text.Underline;
        public DocumentLibrary.TextAlignment AlignmentType => Text.Alignment;
        public object FontColor { get; set; }

        public string FontName
        {
            get => Text.FontName;
            set => EditTextProps(() => Text.FontName = value);
        }

        public float FontSize
        {
            get => Text.FontSize;
            set => EditTextProps(() => Text.FontSize = value);
        }

        public void Align(DocumentLibrary.TextAlignment alignment) => EditTextProps(() => Text.Alignment = alignment);

        public void StartTextEditingAtEnd() => SetEditing(CanEditText);
        public void StopTextEditing() => SetEditing(false);
        public void StopSelection() { }
        public void ExtendSelection(Point modelPoint) => TextSelected?.Invoke(this, EventArgs.Empty);
        public void CutText() { }

        public void EditText(Action edit)
        {
            if (IsEditingText)
                edit();
        }

        public void EditTextProps(Action edit)
        {
            edit();
            OnTextPropsChanged();
        }

        public virtual void BeginChanges() => IsPerformingChanges = true;
        public virtual void CommitChanges() => IsPerformingChanges = false;

        protected virtual void OnTextPropsChanged() => RaisePropertyChanged(string.Empty);
        protected void OnTextUnselected(EventArgs e) => RaisePropertyChanged(nameof(CanCopyText));

        protected void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        void SetEditing(bool editing)
        {
            if (IsEditingText == editing)
                return;
            IsEditingText = editing;
            RaisePropertyChanged(nameof(IsEditingText));
        }
    }

    public class ShapeEditorViewModel : TextEditorViewModel
    {
        readonly ICommonShapeEditor _implementer;
        readonly Action _afterBeginChanges, _afterCommitChanges, _beforeShapeSelect, _afterShapeChange;
        readonly Func<bool> _canEditDocument;
        readonly Action<bool> _afterShapeSelect;
        readonly Func<List<ShapeIdType>> _selectedShapeIds;
        readonly Action<Point, int, bool> _sheetHit;

        public ShapeEditorViewModel(ICommonShapeEditor implementer, Action afterBeginChanges = null, Action afterCommitChanges = null, Func<bool> canEditDocument = null,
            Action beforeShapeSelect = null, Action<bool> afterShapeSelect = null, Action afterShapeChange = null, Action afterSheetChange = null,
            Func<bool> canGroup = null, Func<ShapeIdType, bool> isMedia = null, Func<bool> isInsideRootShape = null, Func<List<ShapeIdType>> selectedShapeIds = null,
            Action switchToRootShapeSelection = null, Action<Point, int, bool> sheetHit = null)
        {
            _implementer = implementer;
            _afterBeginChanges = afterBeginChanges;
            _afterCommitChanges = afterCommitChanges;
            _canEditDocument = canEditDocument;
            _beforeShapeSelect = beforeShapeSelect;
            _afterShapeSelect = afterShapeSelect;
            _afterShapeChange = afterShapeChange;
            _selectedShapeIds = selectedShapeIds;
            _sheetHit = sheetHit;
        }

        // The implementer is the sheet's ShapesSheetEditor; text properties are kept on its sheet.
        public ShapesSheetEditor ShapesSheetEditor => _implementer as ShapesSheetEditor;
        internal override TextProps Text => ShapesSheetEditor?.Text ?? base.Text;

        internal List<ShapeIdType> SelectedShapeIds
        {
            get
            {
                if (_selectedShapeIds != null)
                    return _selectedShapeIds() ?? new List<ShapeIdType>();
                var ids = new List<ShapeIdType>();
                for (int i = 0; i < (ShapesSheetEditor?.getSelectionCount() ?? 0); i++)
                    ids.Add(ShapesSheetEditor.getSelectedShapeID(i));
                return ids;
            }
        }

        public override bool HasSelectedShape => SelectedShapeIds.Count > 0;
        public override bool CanEditText => HasSelectedShape && (_canEditDocument?.Invoke() ?? true);
        // No pictures or text boxes exist in the stand-in.
        public bool CanCrop => false;
        public bool IsSelectedShapeTextBox => false;

        public override void BeginChanges()
        {
            ShapesSheetEditor?.beginChanges();
            base.BeginChanges();
            _afterBeginChanges?.Invoke();
        }

        public override void CommitChanges()
        {
            ShapesSheetEditor?.commitChanges();
            base.CommitChanges();
            _afterCommitChanges?.Invoke();
        }

        public void OnShapeChanged() => _afterShapeChange?.Invoke();

        public void SheetHit(Point modelPoint, int clickCount, bool multiSelection) => _sheetHit?.Invoke(modelPoint, clickCount, multiSelection);

        public void ModifyShapeSelection(Action change, List<ShapeIdType> shapeIds)
        {
            _beforeShapeSelect?.Invoke();
            change?.Invoke();
            ShapesSheetEditor sheet = ShapesSheetEditor;
            if (sheet != null)
            {
                sheet.clearShapeSelection();
                foreach (ShapeIdType id in shapeIds)
                    sheet.selectShape(id, sheet.getSelectedSheetIndex());
            }
            _afterShapeSelect?.Invoke(shapeIds.Count > 0);
        }

        public Shape SheetHitShape(Point modelPoint) => null;
        public bool IsOverText(Point modelPoint) => false;
        public void ChangeSelectedShapePosition(Point offset) { }
        public ImageSource DrawSelectedShapes(Size size, Rect view, ImageSource target) => null;
    }
}

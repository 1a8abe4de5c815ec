/*
 * Records undo and redo for rich-text formula boxes by diffing XAML snapshots of their documents.
 * FormulaBoxUndoImpl keeps the last snapshot, and on each TextChanged stores only the changed span
 * between the old and new snapshot, together with the selection seen before the edit. Undo and
 * Redo patch the snapshot with that span and reload the whole document from it.
 * FormulaBoxUndoManager owns one impl per registered box in a static dictionary and routes calls
 * to it, either for one box or for all of them. A box must be registered before any per-box call,
 * because those calls index the dictionary directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Spreadsheet.Views.FormulaBoxImpl
{
    internal class FormulaBoxUndoImpl
    {
        /// <summary>
        /// One recorded edit. Replacing NewText at Pos with OldText turns the newer snapshot back
        /// into the older one, and the reverse step turns it forward again; the selection offsets
        /// are those held when the edit was recorded.
        /// </summary>
        private class UndoInfo
        {
            public int SelectionStart { get; set; }
            public int SelectionEnd { get; set; }
            public int Pos { get; set; }
            public string OldText { get; set; }
            public string NewText { get; set; }
        }

        private readonly List<UndoInfo> _undoStack = new List<UndoInfo>();
        private readonly List<UndoInfo> _redoStack = new List<UndoInfo>();
        /// <summary>
        /// Snapshot of the document as XAML that each new diff is taken against. Undo and Redo
        /// patch it so that it keeps matching what the box shows.
        /// </summary>
        private string _xamlString = string.Empty;
        /// <summary>
        /// Selection offsets from the document start, tracked from SelectionChanged. A value of -1
        /// means no known selection and makes ApplySelection put the caret at the end.
        /// </summary>
        private int _currentSelectionStart;
        private int _currentSelectionEnd;
        private bool _isEnabled = true;
        /// <summary>
        /// Set while Undo or Redo reloads the document, so the TextChanged and SelectionChanged
        /// events raised by that reload are not recorded as new edits.
        /// </summary>
        private bool _inUndo;

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
        }

        public bool CanUndo
        {
            get
            {
                return _undoStack.Count > 0;
            }
        }

        public bool CanRedo
        {
            get
            {
                return _redoStack.Count > 0;
            }
        }

        /// <summary>
        /// Clears both stacks and empties the snapshot, so the first edit afterwards records the
        /// whole document as text inserted at position 0.
        /// </summary>
        public void Reset(FormulaBoxBase fb)
        {
            _undoStack.Clear();
            _redoStack.Clear();
            _xamlString = string.Empty;

            UpdateSelection(fb);
        }

        /// <summary>
        /// Returns the previous state so a caller can restore it afterwards.
        /// </summary>
        public bool Enable(FormulaBoxBase fb, bool isEnabled)
        {
            var old = _isEnabled;

            _isEnabled = isEnabled;

            if (_isEnabled)
            {
                // Edits made while undo was disabled were never diffed, so the snapshot is retaken
                // from the document; otherwise the next diff would be computed against stale text.
                if (!old)
                {
                    _xamlString = DocToString(fb.Document);
                }

                UpdateSelection(fb);
            }

            return old;
        }

        public void Attach(FormulaBoxBase fb)
        {
            fb.TextChanged += OnFormulaBoxTextChanged;
            fb.SelectionChanged += OnFormulaBoxSelectionChanged;
        }

        public void Detach(FormulaBoxBase fb)
        {
            fb.TextChanged -= OnFormulaBoxTextChanged;
            fb.SelectionChanged -= OnFormulaBoxSelectionChanged;
        }

        /// <summary>
        /// Diffs against the snapshot before moving it forward, and clears the redo stack because a
        /// new edit starts a new branch. The selection is refreshed only after the entry is made,
        /// so the entry keeps the selection from before the edit.
        /// </summary>
        private void StoreUndo(FormulaBoxBase fb)
        {
            var xamlString_new = DocToString(fb.Document);
            _undoStack.Add(MakeUndo(_xamlString, xamlString_new));

            _xamlString = xamlString_new;
            _redoStack.Clear();

            UpdateSelection(fb);
        }

        /// <summary>
        /// Starts a new history: the current document becomes the baseline and both stacks are
        /// emptied. When the box lacks focus the stored selection becomes -1, so the caret later
        /// lands at the end; when it has focus, the last tracked selection is kept.
        /// </summary>
        public void BeginUndoSession(FormulaBoxBase fb)
        {
            _xamlString = DocToString(fb.Document);

            if (!fb.IsFocused)
            {
                _currentSelectionStart = _currentSelectionEnd = -1;
            }

            _redoStack.Clear();
            _undoStack.Clear();
        }

        public void Undo(FormulaBoxBase fb)
        {
            if (_undoStack.Count == 0)
            {
                return;
            }

            try
            {
                // Before the first undo of a chain, an empty entry carrying the current selection
                // goes to the bottom of the redo stack. Redo reads its selection from the entry
                // below the one it applies, and this bottom entry supplies it for the newest edit.
                if (_redoStack.Count == 0)
                {
                    _redoStack.Add(MakeUndo(string.Empty, string.Empty));
                }

                var undoInfo = _undoStack[_undoStack.Count - 1];
                _undoStack.RemoveAt(_undoStack.Count - 1);
                _redoStack.Add(undoInfo);

                // Worked case: with the snapshot abcYZdef and an entry with Pos 3, NewText YZ and
                // OldText X, removing two characters at 3 gives abcdef, and inserting X gives
                // abcXdef.
                _xamlString = _xamlString.Remove(undoInfo.Pos, undoInfo.NewText.Length);
                _xamlString = _xamlString.Insert(undoInfo.Pos, undoInfo.OldText);

                // Both flags are raised before the reload, and the finally block clears them even
                // if loading the XAML throws.
                _inUndo = true;
                fb.InUndo = true;
                fb.BeginChange();
                StringToDoc(_xamlString, fb.Document);

                // delegate selection to formulabox since it has specific code to deal with selection scrolling etc. 
                // These cannot be done with a call to fb.BeginChange/EndChange alone.
                ApplySelection(fb, undoInfo.SelectionStart, undoInfo.SelectionEnd);


                fb.EndChange();
            }
            finally
            {
                _inUndo = false;
                fb.InUndo = false;
            }
        }

        public void Redo(FormulaBoxBase fb)
        {
            if (_redoStack.Count == 0)
            {
                return;
            }

            try
            {
                var undoInfo = _redoStack[_redoStack.Count - 1];
                _redoStack.RemoveAt(_redoStack.Count - 1);
                _undoStack.Add(undoInfo);

                // The inverse of the Undo patch: OldText at Pos is replaced by NewText, which
                // rebuilds the newer snapshot.
                _xamlString = _xamlString.Remove(undoInfo.Pos, undoInfo.OldText.Length);
                _xamlString = _xamlString.Insert(undoInfo.Pos, undoInfo.NewText);

                _inUndo = true;
                fb.InUndo = true;
                fb.BeginChange();
                StringToDoc(_xamlString, fb.Document);

                // After the pop, the entry now on top of the redo stack holds the selection to
                // restore; for the last pending redo, that is the entry Undo pushed first.
                undoInfo = _redoStack[_redoStack.Count - 1];
                // delegate selection to formulabox since it has specific code to deal with selection scrolling etc. 
                // These cannot be done with a call to fb.BeginChange/EndChange alone.
                ApplySelection(fb, undoInfo.SelectionStart, undoInfo.SelectionEnd);

                // Only that bottom entry remains, so it is dropped, and CanRedo becomes false once
                // every edit has been redone.
                if (_redoStack.Count == 1)
                {
                    _redoStack.Clear();
                }
                fb.EndChange();
            }
            finally
            {
                _inUndo = false;
                fb.InUndo = false;
            }
        }

        /// <summary>
        /// Offsets count from the document start. A -1 offset, or any exception while resolving or
        /// selecting the positions, falls through to a collapsed caret at the last insertion
        /// position.
        /// </summary>
        private void ApplySelection(FormulaBoxBase fb, int start, int end)
        {
            if (start != -1 && end != -1)
            {
                try
                {
                    fb.Selection.Select(fb.Document.ContentStart.GetPositionAtOffset(start), fb.Document.ContentStart.GetPositionAtOffset(end));
                    return;
                }
                catch
                {
                }
            }

            var pointer = fb.Document.ContentEnd.GetInsertionPosition(LogicalDirection.Backward);
            fb.Selection.Select(pointer, pointer);
        }

        /// <summary>
        /// Serializes the full content range in the XAML data format and decodes the bytes as
        /// UTF-8, giving a string that can be diffed character by character.
        /// </summary>
        private static string DocToString(FlowDocument doc)
        {
            string str = string.Empty;
            using (var ms = new MemoryStream())
            {
                var textRange = new TextRange(doc.ContentStart, doc.ContentEnd);
                textRange.Save(ms, DataFormats.Xaml);
                ms.Flush();
                str = Encoding.UTF8.GetString(ms.ToArray());
            }

            return str;
        }

        private static void StringToDoc(string str, FlowDocument doc)
        {
            // An empty snapshot is not parsed; the content is cleared through the Text property
            // instead.
            if (string.IsNullOrEmpty(str))
            {
                var textRange = new TextRange(doc.ContentStart, doc.ContentEnd);
                textRange.Text = str;
                return;
            }

            var bytes = Encoding.UTF8.GetBytes(str);
            using (var ms = new MemoryStream(bytes))
            {
                var textRange = new TextRange(doc.ContentStart, doc.ContentEnd);
                textRange.Load(ms, DataFormats.Xaml);
            }
        }

        /// <summary>
        /// Builds the single span that differs. The common prefix is skipped from the front, the
        /// common suffix is skipped from the back, and the middle of each string becomes OldText
        /// and NewText.
        /// </summary>
        private UndoInfo MakeUndo(string oldString, string newString)
        {
            // Identical strings give an empty entry. Undoing it leaves the text as it is, but the
            // document is still reloaded and the stored selection restored.
            if (oldString == newString)
            {
                return new UndoInfo
                {
                    SelectionStart = _currentSelectionStart,
                    SelectionEnd = _currentSelectionEnd,
                    Pos = 0,
                    OldText = string.Empty,
                    NewText = string.Empty
                };
            }
            // With one side empty there is nothing to compare, so the whole other string is the
            // change at position 0.
            if (string.IsNullOrEmpty(oldString))
            {
                return new UndoInfo
                {
                    SelectionStart = _currentSelectionStart,
                    SelectionEnd = _currentSelectionEnd,
                    Pos = 0,
                    OldText = string.Empty,
                    NewText = newString
                };
            }
            if (string.IsNullOrEmpty(newString))
            {
                return new UndoInfo
                {
                    SelectionStart = _currentSelectionStart,
                    SelectionEnd = _currentSelectionEnd,
                    Pos = 0,
                    OldText = oldString,
                    NewText = newString
                };
            }

            int len = Math.Min(oldString.Length, newString.Length);
            int pos = 0;
            for (; pos < len; ++pos)
            {
                if (oldString[pos] != newString[pos])
                {
                    break;
                }
            }

            // Here one string is a prefix of the other: for old abc and new abcde, pos is 3,
            // OldText is empty and NewText is de.
            if (pos == len)
            {
                return new UndoInfo
                {
                    SelectionStart = _currentSelectionStart,
                    SelectionEnd = _currentSelectionEnd,
                    Pos = pos,
                    OldText = oldString.Substring(pos),
                    NewText = newString.Substring(pos)
                };
            }

            var posOld = oldString.Length - 1;
            var posNew = newString.Length - 1;
            // The suffix scan stops once either index reaches pos, so neither span starts before
            // the first difference. For old abcXdef and new abcYZdef, pos is 3, posOld ends at 3
            // and posNew at 4, giving OldText X and NewText YZ.
            while (posOld > pos && posNew > pos)
            {
                if (oldString[posOld] != newString[posNew])
                {
                    break;
                }
                --posOld;
                --posNew;
            }
            return new UndoInfo
            {
                SelectionStart = _currentSelectionStart,
                SelectionEnd = _currentSelectionEnd,
                Pos = pos,
                OldText = oldString.Substring(pos, (posOld - pos) + 1),
                NewText = newString.Substring(pos, (posNew - pos) + 1)
            };
        }

        /// <summary>
        /// Keeps the stored selection current, so the next recorded edit carries the selection from
        /// just before it.
        /// </summary>
        private void OnFormulaBoxSelectionChanged(object sender, RoutedEventArgs e)
        {
            if (!_isEnabled || _inUndo)
            {
                return;
            }

            var fb = sender as FormulaBoxBase;
            if (fb != null)
            {
                UpdateSelection(fb);
            }
        }

        /// <summary>
        /// Each text change while undo is enabled and no undo is running becomes one undo entry.
        /// </summary>
        private void OnFormulaBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_isEnabled || _inUndo)
            {
                return;
            }

            var fb = sender as FormulaBoxBase;
            if (fb != null)
            {
                StoreUndo(fb);
            }
        }

        private void UpdateSelection(FormulaBoxBase fb)
        {
            _currentSelectionStart = fb.Document.ContentStart.GetOffsetToPosition(fb.Selection.Start);
            _currentSelectionEnd = fb.Document.ContentStart.GetOffsetToPosition(fb.Selection.End);
        }
    }

    /// <summary>
    /// Registry mapping each formula box to its own undo state. The dictionary holds each
    /// registered box until UnRegister removes it, and the parameterless methods apply to every
    /// registered box.
    /// </summary>
    public static class FormulaBoxUndoManager
    {
        private static readonly Dictionary<FormulaBoxBase, FormulaBoxUndoImpl> _formulaBoxes = new Dictionary<FormulaBoxBase, FormulaBoxUndoImpl>();

        /// <summary>
        /// Registering the same box twice is ignored, so its handlers are attached only once.
        /// </summary>
        public static void Register(FormulaBoxBase fb)
        {
            if (!_formulaBoxes.ContainsKey(fb))
            {
                var impl = new FormulaBoxUndoImpl();
                impl.Attach(fb);
                _formulaBoxes[fb] = impl;
            }
        }

        /// <summary>
        /// Detaches the handlers before removing the entry, so the box stops recording; a box that
        /// is not registered is ignored.
        /// </summary>
        public static void UnRegister(FormulaBoxBase fb)
        {
            if (_formulaBoxes.ContainsKey(fb))
            {
                _formulaBoxes[fb].Detach(fb);
                _formulaBoxes.Remove(fb);
            }
        }

        /// <summary>
        /// Acts globally - meaning that you can disable for example all formula boxes simultaneously.
        /// </summary>
        public static void EnableUndo(bool isEnabled)
        {
            foreach (var formulaBox in _formulaBoxes)
            {
                formulaBox.Value.Enable(formulaBox.Key, isEnabled);
            }
        }

        public static void ResetUndo()
        {
            foreach (var formulaBox in _formulaBoxes)
            {
                formulaBox.Value.Reset(formulaBox.Key);
            }
        }

        public static void BeginUndoSession()
        {
            foreach (var formulaBox in _formulaBoxes)
            {
                formulaBox.Value.BeginUndoSession(formulaBox.Key);
            }
        }

        /// <summary>
        /// Acts individually - if you enable/disable undo, it will effect only the given formula box.
        /// </summary>
        public static void BeginUndoSession(FormulaBoxBase fb)
        {
            // This method and the per-box methods below index the dictionary directly, so they
            // throw KeyNotFoundException for a box that was never registered.
            _formulaBoxes[fb].BeginUndoSession(fb);
        }

        /// <summary>
        /// Acts individually - if you enable/disable undo, it will effect only the given formula box.
        /// </summary>
        public static bool EnableUndo(FormulaBoxBase fb, bool isEnabled)
        {
            return _formulaBoxes[fb].Enable(fb, isEnabled);
        }

        public static void ResetUndo(FormulaBoxBase fb)
        {
            _formulaBoxes[fb].Reset(fb);
        }

        public static void Undo(FormulaBoxBase fb)
        {
            _formulaBoxes[fb].Undo(fb);
        }

        public static bool CanUndo(FormulaBoxBase fb)
        {
            return _formulaBoxes[fb].CanUndo;
        }

        public static void Redo(FormulaBoxBase fb)
        {
            _formulaBoxes[fb].Redo(fb);
        }

        public static bool CanRedo(FormulaBoxBase fb)
        {
            return _formulaBoxes[fb].CanRedo;
        }
    }
}

using System;
using System.Windows.Input;
using ExcelLibInterop;
using Spreadsheet.EventSources;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// Undo, redo and repeat on the document's stack. Undo and redo are announced before
    /// (UndoRedoEvent) and after (UndoRedoFinished) the library runs them.
    /// </summary>
    public class UndoRedoViewModel
    {
        internal void CanUndo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanRun(sender, e) && ExcelLib.CanUndo();
        }

        internal void DoUndo(object sender, ExecutedRoutedEventArgs e)
        {
            Run(true, () => ExcelLib.Undo());
        }

        internal void CanRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanRun(sender, e) && ExcelLib.CanRedo();
        }

        internal void DoRedo(object sender, ExecutedRoutedEventArgs e)
        {
            Run(false, () => ExcelLib.Redo());
        }

        internal void CanRepeatCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanRun(sender, e) && ExcelLib.CanRepeat();
        }

        internal void DoRepeat(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.Repeat();
        }

        /// <summary>
        /// One key for both: it redoes while there is something to redo, and repeats the last
        /// action otherwise.
        /// </summary>
        internal void CanRepeatRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanRun(sender, e) && (ExcelLib.CanRedo() || ExcelLib.CanRepeat());
        }

        internal void DoRepeatRedo(object sender, ExecutedRoutedEventArgs e)
        {
            if (ExcelLib.CanRedo())
                DoRedo(sender, e);
            else
                DoRepeat(sender, e);
        }

        static bool CanRun(object sender, CanExecuteRoutedEventArgs e)
        {
            ViewModelsFactory.DocumentViewModel.CommonCanExecute(sender, e);
            return e.CanExecute;
        }

        void Run(bool isUndo, Action action)
        {
            var args = new UndoRedoEventArgs { IsUndo = isUndo };
            GlobalControlEvents.OnUndoRedoEventHandler(this, args);
            action();
            GlobalControlEvents.OnUndoRedoEventFinished(this, args);
        }
    }
}

/*
 * Handles input to the formula bar. Enter, Escape and clicks on the range text send GotoName
 * commands, and touch selection handles move the formula selection. The insert-function drop-down
 * is closed when ExcelLib.CanUnProtectSheet reports true.
 */
using ExcelApp;
using ExcelLibInterop;
using MobiSystems.Wpf.Controls.Behaviors;
using MSAppNS;
using MSAppNS.ResourceManagement.ControlWrappers;
using OfficeSuite.Localization;
using Spreadsheet.Controls;
using Spreadsheet.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Spreadsheet.Views
{
    public partial class FormulaBar : UserControl
    {
        public FormulaBar()
        {
            this.InitializeComponent();
        }

        private void ActiveRangeCombo_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {                
                case Key.Return:
                    // The command parameter is the "#do#" prefix followed by the typed text;
                    // Escape sends the prefix alone.
                    ExcelCommands.GotoName.Execute("#do#" + (sender as ComboBox)?.Text);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    ExcelCommands.GotoName.Execute("#do#" + string.Empty);
                    e.Handled = true;
                    break;
            }
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ExcelCommands.GotoName.Execute("#do#" + (sender as TextBlock).Text);
        }

        public void CloseAllPopups()
        {
            // Only the insert-function drop-down is closed here.
            InsertFunctionDropDownButton.IsDropDownOpen = false;
        }

        private void TouchSelectionManipulators_SelectionBoxChanged(SelectionBoxChangeArg arg)
        {
            // Unfinished drags are ignored when either selection end is missing or the horizontal
            // move is under 0.01. A completed selection always reaches MoveSelection.
            if (!arg.TextSelectionCompleted
                && (!FormulaBox.SelectionStartPosition.HasValue || !FormulaBox.SelectionEndPosition.HasValue || Math.Abs(arg.Direction.X) < 0.01))
            {
                return;
            }

            FormulaBox.MoveSelection(arg.Direction, arg.IsStartEdge, arg.TextSelectionCompleted);
        }

        private void InsertFunctionDropDownButton_DropDownOpened(object sender, EventArgs e)
        {
            // Opening is undone, with the localized ProtectionPreventsCellChange message, whenever
            // CanUnProtectSheet returns true.
            if (ExcelLib.CanUnProtectSheet())
            {
                MSAppNS.MSMessageBox.Show(LocalizersRegistry.Localize("ProtectionPreventsCellChange"));
                InsertFunctionDropDownButton.IsDropDownOpen = false;
            }
        }
    }
}

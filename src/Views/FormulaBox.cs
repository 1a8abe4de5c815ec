using ExcelLibInterop;
using System;
using System.Windows.Input;
using MSAppNS;
using OfficeSuite.Localization;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Views
{
    class FormulaBox : FormulaBoxBase
    {
        public FormulaBox() :
            base()
        {
            // This box subscribes for its whole lifetime, and nothing here unsubscribes.
            GlobalControlEvents.TopFormulaBoxShouldTakeFocus += GlobalControlEvents_TopFormulaBoxShouldTakeFocus;
        }


        /// <summary>
        /// returns true if setting the text in this formula box is permitted 
        /// Returns false if the cell has protection or a pivot table. 
        /// Generates a message, and focus goes to mainview. 
        /// </summary>
        /// This route has to override because we want mainview to take focus
        /// when it shows the message.
        protected override bool CheckOnGotKeyboardFocus()
        {
            bool res = base.CheckOnGotKeyboardFocus(); // clears the "current sheet at focus" variable because we set focus 

            if (this.EditMode == null)
                EditMode = true; // this is the top formula box 


            // _ignore_protection is set when formula box focus is caused by 
            // pressing F2, by invoking in place edit, not by user clicking. It's reset in 
            // base method 
            if (!(_ignore_protection) && (ExcelLibInterop.ExcelLib.ProtectionForbidsSetActiveCellText()))
            {

                // Main view takes focus before the message box is shown, so focus does not come
                // back to this box once the message closes.
                GlobalControlEvents.OnMainViewShouldTakeFocus(this, EventArgs.Empty);

                // show message 
                MSMessageBox.Show(LocalizersRegistry.Localize("ProtectionPreventsCellChange"),
                                    LocalizersRegistry.Localize("SheetsApplicationName")); // title 
                res = false;
            }
            else if (ExcelLibInterop.ExcelLib.PivotTableForbidsSetActiveCellText())
            {
                GlobalControlEvents.OnMainViewShouldTakeFocus(this, EventArgs.Empty);
                MSMessageBox.Show(LocalizersRegistry.Localize("Err_CantChangePivotTable"),
                                    LocalizersRegistry.Localize("SheetsApplicationName")); // title 
                res = false;
            }
            return res;
        } 



        protected override void UpdateOnSheetChange()
        {
            // if we've switched the active sheet, don't allow in place 
            // editing to occur, and move the textwithformat to the last active cell (could be 
            // the start of ref mode). 
            // This was about bug 2103 but in beta1 2.0 we need to avoid editing the wrong sheet, 
            // which also loses the ref mode because of focus change. 
            if (_initialSheet != ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name)
            {
                ViewModelsFactory.FormulaBoxViewModel.InPlaceEditVisible = false;

            }
            else
            {
                ViewModelsFactory.FormulaBoxViewModel.InPlaceEditVisible = true;
            }

            // if we already had focus normally, 
            // we had editmode at that time, (i.e. we were editing this cell)
            // but a change to another sheet should quit editmode 
            if (_focused)
            {
                // but a change to another sheet in same document should start 
                // selectrefmode - so check boolean
                QuitSelectRefMode();
                
                // Re-enter select-ref mode on the sheet the edit started on, keeping the current
                // text and caret position, so that a sheet switch becomes reference picking.
                EnterSelectRefMode(TextWithFormat.Text, _initialSheet, SelectionStart,
                false, false, // showeditborder false 
                false, true); // dont clearreftextfirst, true to getcaretinfo 
            }

            // This ensures exactly-one focus change event (from main refgrid current cell 
            // to top formulabox) is "strong", so we stay in selectrefmode post sheet change. 
            if (_focused)
            {
                // keyboard focus will not have really changed, and we lost "focus changed" event we need 
                // so best just to set the focus again, but with the flag that lets _ignore_protection 
                // be true in GotKeyboardFocus for this case only. 
                _ignore_protection = true;
                // Keyboard focus is already here, so the focus-changed event that keeps select-ref
                // mode would be lost. Setting focus again with _ignore_protection true lets the
                // next focus check skip the protection test this one time.
                Keyboard.Focus(this);
            }   

           

            base.UpdateOnSheetChange();
        }

        private void GlobalControlEvents_TopFormulaBoxShouldTakeFocus(object sender, EventArgs e)
        {

            var ft = sender as FormulaBoxBase; 
            if (ft != null)
            {
                // Copy the caller's selection so the caret and selection carry over when the
                // sender is a formula box.
                Select(ft.SelectionStart, ft.SelectionLength);
            }

            // forcing cell entry to require selectall. 
            _ignore_protection = true; 
            // _ignore_protection is set first so the focus check this call triggers skips the
            // protection test.
            Keyboard.Focus(this); // done by cell edit grid, but as a call-back and will fail 

        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Arrow keys are handled here only when the base handler did not already consume the
            // key.
            if (!e.Handled)
                previewArrows(e);

        }
    }
}

/*
 * Backs a cell-style picker with a fixed list of built-in styles and a selection that follows the
 * active cell. Initialize must be called first, since it attaches every handler to
 * GlobalControlEvents. DocumentLoaded rebuilds the list, and selection events match the active
 * cell's predefined style against it. Assigning SelectedItem from the UI applies that style
 * through ExcelLib. CanChangeCellStyle is computed fresh on every read, so the handlers only raise
 * its change notification, several of them deferred through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using MSAppNS;
using ExcelLibInterop;
using Spreadsheet.EventSources;

namespace Spreadsheet.ViewModels
{
    public class CellStylesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Reset and DocumentLoaded replace the list instance rather than clearing it, so a binding
        /// sees new contents only after the "Items" notification that follows each replacement.
        /// </summary>
        public List<MetaCellStyleItemData> Items
        {
            get { return items; }
        }

        List<MetaCellStyleItemData> items = new List<MetaCellStyleItemData>();

        /// <summary>
        /// The selection-sync handler writes this field directly so that following the active cell
        /// never calls ApplyCellStyle; only the public setter applies a style.
        /// </summary>
        MetaCellStyleItemData selected_item;

        public CellStylesViewModel()
        {
        }
        /// <summary>
        /// The getter returns the backing field. The setter raises the notification before it
        /// applies the chosen item's StyleId to the workbook through ExcelLib.
        /// </summary>
        public MetaCellStyleItemData SelectedItem
        {
            get { return selected_item; }
            set
            {
                // Null is ignored, so a bound control that pushes null (for example after Items is
                // replaced) keeps the old selection and applies nothing. Assigning the current
                // item again also does nothing.
                if (selected_item != value && value != null)
                {
                    selected_item = value;
                    RaisePropertyChanged("SelectedItem");

                    //ApplyStyle
                    ExcelLib.ApplyCellStyle(selected_item.CellStyleData.StyleId);
                }
            }
        }

        public bool CanChangeCellStyle
        {
            // All three conditions must hold: no long operation in progress, the library allows
            // applying a style, and the formula box is not being edited. Nothing is cached, so
            // bindings stay stale until "CanChangeCellStyle" is raised.
            get { return !ViewModelsFactory.DocumentViewModel.IsInLongOperation && ExcelLib.CanApplyCellStyle() && !ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited; }
        }

        /// <summary>
        /// Only the list is cleared; selected_item keeps pointing at an entry of the old list, and
        /// no "SelectedItem" notification is raised.
        /// </summary>
        public void Reset()
        {
            items = new List<MetaCellStyleItemData>();
            RaisePropertyChanged("Items");
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Each call adds another set of subscriptions, so a second call would make every event run
        /// its handler twice. No matching unsubscribe exists in this class.
        /// </summary>
        internal void Initialize()
        {
            GlobalControlEvents.DocumentLoaded += new DocumentLoadedEventHandler(GlobalControlEvents_DocumentLoaded);
            GlobalControlEvents.SelectionDidChange += new SelectionChangedEventHandler(GlobalControlEvents_SelectionDidChange);
            // SelectionChanged and SelectionDidChange both go to the same resync handler, so
            // either event realigns SelectedItem with the active cell.
            GlobalControlEvents.SelectionChanged += new SelectionChangedEventHandler(GlobalControlEvents_SelectionDidChange);
            GlobalControlEvents.ActiveSheetChanged += new DocumentLoadedEventHandler(GlobalControlEvents_ActiveSheetChanged);
            GlobalControlEvents.ObjectSelected += new ObjectSelectedEventHandler(GlobalControlEvents_ObjectSelected);
            GlobalControlEvents.RequestCellEditing += new RequestCellEditingEventHandler(GlobalControlEvents_RequestCellEditing);
            GlobalControlEvents.FinishedCellEditing += new FinishedCellEditingEventHandler(GlobalControlEvents_FinishedCellEditing);
            GlobalControlEvents.FormulaBoxEditingStarted += new FormulaBoxEditingStarted(GlobalControlEvents_FormulaBoxEditingStarted);
            GlobalControlEvents.LongOperationEnded += new LongOperationEndedHandler(GlobalControlEvents_LongOperationEnded);
        }

        void GlobalControlEvents_LongOperationEnded(object sender, EventArgs e)
        {
            // Posting at ApplicationIdle priority lets the dispatcher finish its higher-priority
            // pending work before bindings re-read CanChangeCellStyle, so the flags it reads
            // reflect the finished operation. The next three handlers do the same.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => RaisePropertyChanged("CanChangeCellStyle")));
        }

        void GlobalControlEvents_FormulaBoxEditingStarted(object sender, EventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => RaisePropertyChanged("CanChangeCellStyle")));
        }

        void GlobalControlEvents_FinishedCellEditing(object sender, BooleanEventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => RaisePropertyChanged("CanChangeCellStyle")));
        }

        void GlobalControlEvents_RequestCellEditing(object sender, RequestCellEditingEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => RaisePropertyChanged("CanChangeCellStyle")));
        }

        void GlobalControlEvents_ObjectSelected(object sender, IntEventArgs args)
        {
            // Unlike the editing and long-operation handlers, object selection and sheet switches
            // notify synchronously.
            RaisePropertyChanged("CanChangeCellStyle");
        }

        void GlobalControlEvents_ActiveSheetChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("CanChangeCellStyle");
        }

        /// <summary>
        /// The handler reads the active cell's predefined style id and selects the first list entry
        /// whose CellStyleData has that StyleId. If no entry matches, it falls back to items[0],
        /// which is the Normal entry after DocumentLoaded, or to null when the list is empty. For
        /// example, an active cell styled Good selects the third entry.
        /// </summary>
        void GlobalControlEvents_SelectionDidChange(object sender, SelectionChangedEventArgs e)
        {
            BuiltInStyle style_id = ExcelLib.GetActiveCellPredefinedStyleId();
            // Entries with null CellStyleData are skipped instead of throwing.
            IEnumerable<MetaCellStyleItemData> mcs = items.Where(arg => (arg.CellStyleData != null && arg.CellStyleData.StyleId == style_id));
            if (mcs.Count() > 0)
            {
                selected_item = mcs?.First();
            }
            else
            {
                selected_item = items.Count > 0 ? items[0] : null;
            }

            // The field was set directly above, so both notifications are raised explicitly.
            // CanChangeCellStyle is included because the new selection may change what
            // ExcelLib.CanApplyCellStyle reports.
            RaisePropertyChanged("SelectedItem");
            RaisePropertyChanged("CanChangeCellStyle");
        }

        void GlobalControlEvents_DocumentLoaded(object sender, EventArgs e)
        {
            // The list is rebuilt from scratch on every load: 47 built-in styles in fixed order.
            // Consecutive runs of entries share the same second-argument key (4, 8, 6, 24 and 5
            // entries), so list order determines how entries are grouped. selected_item is not
            // updated here; it is realigned on the next selection event.
            items = new List<MetaCellStyleItemData>();
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Normal }, "SheetsCellStyleString0"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Bad }, "SheetsCellStyleString0"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Good }, "SheetsCellStyleString0"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Neutral }, "SheetsCellStyleString0"));

            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Calculation }, "SheetsCellStyleString1"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_CheckCell }, "SheetsCellStyleString1"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Explanatory }, "SheetsCellStyleString1"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Input }, "SheetsCellStyleString1"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_LinkedCell }, "SheetsCellStyleString1"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Note }, "SheetsCellStyleString1"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Output }, "SheetsCellStyleString1"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_WarningText }, "SheetsCellStyleString1"));

            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Heading1 }, "SheetsCellStyleString2"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Heading2 }, "SheetsCellStyleString2"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Heading3 }, "SheetsCellStyleString2"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Heading4 }, "SheetsCellStyleString2"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Title }, "SheetsCellStyleString2"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Total }, "SheetsCellStyleString2"));

            //20 percent
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_20PercentAccent1 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_20PercentAccent2 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_20PercentAccent3 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_20PercentAccent4 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_20PercentAccent5 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_20PercentAccent6 }, "SheetsCellStyleString3"));

            //40 percent
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_40PercentAccent1 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_40PercentAccent2 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_40PercentAccent3 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_40PercentAccent4 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_40PercentAccent5 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_40PercentAccent6 }, "SheetsCellStyleString3"));

            //60 percent
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_60PercentAccent1 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_60PercentAccent2 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_60PercentAccent3 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_60PercentAccent4 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_60PercentAccent5 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_60PercentAccent6 }, "SheetsCellStyleString3"));

            //Accents
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Accent1 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Accent2 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Accent3 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Accent4 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Accent5 }, "SheetsCellStyleString3"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Accent6 }, "SheetsCellStyleString3"));

            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Comma }, "SheetsCellStyleString4"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Comma0 }, "SheetsCellStyleString4"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Currency }, "SheetsCellStyleString4"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Currency0 }, "SheetsCellStyleString4"));
            items.Add(new MetaCellStyleItemData(new CellStyleItemData() { StyleId = BuiltInStyle.BuiltInStyle_Percent }, "SheetsCellStyleString4"));

            // The notification is raised only after all entries are added, so bindings read the
            // complete list once.
            RaisePropertyChanged("Items");
            RaisePropertyChanged("CanChangeCellStyle");
        }

        /// <summary>
        /// Re-notifies both properties without changing any state, forcing bound controls to
        /// re-read the current list and enablement.
        /// </summary>
        public void InvalidateRibbonProperties()
        {
            RaisePropertyChanged("Items");
            RaisePropertyChanged("CanChangeCellStyle");
        }

        protected void RaisePropertyChanged(string property_name)
        {
            // With no subscribers the call is a no-op.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property_name));
        }
    }
}

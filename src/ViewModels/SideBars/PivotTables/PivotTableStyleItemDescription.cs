/*
 * Describes one pivot style gallery entry. It holds a localized group and description, the
 * internal style name passed to ExcelLib, an automation id and a lazily rendered 80×56 preview
 * image. UpdateData swaps in the current style, grand-total and subtotal data and requests a
 * render. Renders run at application-idle priority, and a dirty flag collapses repeated requests
 * into one pending render.
 */
using CommonServiceLocator;
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using MSAppNS.Utils;
using Size = System.Windows.Size;

namespace Spreadsheet.ViewModels.SideBars.PivotTables
{
    public class PivotTableStyleItemDescription : INotifyPropertyChanged
    {
        PivotStyleUIData data = null;
        PivotGrandTotalsUIData grand_total_data;
        PivotSubtotalsUIData subtotal_data;

        /// <summary>
        /// Group 0 with number 0 is the no-style entry, which has an empty internal name. Other
        /// entries in group 0 keep their number, while groups 1 and 2 add one. For example, (group
        /// 1, style_no 4) gives 5 as the format argument for both the description and the internal
        /// name.
        /// </summary>
        public PivotTableStyleItemDescription(string Group, int group, string internal_name_format, int style_no, PivotStyleUIData data)
        {
            StyleNumber = style_no;
            this.Group = LocalizersRegistry.Localize(Group);
            this.data = data;
            groupNo = group;

            if (group == 0 && style_no == 0)
            {
                Desription = LocalizersRegistry.Localize("excel_pivot_table_style_none");
                InternalName = "";
            }
            else
            {
                // The description template key is built from the group number, for example
                // excel_pivot_table_style1 for group 1.
                var localized_base = LocalizersRegistry.Localize("excel_pivot_table_style" + group);
                Desription = string.Format(localized_base, style_no + (group == 0 ? 0 : 1));
                InternalName = string.Format(internal_name_format, style_no + (group == 0 ? 0 : 1));
            }
        }

        /// <summary>
        /// The subtotal data is stored here, but only the style and grand-total data are passed to
        /// the preview render.
        /// </summary>
        public void UpdateData(PivotStyleUIData data, PivotGrandTotalsUIData original_grand_totals_data, PivotSubtotalsUIData original_sub_totals_data)
        {
            this.data = data;
            this.grand_total_data = original_grand_totals_data;
            this.subtotal_data = original_sub_totals_data;
            UpdatePreview();
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        public int StyleNumber { get; set; }
        public string Group { get; set; }
        public string InternalName { get; set; }
        public string Desription { get; set; }
        ImageSource preview_image;

        internal void UpdatePreview()
        {
            // While a render is queued, further calls return immediately. The queued render reads
            // the fields when it runs, so it uses whatever UpdateData stored last.
            if (!dirty)
            {
                dirty = true;
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    Image = ExcelLib.GetPreviewForPivotTableStyle(new Size(80, 56),
                        InternalName,
                        UIHelper.GetCurrentDPI(),
                        UIHelper.GetCurrentDPI(),
                        data,
                        grand_total_data);
                    dirty = false;
                }));
            }
        }

        /// <summary>
        /// Holds -1 only until the constructor assigns the group.
        /// </summary>
        int groupNo = -1;
        public string AutomationId {
             // For example, group 2 with style 5 gives pivotTableStyle205. Ids stay distinct while
             // StyleNumber is below 100, and the view model creates numbers 0 to 27.
             get { return "pivotTableStyle" + (100 * groupNo + StyleNumber); }
        }

        public ImageSource Image
        {
            get
            {
                return preview_image;
            }
            set
            {
                if (value != preview_image)
                {
                    preview_image = value;
                    RaisePropertyChanged("Image");
                }
            }
        }

        bool dirty;
    }
}

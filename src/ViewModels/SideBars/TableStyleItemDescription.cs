/*
 * Describes one entry in the table style picker. The constructor localizes the group caption and
 * builds a display description and an internal style name from a numbered style. It then renders
 * an 80 by 56 preview through ExcelLib from the table properties. The preview is exposed as a
 * bindable image whose changes raise PropertyChanged.
 */
using ExcelLibInterop;
using MSAppNS.Utils;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using static MSAppNS.Utils.UIHelper;

namespace Spreadsheet.ViewModels.SideBars
{
    public class TableStyleItemDescription : INotifyPropertyChanged
    {
        public TableStyleItemDescription(string Group, int group, string internal_name_format, int style_no, StTableProperties table_props)
        {
            StyleNumber = style_no;

            this.Group = OfficeSuite.Localization.LocalizersRegistry.Localize(Group);

            groupNo = group;

            // Group 0 with style 0 is the "none" entry: it gets a fixed localized description and
            // an empty internal name.
            if (group == 0 && style_no == 0)
            {
                Desription = OfficeSuite.Localization.LocalizersRegistry.Localize("excel_table_style_none");
                InternalName = "";
            }
            else
            {
                string descFormat = OfficeSuite.Localization.LocalizersRegistry.Localize("excel_table_style" + group.ToString());
                // Styles outside group 0 are shown one-based. For example, group 1 with style_no 0
                // fills the formats with 1, while group 0 with style_no 3 fills them with 3.
                Desription = string.Format(descFormat, style_no + (group != 0 ? 1 : 0));
                InternalName = string.Format(internal_name_format, style_no + (group != 0 ? 1 : 0));
            }

            TableProps = table_props;

            UpdatePreview();
        }

        public int StyleNumber { get; set; }

        public string Group { get; set; }

        public string InternalName { get; set; }

        public string Desription { get; set; }

        public string AutomationId
        {
            get
            {
                // The group is combined with the style number to give a unique id, for example
                // group 2 with style 5 gives "tableStyle205". This stays unique while style
                // numbers remain below 100.
                return "tableStyle" + (groupNo * 100 + StyleNumber).ToString();
            }
        }

        ImageSource preview_image;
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


        internal StTableProperties TableProps { get; set; }

        int groupNo = -1;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The preview uses the current DPI for both axes. Without table properties the image is
        /// cleared to null, and the Image setter raises a change only when the value actually
        /// differs.
        /// </summary>
        internal void UpdatePreview()
        {
            if (TableProps != null)
                Image = ExcelLib.GetPreviewForTableStyle(new System.Windows.Size(80, 56), InternalName, UIHelper.GetCurrentDPI(), UIHelper.GetCurrentDPI(), TableProps);
            else
                Image = null;
        }
    }
}

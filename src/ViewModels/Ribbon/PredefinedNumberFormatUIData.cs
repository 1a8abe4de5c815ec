/*
 * Holds one entry of a predefined number-format list for the ribbon: a localized label, a preview
 * string, a separator flag and the NumberFormat the entry applies. The preview is refreshed
 * lazily. Setting ShouldUpdateFromModel raises a change for Preview. The next read of Preview then
 * asks ExcelLib for a preview of the format on the active cell and clears the flag, so later reads
 * reuse the cached text. Each settable property raises PropertyChanged only when its value
 * actually changes.
 */
using OfficeSuite.Localization;
using System.ComponentModel;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Ribbon
{
    public class PredefinedNumberFormatUIData : INotifyPropertyChanged
    {
        /// <summary>
        /// When true, the next Preview read recomputes preview_text from the model, and that read
        /// resets the flag.
        /// </summary>
        bool update_from_model = false;

        private string display_text;
        private bool is_separator;
        private string preview_text;
        private NumberFormat number_format;

        internal NumberFormat NumberFormat
        {
            get
            {
                return number_format;
            }
            set
            {
                if(value != number_format)
                {
                    number_format = value;
                    RaisePropertyChanged("NumberFormat");
                }
            }
        }

        internal bool ShouldUpdateFromModel
        {
            get
            {
                return update_from_model;
            }
            set
            {
                if (value != update_from_model)
                {
                    update_from_model = value;
                    // Raises Preview rather than its own name, so bound views re-read Preview, and
                    // that read performs the recomputation.
                    RaisePropertyChanged("Preview");
                }
            }
        }


        /// <summary>
        /// False only for entries built with the one-argument constructor, so ToString returns null
        /// for them.
        /// </summary>
        bool has_to_string_impl = true;

        /// <summary>
        /// A null display_text_id leaves the label null instead of localizing it.
        /// </summary>
        internal PredefinedNumberFormatUIData(string display_text_id, string preview, NumberFormat fmt, bool separator = false)
        {
            display_text = (display_text_id == null) ? null : LocalizersRegistry.Localize(display_text_id);
            preview_text = preview;
            is_separator = separator;
            number_format = fmt;
        }

        /// <summary>
        /// Builds a label-only entry with no preview and no number format, for which ToString
        /// yields null.
        /// </summary>
        internal PredefinedNumberFormatUIData(string display_text_id)
        {
            display_text = LocalizersRegistry.Localize(display_text_id);
            preview_text = null;
            is_separator = false;
            has_to_string_impl = false;
        }

        public string DisplayText
        {
            get
            {
                return display_text;
            }
            internal set
            {
                if (value != display_text)
                {
                    display_text = value;
                    RaisePropertyChanged("DisplayText");
                }
            }
        }

        public bool IsSeparator
        {
            get
            {
                return is_separator;
            }
            internal set
            {
                if (value != is_separator)
                {
                    is_separator = value;
                    RaisePropertyChanged("IsSeparator");
                }
            }
        }

        public string Preview
        {
            get
            {
                // Recomputes at most once per flag set. If number_format is null, the old
                // preview_text is kept, but the flag is still cleared.
                if (ShouldUpdateFromModel)
                {
                    if (number_format != null)
                    {
                        preview_text = ExcelLib.GetPreviewForNumberFormatAndActiveCell(number_format);
                    }
                    // Writes the field rather than the property, so reading Preview raises no
                    // further Preview notification from inside the getter.
                    update_from_model = false;
                }
                return preview_text;
            }
            internal set
            {
                if (value != preview_text)
                {
                    preview_text = value;
                    RaisePropertyChanged("Preview");
                }
            }

        }
        /// <summary>
        /// Returns the localized label, or null for entries made by the one-argument constructor.
        /// </summary>
        public override string ToString()
        {
            if (has_to_string_impl)
                return display_text;
            else
                return null;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string property_name)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property_name));
            }
        }
    }
}

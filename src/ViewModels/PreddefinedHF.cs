/*
 * Wraps one header/footer preset for a picker. The section texts are either composed into an
 * Excel-style code string and parsed by ExcelLib into a HeaderFooterUISection, or taken as an
 * already-parsed section. ExcelLib then supplies the label shown in the list, and eq matches the
 * held section against another one.
 */
using ExcelLibInterop;
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels
{
    public class PreddefinedHF
    {
        public string DisplayText
        {
            get;
            set;
        }

        /// <summary>
        /// Parsed section that the Left, Center and Right getters read from; it is set only by the
        /// constructors.
        /// </summary>
        internal HeaderFooterUISection _data;

        public string Left
        {
            get
            {
                return _data.Left;
            }
        }

        public string Center
        {
            get
            {
                return _data.Center;
            }
        }

        public string Right
        {
            get
            {
                return _data.Right;
            }
        }

        public PreddefinedHF(string left, string center, string right = null)
        {
            // Each non-empty part gets its section code, so left "Page &P" and center "&F" give
            // "&lPage &P&c&F"; empty parts are left out entirely.
            string HF = "";
            if (!string.IsNullOrEmpty(left))
            {
                HF += "&l" + left;
            }
            if (!string.IsNullOrEmpty(center))
            {
                HF += "&c" + center;
            }
            if (!string.IsNullOrEmpty(right))
            {
                HF += "&r" + right;
            }

            _data = ExcelLib.ConvertHFtoUI(HF);

            // When conversion yields null, DisplayText stays unset.
            if (_data != null)
            {
                DisplayText = ExcelLib.GenerateTitleForHFPreset(_data);
            }
        }

        public PreddefinedHF(HeaderFooterUISection data)
        {
            // A null section becomes an empty one, labelled with the localized "phNone" text or
            // "(none)" when no localization is found.
            if (data == null)
            {
                _data = new HeaderFooterUISection();
                DisplayText = LocalizersRegistry.Localize("phNone") ?? "(none)";
                return;
            }

            _data = data;
            DisplayText = ExcelLib.GenerateTitleForHFPreset(_data);
        }

        public bool eq(HeaderFooterUISection other)
        {
            // Two sections whose three texts are all empty count as equal even when their formats
            // differ, so any blank header matches the none preset.
            if (string.IsNullOrEmpty(_data.Left) && string.IsNullOrEmpty(other.Left) && string.IsNullOrEmpty(_data.Right) && string.IsNullOrEmpty(other.Right) && string.IsNullOrEmpty(_data.Center) && string.IsNullOrEmpty(other.Center))
            {
                return true;
            }
            return _data.Left == other.Left && _data.Center == other.Center && _data.Right == other.Right &&
                _data.LeftFormat.Equals(other.LeftFormat) && _data.CenterFormat.Equals(other.CenterFormat) && _data.RightFormat.Equals(other.RightFormat);
        }
    }
}

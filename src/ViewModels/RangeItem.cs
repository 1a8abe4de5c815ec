/*
 * Holds a titled, described list entry with an optional image and an internal flag, without
 * behaviour of its own.
 */
using ExcelLibInterop;
using MobiSystems.Wpf;
using OfficeSuite.Localization;
using Spreadsheet.EventSources;
using System.ComponentModel;

namespace Spreadsheet.ViewModels
{
    public class RangeItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public System.Windows.Media.ImageSource Image { get; set; }
        internal bool val { get; set; }
    }
}

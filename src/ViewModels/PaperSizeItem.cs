/*
 * Plain data holder for one paper size choice: width, height, System.Drawing paper kind and
 * display name.
 */
using Fluent;

namespace Spreadsheet.ViewModels
{
    public class PaperSizeItem
    {
        public double Width
        {
            get;set;
        }
        public double Height
        {
            get; set;
        }
        public System.Drawing.Printing.PaperKind Kind
        {
            get;set;
        }
        public string PaperName
        {
            get; set;
        }
    }
}

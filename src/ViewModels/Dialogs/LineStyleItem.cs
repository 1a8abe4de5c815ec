/*
 * Pairs a border weight with a border style and packs both into one integer, weight times 100 plus
 * style.
 */
using ExcelLibInterop;
namespace Spreadsheet.ViewModels.Dialogs
{
  internal class LineStyleItem
  {
    public EBorderWeight LineWeight { get; set; }

    public EBorderStyle LineStyle { get; set; }

    public int LineStyleWeight => (int) this.LineWeight * 100 + (int) this.LineStyle;
  }
}

/*
 * Backs alignment controls for a cell format. It starts from the selection's alignment and lets
 * bound checkboxes and toggles edit horizontal and vertical alignment, rotation angle, indent,
 * wrap and merge. Every edit is written to two copies: original_data, which the getters read as
 * the current state, and changed_data, which collects only the fields the user set and is returned
 * through Result. Indent, angle and horizontal alignment constrain one another through SetHAlign,
 * SetAngle and the Indent setter, which reset each other's values and raise notifications for
 * every affected property.
 */
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;
using Spreadsheet.Utils;
using System.ComponentModel;
namespace Spreadsheet.ViewModels.Dialogs
{
  internal class AlignmentControlViewModel : INotifyPropertyChanged
  {
    /// <summary>
    /// Current state that every getter reads; it is seeded from the incoming format and updated by
    /// every setter together with changed_data.
    /// </summary>
    private ExcelLibInterop.Alignment original_data = new ExcelLibInterop.Alignment();
    /// <summary>
    /// Starts empty and receives only the fields the user sets, so Result carries just the edits
    /// and untouched fields stay null.
    /// </summary>
    private ExcelLibInterop.Alignment changed_data = new ExcelLibInterop.Alignment();
    /// <summary>
    /// True when the incoming Merge has no single value; this turns on three-state remapping in the
    /// IsMergeText setter.
    /// </summary>
    private bool _hasMergeMixedText = false;
    private bool _hasWrapMixedText = false;

    internal AlignmentControlViewModel(Format data)
    {
      // Without an alignment, the defaults from the field initialiser stay in place and the
      // getters fall back to their GetValueOrDefault values.
      if (data != null && data.Alignment != null)
        this.original_data = data.Alignment;
      this._hasMergeMixedText = !this.original_data.Merge.HasValue;
      // Wrap is never treated as mixed, so IsWrapText values are stored as given.
      this._hasWrapMixedText = false;
    }

    public bool IsLeftAlignment
    {
      // Compares the raw enum value, reading a missing Horizontal as eahDefault.
      get => 1 == (int) this.original_data.Horizontal.GetValueOrDefault(EAlignHor.eahDefault);
      // Unchecking resets the alignment to eahDefault, which through SetHAlign also sets the
      // indent to zero.
      set => this.SetHAlign(value ? EAlignHor.eahLeft : EAlignHor.eahDefault);
    }

    public bool IsHCenterAlignment
    {
      get => 2 == (int) this.original_data.Horizontal.GetValueOrDefault(EAlignHor.eahDefault);
      set
      {
        // Returns early when the state is unchanged, so unchecking an option that is not selected
        // leaves another option's alignment in place.
        if (this.IsHCenterAlignment == value)
          return;
        this.SetHAlign(value ? EAlignHor.eahCenter : EAlignHor.eahDefault);
      }
    }

    public bool IsRightAlignment
    {
      get => 3 == (int) this.original_data.Horizontal.GetValueOrDefault(EAlignHor.eahDefault);
      set
      {
        if (this.IsRightAlignment == value)
          return;
        this.SetHAlign(value ? EAlignHor.eahRight : EAlignHor.eahDefault);
      }
    }

    public bool IsTopAlignment
    {
      get => 1 == (int) this.original_data.Vertical.GetValueOrDefault(EAlignVert.eavBottom);
      set
      {
        // Only true acts and false is ignored, so vertical alignment changes only when some option
        // is set to true.
        if (!value)
          return;
        this.SetVAlign(EAlignVert.eavTop);
      }
    }

    public bool IsMiddleAlignment
    {
      get => 2 == (int) this.original_data.Vertical.GetValueOrDefault(EAlignVert.eavBottom);
      set
      {
        if (!value)
          return;
        this.SetVAlign(EAlignVert.eavMiddle);
      }
    }

    public bool IsBottomAlignment
    {
      get
      {
        EAlignVert vertical = this.original_data.Vertical.GetValueOrDefault(EAlignVert.eavBottom);
        // A missing value, eavBottom and eavDefault all count as bottom, so this option shows
        // checked for cells with no explicit vertical alignment.
        return vertical == EAlignVert.eavBottom || vertical == EAlignVert.eavDefault;
      }
      set
      {
        if (!value)
          return;
        this.SetVAlign(EAlignVert.eavBottom);
      }
    }

    /// <summary>
    /// Each angle option writes through SetAngle, which clears the rotation instead when
    /// changed_data already holds that angle.
    /// </summary>
    public bool IsAngle45 { get => this.original_data.Angle.GetValueOrDefault() == 45; set => this.SetAngle(value ? 45 : 0); }

    public bool IsAngle_45 { get => this.original_data.Angle.GetValueOrDefault() == 135; set => this.SetAngle(value ? 135 : 0); }

    public bool IsAngle90
    {
      get => this.original_data.Angle.GetValueOrDefault() == 90 || this.original_data.Angle.GetValueOrDefault() == (int) byte.MaxValue;
      set => this.SetAngle(value ? 90 : 0);
    }

    public bool IsAngle_90 { get => this.original_data.Angle.GetValueOrDefault() == 180; set => this.SetAngle(value ? 180 : 0); }

    public bool HasIndent => true;

    public uint Indent
    {
      get
      {
        if (!this.HasIndent)
        {
          this.original_data.Indent = new uint?();
          this.changed_data.Indent = new uint?();
        }
        return this.original_data.Indent.GetValueOrDefault(0U);
      }
      set
      {
        // Values above 250 are clamped and a range message is shown before the value is stored;
        // for example, 300 is stored as 250.
        if (250U < value)
        {
          value = 250U;
          MSMessageBox.Show(string.Format(LocalizersRegistry.Localize("Err_NotInRange"), 0, 250));
        }
        this.original_data.Indent = new uint?(value);
        this.changed_data.Indent = new uint?(value);
        // A non-zero indent forces the angle to 0 and the alignment to left, or to right on a
        // right-to-left sheet. This does not loop back: SetAngle(0) leaves the indent alone, and
        // SetHAlign resets the indent only for other alignments.
        if (value != 0U)
        {
          this.SetAngle(0);
          this.SetHAlign(ExcelLib.IsActiveSheetRtl ? EAlignHor.eahRight : EAlignHor.eahLeft);
        }
        this.RaisePropertyChanged(nameof (Indent));
      }
    }

    public bool? IsWrapText
    {
      // Never null; a missing Wrap reads as false.
      get => new bool?(this.original_data.Wrap.GetValueOrDefault());
      set
      {
        bool? nullable = value;
        if (this._hasWrapMixedText)
          nullable = this.Preprocess3StateCheckBoxVal(value);
        bool? val_1 = nullable;
        bool? wrap = this.original_data.Wrap;
        // Nullable equality means both the value and whether it is null must match, so repeating a
        // value raises no notification.
        if (val_1.GetValueOrDefault() == wrap.GetValueOrDefault() && val_1.HasValue == wrap.HasValue)
          return;
        this.original_data.Wrap = nullable;
        this.changed_data.Wrap = nullable;
        this.RaisePropertyChanged(nameof (IsWrapText));
      }
    }

    public bool? IsMergeText
    {
      get => this.original_data.Merge;
      set
      {
        bool? nullable = value;
        if (this._hasMergeMixedText)
          nullable = this.Preprocess3StateCheckBoxVal(value);
        bool? valPreprocessed = nullable;
        bool? merge = this.original_data.Merge;
        if (valPreprocessed.GetValueOrDefault() == merge.GetValueOrDefault() && valPreprocessed.HasValue == merge.HasValue)
          return;
        this.original_data.Merge = nullable;
        this.changed_data.Merge = nullable;
        this.RaisePropertyChanged(nameof (IsMergeText));
      }
    }

    public bool HasMergeMixedText => this._hasMergeMixedText;

    public bool HasWrapMixedText => this._hasWrapMixedText;

    internal ExcelLibInterop.Alignment Result => this.changed_data;

    public event PropertyChangedEventHandler PropertyChanged;

    private void SetVAlign(EAlignVert valign)
    {
      this.original_data.Vertical = new EAlignVert?(valign);
      this.changed_data.Vertical = new EAlignVert?(valign);
      this.RaisePropertyChanged("IsTopAlignment");
      this.RaisePropertyChanged("IsMiddleAlignment");
      this.RaisePropertyChanged("IsBottomAlignment");
    }

    private void SetHAlign(EAlignHor halign)
    {
      this.original_data.Horizontal = new EAlignHor?(halign);
      this.changed_data.Horizontal = new EAlignHor?(halign);
      // Only left and right keep the indent. Any other alignment, including eahDefault, sets
      // Indent to 0 through its setter.
      switch (halign)
      {
        case EAlignHor.eahLeft:
          break;
        case EAlignHor.eahRight:
          break;
        default:
          this.Indent = 0U;
          break;
      }
      this.RaisePropertyChanged("IsLeftAlignment");
      this.RaisePropertyChanged("IsRightAlignment");
      this.RaisePropertyChanged("IsHCenterAlignment");
      // HasIndent and Indent are refreshed as well, because the indent may have just been cleared.
      this.RaisePropertyChanged("HasIndent");
      this.RaisePropertyChanged("Indent");
    }

    private void SetAngle(int angle)
    {
      // Compares against changed_data, not original_data, so an angle that came only from the
      // initial format is applied rather than toggled off. Example: SetAngle(45) twice stores 45,
      // then 0.
      int? angle1 = this.changed_data.Angle;
      if (angle1.GetValueOrDefault() == angle && angle1.HasValue)
        angle = 0;
      this.original_data.Angle = new int?(angle);
      this.changed_data.Angle = new int?(angle);
      // Any rotation clears the indent. Indent set to 0 skips its own angle and alignment resets,
      // so no loop forms.
      if (angle != 0)
        this.Indent = 0U;
      this.RaisePropertyChanged("IsAngle45");
      this.RaisePropertyChanged("IsAngle_45");
      this.RaisePropertyChanged("IsAngle90");
      this.RaisePropertyChanged("IsAngle_90");
    }

    private void RaisePropertyChanged(string propertyName)
    {
      if (this.PropertyChanged == null)
        return;
      this.PropertyChanged((object) this, new PropertyChangedEventArgs(propertyName));
    }

    private bool? Preprocess3StateCheckBoxVal(bool? val)
    {
      bool? nullable;
      // Shifts the three-state cycle for a mixed start: null becomes false, false becomes true,
      // and true becomes null.
      if (!val.HasValue)
        nullable = new bool?(false);
      else
        nullable = !val.Value ? new bool?(true) : new bool?();
      return nullable;
    }
  }
}

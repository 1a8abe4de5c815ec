/*
 * Drives the number-format ribbon group. It keeps a gallery of predefined formats, tracks the
 * format of the current selection and applies formats chosen through ribbon commands. Command
 * handlers set NumberFormat and call Apply, which writes the format to the selection through
 * ExcelLib and raises a selection-changed event. UpdateFromModel works in the other direction: it
 * reads the selection's format and selects the matching gallery entry. Initialize must run before
 * Shutdown or ParentIsReady, because it subscribes to global events and creates the weak reference
 * to the parent.
 */
using ExcelLibInterop;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.Services;
using Spreadsheet.ViewModels.Bindables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
namespace Spreadsheet.ViewModels.Ribbon
{
  public class NumberFormatRibbonViewModel : BindableNumberFormatBase
  {
    /// <summary>
    /// Not changed anywhere in this class, so every internal data change is applied to the
    /// selection.
    /// </summary>
    private bool autoApply = true;
    /// <summary>
    /// Locale identifiers counted as built-in accounting choices by the two "IsPredefined"
    /// properties.
    /// </summary>
    private int[] predefinedLocales = new int[5] {1033, 1, 2, 2057, 1041};
    private int lastUsedLocale = 1033;
    private bool inBrowseForArgs;
    /// <summary>
    /// Weak, so this view model does not keep the parent alive. Shutdown also clears the target,
    /// after which ParentIsReady returns false.
    /// </summary>
    private WeakReference rootViewModel;
    private bool _canApply = true;
    /// <summary>
    /// Stays null until the constructor's dispatcher callback runs, and code that reads it returns
    /// early while it is null.
    /// </summary>
    private List<PredefinedNumberFormatUIData> predefinedNumberFormats = (List<PredefinedNumberFormatUIData>) null;
    private PredefinedNumberFormatUIData predefined_number_format;

    public bool CanApplyPredefinedNumberFormat
    {
      get => this._canApply;
      set
      {
        if (value == this._canApply)
          return;
        this._canApply = value;
        this.OnPropertyChanged(nameof (CanApplyPredefinedNumberFormat));
      }
    }

    public List<PredefinedNumberFormatUIData> PredefinedNumberFormats
    {
      get => this.predefinedNumberFormats;
      private set
      {
        if (value == this.predefinedNumberFormats)
          return;
        this.predefinedNumberFormats = value;
        this.OnPropertyChanged(nameof (PredefinedNumberFormats));
      }
    }

    public string AccountingUSD => this.GetCurrencyName(1033);

    public string AccountingEUR1
    {
      get => OfficeSuite.Localization.LocalizersRegistry.Localize("EUR1");
    }

    public string AccountingEUR2
    {
      get => OfficeSuite.Localization.LocalizersRegistry.Localize("EUR2");
    }

    public string AccountingUK => this.GetCurrencyName(2057);

    public string AccountingJPN => this.GetCurrencyName(1041);

    public string AccountingCurrentLocale
    {
      get => this.GetCurrencyName(CultureInfo.CurrentCulture.LCID);
    }

    public bool IsCurrentLocalePredefined
    {
      get
      {
        return ((IEnumerable<int>) this.predefinedLocales).Contains<int>(CultureInfo.CurrentCulture.LCID);
      }
    }

    /// <summary>
    /// Label for the last-used accounting locale, shown as the currency symbol followed by the
    /// culture name.
    /// </summary>
    public string AccountingLastUsed => this.GetCurrencyName(this.lastUsedLocale);

    public bool IsLastUsedLocalePredefined
    {
      get
      {
        // True for any value below 100, for a locale in predefinedLocales, or for the current
        // culture. For example, 1041 is true because it is in the list.
        return this.lastUsedLocale < 100 || ((IEnumerable<int>) this.predefinedLocales).Contains<int>(this.lastUsedLocale) || this.lastUsedLocale == CultureInfo.CurrentCulture.LCID;
      }
    }

    public PredefinedNumberFormatUIData SelectedPredefinedNumberFormat
    {
      get => this.predefined_number_format;
      set
      {
        if (value == this.predefined_number_format)
          return;
        this.predefined_number_format = value;
        this.OnPropertyChanged(nameof (SelectedPredefinedNumberFormat));
      }
    }

    internal int LastUsedLocale
    {
      get => this.lastUsedLocale;
      set
      {
        if (this.lastUsedLocale == value)
          return;
        this.lastUsedLocale = value;
        // Both dependent labels are refreshed because they are derived from this value.
        this.OnPropertyChanged("AccountingLastUsed");
        this.OnPropertyChanged("IsLastUsedLocalePredefined");
      }
    }

    public NumberFormatRibbonViewModel()
    {
      // Built at Loaded priority on the dispatcher, so until then PredefinedNumberFormats is null
      // and UpdateFromModel does nothing.
      System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Delegate) new Action(() =>
      {
        List<PredefinedNumberFormatUIData> numberFormatUiDataList = new List<PredefinedNumberFormatUIData>();
        numberFormatUiDataList.Add(new PredefinedNumberFormatUIData("Label_NumGeneral", "", ExcelLibInterop.NumberFormat.General(), false));
        numberFormatUiDataList.Add(new PredefinedNumberFormatUIData("Label_NumNumber", "number", ExcelLibInterop.NumberFormat.Number(2, false, 0), false));
        numberFormatUiDataList.Add(new PredefinedNumberFormatUIData("Label_NumCurrency", "Label_NumCurrency", ExcelLibInterop.NumberFormat.Currency(CultureInfo.CurrentCulture.LCID, 2, 0), false));
        numberFormatUiDataList.Add(new PredefinedNumberFormatUIData("Label_NumAccounting", "Label_NumAccounting", ExcelLibInterop.NumberFormat.Accounting(CultureInfo.CurrentCulture.LCID, 2), false));
        numberFormatUiDataList.Add(new PredefinedNumberFormatUIData("Label_NumDate", "Label_NumDate", ExcelLibInterop.NumberFormat.Date((string) null), false));
        numberFormatUiDataList.Add(new PredefinedNumberFormatUIData("Label_NumTime", "Label_NumTime", ExcelLibInterop.NumberFormat.Time((string) null), false));
        numberFormatUiDataList.Add(new PredefinedNumberFormatUIData("Label_NumPercentage", "Label_NumPercentage", ExcelLibInterop.NumberFormat.Percentage(0), false));
        numberFormatUiDataList.Add(new PredefinedNumberFormatUIData("Label_FractionNumberFormat", "Label_FractionNumberFormat", ExcelLibInterop.NumberFormat.Fraction("# ?/?"), false));
        numberFormatUiDataList.Add(new PredefinedNumberFormatUIData("Label_NumScientific", "Label_NumScientific", ExcelLibInterop.NumberFormat.Scientific(2), false));
        numberFormatUiDataList.Add(new PredefinedNumberFormatUIData("Label_NumText", "Label_NumText", ExcelLibInterop.NumberFormat.Text(), false));
        // An entry with null fields and the flag set to true, placed between the formats and the
        // final entry. A selected entry with a null NumberFormat opens the Format Cells dialog
        // instead of applying a format.
        numberFormatUiDataList.Add(new PredefinedNumberFormatUIData((string) null, (string) null, (ExcelLibInterop.NumberFormat) null, true));
        numberFormatUiDataList.Add(new PredefinedNumberFormatUIData("MoreNumberFormats"));
        this.PredefinedNumberFormats = numberFormatUiDataList;
      }));
    }

    public void Initialize(ExcelViewModel parent)
    {
      base.Initialize(parent);
      // Both selection events go to the same handler, so a single selection change can refresh the
      // gallery twice.
      GlobalControlEvents.SelectionDidChange += new SelectionChangedEventHandler(this.OnSelectionChanged);
      GlobalControlEvents.SelectionChanged += new SelectionChangedEventHandler(this.OnSelectionChanged);
      GlobalControlEvents.BrowseForArgFinished += new BrowseForArgFinishedEventHandler(this.OnBrowseForArgFinished);
      GlobalControlEvents.BrowseForArgStarted += new BrowseForArgStartedEventHandler(this.OnBrowseForArgStarted);
      this.rootViewModel = new WeakReference((object) parent, false);
    }

    public void Shutdown(ExcelViewModel parent)
    {
      GlobalControlEvents.SelectionDidChange -= new SelectionChangedEventHandler(this.OnSelectionChanged);
      GlobalControlEvents.SelectionChanged -= new SelectionChangedEventHandler(this.OnSelectionChanged);
      GlobalControlEvents.BrowseForArgFinished -= new BrowseForArgFinishedEventHandler(this.OnBrowseForArgFinished);
      GlobalControlEvents.BrowseForArgStarted -= new BrowseForArgStartedEventHandler(this.OnBrowseForArgStarted);
      // Assumes Initialize has run first; otherwise rootViewModel is null and this line throws.
      this.rootViewModel.Target = (object) null;
    }

    protected bool ParentIsReady()
    {
      return this.rootViewModel.Target is ExcelViewModel target && target.CanExecuteCommands();
    }

    private void UpdateFromModel()
    {
      if (this.PredefinedNumberFormats == null)
        return;
      ExcelLibInterop.NumberFormat original = (ExcelLibInterop.NumberFormat) null;
      Format selection_format;
      // If reading fails, or the selection has no number format, an empty NumberFormat is used so
      // that Set and the type comparison below still have a value.
      if (ExcelLibInterop.ExcelLib.GetSelectionFormat(out selection_format))
        original = selection_format.NumberFormat;
      if (original == null)
        original = new ExcelLibInterop.NumberFormat();
      this.Set(original);
      // True unless the selection's UI data marks it as time, and read null-safely because
      // selection_format may be null.
      bool flag = !(selection_format?.NumberFormat?.UIData?.IsTime ?? false);
      foreach (PredefinedNumberFormatUIData numberFormat in this.predefinedNumberFormats)
      {
        numberFormat.ShouldUpdateFromModel = true;
        // For non-time types the last matching entry wins, and with no match the previous
        // selection stays. For eftTime entries the flag alternates: the first matching entry is
        // selected when the selection is not flagged as time, and the second is selected when it
        // is.
        if (numberFormat.NumberFormat?.Type == original.Type)
        {
          if (original.Type == EFormatTypes.eftTime)
          {
            if (flag)
            {
              this.SelectedPredefinedNumberFormat = numberFormat;
              flag = false;
            }
            else
              flag = true;
          }
          else
            this.SelectedPredefinedNumberFormat = numberFormat;
        }
      }
    }

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
    {
      // Re-reads the model only when the event reports a change, but still marks every entry to
      // update from the model.
      if (args.Changed)
        this.UpdateFromModel();
      if (this.PredefinedNumberFormats == null)
        return;
      foreach (PredefinedNumberFormatUIData numberFormat in this.predefinedNumberFormats)
        numberFormat.ShouldUpdateFromModel = true;
    }

    protected override void OnInternalDataChanged()
    {
      if (this.autoApply)
        this.Apply();
      // The format reaches the selection before the base class reports the change.
      base.OnInternalDataChanged();
    }

    protected void Apply()
    {
      ExcelLib.ApplySelectionFormat(new Format()
      {
        NumberFormat = this.NumberFormat
      });
      // Tells other listeners that the selection's formatting changed.
      GlobalControlEvents.OnSelectionChanged((object) this, new SelectionChangedEventArgs(false, false));
    }

    internal void DoApplyPredefinedNumberFormat(object sender, ExecutedRoutedEventArgs e)
    {
      if (e.Parameter == null)
        return;
      // "#do#" applies the chosen entry and "#dont#" only resyncs; any other string, or a
      // non-string, does nothing.
      string parameter = e.Parameter as string;
      if (parameter == "#do#")
      {
        if (this.SelectedPredefinedNumberFormat != null)
        {
          if (this.SelectedPredefinedNumberFormat.NumberFormat != null)
          {
            ExcelLib.ApplySelectionFormat(new Format()
            {
              NumberFormat = this.SelectedPredefinedNumberFormat.NumberFormat
            });
            GlobalControlEvents.OnSelectionChanged((object) this, new SelectionChangedEventArgs(false, false));
          }
          else
            ExcelApp.ExcelCommands.FormatCellsDialog.Execute((object) null, (IInputElement) (UIElement) sender);
        }
        // Runs after both branches, so the gallery selection matches the cells even after the
        // dialog path or a failed apply, and focus returns to the main view.
        this.UpdateFromModel();
        GlobalControlEvents.OnMainViewShouldTakeFocus((object) this, EventArgs.Empty);
      }
      else
      {
        if (!(parameter == "#dont#"))
          return;
        this.UpdateFromModel();
        GlobalControlEvents.OnMainViewShouldTakeFocus((object) this, EventArgs.Empty);
      }
    }

    internal void DoDecreaseDecimal(object sender, ExecutedRoutedEventArgs e)
    {
      // The library returns false when the change cannot be made, and the user hears a beep
      // instead.
      if (ExcelLib.ChangeDecimalPlacesOfSelection(-1))
        return;
      SystemSounds.Beep.Play();
    }

    internal void DoIncreaseDecimal(object sender, ExecutedRoutedEventArgs e)
    {
      if (ExcelLib.ChangeDecimalPlacesOfSelection(1))
        return;
      SystemSounds.Beep.Play();
    }

    internal void DoSetPredefinedCommaStyle(object sender, ExecutedRoutedEventArgs e)
    {
      this.NumberFormat = ExcelLibInterop.NumberFormat.Accounting("", 2);
      this.Apply();
    }

    internal void DoSetPredefinedAccounting(object sender, ExecutedRoutedEventArgs e)
    {
      // The parameter must be a numeric string: -2 means the last-used locale, -1 the current
      // culture, and any other number is used as an LCID. A null or non-numeric parameter makes
      // int.Parse throw.
      int lcid = int.Parse(e.Parameter as string);
      if (lcid == -2)
        this.NumberFormat = ExcelLibInterop.NumberFormat.Accounting(this.lastUsedLocale, 2);
      else if (lcid == -1)
        this.NumberFormat = ExcelLibInterop.NumberFormat.Accounting(CultureInfo.CurrentCulture.LCID, 2);
      else
        this.NumberFormat = ExcelLibInterop.NumberFormat.Accounting(lcid, 2);
      this.Apply();
    }

    internal void DoMoreAccounting(object sender, ExecutedRoutedEventArgs e)
    {
      // The dialog opens on the last-used locale. A cancelled dialog or a null result applies
      // nothing, and lastUsedLocale is not updated here.
      MoreAccountingFormatsDialog dialog = new MoreAccountingFormatsDialog(this.lastUsedLocale);
      if (!DialogService.ShowDialog(dialog, null).GetValueOrDefault())
        return;
      this.NumberFormat = dialog.Format.NumberFormat;
      this.Apply();
    }

    internal void DoSetPercentageFormat(object sender, ExecutedRoutedEventArgs e)
    {
      this.NumberFormat = this.GenerateFormat(EFormatTypes.eftPercent);
      this.Apply();
    }

    internal void DoSetDefaultAccountingFormat(object sender, ExecutedRoutedEventArgs e)
    {
      this.NumberFormat = ExcelLibInterop.NumberFormat.Accounting(CultureInfo.CurrentCulture.LCID, 2);
      this.Apply();
    }

    internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.CanExecute();
      // Copies the same answer into CanApplyPredefinedNumberFormat so that the gallery's enabled
      // state follows command availability.
      this.CanApplyPredefinedNumberFormat = e.CanExecute;
    }

    private bool CanExecute()
    {
      // Disabled during a long operation, while a formula argument is being browsed, while the
      // formula box is being edited, or when the library refuses cell formatting.
      return !ViewModelsFactory.DocumentViewModel.IsInLongOperation && !this.inBrowseForArgs && ExcelLib.CanApplyCellFormat() && !ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited;
    }

    private void OnBrowseForArgStarted(object sender, EventArgs e) => this.inBrowseForArgs = true;

    private void OnBrowseForArgFinished(object sender, EventArgs e) => this.inBrowseForArgs = false;

    private string GetCurrencyName(int lcid)
    {
      CultureInfo cultureInfo = CultureInfo.GetCultureInfo(lcid);
      // Builds the label as the culture's currency symbol, a space, and its display name.
      return cultureInfo != null ? cultureInfo.NumberFormat.CurrencySymbol + " " + cultureInfo.DisplayName : string.Empty;
    }

    internal void DoNumberFormatWTwoPlaces(object sender, ExecutedRoutedEventArgs e)
    {
      this.setNumberFormatStyle(ExcelLibInterop.NumberFormat.Number(2, false, 0));
    }

    internal void DoApplyDefaultTimeFormat(object sender, ExecutedRoutedEventArgs e)
    {
      this.setNumberFormatStyle(ExcelLibInterop.NumberFormat.Time("HH:MM AM/PM"));
    }

    internal void DoDateFormatDDMMYYYY(object sender, ExecutedRoutedEventArgs e)
    {
      this.setNumberFormatStyle(ExcelLibInterop.NumberFormat.Date("dd/mm/yyyy"));
    }

    internal void DoApplyDefaultCurrencyFormat(object sender, ExecutedRoutedEventArgs e)
    {
      this.setNumberFormatStyle(ExcelLibInterop.NumberFormat.Currency(CultureInfo.CurrentCulture.LCID, 2, 3));
    }

    internal void DoApplyDefaultPercentageFormat(object sender, ExecutedRoutedEventArgs e)
    {
      this.setNumberFormatStyle(ExcelLibInterop.NumberFormat.Percentage(0));
    }

    internal void DoApplyDefaultScientificFormat(object sender, ExecutedRoutedEventArgs e)
    {
      this.setNumberFormatStyle(ExcelLibInterop.NumberFormat.Scientific(2));
    }

    internal void DoApplyGeneralFormat(object sender, ExecutedRoutedEventArgs e)
    {
      this.setNumberFormatStyle(ExcelLibInterop.NumberFormat.General());
    }

    private void setNumberFormatStyle(ExcelLibInterop.NumberFormat format)
    {
      // Unlike the other command handlers, this one also re-reads the model afterwards, so the
      // gallery shows the newly applied format.
      this.NumberFormat = format;
      this.Apply();
      this.UpdateFromModel();
    }
  }
}

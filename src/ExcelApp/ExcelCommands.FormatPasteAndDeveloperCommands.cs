/*
 * Exposes a set of WPF RoutedCommand objects as static properties on this part of the partial
 * ExcelCommands class, which derives from OfficeCommandsBase. Every getter is expression-bodied,
 * so reading a property calls a base-class helper each time instead of returning a value held in
 * this class. Whether repeated reads return the same instance is up to that helper. Each call
 * passes a string spelled exactly like its property's name.
 */
using System.Windows.Input;

namespace ExcelApp
{
    public partial class ExcelCommands : MSAppNS.ResourceManagement.OfficeCommandsBase
    {
        /// <summary>
        /// The literal is the key handed to EnsureCommand and matches the property name character
        /// for character. Renaming either one without the other breaks that one-to-one pairing,
        /// which every entry in this list keeps.
        /// </summary>
        public static RoutedCommand ApplyDefaultTimeFormat => EnsureCommand("ApplyDefaultTimeFormat");
        public static RoutedCommand DateFormatDDMMYYYY => EnsureCommand("DateFormatDDMMYYYY");
        public static RoutedCommand ApplyDefaultCurrencyFormat => EnsureCommand("ApplyDefaultCurrencyFormat");
        public static RoutedCommand ApplyDefaultPercentageFormat => EnsureCommand("ApplyDefaultPercentageFormat");
        public static RoutedCommand ApplyDefaultScientificFormat => EnsureCommand("ApplyDefaultScientificFormat");
        public static RoutedCommand ApplyGeneralFormat => EnsureCommand("ApplyGeneralFormat");
        public static RoutedCommand SelectionEnclosedByEmptyCells => EnsureCommand("SelectionEnclosedByEmptyCells");
        public static RoutedCommand CopyFormulaFromCellAboveInActiveCell => EnsureCommand("CopyFormulaFromCellAboveInActiveCell");
        /// <summary>
        /// RepeatRedo is the only property in this block that goes through EnsureManualCommand
        /// instead of EnsureCommand. Switching it to EnsureCommand would change how this command is
        /// obtained, so the choice of helper here is deliberate.
        /// </summary>
        public static RoutedCommand RepeatRedo => EnsureManualCommand("RepeatRedo");
        /// <summary>
        /// Each paste variant gets its own command and key, so a caller picks the behaviour by
        /// choosing the property rather than by passing a parameter.
        /// </summary>
        public static RoutedCommand PasteUseThemeFormatting => EnsureCommand("PasteUseThemeFormatting");
        public static RoutedCommand PasteUseDestinationFormatting => EnsureCommand("PasteUseDestinationFormatting");
        public static RoutedCommand PasteKeepSourceFormatting => EnsureCommand("PasteKeepSourceFormatting");
        public static RoutedCommand PastePicture => EnsureCommand("PastePicture");
        public static RoutedCommand PasteKeepTextOnly => EnsureCommand("PasteKeepTextOnly");
        public static RoutedCommand PasteSpecialOptions => EnsureCommand("PasteSpecialOptions");
        public static RoutedCommand LiveLibLog => EnsureCommand("LiveLibLog");
        public static RoutedCommand DevFileStats => EnsureCommand("DevFileStats");
        public static RoutedCommand RecordChartEditor => EnsureCommand("RecordChartEditor");
        public static RoutedCommand StopRecordChartEditor => EnsureCommand("StopRecordChartEditor");
        public static RoutedCommand ShowChartMacroSideBar => EnsureCommand("ShowChartMacroSideBar");
        /// <summary>
        /// Each format-specific paste has a separate key, each spelled exactly as its property.
        /// </summary>
        public static RoutedCommand PasteDOCXformat => EnsureCommand("PasteDOCXformat");
        public static RoutedCommand PasteRTFformat => EnsureCommand("PasteRTFformat");
        public static RoutedCommand PasteTEXTformat => EnsureCommand("PasteTEXTformat");
        public static RoutedCommand PasteHTMLformat => EnsureCommand("PasteHTMLformat");
        public static RoutedCommand PastePNGformat => EnsureCommand("PastePNGformat");
        public static RoutedCommand PasteJPGformat => EnsureCommand("PasteJPGformat");
        public static RoutedCommand PasteGIFformat => EnsureCommand("PasteGIFformat");
        public static RoutedCommand PasteBMPformat => EnsureCommand("PasteBMPformat");
        public static RoutedCommand PasteEMFformat => EnsureCommand("PasteEMFformat");
        /// <summary>
        /// "PasteEMF2PNGformat" is one key, digit included, not two formats.
        /// </summary>
        public static RoutedCommand PasteEMF2PNGformat => EnsureCommand("PasteEMF2PNGformat");
        public static RoutedCommand FindNextShortcut => EnsureCommand("FindNextShortcut");
        public static RoutedCommand CycleFormulaRelAbsValues => EnsureCommand("CycleFormulaRelAbsValues");
        public static RoutedCommand InsertAutoSumFunction => EnsureCommand("InsertAutoSumFunction");
        public static RoutedCommand OpenDropDown => EnsureCommand("OpenDropDown");
        public static RoutedCommand MacroWindow => EnsureCommand("MacroWindow");
        public static RoutedCommand UndoWindow => EnsureCommand("UndoWindow");
        public static RoutedCommand DeveloperRestore => EnsureCommand("DeveloperRestore");
        public static RoutedCommand SelectCells => EnsureCommand("SelectCells");
        public static RoutedCommand EnterArrayFormula => EnsureCommand("EnterArrayFormula");
        public static RoutedCommand FormulaDeps => EnsureCommand("FormulaDeps");
        public static RoutedCommand HTMLPasteBar => EnsureCommand("HTMLPasteBar");
        /// <summary>
        /// The class is partial, so a property with a name already defined in another part of
        /// ExcelCommands would fail to compile. A new command should use a name not declared
        /// anywhere else.
        /// </summary>
        public static RoutedCommand FBToggleExpandCommand => EnsureCommand("FBToggleExpandCommand");
    }
}

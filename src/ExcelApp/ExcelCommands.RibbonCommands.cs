/*
 * Publishes a long set of WPF RoutedCommand objects as static properties of the partial
 * ExcelCommands class, one property per command name. Every getter follows the same path: it hands
 * a string literal spelled exactly like its own property name to EnsureCommand and returns
 * whatever that call gives back. No fields or other state are kept here, so creating, reusing and
 * describing each command are all left to EnsureCommand. Callers such as XAML bindings or
 * CommandBinding setup reach a command only through these properties, which makes the key strings
 * the real contract.
 */
using System;
using MSAppNS.ResourceManagement;

namespace ExcelApp
{
    public partial class ExcelCommands : OfficeCommandsBase
    {
        /// <summary>
        /// Every property below has the same shape: the literal passed to EnsureCommand is the
        /// property name letter for letter. A rename has to change both together, or the property
        /// and its key drift apart. Because ExcelCommands is partial, none of these property names
        /// can be declared again in another part of the class.
        /// </summary>
        public static System.Windows.Input.RoutedCommand InsertPicture
        {
            get
            {
                // This is a getter, so EnsureCommand runs on every read, not once per type. WPF
                // pairs a CommandBinding with its command by object identity. A handler bound
                // through this property therefore fires only if EnsureCommand returns the same
                // object for the same key each time.
                return EnsureCommand("InsertPicture");
            }
        }
        /// <summary>
        /// InsertChart and InsertChartInNewSheet pass different keys, so they are two separate
        /// commands and a handler for one does not run for the other.
        /// </summary>
        public static System.Windows.Input.RoutedCommand InsertChart
        {
            get
            {
                return EnsureCommand("InsertChart");
            }
        }
        public static System.Windows.Input.RoutedCommand InsertChartInNewSheet
        {
            get
            {
                return EnsureCommand("InsertChartInNewSheet");
            }
        }
        /// <summary>
        /// InsertComment, AddComment and InsertEditDeleteComment further down use three different
        /// keys, so each needs its own binding even if they end up doing similar work.
        /// </summary>
        public static System.Windows.Input.RoutedCommand InsertComment
        {
            get
            {
                return EnsureCommand("InsertComment");
            }
        }
        public static System.Windows.Input.RoutedCommand InsertHyperlink
        {
            get
            {
                return EnsureCommand("InsertHyperlink");
            }
        }
        public static System.Windows.Input.RoutedCommand InsertLineBreak
        {
            get
            {
                return EnsureCommand("InsertLineBreak");
            }
        }
        /// <summary>
        /// This key and the one behind InsertFunction further down differ by one letter.
        /// EnsureCommand therefore receives two separate names, and a binding attached to one
        /// property does not answer the other. Use the name as it stands wherever it is referenced.
        /// </summary>
        public static System.Windows.Input.RoutedCommand InserFunction
        {
            get
            {
                return EnsureCommand("InserFunction");
            }
        }
        /// <summary>
        /// AddName, CreateNamesFromSelection and NameManager are three independent keys. Nothing
        /// here links them, so any grouping of them on a menu comes from whatever binds them.
        /// </summary>
        public static System.Windows.Input.RoutedCommand AddName
        {
            get
            {
                return EnsureCommand("AddName");
            }
        }
        public static System.Windows.Input.RoutedCommand CreateNamesFromSelection
        {
            get
            {
                return EnsureCommand("CreateNamesFromSelection");
            }
        }
        public static System.Windows.Input.RoutedCommand NameManager
        {
            get
            {
                return EnsureCommand("NameManager");
            }
        }
        /// <summary>
        /// Recalculate follows the same pattern as every other property and carries no arguments.
        /// Any data a handler needs must travel with the routed event's parameter, not with this
        /// property.
        /// </summary>
        public static System.Windows.Input.RoutedCommand Recalculate
        {
            get
            {
                return EnsureCommand("Recalculate");
            }
        }
        /// <summary>
        /// Sum is a member of this class, so inside ExcelCommands an unqualified Sum refers to this
        /// RoutedCommand and not to any extension or helper of that name.
        /// </summary>
        public static System.Windows.Input.RoutedCommand Sum
        {
            get
            {
                return EnsureCommand("Sum");
            }
        }
        /// <summary>
        /// Financial, Logical, Text, DateTime, Reference and Math are six keys in a run that share
        /// no code. Each one resolves on its own through EnsureCommand.
        /// </summary>
        public static System.Windows.Input.RoutedCommand Financial
        {
            get
            {
                return EnsureCommand("Financial");
            }
        }
        public static System.Windows.Input.RoutedCommand Logical
        {
            get
            {
                return EnsureCommand("Logical");
            }
        }
        /// <summary>
        /// Text, like Sum, Count, Max and Min, is a property of this class. Inside ExcelCommands,
        /// those simple names bind to these commands before anything imported by a using directive.
        /// </summary>
        public static System.Windows.Input.RoutedCommand Text
        {
            get
            {
                return EnsureCommand("Text");
            }
        }
        /// <summary>
        /// Inside ExcelCommands, a plain DateTime now means this property, which shadows
        /// System.DateTime even with using System in place. Code in this class has to write
        /// System.DateTime.Now in full, or member lookup finds a RoutedCommand instead.
        /// </summary>
        public static System.Windows.Input.RoutedCommand DateTime
        {
            get
            {
                return EnsureCommand("DateTime");
            }
        }
        public static System.Windows.Input.RoutedCommand Reference
        {
            get
            {
                return EnsureCommand("Reference");
            }
        }
        /// <summary>
        /// Math likewise hides System.Math within this class. A call such as Math.Max(a, b) written
        /// here resolves Math to this RoutedCommand property and fails to compile, so it must be
        /// spelled System.Math.Max. Max and Min are also members of this class.
        /// </summary>
        public static System.Windows.Input.RoutedCommand Math
        {
            get
            {
                return EnsureCommand("Math");
            }
        }
        /// <summary>
        /// AddComment, EditComment, DeleteComment, PrevComment and NextComment each map to a
        /// separate key. PrevComment is abbreviated in both the property and the key string.
        /// </summary>
        public static System.Windows.Input.RoutedCommand AddComment
        {
            get
            {
                return EnsureCommand("AddComment");
            }
        }

        public static System.Windows.Input.RoutedCommand EditComment
        {
            get
            {
                return EnsureCommand("EditComment");
            }
        }

        public static System.Windows.Input.RoutedCommand DeleteComment
        {
            get
            {
                return EnsureCommand("DeleteComment");
            }
        }
        public static System.Windows.Input.RoutedCommand PrevComment
        {
            get
            {
                return EnsureCommand("PrevComment");
            }
        }
        public static System.Windows.Input.RoutedCommand NextComment
        {
            get
            {
                return EnsureCommand("NextComment");
            }
        }
        /// <summary>
        /// Zoom is one of five zoom-related keys in this class, along with ZoomUI, ZoomIn,
        /// IncreaseZoom and DecreaseZoom. All five are distinct strings and so distinct commands.
        /// </summary>
        public static System.Windows.Input.RoutedCommand Zoom
        {
            get
            {
                return EnsureCommand("Zoom");
            }
        }
        /// <summary>
        /// Freeze, Gridlines and Headings are plain keys with no state attached here. Any on or off
        /// state a toggle button shows has to come from elsewhere.
        /// </summary>
        public static System.Windows.Input.RoutedCommand Freeze
        {
            get
            {
                return EnsureCommand("Freeze");
            }
        }

        public static System.Windows.Input.RoutedCommand Gridlines
        {
            get
            {
                return EnsureCommand("Gridlines");
            }
        }
        public static System.Windows.Input.RoutedCommand Headings
        {
            get
            {
                return EnsureCommand("Headings");
            }
        }

        /// <summary>
        /// A split button gets its own key, separate from the keys of the items around it. Binding
        /// UnderlineSplitButton therefore does nothing for Underline or DoubleUnderline, and each
        /// needs its own handler.
        /// </summary>
        public static System.Windows.Input.RoutedCommand UnderlineSplitButton
        {
            get
            {
                return EnsureCommand("UnderlineSplitButton");
            }
        }
        public static System.Windows.Input.RoutedCommand Underline
        {
            get
            {
                return EnsureCommand("Underline");
            }
        }
        public static System.Windows.Input.RoutedCommand DoubleUnderline
        {
            get
            {
                return EnsureCommand("DoubleUnderline");
            }
        }
        /// <summary>
        /// BordersSplitButton is keyed apart from the border commands that follow. OutsideBorders
        /// and ThickBoxBorders appear much later in the file but are part of the same set of border
        /// keys.
        /// </summary>
        public static System.Windows.Input.RoutedCommand BordersSplitButton
        {
            get
            {
                return EnsureCommand("BordersSplitButton");
            }
        }
        public static System.Windows.Input.RoutedCommand BottomBorder
        {
            get
            {
                return EnsureCommand("BottomBorder");
            }
        }

        public static System.Windows.Input.RoutedCommand TopBorder
        {
            get
            {
                return EnsureCommand("TopBorder");
            }
        }

        public static System.Windows.Input.RoutedCommand LeftBorder
        {
            get
            {
                return EnsureCommand("LeftBorder");
            }
        }

        public static System.Windows.Input.RoutedCommand RightBorder
        {
            get
            {
                return EnsureCommand("RightBorder");
            }
        }

        /// <summary>
        /// NoBorder and AllBorders are separate keys from the four single-edge commands above them.
        /// Each of the six border commands in this run resolves independently.
        /// </summary>
        public static System.Windows.Input.RoutedCommand NoBorder
        {
            get
            {
                return EnsureCommand("NoBorder");
            }
        }

        public static System.Windows.Input.RoutedCommand AllBorders
        {
            get
            {
                return EnsureCommand("AllBorders");
            }
        }

        /// <summary>
        /// AlignTop, AlignVCenter and AlignBottom form a run of three keys. AlignVCenter is
        /// abbreviated in both its name and its string.
        /// </summary>
        public static System.Windows.Input.RoutedCommand AlignTop
        {
            get
            {
                return EnsureCommand("AlignTop");
            }
        }


        public static System.Windows.Input.RoutedCommand AlignVCenter
        {
            get
            {
                return EnsureCommand("AlignVCenter");
            }
        }
        public static System.Windows.Input.RoutedCommand AlignBottom
        {
            get
            {
                return EnsureCommand("AlignBottom");
            }
        }
        /// <summary>
        /// ToggleMergeAndCenter and ToggleWrapText carry Toggle in their keys, but nothing here
        /// stores whether the toggle is on. Only the name reaches EnsureCommand.
        /// </summary>
        public static System.Windows.Input.RoutedCommand ToggleMergeAndCenter
        {
            get
            {
                return EnsureCommand("ToggleMergeAndCenter");
            }
        }
        public static System.Windows.Input.RoutedCommand ToggleWrapText
        {
            get
            {
                return EnsureCommand("ToggleWrapText");
            }
        }
        /// <summary>
        /// AccountingFormatButton and PercentageFormatButton keep the Button suffix inside the key
        /// string itself, so references must include it.
        /// </summary>
        public static System.Windows.Input.RoutedCommand AccountingFormatButton
        {
            get
            {
                return EnsureCommand("AccountingFormatButton");
            }
        }
        public static System.Windows.Input.RoutedCommand PercentageFormatButton
        {
            get
            {
                return EnsureCommand("PercentageFormatButton");
            }
        }
        /// <summary>
        /// The clipboard commands are keyed PasteButton, CutButton and CopyButton, with the suffix,
        /// not by the bare verbs. A lookup by Paste, Cut or Copy would be a different key.
        /// </summary>
        public static System.Windows.Input.RoutedCommand PasteButton
        {
            get
            {
                return EnsureCommand("PasteButton");
            }
        }
        public static System.Windows.Input.RoutedCommand CutButton
        {
            get
            {
                return EnsureCommand("CutButton");
            }
        }
        public static System.Windows.Input.RoutedCommand CopyButton
        {
            get
            {
                return EnsureCommand("CopyButton");
            }
        }
        /// <summary>
        /// InsertSplitButton is keyed apart from InsertRows, InsertColumns and InsertSheet below
        /// it, following the same split-button pattern as underline and borders.
        /// </summary>
        public static System.Windows.Input.RoutedCommand InsertSplitButton
        {
            get
            {
                return EnsureCommand("InsertSplitButton");
            }
        }
        public static System.Windows.Input.RoutedCommand InsertRows
        {
            get
            {
                return EnsureCommand("InsertRows");
            }
        }
        public static System.Windows.Input.RoutedCommand InsertColumns
        {
            get
            {
                return EnsureCommand("InsertColumns");
            }
        }
        public static System.Windows.Input.RoutedCommand InsertSheet
        {
            get
            {
                return EnsureCommand("InsertSheet");
            }
        }
        /// <summary>
        /// DeleteSplitButton and its DeleteRows, DeleteColumns and DeleteSheet items are four
        /// separate keys, mirroring the insert group above.
        /// </summary>
        public static System.Windows.Input.RoutedCommand DeleteSplitButton
        {
            get
            {
                return EnsureCommand("DeleteSplitButton");
            }
        }
        public static System.Windows.Input.RoutedCommand DeleteRows
        {
            get
            {
                return EnsureCommand("DeleteRows");
            }
        }
        public static System.Windows.Input.RoutedCommand DeleteColumns
        {
            get
            {
                return EnsureCommand("DeleteColumns");
            }
        }
        public static System.Windows.Input.RoutedCommand DeleteSheet
        {
            get
            {
                return EnsureCommand("DeleteSheet");
            }
        }
        /// <summary>
        /// AutoFitButton keeps its suffix in the key. RenameSheet, below it, is a plain key like
        /// the rest.
        /// </summary>
        public static System.Windows.Input.RoutedCommand AutoFitButton
        {
            get
            {
                return EnsureCommand("AutoFitButton");
            }
        }
        public static System.Windows.Input.RoutedCommand RenameSheet
        {
            get
            {
                return EnsureCommand("RenameSheet");
            }
        }
        /// <summary>
        /// This key spells Unhide with a lowercase h, while the keys below use UnHide. The strings
        /// differ, so a reference must match each spelling exactly.
        /// </summary>
        public static System.Windows.Input.RoutedCommand HideUnhideSplitButton
        {
            get
            {
                return EnsureCommand("HideUnhideSplitButton");
            }
        }
        public static System.Windows.Input.RoutedCommand HideRows
        {
            get
            {
                return EnsureCommand("HideRows");
            }
        }
        public static System.Windows.Input.RoutedCommand HideColumns
        {
            get
            {
                return EnsureCommand("HideColumns");
            }
        }
        public static System.Windows.Input.RoutedCommand UnHideRows
        {
            get
            {
                return EnsureCommand("UnHideRows");
            }
        }
        public static System.Windows.Input.RoutedCommand UnHideColumns
        {
            get
            {
                return EnsureCommand("UnHideColumns");
            }
        }
        /// <summary>
        /// ConditionalFormatting starts the run of rule keys. The names HighlightCellRulles,
        /// GreatherThan and Betweeen are used as they stand, and their literals carry the same
        /// letters, so XAML and code must reference them with exactly that spelling.
        /// </summary>
        public static System.Windows.Input.RoutedCommand ConditionalFormatting
        {
            get
            {
                return EnsureCommand("ConditionalFormatting");
            }
        }
        public static System.Windows.Input.RoutedCommand HighlightCellRulles
        {
            get
            {
                return EnsureCommand("HighlightCellRulles");
            }
        }
        /// <summary>
        /// GreatherThan, LessThan, Betweeen and EqualTo are separate from the filter keys near the
        /// end of the file, such as GreaterFilter and EqualFilter. A handler bound to one set does
        /// not receive the other.
        /// </summary>
        public static System.Windows.Input.RoutedCommand GreatherThan
        {
            get
            {
                return EnsureCommand("GreatherThan");
            }
        }
        public static System.Windows.Input.RoutedCommand LessThan
        {
            get
            {
                return EnsureCommand("LessThan");
            }
        }
        public static System.Windows.Input.RoutedCommand Betweeen
        {
            get
            {
                return EnsureCommand("Betweeen");
            }
        }
        public static System.Windows.Input.RoutedCommand EqualTo
        {
            get
            {
                return EnsureCommand("EqualTo");
            }
        }
        /// <summary>
        /// AutoSumSplitButton is keyed apart from Sum, which is declared earlier, and from Average,
        /// Count, Max, Min and Median, which follow it.
        /// </summary>
        public static System.Windows.Input.RoutedCommand AutoSumSplitButton
        {
            get
            {
                return EnsureCommand("AutoSumSplitButton");
            }
        }
        public static System.Windows.Input.RoutedCommand Average
        {
            get
            {
                return EnsureCommand("Average");
            }
        }
        public static System.Windows.Input.RoutedCommand Count
        {
            get
            {
                return EnsureCommand("Count");
            }
        }
        public static System.Windows.Input.RoutedCommand Max
        {
            get
            {
                return EnsureCommand("Max");
            }
        }
        public static System.Windows.Input.RoutedCommand Min
        {
            get
            {
                return EnsureCommand("Min");
            }
        }
        public static System.Windows.Input.RoutedCommand Median
        {
            get
            {
                return EnsureCommand("Median");
            }
        }
        /// <summary>
        /// ClearSplitButton heads four clear keys: ClearAll, ClearFormats, ClearContents and
        /// ClearHyperlinks. Each is resolved separately.
        /// </summary>
        public static System.Windows.Input.RoutedCommand ClearSplitButton
        {
            get
            {
                return EnsureCommand("ClearSplitButton");
            }
        }
        public static System.Windows.Input.RoutedCommand ClearAll
        {
            get
            {
                return EnsureCommand("ClearAll");
            }
        }
        public static System.Windows.Input.RoutedCommand ClearFormats
        {
            get
            {
                return EnsureCommand("ClearFormats");
            }
        }
        public static System.Windows.Input.RoutedCommand ClearContents
        {
            get
            {
                return EnsureCommand("ClearContents");
            }
        }
        public static System.Windows.Input.RoutedCommand ClearHyperlinks
        {
            get
            {
                return EnsureCommand("ClearHyperlinks");
            }
        }
        /// <summary>
        /// Filter and Sort are distinct from the later keys Filters, ClearFilter, SortAscending,
        /// SortDescending and CustomSort. Filter and Filters differ only by a trailing s, so they
        /// are still different commands.
        /// </summary>
        public static System.Windows.Input.RoutedCommand Filter
        {
            get
            {
                return EnsureCommand("Filter");
            }
        }
        public static System.Windows.Input.RoutedCommand Sort
        {
            get
            {
                return EnsureCommand("Sort");
            }
        }
        /// <summary>
        /// Goto is written with a lowercase t in both the property name and the key string.
        /// </summary>
        public static System.Windows.Input.RoutedCommand Goto
        {
            get
            {
                return EnsureCommand("Goto");
            }
        }
        /// <summary>
        /// ZoomUI is keyed apart from Zoom, so binding one of them leaves the other unhandled.
        /// </summary>
        public static System.Windows.Input.RoutedCommand ZoomUI
        {
            get
            {
                return EnsureCommand("ZoomUI");
            }
        }
        /// <summary>
        /// FontIncrease and FontDecrease are a pair of keys. Any step size for the change lives
        /// with whatever handles them, not here.
        /// </summary>
        public static System.Windows.Input.RoutedCommand FontIncrease
        {
            get
            {
                return EnsureCommand("FontIncrease");
            }
        }
        public static System.Windows.Input.RoutedCommand FontDecrease
        {
            get
            {
                return EnsureCommand("FontDecrease");
            }
        }
        /// <summary>
        /// OutsideBorders and ThickBoxBorders extend the border keys declared earlier but have no
        /// split-button entry of their own in this class.
        /// </summary>
        public static System.Windows.Input.RoutedCommand OutsideBorders
        {
            get
            {
                return EnsureCommand("OutsideBorders");
            }
        }
        public static System.Windows.Input.RoutedCommand ThickBoxBorders
        {
            get
            {
                return EnsureCommand("ThickBoxBorders");
            }
        }
        /// <summary>
        /// TopBottomAverageRules, ClearRulesFromSheet and ManageRules continue the rule keys that
        /// began with ConditionalFormatting.
        /// </summary>
        public static System.Windows.Input.RoutedCommand TopBottomAverageRules
        {
            get
            {
                return EnsureCommand("TopBottomAverageRules");
            }
        }
        public static System.Windows.Input.RoutedCommand ClearRulesFromSheet
        {
            get
            {
                return EnsureCommand("ClearRulesFromSheet");
            }
        }
        public static System.Windows.Input.RoutedCommand ManageRules
        {
            get
            {
                return EnsureCommand("ManageRules");
            }
        }
        /// <summary>
        /// CancelEditing, CommitEditing and CancelOperation are three separate keys, so cancelling
        /// an edit and cancelling an operation reach different handlers.
        /// </summary>
        public static System.Windows.Input.RoutedCommand CancelEditing
        {
            get
            {
                return EnsureCommand("CancelEditing");
            }
        }
        public static System.Windows.Input.RoutedCommand CommitEditing
        {
            get
            {
                return EnsureCommand("CommitEditing");
            }
        }
        /// <summary>
        /// This is the correctly spelled twin of InserFunction. Because the strings differ, both
        /// commands exist side by side and must be bound separately.
        /// </summary>
        public static System.Windows.Input.RoutedCommand InsertFunction
        {
            get
            {
                return EnsureCommand("InsertFunction");
            }
        }
        public static System.Windows.Input.RoutedCommand CancelOperation
        {
            get
            {
                return EnsureCommand("CancelOperation");
            }
        }
        /// <summary>
        /// DecreaseZoom and IncreaseZoom sit beside Zoom, ZoomUI and ZoomIn as further distinct
        /// zoom keys.
        /// </summary>
        public static System.Windows.Input.RoutedCommand DecreaseZoom
        {
            get
            {
                return EnsureCommand("DecreaseZoom");
            }
        }
        public static System.Windows.Input.RoutedCommand IncreaseZoom
        {
            get
            {
                return EnsureCommand("IncreaseZoom");
            }
        }
        /// <summary>
        /// FirstSheet, PreviousSheet, NextSheet and LastSheet are four navigation keys. What
        /// happens when there is no previous or next sheet is up to their handlers.
        /// </summary>
        public static System.Windows.Input.RoutedCommand FirstSheet
        {
            get
            {
                return EnsureCommand("FirstSheet");
            }
        }
        public static System.Windows.Input.RoutedCommand PreviousSheet
        {
            get
            {
                return EnsureCommand("PreviousSheet");
            }
        }
        public static System.Windows.Input.RoutedCommand NextSheet
        {
            get
            {
                return EnsureCommand("NextSheet");
            }
        }
        public static System.Windows.Input.RoutedCommand LastSheet
        {
            get
            {
                return EnsureCommand("LastSheet");
            }
        }

        /// <summary>
        /// ZoomIn has no ZoomOut counterpart among these properties. DecreaseZoom is a differently
        /// named key.
        /// </summary>
        public static System.Windows.Input.RoutedCommand ZoomIn
        {
            get
            {
                return EnsureCommand("ZoomIn");
            }
        }

        /// <summary>
        /// ColumnWidth and RowHeight are keys only, and no size value travels with them.
        /// </summary>
        public static System.Windows.Input.RoutedCommand ColumnWidth
        {
            get
            {
                return EnsureCommand("ColumnWidth");
            }
        }
        public static System.Windows.Input.RoutedCommand RowHeight
        {
            get
            {
                return EnsureCommand("RowHeight");
            }
        }

        /// <summary>
        /// AddSheet and InsertSheet are two different keys, so each command needs its own binding.
        /// </summary>
        public static System.Windows.Input.RoutedCommand AddSheet
        {
            get
            {
                return EnsureCommand("AddSheet");
            }
        }
        /// <summary>
        /// SaveAsicture, SaveChartasImage and SaveAsPicture are three distinct strings.
        /// SaveAsicture and SaveAsPicture differ by one letter, and a binding on one does not serve
        /// the other. SaveChartasImage has a lowercase 'as' in both name and literal.
        /// </summary>
        public static System.Windows.Input.RoutedCommand SaveAsicture
        {
            get
            {
                return EnsureCommand("SaveAsicture");
            }
        }
        public static System.Windows.Input.RoutedCommand SaveChartasImage
        {
            get
            {
                return EnsureCommand("SaveChartasImage");
            }
        }

        /// <summary>
        /// ChangeChartType and FormatChart follow the same pattern as every other command in the
        /// class.
        /// </summary>
        public static System.Windows.Input.RoutedCommand ChangeChartType
        {
            get
            {
                return EnsureCommand("ChangeChartType");
            }
        }

        public static System.Windows.Input.RoutedCommand FormatChart
        {
            get
            {
                return EnsureCommand("FormatChart");
            }
        }
        public static System.Windows.Input.RoutedCommand SaveAsPicture
        {
            get
            {
                return EnsureCommand("SaveAsPicture");
            }
        }
        /// <summary>
        /// The singular keys InsertColumn, DeleteColumn, HideColumn, UnHideColumn, HideRow and
        /// UnHideRow each have a plural partner declared earlier, such as InsertColumns or
        /// HideRows. Singular and plural are different strings, so each pair is two commands.
        /// </summary>
        public static System.Windows.Input.RoutedCommand InsertColumn
        {
            get
            {
                return EnsureCommand("InsertColumn");
            }
        }
        public static System.Windows.Input.RoutedCommand DeleteColumn
        {
            get
            {
                return EnsureCommand("DeleteColumn");
            }
        }
        public static System.Windows.Input.RoutedCommand HideColumn
        {
            get
            {
                return EnsureCommand("HideColumn");
            }
        }
        public static System.Windows.Input.RoutedCommand UnHideColumn
        {
            get
            {
                return EnsureCommand("UnHideColumn");
            }
        }
        public static System.Windows.Input.RoutedCommand HideRow
        {
            get
            {
                return EnsureCommand("HideRow");
            }
        }
        public static System.Windows.Input.RoutedCommand UnHideRow
        {
            get
            {
                return EnsureCommand("UnHideRow");
            }
        }
        /// <summary>
        /// OutlineColor, LineStyle and LineWeight are three keys that pass no colour, style or
        /// weight value. Any choice has to travel as a command parameter.
        /// </summary>
        public static System.Windows.Input.RoutedCommand OutlineColor
        {
            get
            {
                return EnsureCommand("OutlineColor");
            }
        }

        public static System.Windows.Input.RoutedCommand LineStyle
        {
            get
            {
                return EnsureCommand("LineStyle");
            }
        }


        public static System.Windows.Input.RoutedCommand LineWeight
        {
            get
            {
                return EnsureCommand("LineWeight");
            }
        }
        /// <summary>
        /// InsertColumnsLeft, InsertColumnsRight, InsertRowsAbove and InsertRowsBelow are separate
        /// from InsertColumns and InsertRows, which adds four more keys to the insert set.
        /// </summary>
        public static System.Windows.Input.RoutedCommand InsertColumnsLeft
        {
            get
            {
                return EnsureCommand("InsertColumnsLeft");
            }
        }
        public static System.Windows.Input.RoutedCommand InsertColumnsRight
        {
            get
            {
                return EnsureCommand("InsertColumnsRight");
            }
        }
        public static System.Windows.Input.RoutedCommand InsertRowsAbove
        {
            get
            {
                return EnsureCommand("InsertRowsAbove");
            }
        }
        public static System.Windows.Input.RoutedCommand InsertRowsBelow
        {
            get
            {
                return EnsureCommand("InsertRowsBelow");
            }
        }
        /// <summary>
        /// InsertCellsDialog and DeleteCells come next, followed by the CellContext delete keys,
        /// and each is independent of DeleteRows and DeleteColumns.
        /// </summary>
        public static System.Windows.Input.RoutedCommand InsertCellsDialog
        {
            get
            {
                return EnsureCommand("InsertCellsDialog");
            }
        }
        public static System.Windows.Input.RoutedCommand DeleteCells
        {
            get
            {
                return EnsureCommand("DeleteCells");
            }
        }
        /// <summary>
        /// The CellContext suffix makes these two strings differ from DeleteColumns and DeleteRows,
        /// so they can be handled differently from the ribbon versions.
        /// </summary>
        public static System.Windows.Input.RoutedCommand DeleteColumnsCellContext
        {
            get
            {
                return EnsureCommand("DeleteColumnsCellContext");
            }
        }
        public static System.Windows.Input.RoutedCommand DeleteRowsCellContext
        {
            get
            {
                return EnsureCommand("DeleteRowsCellContext");
            }
        }
        /// <summary>
        /// InsertEditDeleteComment is one key covering a name that joins three actions. Choosing
        /// among those actions, if it happens, is done by its handler.
        /// </summary>
        public static System.Windows.Input.RoutedCommand InsertEditDeleteComment
        {
            get
            {
                return EnsureCommand("InsertEditDeleteComment");
            }
        }
        /// <summary>
        /// DataBar0 through DataBar12 are thirteen keys that differ only in their trailing number,
        /// which is part of the string. Adding DataBar13 means a new property with a matching
        /// literal.
        /// </summary>
        public static System.Windows.Input.RoutedCommand DataBar0
        {
            get
            {
                return EnsureCommand("DataBar0");
            }
        }
        public static System.Windows.Input.RoutedCommand DataBar1
        {
            get
            {
                return EnsureCommand("DataBar1");
            }
        }
        public static System.Windows.Input.RoutedCommand DataBar2
        {
            get
            {
                return EnsureCommand("DataBar2");
            }
        }

        public static System.Windows.Input.RoutedCommand DataBar3
        {
            get
            {
                return EnsureCommand("DataBar3");
            }
        }

        public static System.Windows.Input.RoutedCommand DataBar4
        {
            get
            {
                return EnsureCommand("DataBar4");
            }
        }

        public static System.Windows.Input.RoutedCommand DataBar5
        {
            get
            {
                return EnsureCommand("DataBar5");
            }
        }

        public static System.Windows.Input.RoutedCommand DataBar6
        {
            get
            {
                return EnsureCommand("DataBar6");
            }
        }

        public static System.Windows.Input.RoutedCommand DataBar7
        {
            get
            {
                return EnsureCommand("DataBar7");
            }
        }

        public static System.Windows.Input.RoutedCommand DataBar8
        {
            get
            {
                return EnsureCommand("DataBar8");
            }
        }

        public static System.Windows.Input.RoutedCommand DataBar9
        {
            get
            {
                return EnsureCommand("DataBar9");
            }
        }

        public static System.Windows.Input.RoutedCommand DataBar10
        {
            get
            {
                return EnsureCommand("DataBar10");
            }
        }

        public static System.Windows.Input.RoutedCommand DataBar11
        {
            get
            {
                return EnsureCommand("DataBar11");
            }
        }

        public static System.Windows.Input.RoutedCommand DataBar12
        {
            get
            {
                return EnsureCommand("DataBar12");
            }
        }
        /// <summary>
        /// ColorScale0 through ColorScale11 are twelve keys built the same way as the DataBar run.
        /// The index is part of the key and is not parsed here.
        /// </summary>
        public static System.Windows.Input.RoutedCommand ColorScale0
        {
            get
            {
                return EnsureCommand("ColorScale0");
            }
        }
        public static System.Windows.Input.RoutedCommand ColorScale1
        {
            get
            {
                return EnsureCommand("ColorScale1");
            }
        }
        public static System.Windows.Input.RoutedCommand ColorScale2
        {
            get
            {
                return EnsureCommand("ColorScale2");
            }
        }

        public static System.Windows.Input.RoutedCommand ColorScale3
        {
            get
            {
                return EnsureCommand("ColorScale3");
            }
        }
        public static System.Windows.Input.RoutedCommand ColorScale4
        {
            get
            {
                return EnsureCommand("ColorScale4");
            }
        }

        public static System.Windows.Input.RoutedCommand ColorScale5
        {
            get
            {
                return EnsureCommand("ColorScale5");
            }
        }

        public static System.Windows.Input.RoutedCommand ColorScale6
        {
            get
            {
                return EnsureCommand("ColorScale6");
            }
        }

        public static System.Windows.Input.RoutedCommand ColorScale7
        {
            get
            {
                return EnsureCommand("ColorScale7");
            }
        }

        public static System.Windows.Input.RoutedCommand ColorScale8
        {
            get
            {
                return EnsureCommand("ColorScale8");
            }
        }

        public static System.Windows.Input.RoutedCommand ColorScale9
        {
            get
            {
                return EnsureCommand("ColorScale9");
            }
        }

        public static System.Windows.Input.RoutedCommand ColorScale10
        {
            get
            {
                return EnsureCommand("ColorScale10");
            }
        }

        public static System.Windows.Input.RoutedCommand ColorScale11
        {
            get
            {
                return EnsureCommand("ColorScale11");
            }
        }

        /// <summary>
        /// SortAscending, SortDescending and CustomSort are separate from the single Sort key
        /// declared earlier.
        /// </summary>
        public static System.Windows.Input.RoutedCommand SortAscending
        {
            get
            {
                return EnsureCommand("SortAscending");
            }
        }
        public static System.Windows.Input.RoutedCommand SortDescending
        {
            get
            {
                return EnsureCommand("SortDescending");
            }
        }
        public static System.Windows.Input.RoutedCommand CustomSort
        {
            get
            {
                return EnsureCommand("CustomSort");
            }
        }
        /// <summary>
        /// ClearFilter is distinct from both Filter and Filters, so clearing and applying a filter
        /// are bound independently.
        /// </summary>
        public static System.Windows.Input.RoutedCommand ClearFilter
        {
            get
            {
                return EnsureCommand("ClearFilter");
            }
        }
        /// <summary>
        /// NumberFilters, TextFilters and Filters are three separate keys despite the shared
        /// Filters ending.
        /// </summary>
        public static System.Windows.Input.RoutedCommand NumberFilters
        {
            get
            {
                return EnsureCommand("NumberFilters");
            }
        }
        public static System.Windows.Input.RoutedCommand TextFilters
        {
            get
            {
                return EnsureCommand("TextFilters");
            }
        }
        public static System.Windows.Input.RoutedCommand Filters
        {
            get
            {
                return EnsureCommand("Filters");
            }
        }
        /// <summary>
        /// EqualFilter, NotEqualFilter, GreaterFilter and GreaterOrEqualFilter close the class.
        /// They are distinct from the conditional-formatting keys EqualTo and GreatherThan even
        /// where the comparison names look alike.
        /// </summary>
        public static System.Windows.Input.RoutedCommand EqualFilter
        {
            get
            {
                return EnsureCommand("EqualFilter");
            }
        }
        public static System.Windows.Input.RoutedCommand NotEqualFilter
        {
            get
            {
                return EnsureCommand("NotEqualFilter");
            }
        }
        public static System.Windows.Input.RoutedCommand GreaterFilter
        {
            get
            {
                return EnsureCommand("GreaterFilter");
            }
        }
        public static System.Windows.Input.RoutedCommand GreaterOrEqualFilter
        {
            get
            {
                return EnsureCommand("GreaterOrEqualFilter");
            }
        }
    }
}

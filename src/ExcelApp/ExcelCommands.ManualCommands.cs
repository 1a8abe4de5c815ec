/*
 * Exposes the spreadsheet's WPF routed commands as static properties, each of which hands a fixed
 * string name to one of two helpers, EnsureCommand or EnsureManualCommand, and returns what that
 * helper yields. EnsureManualCommands makes one EnsureManualCommand call per listed name. Some of
 * those calls carry a second routed command, either a WPF ApplicationCommands member or another
 * property of this class, which is then read as an argument. Two overrides give the
 * OfficeCommandsBase base class an application name and a source path prefix; the prefix getter
 * throws when the expected source file is not found relative to the working directory. Undo and
 * Redo skip the helpers and return the WPF built-in commands themselves.
 */
using System;
using System.IO;
using System.Windows.Input;

namespace ExcelApp
{
    public partial class ExcelCommands : MSAppNS.ResourceManagement.OfficeCommandsBase
    {
        /// <summary>
        /// Calls EnsureManualCommand for every name below, top to bottom; the comments between
        /// groups name the menu or view each group belongs to. Some names here, such as
        /// ScrollToFirstSheet or ChartDLabelShow, are also passed by a property getter further
        /// down. The two strings must then match letter for letter, because the name is the only
        /// link between this list and that getter.
        /// </summary>
        private static void EnsureManualCommands()
        {
            // The Enter and Shift+Enter names are listed without a second argument. Their getters
            // below read them back through different helpers: MoveCellOnShiftEnterKey uses
            // EnsureManualCommand, while MoveCellOnEnterKey uses EnsureCommand.
            EnsureManualCommand("MoveCellOnEnterKey");
            EnsureManualCommand("MoveCellOnShiftEnterKey");
            // Paste, Cut and Copy are each paired with the matching WPF ApplicationCommands
            // instance, which carries the standard gestures Ctrl+V, Ctrl+X and Ctrl+C. The Paste,
            // Cut and Copy properties further down ask EnsureCommand for these same three names.
            EnsureManualCommand("Paste", ApplicationCommands.Paste);
            EnsureManualCommand("Cut", ApplicationCommands.Cut);
            EnsureManualCommand("Copy", ApplicationCommands.Copy);
            // The "RepeatMenu" name is paired with the Repeat member as its second argument rather
            // than listed on its own.
            EnsureManualCommand("RepeatMenu", Repeat);
            // Listed without a partner; the Comment property further down reads this same name
            // through EnsureCommand rather than through EnsureManualCommand.
            EnsureManualCommand("Comment");
            //FillsMenu
            EnsureManualCommand("MoreAccounting");
            //GotoMenu
            EnsureManualCommand("GotoName");

            //GetNumberFormatMenu
            EnsureManualCommand("ApplyPredefinedNumberFormat");


            //ApplyFormatPainter
            EnsureManualCommand("ApplyFormatPainter");

            //FontPanel::setChartDLabelPosition
            EnsureManualCommand("ChartDLabelPositionCenter");
            // These ten chart data-label names, Center through Show, each have a getter of the
            // same name near the end of the class that passes the same string to
            // EnsureManualCommand.
            EnsureManualCommand("ChartDLabelPositionLeft");
            EnsureManualCommand("ChartDLabelPositionRight");
            EnsureManualCommand("ChartDLabelPositionAbove");
            EnsureManualCommand("ChartDLabelPositionBelow");
            EnsureManualCommand("ChartDLabelPositionInsideEnd");
            EnsureManualCommand("ChartDLabelPositionInsideBase");
            EnsureManualCommand("ChartDLabelPositionOutsideEnd");
            EnsureManualCommand("ChartDLabelPositionBestFit");
            EnsureManualCommand("ChartDLabelShow");


            //ChartsView
            EnsureManualCommand("ScrollToFirstSheet");
            // The four sheet-scrolling names likewise each have a getter further down that passes
            // them to EnsureManualCommand.
            EnsureManualCommand("ScrollToLastSheet");
            EnsureManualCommand("ScrollToNextSheet");
            EnsureManualCommand("ScrollToPreviousSheet");

            //Pastemenu
            EnsureManualCommand("PasteKeepSourceFormatting");
            // Neither the paste-option names in this group nor the format-specific names in the
            // next one have a property in this file. Here they appear only as strings, so a typo
            // would go unnoticed by the compiler.
            EnsureManualCommand("PasteKeepTextOnly");
            EnsureManualCommand("PastePicture");
            EnsureManualCommand("PasteUseDestinationFormatting");
            EnsureManualCommand("PasteUseThemeFormatting");
            EnsureManualCommand("PasteSpecialOptions");

            //PasteSpecialOptions menu
            EnsureManualCommand("PasteBMPformat");
            // The format names all follow the same "Paste" + format + "format" spelling, including
            // the mixed "EMF2PNG" entry; any code that looks them up must use these exact strings.
            EnsureManualCommand("PasteDOCXformat");
            EnsureManualCommand("PasteEMFformat");
            EnsureManualCommand("PasteEMF2PNGformat");
            EnsureManualCommand("PasteGIFformat");
            EnsureManualCommand("PasteHTMLformat");
            EnsureManualCommand("PasteJPGformat");
            EnsureManualCommand("PastePNGformat");
            EnsureManualCommand("PasteRTFformat");
            EnsureManualCommand("PasteTEXTformat");

            //InsertAutoSumFunction
            EnsureManualCommand("InsertAutoSumFunction");

            //ConditionalFormattingMenu
            EnsureManualCommand("MoreBorders", FormatCellsDialog);
            // C# evaluates the argument before each call, so each line in the data-bar and
            // color-scale runs reads its property anew. That getter in turn calls EnsureCommand
            // with its own shared name every time. Here six data-bar names all pass
            // PredefinedDataBarCF, so they differ from one another only by the first string.
            EnsureManualCommand("RedDataBarSmall", PredefinedDataBarCF);
            EnsureManualCommand("BlueDataBarSmall", PredefinedDataBarCF);
            EnsureManualCommand("GreenDataBarSmall", PredefinedDataBarCF);
            EnsureManualCommand("OrangeDataBarSmall", PredefinedDataBarCF);
            EnsureManualCommand("LightBlueDataBarSmall", PredefinedDataBarCF);
            EnsureManualCommand("PurpleDataBarSmall", PredefinedDataBarCF);
            // Twelve color-scale names all pass PredefinedColorScaleCF. Names such as
            // GreenYellowRedSmall and RedYellowGreenSmall differ only in color order, so the exact
            // string is what tells the entries apart.
            EnsureManualCommand("GreenYellowRedSmall", PredefinedColorScaleCF);
            EnsureManualCommand("RedYellowGreenSmall", PredefinedColorScaleCF);
            EnsureManualCommand("GreenWhiteRedSmall", PredefinedColorScaleCF);
            EnsureManualCommand("RedWhiteGreenSmall", PredefinedColorScaleCF);
            EnsureManualCommand("BlueWhiteRedSmall", PredefinedColorScaleCF);
            EnsureManualCommand("RedWhiteBlueSmall", PredefinedColorScaleCF);
            EnsureManualCommand("WhiteRedSmall", PredefinedColorScaleCF);
            EnsureManualCommand("RedWhiteSmall", PredefinedColorScaleCF);
            EnsureManualCommand("GreenWhiteSmall", PredefinedColorScaleCF);
            EnsureManualCommand("WhiteGreenSmall", PredefinedColorScaleCF);
            EnsureManualCommand("GreenYellowSmall", PredefinedColorScaleCF);
            EnsureManualCommand("YellowGreenSmall", PredefinedColorScaleCF);

            //Find
            EnsureManualCommand("SheetsFind", ApplicationCommands.Find);
            // SheetsFind and Replace are paired with WPF's ApplicationCommands.Find and
            // ApplicationCommands.Replace, whose standard gestures are Ctrl+F and Ctrl+H.
            EnsureManualCommand("Replace", ApplicationCommands.Replace);

            //Visual solution for selecting cells in sheet based on criteria
            EnsureManualCommand("SelectComments", SelectCells);
            // All five Select names share SelectCells as their second argument; only the first
            // string differs between them.
            EnsureManualCommand("SelectConditionalFormatting", SelectCells);
            EnsureManualCommand("SelectConstants", SelectCells);
            EnsureManualCommand("SelectDataValidation", SelectCells);
            EnsureManualCommand("SelectFormulas", SelectCells);

            // Registers a name spelled the same as the member passed with it.
            EnsureManualCommand("FBToggleExpandCommand", FBToggleExpandCommand);
        }

        /// <summary>
        /// Returns the fixed name "Excel" through an override that the OfficeCommandsBase base
        /// class declares.
        /// </summary>
        public override string ApplicationCommandsName
        {
            get { return "Excel"; }
        }

        public override string CodeFilePrefix
        {
            get
            {
                // File.Exists resolves a relative path against the process's current working
                // directory, not the assembly's folder. The seven "../" steps therefore climb
                // seven levels from wherever the process was started. It returns false, rather
                // than throwing, for a missing file, an invalid path or a denied directory alike.
                if (!File.Exists("../../../../../../../excel/Spreadsheet/Commands/ExcelCommands.cs"))
                {
                    // Throwing stops any reader of the prefix instead of handing it a path that
                    // leads nowhere. The message points at the path literal, which must be edited
                    // together with the return statement below.
                    throw new Exception("File path has been changed. Adjust path (in ExcelCommands.cs) for code generation");
                }
                // Same path as the check minus its ".cs" extension, so
                // ".../Commands/ExcelCommands.cs" yields ".../Commands/ExcelCommands". If one
                // literal changes without the other, the check and the returned prefix name
                // different files.
                return "../../../../../../../excel/Spreadsheet/Commands/ExcelCommands";
            }
        }

        /// <summary>
        /// Like most getters here, this one stores nothing: each read calls
        /// EnsureCommand("SetRangeText") again, and the string is all that ties the property to its
        /// command.
        /// </summary>
        public static RoutedCommand SetRangeText
        {
            get
            {
                return EnsureCommand("SetRangeText");
            }
        }

        /// <summary>
        /// "ApplyChangesAndMoveActiveCellOnEnter" and "ApplyChangesAndMoveActiveCell" further down
        /// are separate strings, so the two are looked up under different keys.
        /// </summary>
        public static RoutedCommand ApplyChangesAndMoveActiveCellOnEnter
        {
            get
            {
                return EnsureCommand("ApplyChangesAndMoveActiveCellOnEnter");
            }
        }

        /// <summary>
        /// Uses EnsureManualCommand, the same helper EnsureManualCommands uses for this name.
        /// </summary>
        public static RoutedCommand MoveCellOnShiftEnterKey
        {
            get
            {
                return EnsureManualCommand("MoveCellOnShiftEnterKey");
            }
        }

        /// <summary>
        /// Goes through EnsureCommand, although EnsureManualCommands lists this same name through
        /// EnsureManualCommand.
        /// </summary>
        public static RoutedCommand MoveCellOnEnterKey
        {
            get
            {
                return EnsureCommand("MoveCellOnEnterKey");
            }
        }

        public static RoutedCommand CancelTextChanges
        {
            get
            {
                return EnsureCommand("CancelTextChanges");
            }
        }

        public static RoutedCommand ApplyTextChanges
        {
            get
            {
                return EnsureCommand("ApplyTextChanges");
            }
        }

        public static RoutedCommand MoveActiveCell
        {
            get
            {
                return EnsureCommand("MoveActiveCell");
            }
        }

        /// <summary>
        /// Returns WPF's ApplicationCommands.Undo itself rather than a named command. Any element
        /// that already handles that standard command, such as a TextBox with its own undo stack,
        /// therefore answers to this property too.
        /// </summary>
        public static RoutedCommand Undo
        {
            get
            {
                return ApplicationCommands.Undo;
            }
        }

        /// <summary>
        /// As with Undo, the process-wide ApplicationCommands.Redo instance is returned unchanged,
        /// with its standard Ctrl+Y gesture.
        /// </summary>
        public static RoutedCommand Redo
        {
            get
            {
                return ApplicationCommands.Redo;
            }
        }

        public static RoutedCommand ChangeZoom
        {
            get
            {
                return EnsureCommand("ChangeZoom");
            }
        }

        /// <summary>
        /// The Selection getters from here down and the Reference getters further on use the same
        /// fifteen suffixes plus the two Expand pairs. A name changed in one family can be checked
        /// against its twin in the other.
        /// </summary>
        public static RoutedCommand MoveSelectionUp
        {
            get
            {
                return EnsureCommand("MoveSelectionUp");
            }
        }


        public static RoutedCommand MoveSelectionDown
        {
            get
            {
                return EnsureCommand("MoveSelectionDown");
            }
        }


        public static RoutedCommand MoveSelectionLeft
        {
            get
            {
                return EnsureCommand("MoveSelectionLeft");
            }
        }


        public static RoutedCommand MoveSelectionRight
        {
            get
            {
                return EnsureCommand("MoveSelectionRight");
            }
        }


        public static RoutedCommand MoveSelectionPageUp
        {
            get
            {
                return EnsureCommand("MoveSelectionPageUp");
            }
        }


        public static RoutedCommand MoveSelectionPageDown
        {
            get
            {
                return EnsureCommand("MoveSelectionPageDown");
            }
        }


        public static RoutedCommand MoveSelectionPageLeft
        {
            get
            {
                return EnsureCommand("MoveSelectionPageLeft");
            }
        }


        public static RoutedCommand MoveSelectionPageRight
        {
            get
            {
                return EnsureCommand("MoveSelectionPageRight");
            }
        }


        public static RoutedCommand MoveSelectionToBeginOfRow
        {
            get
            {
                return EnsureCommand("MoveSelectionToBeginOfRow");
            }
        }


        /// <summary>
        /// The string is "ToBeginSheet" without "Of", unlike "ToBeginOfRow" and "ToEndOfSheet".
        /// EnsureCommand gets this exact text, so it must not be made uniform in one family only.
        /// </summary>
        public static RoutedCommand MoveSelectionToBeginSheet
        {
            get
            {
                return EnsureCommand("MoveSelectionToBeginSheet");
            }
        }


        public static RoutedCommand MoveSelectionToEndOfSheet
        {
            get
            {
                return EnsureCommand("MoveSelectionToEndOfSheet");
            }
        }


        public static RoutedCommand MoveSelectionToLeftEdgeOfData
        {
            get
            {
                return EnsureCommand("MoveSelectionToLeftEdgeOfData");
            }
        }


        public static RoutedCommand MoveSelectionToRightEdgeOfData
        {
            get
            {
                return EnsureCommand("MoveSelectionToRightEdgeOfData");
            }
        }


        public static RoutedCommand MoveSelectionToTopEdgeOfData
        {
            get
            {
                return EnsureCommand("MoveSelectionToTopEdgeOfData");
            }
        }


        public static RoutedCommand MoveSelectionToBottomEdgeOfData
        {
            get
            {
                return EnsureCommand("MoveSelectionToBottomEdgeOfData");
            }
        }


        /// <summary>
        /// MoveActiveCellPrev and MoveActiveCellNext are keys separate from MoveActiveCell above,
        /// each looked up on its own.
        /// </summary>
        public static RoutedCommand MoveActiveCellPrev
        {
            get
            {
                return EnsureCommand("MoveActiveCellPrev");
            }
        }


        public static RoutedCommand MoveActiveCellNext
        {
            get
            {
                return EnsureCommand("MoveActiveCellNext");
            }
        }


        public static RoutedCommand GotoSelectedCell
        {
            get
            {
                return EnsureCommand("GotoSelectedCell");
            }
        }


        public static RoutedCommand ExpandSelectionToColumns
        {
            get
            {
                return EnsureCommand("ExpandSelectionToColumns");
            }
        }


        public static RoutedCommand ExpandSelectionToRows
        {
            get
            {
                return EnsureCommand("ExpandSelectionToRows");
            }
        }

        public static RoutedCommand EditCell
        {
            get
            {
                return EnsureCommand("EditCell");
            }
        }

        /// <summary>
        /// A separate key from EditCell, so a binding picks one or the other by which property it
        /// reads.
        /// </summary>
        public static RoutedCommand EditCellMouseDoubleClick
        {
            get
            {
                return EnsureCommand("EditCellMouseDoubleClick");
            }
        }

        public static RoutedCommand SetFontName
        {
            get
            {
                return EnsureCommand("SetFontName");
            }
        }


        /// <summary>
        /// "SetFontSizeIndex" and "SetFontSize" below are distinct strings looked up independently.
        /// </summary>
        public static RoutedCommand SetFontSizeIndex
        {
            get
            {
                return EnsureCommand("SetFontSizeIndex");
            }
        }


        public static RoutedCommand SetFontColor
        {
            get
            {
                return EnsureCommand("SetFontColor");
            }
        }


        public static RoutedCommand SetFontSize
        {
            get
            {
                return EnsureCommand("SetFontSize");
            }
        }


        public static RoutedCommand ApplyChangesAndMoveActiveCell
        {
            get
            {
                return EnsureCommand("ApplyChangesAndMoveActiveCell");
            }
        }


        public static RoutedCommand CancelChanges
        {
            get
            {
                return EnsureCommand("CancelChanges");
            }
        }


        public static RoutedCommand SetFillColor
        {
            get
            {
                return EnsureCommand("SetFillColor");
            }
        }


        /// <summary>
        /// Passes "Paste" to EnsureCommand, while EnsureManualCommands passes the same name to
        /// EnsureManualCommand with ApplicationCommands.Paste. What comes back here depends on how
        /// EnsureCommand resolves that name.
        /// </summary>
        public static RoutedCommand Paste
        {
            get
            {
                return EnsureCommand("Paste");
            }
        }


        /// <summary>
        /// Cut follows the same pattern as Paste above.
        /// </summary>
        public static RoutedCommand Cut
        {
            get
            {
                return EnsureCommand("Cut");
            }
        }


        /// <summary>
        /// Copy follows the same pattern as Paste and Cut.
        /// </summary>
        public static RoutedCommand Copy
        {
            get
            {
                return EnsureCommand("Copy");
            }
        }


        public static RoutedCommand CloseDialog
        {
            get
            {
                return EnsureCommand("CloseDialog");
            }
        }


        public static RoutedCommand ConditionalFormatCellsDialog
        {
            get
            {
                return EnsureCommand("ConditionalFormatCellsDialog");
            }
        }

        /// <summary>
        /// Also read as the second argument for the six data-bar names in EnsureManualCommands, so
        /// that method runs this getter six times.
        /// </summary>
        public static RoutedCommand PredefinedDataBarCF
        {
            get
            {
                return EnsureCommand("PredefinedDataBarCF");
            }
        }

        /// <summary>
        /// Also read as the second argument for the twelve color-scale names in
        /// EnsureManualCommands, so that method runs this getter twelve times.
        /// </summary>
        public static RoutedCommand PredefinedColorScaleCF
        {
            get
            {
                return EnsureCommand("PredefinedColorScaleCF");
            }
        }

        /// <summary>
        /// Also read once by EnsureManualCommands, as the argument that goes with "MoreBorders".
        /// </summary>
        public static RoutedCommand FormatCellsDialog
        {
            get
            {
                return EnsureCommand("FormatCellsDialog");
            }
        }



        public static RoutedCommand ApplyFilterChanges
        {
            get
            {
                return EnsureCommand("ApplyFilterChanges");
            }
        }


        public static RoutedCommand CancelFilterChanges
        {
            get
            {
                return EnsureCommand("CancelFilterChanges");
            }
        }


        public static RoutedCommand PredefinedCompFilter
        {
            get
            {
                return EnsureCommand("PredefinedCompFilter");
            }
        }


        public static RoutedCommand PredefinedDateFilter
        {
            get
            {
                return EnsureCommand("PredefinedDateFilter");
            }
        }


        public static RoutedCommand DateComparisonFilter
        {
            get
            {
                return EnsureCommand("DateComparisonFilter");
            }
        }


        /// <summary>
        /// "Comment" and "InsertOrEditComment" further down are different keys.
        /// </summary>
        public static RoutedCommand Comment
        {
            get
            {
                return EnsureCommand("Comment");
            }
        }


        public static RoutedCommand BrowseForReference
        {
            get
            {
                return EnsureCommand("BrowseForReference");
            }
        }


        public static RoutedCommand EditName
        {
            get
            {
                return EnsureCommand("EditName");
            }
        }


        /// <summary>
        /// "AccountingFormat" passes through EnsureCommand, while the related "MoreAccounting"
        /// below passes through EnsureManualCommand.
        /// </summary>
        public static RoutedCommand AccountingFormat
        {
            get
            {
                return EnsureCommand("AccountingFormat");
            }
        }


        /// <summary>
        /// MoreAccounting, GotoName and ApplyPredefinedNumberFormat all appear in
        /// EnsureManualCommands and are passed to the same helper again here.
        /// </summary>
        public static RoutedCommand MoreAccounting
        {
            get
            {
                return EnsureManualCommand("MoreAccounting");
            }
        }


        public static RoutedCommand GotoName
        {
            get
            {
                return EnsureManualCommand("GotoName");
            }
        }


        public static RoutedCommand ApplyPredefinedNumberFormat
        {
            get
            {
                return EnsureManualCommand("ApplyPredefinedNumberFormat");
            }
        }

        public static RoutedCommand PredefinedTextFilter
        {
            get
            {
                return EnsureCommand("PredefinedTextFilter");
            }
        }

        public static RoutedCommand InsertDefaultChart
        {
            get
            {
                return EnsureCommand("InsertDefaultChart");
            }
        }

        public static RoutedCommand InsertOrEditComment
        {
            get
            {
                return EnsureCommand("InsertOrEditComment");
            }
        }


        public static RoutedCommand MoveReferenceUp
        {
            get
            {
                return EnsureCommand("MoveReferenceUp");
            }
        }


        public static RoutedCommand MoveReferenceDown
        {
            get
            {
                return EnsureCommand("MoveReferenceDown");
            }
        }


        public static RoutedCommand MoveReferenceLeft
        {
            get
            {
                return EnsureCommand("MoveReferenceLeft");
            }
        }


        public static RoutedCommand MoveReferenceRight
        {
            get
            {
                return EnsureCommand("MoveReferenceRight");
            }
        }


        public static RoutedCommand MoveReferencePageUp
        {
            get
            {
                return EnsureCommand("MoveReferencePageUp");
            }
        }


        public static RoutedCommand MoveReferencePageDown
        {
            get
            {
                return EnsureCommand("MoveReferencePageDown");
            }
        }


        public static RoutedCommand MoveReferencePageLeft
        {
            get
            {
                return EnsureCommand("MoveReferencePageLeft");
            }
        }


        public static RoutedCommand MoveReferencePageRight
        {
            get
            {
                return EnsureCommand("MoveReferencePageRight");
            }
        }


        public static RoutedCommand MoveReferenceToBeginOfRow
        {
            get
            {
                return EnsureCommand("MoveReferenceToBeginOfRow");
            }
        }


        public static RoutedCommand MoveReferenceToBeginSheet
        {
            get
            {
                return EnsureCommand("MoveReferenceToBeginSheet");
            }
        }


        public static RoutedCommand MoveReferenceToEndOfSheet
        {
            get
            {
                return EnsureCommand("MoveReferenceToEndOfSheet");
            }
        }


        public static RoutedCommand MoveReferenceToLeftEdgeOfData
        {
            get
            {
                return EnsureCommand("MoveReferenceToLeftEdgeOfData");
            }
        }


        public static RoutedCommand MoveReferenceToRightEdgeOfData
        {
            get
            {
                return EnsureCommand("MoveReferenceToRightEdgeOfData");
            }
        }


        public static RoutedCommand MoveReferenceToTopEdgeOfData
        {
            get
            {
                return EnsureCommand("MoveReferenceToTopEdgeOfData");
            }
        }


        public static RoutedCommand MoveReferenceToBottomEdgeOfData
        {
            get
            {
                return EnsureCommand("MoveReferenceToBottomEdgeOfData");
            }
        }


        /// <summary>
        /// Same pairing as ExpandSelectionToColumns and ExpandSelectionToRows, under the Reference
        /// prefix.
        /// </summary>
        public static RoutedCommand ExpandReferenceToColumns
        {
            get
            {
                return EnsureCommand("ExpandReferenceToColumns");
            }
        }


        public static RoutedCommand ExpandReferenceToRows
        {
            get
            {
                return EnsureCommand("ExpandReferenceToRows");
            }
        }


        /// <summary>
        /// Listed in EnsureManualCommands under the same name and read through the same helper.
        /// </summary>
        public static RoutedCommand ApplyFormatPainter
        {
            get
            {
                return EnsureManualCommand("ApplyFormatPainter");
            }
        }

        public static RoutedCommand EditObject
        {
            get
            {
                return EnsureCommand("EditObject");
            }
        }

        /// <summary>
        /// The four scroll getters use the names listed in the ChartsView group of
        /// EnsureManualCommands.
        /// </summary>
        public static RoutedCommand ScrollToFirstSheet
        {
            get
            {
                return EnsureManualCommand("ScrollToFirstSheet");
            }
        }


        public static RoutedCommand ScrollToPreviousSheet
        {
            get
            {
                return EnsureManualCommand("ScrollToPreviousSheet");
            }
        }


        public static RoutedCommand ScrollToNextSheet
        {
            get
            {
                return EnsureManualCommand("ScrollToNextSheet");
            }
        }


        public static RoutedCommand ScrollToLastSheet
        {
            get
            {
                return EnsureManualCommand("ScrollToLastSheet");
            }
        }

        /// <summary>
        /// Uses EnsureManualCommand but is not in the EnsureManualCommands list, so this getter is
        /// the only place in this file that passes "EasyAutoFill".
        /// </summary>
        public static RoutedCommand EasyAutoFill
        {
            get
            {
                return EnsureManualCommand("EasyAutoFill");
            }
        }

        /// <summary>
        /// The ten chart data-label getters from here down each pass the same string that
        /// EnsureManualCommands lists for them.
        /// </summary>
        public static RoutedCommand ChartDLabelPositionCenter
        {
            get
            {
                return EnsureManualCommand("ChartDLabelPositionCenter");
            }
        }

        public static RoutedCommand ChartDLabelPositionLeft
        {
            get
            {
                return EnsureManualCommand("ChartDLabelPositionLeft");
            }
        }

        public static RoutedCommand ChartDLabelPositionRight
        {
            get
            {
                return EnsureManualCommand("ChartDLabelPositionRight");
            }
        }

        public static RoutedCommand ChartDLabelPositionAbove
        {
            get
            {
                return EnsureManualCommand("ChartDLabelPositionAbove");
            }
        }

        public static RoutedCommand ChartDLabelPositionBelow
        {
            get
            {
                return EnsureManualCommand("ChartDLabelPositionBelow");
            }
        }

        public static RoutedCommand ChartDLabelPositionInsideEnd
        {
            get
            {
                return EnsureManualCommand("ChartDLabelPositionInsideEnd");
            }
        }

        public static RoutedCommand ChartDLabelPositionInsideBase
        {
            get
            {
                return EnsureManualCommand("ChartDLabelPositionInsideBase");
            }
        }

        public static RoutedCommand ChartDLabelPositionOutsideEnd
        {
            get
            {
                return EnsureManualCommand("ChartDLabelPositionOutsideEnd");
            }
        }

        public static RoutedCommand ChartDLabelPositionBestFit
        {
            get
            {
                return EnsureManualCommand("ChartDLabelPositionBestFit");
            }
        }

        /// <summary>
        /// "ChartDLabelShow" shares the list group with the nine position names but carries no
        /// position in its name.
        /// </summary>
        public static RoutedCommand ChartDLabelShow
        {
            get
            {
                return EnsureManualCommand("ChartDLabelShow");
            }
        }

        /// <summary>
        /// Like EasyAutoFill, "ProcessEnterKey" is passed to EnsureManualCommand here but is absent
        /// from the EnsureManualCommands list.
        /// </summary>
        public static RoutedCommand ProcessEnterKey
        {
            get
            {
                return EnsureManualCommand("ProcessEnterKey");
            }
        }

        /// <summary>
        /// CurrentDateFormulaBox and CurrentTimeFormulaBox below are a pair of separate keys.
        /// </summary>
        public static RoutedCommand CurrentDateFormulaBox
        {
            get
            {
                return EnsureCommand("CurrentDateFormulaBox");
            }
        }


        public static RoutedCommand CurrentTimeFormulaBox
        {
            get
            {
                return EnsureCommand("CurrentTimeFormulaBox");
            }
        }


        /// <summary>
        /// Like the getters above it, returns whatever EnsureCommand yields for this exact string
        /// on each read.
        /// </summary>
        public static RoutedCommand CopyValueFromCellAboveInActiveCell
        {
            get
            {
                return EnsureCommand("CopyValueFromCellAboveInActiveCell");
            }
        }

        /// <summary>
        /// The name is passed to EnsureCommand exactly as written; any handler bound elsewhere must
        /// use the same string.
        /// </summary>
        public static RoutedCommand NumberFormatWTwoPlaces
        {
            get
            {
                return EnsureCommand("NumberFormatWTwoPlaces");
            }
        }
    }
}

/*
 * Registers the application's control descriptors, one AddDescriptor call per control, in
 * ControlsManager. The controls include menus, context-menu items, chart data-label positions,
 * paste options and formats, grouping, comments, line ends, formula categories and macro commands.
 * Each call pairs a lookup key with a RibbonControlDescriptor built from an id, seven
 * resource-name strings and, optionally, named isShortcut and isOverridable flags. A null in a
 * resource position means the control has nothing in that slot. Most resource strings are the key
 * with a fixed prefix or a "_large" suffix, so renaming a command means editing its key, id and
 * each derived string together. The method ends by calling InitAutomaticDescriptors after every
 * explicit entry has been added.
 */
using MSAppNS.ResourceManagement;

namespace ExcelApp
{
    public partial class ExcelCommands : OfficeCommandsBase
    {
        /// <summary>
        /// Overrides InitializeCommandDescriptors, inherited through OfficeCommandsBase. The body
        /// has no branches: it makes the AddDescriptor calls in the order written, then calls
        /// InitAutomaticDescriptors, so every entry below is registered each time it runs. No
        /// string is passed twice as the first AddDescriptor argument in this method, so every key
        /// here is distinct. A new entry should follow the same positional layout: id, the tt and
        /// td strings, the bt or mi string, the mi string, a small and a large image name, then the
        /// at string.
        /// </summary>
        public override void InitializeCommandDescriptors()
        {
            // These are the top-level menus. Each passes its key as the id and sets the second,
            // third, sixth and seventh arguments to null, leaving only the bt, mi and at strings.
            // Each of those is the key with a prefix: for example, "EditMenu" gives "btEditMenu",
            // "miEditMenu" and "atEditMenu". None of the eight menu calls passes isShortcut.
            ControlsManager.AddDescriptor("PageLayoutMenu", new RibbonControlDescriptor("PageLayoutMenu", null, null, "btPageLayoutMenu", "miPageLayoutMenu", null, null, "atPageLayoutMenu"));
            ControlsManager.AddDescriptor("EditMenu", new RibbonControlDescriptor("EditMenu", null, null, "btEditMenu", "miEditMenu", null, null, "atEditMenu"));
            ControlsManager.AddDescriptor("ViewMenu", new RibbonControlDescriptor("ViewMenu", null, null, "btViewMenu", "miViewMenu", null, null, "atViewMenu"));
            ControlsManager.AddDescriptor("InsertMenu", new RibbonControlDescriptor("InsertMenu", null, null, "btInsertMenu", "miInsertMenu", null, null, "atInsertMenu"));
            ControlsManager.AddDescriptor("FormulasMenu", new RibbonControlDescriptor("FormulasMenu", null, null, "btFormulasMenu", "miFormulasMenu", null, null, "atFormulasMenu"));
            ControlsManager.AddDescriptor("DataMenu", new RibbonControlDescriptor("DataMenu", null, null, "btDataMenu", "miDataMenu", null, null, "atDataMenu"));
            ControlsManager.AddDescriptor("ReviewMenu", new RibbonControlDescriptor("ReviewMenu", null, null, "btReviewMenu", "miReviewMenu", null, null, "atReviewMenu"));
            ControlsManager.AddDescriptor("TransitionsMenu", new RibbonControlDescriptor("TransitionsMenu", null, null, "btTransitionsMenu", "miTransitionsMenu", null, null, "atTransitionsMenu"));
            // Uses exactly the same tt, td, mi, image and at strings as the "InsertComment" entry
            // further down, but under the key "Comment". Both keys therefore resolve to
            // descriptors with identical resources. The fourth and fifth arguments are both
            // "miComment", not a bt string. This call and the "MoreAccounting" call after it are
            // the only two in the method that pass isOverridable: true.
            ControlsManager.AddDescriptor("Comment", new RibbonControlDescriptor("Comment", "ttInsertComment", "tdInsertComment", "miComment", "miComment", "InsertComment", "InsertComment_large", "atInsertComment", isShortcut: true), isOverridable: true);
            // Has tt, td, bt, mi and at strings built from its key but passes null for both image
            // arguments. It sets isOverridable: true in addition to isShortcut: true.
            ControlsManager.AddDescriptor("MoreAccounting", new RibbonControlDescriptor("MoreAccounting", "ttMoreAccounting", "tdMoreAccounting", "btMoreAccounting", "miMoreAccounting", null, null, "atMoreAccounting", isShortcut: true), isOverridable: true);
            // The keys for these two rows end in "ContextMenu", but their resource strings are
            // built from the shorter names "InsertRow" and "DeleteRow". The small images use the
            // plural forms "InsertRows" and "DeleteRows", while the large images use the singular
            // forms "InsertRow_large" and "DeleteRow_large". Neither call passes isShortcut.
            ControlsManager.AddDescriptor("InsertRowContextMenu", new RibbonControlDescriptor("InsertRowContextMenu", "ttInsertRow", "tdInsertRow", "btInsertRow", "miInsertRow", "InsertRows", "InsertRow_large", "atInsertRow"));
            ControlsManager.AddDescriptor("DeleteRowContextMenu", new RibbonControlDescriptor("DeleteRowContextMenu", "ttDeleteRow", "tdDeleteRow", "btDeleteRow", "miDeleteRow", "DeleteRows", "DeleteRow_large", "atDeleteRow"));
            // The four sheet-navigation entries share one pattern. The key is "ScrollTo" plus a
            // sheet name, and every resource is built from the sheet name alone. For example,
            // "ScrollToFirstSheet" yields "ttFirstSheet", "tdFirstSheet", "btFirstSheet",
            // "miFirstSheet", small image "FirstSheet", large image "FirstSheet_large" and
            // "atFirstSheet".
            ControlsManager.AddDescriptor("ScrollToFirstSheet", new RibbonControlDescriptor("ScrollToFirstSheet", "ttFirstSheet", "tdFirstSheet", "btFirstSheet", "miFirstSheet", "FirstSheet", "FirstSheet_large", "atFirstSheet", isShortcut: true));
            ControlsManager.AddDescriptor("ScrollToPreviousSheet", new RibbonControlDescriptor("ScrollToPreviousSheet", "ttPreviousSheet", "tdPreviousSheet", "btPreviousSheet", "miPreviousSheet", "PreviousSheet", "PreviousSheet_large", "atPreviousSheet", isShortcut: true));
            ControlsManager.AddDescriptor("ScrollToNextSheet", new RibbonControlDescriptor("ScrollToNextSheet", "ttNextSheet", "tdNextSheet", "btNextSheet", "miNextSheet", "NextSheet", "NextSheet_large", "atNextSheet", isShortcut: true));
            ControlsManager.AddDescriptor("ScrollToLastSheet", new RibbonControlDescriptor("ScrollToLastSheet", "ttLastSheet", "tdLastSheet", "btLastSheet", "miLastSheet", "LastSheet", "LastSheet_large", "atLastSheet", isShortcut: true));
            // The nine data-label position entries, Center through BestFit, build every string
            // from their own key except the sixth argument, which is null. Each therefore has only
            // a large image: for example, "ChartDLabelPositionLeft" passes
            // "ChartDLabelPositionLeft_large" as the seventh argument. All nine pass isShortcut:
            // true.
            ControlsManager.AddDescriptor("ChartDLabelPositionCenter", new RibbonControlDescriptor("ChartDLabelPositionCenter", "ttChartDLabelPositionCenter", "tdChartDLabelPositionCenter", "btChartDLabelPositionCenter", "miChartDLabelPositionCenter", null, "ChartDLabelPositionCenter_large", "atChartDLabelPositionCenter", isShortcut: true));
            ControlsManager.AddDescriptor("ChartDLabelPositionLeft", new RibbonControlDescriptor("ChartDLabelPositionLeft", "ttChartDLabelPositionLeft", "tdChartDLabelPositionLeft", "btChartDLabelPositionLeft", "miChartDLabelPositionLeft", null, "ChartDLabelPositionLeft_large", "atChartDLabelPositionLeft", isShortcut: true));
            ControlsManager.AddDescriptor("ChartDLabelPositionRight", new RibbonControlDescriptor("ChartDLabelPositionRight", "ttChartDLabelPositionRight", "tdChartDLabelPositionRight", "btChartDLabelPositionRight", "miChartDLabelPositionRight", null, "ChartDLabelPositionRight_large", "atChartDLabelPositionRight", isShortcut: true));
            ControlsManager.AddDescriptor("ChartDLabelPositionAbove", new RibbonControlDescriptor("ChartDLabelPositionAbove", "ttChartDLabelPositionAbove", "tdChartDLabelPositionAbove", "btChartDLabelPositionAbove", "miChartDLabelPositionAbove", null, "ChartDLabelPositionAbove_large", "atChartDLabelPositionAbove", isShortcut: true));
            ControlsManager.AddDescriptor("ChartDLabelPositionBelow", new RibbonControlDescriptor("ChartDLabelPositionBelow", "ttChartDLabelPositionBelow", "tdChartDLabelPositionBelow", "btChartDLabelPositionBelow", "miChartDLabelPositionBelow", null, "ChartDLabelPositionBelow_large", "atChartDLabelPositionBelow", isShortcut: true));
            ControlsManager.AddDescriptor("ChartDLabelPositionInsideEnd", new RibbonControlDescriptor("ChartDLabelPositionInsideEnd", "ttChartDLabelPositionInsideEnd", "tdChartDLabelPositionInsideEnd", "btChartDLabelPositionInsideEnd", "miChartDLabelPositionInsideEnd", null, "ChartDLabelPositionInsideEnd_large", "atChartDLabelPositionInsideEnd", isShortcut: true));
            ControlsManager.AddDescriptor("ChartDLabelPositionInsideBase", new RibbonControlDescriptor("ChartDLabelPositionInsideBase", "ttChartDLabelPositionInsideBase", "tdChartDLabelPositionInsideBase", "btChartDLabelPositionInsideBase", "miChartDLabelPositionInsideBase", null, "ChartDLabelPositionInsideBase_large", "atChartDLabelPositionInsideBase", isShortcut: true));
            ControlsManager.AddDescriptor("ChartDLabelPositionOutsideEnd", new RibbonControlDescriptor("ChartDLabelPositionOutsideEnd", "ttChartDLabelPositionOutsideEnd", "tdChartDLabelPositionOutsideEnd", "btChartDLabelPositionOutsideEnd", "miChartDLabelPositionOutsideEnd", null, "ChartDLabelPositionOutsideEnd_large", "atChartDLabelPositionOutsideEnd", isShortcut: true));
            ControlsManager.AddDescriptor("ChartDLabelPositionBestFit", new RibbonControlDescriptor("ChartDLabelPositionBestFit", "ttChartDLabelPositionBestFit", "tdChartDLabelPositionBestFit", "btChartDLabelPositionBestFit", "miChartDLabelPositionBestFit", null, "ChartDLabelPositionBestFit_large", "atChartDLabelPositionBestFit", isShortcut: true));
            ControlsManager.AddDescriptor("ChartDLabelShow", new RibbonControlDescriptor("ChartDLabelShow", "ttChartDLabelShow", "tdChartDLabelShow", "btChartDLabelShow", "miChartDLabelShow", null, "ChartDLabelPositionBestFit_large", "atChartDLabelShow", isShortcut: true));
            // The large image here, "LayoutMenuCustom_large", is not built from the key, while the
            // small image "LayoutMenuLastMargin" is. This entry passes no isShortcut, unlike the
            // chart and grouping entries on either side.
            ControlsManager.AddDescriptor("LayoutMenuLastMargin", new RibbonControlDescriptor("LayoutMenuLastMargin", "ttLayoutMenuLastMargin", "tdLayoutMenuLastMargin", "btLayoutMenuLastMargin", "miLayoutMenuLastMargin", "LayoutMenuLastMargin", "LayoutMenuCustom_large", "atLayoutMenuLastMargin"));
            // The row and column variants of group and ungroup have their own keys and their own
            // tt, td, bt and at strings. They share the fifth argument and both images. Both group
            // entries pass "miGroup", "DataGroup" and "DataGroup_large", and both ungroup entries
            // pass "miUngroup", "DataUngroup" and "DataUngroup_large". The same image names appear
            // again in the "DataGroup", "DataUngroup", "PivotFieldGroupBy" and "PivotFieldUngroup"
            // entries below.
            ControlsManager.AddDescriptor("GroupRows", new RibbonControlDescriptor("GroupRows", "ttGroupRows", "tdGroupRows", "btGroupRows", "miGroup", "DataGroup", "DataGroup_large", "atGroupRows", isShortcut: true));
            ControlsManager.AddDescriptor("GroupColumns", new RibbonControlDescriptor("GroupColumns", "ttGroupColumns", "tdGroupColumns", "btGroupColumns", "miGroup", "DataGroup", "DataGroup_large", "atGroupColumns", isShortcut: true));
            ControlsManager.AddDescriptor("UngroupRows", new RibbonControlDescriptor("UngroupRows", "ttUngroupRows", "tdUngroupRows", "btUngroupRows", "miUngroup", "DataUngroup", "DataUngroup_large", "atUngroupRows", isShortcut: true));
            ControlsManager.AddDescriptor("UngroupColumns", new RibbonControlDescriptor("UngroupColumns", "ttUngroupColumns", "tdUngroupColumns", "btUngroupColumns", "miUngroup", "DataUngroup", "DataUngroup_large", "atUngroupColumns", isShortcut: true));
            // The key "RepeatMenu" differs from the descriptor's first argument, "Repeat".
            // "Repeat" is also the stem of the tt, td, bt, mi and at strings. This is the only
            // call in the method where the key and the id differ, so a rename has to change each
            // of them separately. The small image is "RepeatLastAction" rather than a name built
            // from either string.
            ControlsManager.AddDescriptor("RepeatMenu", new RibbonControlDescriptor("Repeat", "ttRepeat", "tdRepeat", "btRepeat", "miRepeat", "RepeatLastAction", "Repeat_large", "atRepeat", isShortcut: true));
            // The five paste-option entries, from theme formatting through text only, carry tt,
            // td, bt, mi and at strings built from their keys. They pass null for both image
            // arguments, and each sets isShortcut: true.
            ControlsManager.AddDescriptor("PasteUseThemeFormatting", new RibbonControlDescriptor("PasteUseThemeFormatting", "ttPasteUseThemeFormatting", "tdPasteUseThemeFormatting", "btPasteUseThemeFormatting", "miPasteUseThemeFormatting", null, null, "atPasteUseThemeFormatting", isShortcut: true));
            ControlsManager.AddDescriptor("PasteUseDestinationFormatting", new RibbonControlDescriptor("PasteUseDestinationFormatting", "ttPasteUseDestinationFormatting", "tdPasteUseDestinationFormatting", "btPasteUseDestinationFormatting", "miPasteUseDestinationFormatting", null, null, "atPasteUseDestinationFormatting", isShortcut: true));
            ControlsManager.AddDescriptor("PasteKeepSourceFormatting", new RibbonControlDescriptor("PasteKeepSourceFormatting", "ttPasteKeepSourceFormatting", "tdPasteKeepSourceFormatting", "btPasteKeepSourceFormatting", "miPasteKeepSourceFormatting", null, null, "atPasteKeepSourceFormatting", isShortcut: true));
            ControlsManager.AddDescriptor("PastePicture", new RibbonControlDescriptor("PastePicture", "ttPastePicture", "tdPastePicture", "btPastePicture", "miPastePicture", null, null, "atPastePicture", isShortcut: true));
            ControlsManager.AddDescriptor("PasteKeepTextOnly", new RibbonControlDescriptor("PasteKeepTextOnly", "ttPasteKeepTextOnly", "tdPasteKeepTextOnly", "btPasteKeepTextOnly", "miPasteKeepTextOnly", null, null, "atPasteKeepTextOnly", isShortcut: true));
            // From PasteSpecialOptions through PasteEMF2PNGformat, the entries also pass null for
            // the second and third arguments. Only the id and the bt, mi and at strings remain.
            // For example, "PasteHTMLformat" becomes "btPasteHTMLformat", "miPasteHTMLformat" and
            // "atPasteHTMLformat". Eleven entries follow this shape, and all set isShortcut: true.
            ControlsManager.AddDescriptor("PasteSpecialOptions", new RibbonControlDescriptor("PasteSpecialOptions", null, null, "btPasteSpecialOptions", "miPasteSpecialOptions", null, null, "atPasteSpecialOptions", isShortcut: true));
            ControlsManager.AddDescriptor("PasteDOCXformat", new RibbonControlDescriptor("PasteDOCXformat", null, null, "btPasteDOCXformat", "miPasteDOCXformat", null, null, "atPasteDOCXformat", isShortcut: true));
            ControlsManager.AddDescriptor("PasteRTFformat", new RibbonControlDescriptor("PasteRTFformat", null, null, "btPasteRTFformat", "miPasteRTFformat", null, null, "atPasteRTFformat", isShortcut: true));
            ControlsManager.AddDescriptor("PasteTEXTformat", new RibbonControlDescriptor("PasteTEXTformat", null, null, "btPasteTEXTformat", "miPasteTEXTformat", null, null, "atPasteTEXTformat", isShortcut: true));
            ControlsManager.AddDescriptor("PasteHTMLformat", new RibbonControlDescriptor("PasteHTMLformat", null, null, "btPasteHTMLformat", "miPasteHTMLformat", null, null, "atPasteHTMLformat", isShortcut: true));
            ControlsManager.AddDescriptor("PastePNGformat", new RibbonControlDescriptor("PastePNGformat", null, null, "btPastePNGformat", "miPastePNGformat", null, null, "atPastePNGformat", isShortcut: true));
            ControlsManager.AddDescriptor("PasteJPGformat", new RibbonControlDescriptor("PasteJPGformat", null, null, "btPasteJPGformat", "miPasteJPGformat", null, null, "atPasteJPGformat", isShortcut: true));
            ControlsManager.AddDescriptor("PasteGIFformat", new RibbonControlDescriptor("PasteGIFformat", null, null, "btPasteGIFformat", "miPasteGIFformat", null, null, "atPasteGIFformat", isShortcut: true));
            ControlsManager.AddDescriptor("PasteBMPformat", new RibbonControlDescriptor("PasteBMPformat", null, null, "btPasteBMPformat", "miPasteBMPformat", null, null, "atPasteBMPformat", isShortcut: true));
            ControlsManager.AddDescriptor("PasteEMFformat", new RibbonControlDescriptor("PasteEMFformat", null, null, "btPasteEMFformat", "miPasteEMFformat", null, null, "atPasteEMFformat", isShortcut: true));
            ControlsManager.AddDescriptor("PasteEMF2PNGformat", new RibbonControlDescriptor("PasteEMF2PNGformat", null, null, "btPasteEMF2PNGformat", "miPasteEMF2PNGformat", null, null, "atPasteEMF2PNGformat", isShortcut: true));
            // The two insert-cells paste entries take their tt, td, bt, mi and at strings from the
            // full key. Their images come from the key without "Paste". For example,
            // "InsertCellsBottomPaste" uses "InsertCellsBottom" and "InsertCellsBottom_large", and
            // "InsertCellsRightPaste" uses "InsertCellsRight" and "InsertCellsRight_large".
            ControlsManager.AddDescriptor("InsertCellsBottomPaste", new RibbonControlDescriptor("InsertCellsBottomPaste", "ttInsertCellsBottomPaste", "tdInsertCellsBottomPaste", "btInsertCellsBottomPaste", "miInsertCellsBottomPaste", "InsertCellsBottom", "InsertCellsBottom_large", "atInsertCellsBottomPaste", isShortcut: true));
            ControlsManager.AddDescriptor("InsertCellsRightPaste", new RibbonControlDescriptor("InsertCellsRightPaste", "ttInsertCellsRightPaste", "tdInsertCellsRightPaste", "btInsertCellsRightPaste", "miInsertCellsRightPaste", "InsertCellsRight", "InsertCellsRight_large", "atInsertCellsRightPaste", isShortcut: true));
            // From here through LayoutMenuSize, the fourth argument is an mi string identical to
            // the fifth, not a bt string. For example, "DataHideDetail" passes "miDataHideDetail"
            // in both positions.
            ControlsManager.AddDescriptor("DataHideDetail", new RibbonControlDescriptor("DataHideDetail", "ttDataHideDetail", "tdDataHideDetail", "miDataHideDetail", "miDataHideDetail", "DataHideDetail", "DataHideDetail_large", "atDataHideDetail", isShortcut: true));
            // The small image "InsertTableXxY" does not follow the key, while the large image
            // "InsertTable_large" does.
            ControlsManager.AddDescriptor("InsertTable", new RibbonControlDescriptor("InsertTable", "ttInsertTable", "tdInsertTable", "miInsertTable", "miInsertTable", "InsertTableXxY", "InsertTable_large", "atInsertTable", isShortcut: true));
            // Every string is built from the key: "ttInsertChartInNewSheet",
            // "tdInsertChartInNewSheet", "miInsertChartInNewSheet" twice, "InsertChartInNewSheet",
            // "InsertChartInNewSheet_large" and "atInsertChartInNewSheet".
            ControlsManager.AddDescriptor("InsertChartInNewSheet", new RibbonControlDescriptor("InsertChartInNewSheet", "ttInsertChartInNewSheet", "tdInsertChartInNewSheet", "miInsertChartInNewSheet", "miInsertChartInNewSheet", "InsertChartInNewSheet", "InsertChartInNewSheet_large", "atInsertChartInNewSheet", isShortcut: true));
            // Repeats every resource string of the "Comment" entry above but omits isOverridable,
            // which that entry sets.
            ControlsManager.AddDescriptor("InsertComment", new RibbonControlDescriptor("InsertComment", "ttInsertComment", "tdInsertComment", "miComment", "miComment", "InsertComment", "InsertComment_large", "atInsertComment", isShortcut: true));
            ControlsManager.AddDescriptor("LayoutMenuScaling", new RibbonControlDescriptor("LayoutMenuScaling", "ttLayoutMenuScaling", "tdLayoutMenuScaling", "miLayoutMenuScaling", "miLayoutMenuScaling", "LayoutMenuScaling", "LayoutMenuScaling_large", "atLayoutMenuScaling", isShortcut: true));
            // The small image is "PageSetup", not the key, while the large image
            // "LayoutMenuPageSetup_large" does follow the key.
            ControlsManager.AddDescriptor("LayoutMenuPageSetup", new RibbonControlDescriptor("LayoutMenuPageSetup", "ttLayoutMenuPageSetup", "tdLayoutMenuPageSetup", "miLayoutMenuPageSetup", "miLayoutMenuPageSetup", "PageSetup", "LayoutMenuPageSetup_large", "atLayoutMenuPageSetup", isShortcut: true));
            // Every string in this call uses the spelling "InserFunction": the key, the id and all
            // seven resources. Any change to that spelling must be made to all of them together.
            ControlsManager.AddDescriptor("InserFunction", new RibbonControlDescriptor("InserFunction", "ttInserFunction", "tdInserFunction", "miInserFunction", "miInserFunction", "InserFunction", "InserFunction_large", "atInserFunction", isShortcut: true));
            ControlsManager.AddDescriptor("AddName", new RibbonControlDescriptor("AddName", "ttAddName", "tdAddName", "miAddName", "miAddName", "AddName", "AddName_large", "atAddName", isShortcut: true));
            // The tt, td, mi and image strings are built from "DefineNamesFromSelection", not from
            // the key "CreateNamesFromSelection". The eighth argument is null. Among entries that
            // have text and image strings, this is the only one with no at string.
            ControlsManager.AddDescriptor("CreateNamesFromSelection", new RibbonControlDescriptor("CreateNamesFromSelection", "ttDefineNamesFromSelection", "tdDefineNamesFromSelection", "miDefineNamesFromSelection", "miDefineNamesFromSelection", "DefineNamesFromSelection", "DefineNamesFromSelection_large", null, isShortcut: true));
            // "NameManager" and "Recalculate" follow the plain pattern: prefix plus key for tt,
            // td, mi (twice) and at, the key itself as the small image, and the key plus "_large"
            // as the large image.
            ControlsManager.AddDescriptor("NameManager", new RibbonControlDescriptor("NameManager", "ttNameManager", "tdNameManager", "miNameManager", "miNameManager", "NameManager", "NameManager_large", "atNameManager", isShortcut: true));
            ControlsManager.AddDescriptor("Recalculate", new RibbonControlDescriptor("Recalculate", "ttRecalculate", "tdRecalculate", "miRecalculate", "miRecalculate", "Recalculate", "Recalculate_large", "atRecalculate", isShortcut: true));
            // The small image is "AutoSumSplitButton", not the key, while the other strings follow
            // the key, such as "ttSum" and "Sum_large".
            ControlsManager.AddDescriptor("Sum", new RibbonControlDescriptor("Sum", "ttSum", "tdSum", "miSum", "miSum", "AutoSumSplitButton", "Sum_large", "atSum", isShortcut: true));
            // DataGroup and DataUngroup reuse the same image names as the row and column grouping
            // entries above. Their tt, td, mi and at strings are their own.
            ControlsManager.AddDescriptor("DataGroup", new RibbonControlDescriptor("DataGroup", "ttDataGroup", "tdDataGroup", "miDataGroup", "miDataGroup", "DataGroup", "DataGroup_large", "atDataGroup", isShortcut: true));
            ControlsManager.AddDescriptor("DataUngroup", new RibbonControlDescriptor("DataUngroup", "ttDataUngroup", "tdDataUngroup", "miDataUngroup", "miDataUngroup", "DataUngroup", "DataUngroup_large", "atDataUngroup", isShortcut: true));
            ControlsManager.AddDescriptor("UngroupClearOutlines", new RibbonControlDescriptor("UngroupClearOutlines", "ttUngroupClearOutlines", "tdUngroupClearOutlines", "miUngroupClearOutlines", "miUngroupClearOutlines", "UngroupClearOutlines", "UngroupClearOutlines_large", "atUngroupClearOutlines", isShortcut: true));
            ControlsManager.AddDescriptor("DataSubtotal", new RibbonControlDescriptor("DataSubtotal", "ttDataSubtotal", "tdDataSubtotal", "miDataSubtotal", "miDataSubtotal", "DataSubtotal", "DataSubtotal_large", "atDataSubtotal", isShortcut: true));
            ControlsManager.AddDescriptor("DataShowDetail", new RibbonControlDescriptor("DataShowDetail", "ttDataShowDetail", "tdDataShowDetail", "miDataShowDetail", "miDataShowDetail", "DataShowDetail", "DataShowDetail_large", "atDataShowDetail", isShortcut: true));
            ControlsManager.AddDescriptor("EditComment", new RibbonControlDescriptor("EditComment", "ttEditComment", "tdEditComment", "miEditComment", "miEditComment", "EditComment", "EditComment_large", "atEditComment", isShortcut: true));
            // The delete, previous and next comment entries use small images named
            // "ReviewDeleteCommentBalloon", "ReviewPrevCommentBalloon" and
            // "ReviewNextCommentBalloon". Their large images follow the key, as in
            // "DeleteComment_large".
            ControlsManager.AddDescriptor("DeleteComment", new RibbonControlDescriptor("DeleteComment", "ttDeleteComment", "tdDeleteComment", "miDeleteComment", "miDeleteComment", "ReviewDeleteCommentBalloon", "DeleteComment_large", "atDeleteComment", isShortcut: true));
            ControlsManager.AddDescriptor("PrevComment", new RibbonControlDescriptor("PrevComment", "ttPrevComment", "tdPrevComment", "miPrevComment", "miPrevComment", "ReviewPrevCommentBalloon", "PrevComment_large", "atPrevComment", isShortcut: true));
            ControlsManager.AddDescriptor("NextComment", new RibbonControlDescriptor("NextComment", "ttNextComment", "tdNextComment", "miNextComment", "miNextComment", "ReviewNextCommentBalloon", "NextComment_large", "atNextComment", isShortcut: true));
            // From ProtectSheet through LayoutMenuSize, every string is the key with a fixed
            // prefix or with "_large". For example, "Freeze" yields "ttFreeze", "tdFreeze",
            // "miFreeze" twice, "Freeze", "Freeze_large" and "atFreeze".
            ControlsManager.AddDescriptor("ProtectSheet", new RibbonControlDescriptor("ProtectSheet", "ttProtectSheet", "tdProtectSheet", "miProtectSheet", "miProtectSheet", "ProtectSheet", "ProtectSheet_large", "atProtectSheet", isShortcut: true));
            ControlsManager.AddDescriptor("UnProtectSheet", new RibbonControlDescriptor("UnProtectSheet", "ttUnProtectSheet", "tdUnProtectSheet", "miUnProtectSheet", "miUnProtectSheet", "UnProtectSheet", "UnProtectSheet_large", "atUnProtectSheet", isShortcut: true));
            ControlsManager.AddDescriptor("ZoomUI", new RibbonControlDescriptor("ZoomUI", "ttZoomUI", "tdZoomUI", "miZoomUI", "miZoomUI", "ZoomUI", "ZoomUI_large", "atZoomUI", isShortcut: true));
            ControlsManager.AddDescriptor("Freeze", new RibbonControlDescriptor("Freeze", "ttFreeze", "tdFreeze", "miFreeze", "miFreeze", "Freeze", "Freeze_large", "atFreeze", isShortcut: true));
            ControlsManager.AddDescriptor("Gridlines", new RibbonControlDescriptor("Gridlines", "ttGridlines", "tdGridlines", "miGridlines", "miGridlines", "Gridlines", "Gridlines_large", "atGridlines", isShortcut: true));
            ControlsManager.AddDescriptor("Headings", new RibbonControlDescriptor("Headings", "ttHeadings", "tdHeadings", "miHeadings", "miHeadings", "Headings", "Headings_large", "atHeadings", isShortcut: true));
            ControlsManager.AddDescriptor("RTLSheetOrientation", new RibbonControlDescriptor("RTLSheetOrientation", "ttRTLSheetOrientation", "tdRTLSheetOrientation", "miRTLSheetOrientation", "miRTLSheetOrientation", "RTLSheetOrientation", "RTLSheetOrientation_large", "atRTLSheetOrientation", isShortcut: true));
            ControlsManager.AddDescriptor("InsertPicture", new RibbonControlDescriptor("InsertPicture", "ttInsertPicture", "tdInsertPicture", "miInsertPicture", "miInsertPicture", "InsertPicture", "InsertPicture_large", "atInsertPicture", isShortcut: true));
            ControlsManager.AddDescriptor("InsertOnlinePicture", new RibbonControlDescriptor("InsertOnlinePicture", "ttInsertOnlinePicture", "tdInsertOnlinePicture", "miInsertOnlinePicture", "miInsertOnlinePicture", "InsertOnlinePicture", "InsertOnlinePicture_large", "atInsertOnlinePicture", isShortcut: true));
            ControlsManager.AddDescriptor("InsertHyperlink", new RibbonControlDescriptor("InsertHyperlink", "ttInsertHyperlink", "tdInsertHyperlink", "miInsertHyperlink", "miInsertHyperlink", "InsertHyperlink", "InsertHyperlink_large", "atInsertHyperlink", isShortcut: true));
            ControlsManager.AddDescriptor("LayoutMenuMargins", new RibbonControlDescriptor("LayoutMenuMargins", "ttLayoutMenuMargins", "tdLayoutMenuMargins", "miLayoutMenuMargins", "miLayoutMenuMargins", "LayoutMenuMargins", "LayoutMenuMargins_large", "atLayoutMenuMargins", isShortcut: true));
            ControlsManager.AddDescriptor("LayoutMenuOrientation", new RibbonControlDescriptor("LayoutMenuOrientation", "ttLayoutMenuOrientation", "tdLayoutMenuOrientation", "miLayoutMenuOrientation", "miLayoutMenuOrientation", "LayoutMenuOrientation", "LayoutMenuOrientation_large", "atLayoutMenuOrientation", isShortcut: true));
            ControlsManager.AddDescriptor("LayoutMenuSize", new RibbonControlDescriptor("LayoutMenuSize", "ttLayoutMenuSize", "tdLayoutMenuSize", "miLayoutMenuSize", "miLayoutMenuSize", "LayoutMenuSize", "LayoutMenuSize_large", "atLayoutMenuSize", isShortcut: true));
            // The fourth argument is a bt string again here. FormatTable and FormatShapeSideBar
            // both use "OpenFormatShapeDialogContextMenu" as their small image, while each large
            // image follows its own key.
            ControlsManager.AddDescriptor("FormatTable", new RibbonControlDescriptor("FormatTable", "ttFormatTable", "tdFormatTable", "btFormatTable", "miFormatTable", "OpenFormatShapeDialogContextMenu", "FormatTable_large", "atFormatTable", isShortcut: true));
            ControlsManager.AddDescriptor("SelectAll", new RibbonControlDescriptor("SelectAll", "ttSelectAll", "tdSelectAll", "btSelectAll", "miSelectAll", "SelectAll", "SelectAll_large", "atSelectAll", isShortcut: true));
            // The seven "SumbarizePivotValueField" entries, the plain one plus the By variants,
            // keep that spelling in every string. Each passes null for the small image and a
            // key-based large image, for example "SumbarizePivotValueFieldByMax_large".
            ControlsManager.AddDescriptor("SumbarizePivotValueField", new RibbonControlDescriptor("SumbarizePivotValueField", "ttSumbarizePivotValueField", "tdSumbarizePivotValueField", "btSumbarizePivotValueField", "miSumbarizePivotValueField", null, "SumbarizePivotValueField_large", "atSumbarizePivotValueField", isShortcut: true));
            ControlsManager.AddDescriptor("SumbarizePivotValueFieldBySum", new RibbonControlDescriptor("SumbarizePivotValueFieldBySum", "ttSumbarizePivotValueFieldBySum", "tdSumbarizePivotValueFieldBySum", "btSumbarizePivotValueFieldBySum", "miSumbarizePivotValueFieldBySum", null, "SumbarizePivotValueFieldBySum_large", "atSumbarizePivotValueFieldBySum", isShortcut: true));
            ControlsManager.AddDescriptor("SumbarizePivotValueFieldByCount", new RibbonControlDescriptor("SumbarizePivotValueFieldByCount", "ttSumbarizePivotValueFieldByCount", "tdSumbarizePivotValueFieldByCount", "btSumbarizePivotValueFieldByCount", "miSumbarizePivotValueFieldByCount", null, "SumbarizePivotValueFieldByCount_large", "atSumbarizePivotValueFieldByCount", isShortcut: true));
            ControlsManager.AddDescriptor("SumbarizePivotValueFieldByAverage", new RibbonControlDescriptor("SumbarizePivotValueFieldByAverage", "ttSumbarizePivotValueFieldByAverage", "tdSumbarizePivotValueFieldByAverage", "btSumbarizePivotValueFieldByAverage", "miSumbarizePivotValueFieldByAverage", null, "SumbarizePivotValueFieldByAverage_large", "atSumbarizePivotValueFieldByAverage", isShortcut: true));
            ControlsManager.AddDescriptor("SumbarizePivotValueFieldByMax", new RibbonControlDescriptor("SumbarizePivotValueFieldByMax", "ttSumbarizePivotValueFieldByMax", "tdSumbarizePivotValueFieldByMax", "btSumbarizePivotValueFieldByMax", "miSumbarizePivotValueFieldByMax", null, "SumbarizePivotValueFieldByMax_large", "atSumbarizePivotValueFieldByMax", isShortcut: true));
            ControlsManager.AddDescriptor("SumbarizePivotValueFieldByMin", new RibbonControlDescriptor("SumbarizePivotValueFieldByMin", "ttSumbarizePivotValueFieldByMin", "tdSumbarizePivotValueFieldByMin", "btSumbarizePivotValueFieldByMin", "miSumbarizePivotValueFieldByMin", null, "SumbarizePivotValueFieldByMin_large", "atSumbarizePivotValueFieldByMin", isShortcut: true));
            ControlsManager.AddDescriptor("SumbarizePivotValueFieldByProduct", new RibbonControlDescriptor("SumbarizePivotValueFieldByProduct", "ttSumbarizePivotValueFieldByProduct", "tdSumbarizePivotValueFieldByProduct", "btSumbarizePivotValueFieldByProduct", "miSumbarizePivotValueFieldByProduct", null, "SumbarizePivotValueFieldByProduct_large", "atSumbarizePivotValueFieldByProduct", isShortcut: true));
            // Same shape as the pivot summarizing entries above: null small image and the key plus
            // "_large" as the large image.
            ControlsManager.AddDescriptor("MoreSummarizingOptions", new RibbonControlDescriptor("MoreSummarizingOptions", "ttMoreSummarizingOptions", "tdMoreSummarizingOptions", "btMoreSummarizingOptions", "miMoreSummarizingOptions", null, "MoreSummarizingOptions_large", "atMoreSummarizingOptions", isShortcut: true));
            ControlsManager.AddDescriptor("FormatShapeSideBar", new RibbonControlDescriptor("FormatShapeSideBar", "ttFormatShapeSideBar", "tdFormatShapeSideBar", "btFormatShapeSideBar", "miFormatShapeSideBar", "OpenFormatShapeDialogContextMenu", "FormatShapeSideBar_large", "atFormatShapeSideBar", isShortcut: true));
            // From LineBegin through FindSelect, no call passes isShortcut. The line-end entries
            // build their strings from the key, with the exceptions noted below.
            ControlsManager.AddDescriptor("LineBegin", new RibbonControlDescriptor("LineBegin", "ttLineBegin", "tdLineBegin", "btLineBegin", "miLineBegin", "LineBegin", "LineBegin_large", "atLineBegin"));
            ControlsManager.AddDescriptor("LineEnd", new RibbonControlDescriptor("LineEnd", "ttLineEnd", "tdLineEnd", "btLineEnd", "miLineEnd", "LineEnd", "LineEnd_large", "atLineEnd"));
            // LineNoneLeft has its own td string, "tdLineNoneLeft". Its tt, bt, mi, image and at
            // strings are the same ones the "LineNone" entry passes.
            ControlsManager.AddDescriptor("LineNoneLeft", new RibbonControlDescriptor("LineNoneLeft", "ttLineNone", "tdLineNoneLeft", "btLineNone", "miLineNone", "LineNone", "LineNone_large", "atLineNone"));
            // The left-end shape entries take a small image made of "LE_", a shape word and
            // "_Start", and pass null as the large image. The matching entries without "Left" use
            // the same shape word with "_End". For example, "LineCircleLeft" passes
            // "LE_OVAL_Start" and "LineCircle" passes "LE_OVAL_End".
            ControlsManager.AddDescriptor("LineCircleLeft", new RibbonControlDescriptor("LineCircleLeft", "ttLineCircleLeft", "tdLineCircleLeft", "btLineCircleLeft", "miLineCircleLeft", "LE_OVAL_Start", null, "atLineCircleLeft"));
            ControlsManager.AddDescriptor("LineDiamondLeft", new RibbonControlDescriptor("LineDiamondLeft", "ttLineDiamondLeft", "tdLineDiamondLeft", "btLineDiamondLeft", "miLineDiamondLeft", "LE_DIAMOND_Start", null, "atLineDiamondLeft"));
            ControlsManager.AddDescriptor("LineOpenArrowLeft", new RibbonControlDescriptor("LineOpenArrowLeft", "ttLineOpenArrowLeft", "tdLineOpenArrowLeft", "btLineOpenArrowLeft", "miLineOpenArrowLeft", "LE_ARROW_Start", null, "atLineOpenArrowLeft"));
            ControlsManager.AddDescriptor("LineClosedArrowLeft", new RibbonControlDescriptor("LineClosedArrowLeft", "ttLineClosedArrowLeft", "tdLineClosedArrowLeft", "btLineClosedArrowLeft", "miLineClosedArrowLeft", "LE_TRIANGLE_Start", null, "atLineClosedArrowLeft"));
            ControlsManager.AddDescriptor("LineStealthLeft", new RibbonControlDescriptor("LineStealthLeft", "ttLineStealthLeft", "tdLineStealthLeft", "btLineStealthLeft", "miLineStealthLeft", "LE_STEALTH_Start", null, "atLineStealthLeft"));
            // Passes "LineNone" and "LineNone_large" as images, unlike the other end-shape
            // entries, which leave the large image null.
            ControlsManager.AddDescriptor("LineNone", new RibbonControlDescriptor("LineNone", "ttLineNone", "tdLineNone", "btLineNone", "miLineNone", "LineNone", "LineNone_large", "atLineNone"));
            ControlsManager.AddDescriptor("LineCircle", new RibbonControlDescriptor("LineCircle", "ttLineCircle", "tdLineCircle", "btLineCircle", "miLineCircle", "LE_OVAL_End", null, "atLineCircle"));
            ControlsManager.AddDescriptor("LineDiamond", new RibbonControlDescriptor("LineDiamond", "ttLineDiamond", "tdLineDiamond", "btLineDiamond", "miLineDiamond", "LE_DIAMOND_End", null, "atLineDiamond"));
            ControlsManager.AddDescriptor("LineOpenArrow", new RibbonControlDescriptor("LineOpenArrow", "ttLineOpenArrow", "tdLineOpenArrow", "btLineOpenArrow", "miLineOpenArrow", "LE_ARROW_End", null, "atLineOpenArrow"));
            ControlsManager.AddDescriptor("LineClosedArrow", new RibbonControlDescriptor("LineClosedArrow", "ttLineClosedArrow", "tdLineClosedArrow", "btLineClosedArrow", "miLineClosedArrow", "LE_TRIANGLE_End", null, "atLineClosedArrow"));
            ControlsManager.AddDescriptor("LineStealth", new RibbonControlDescriptor("LineStealth", "ttLineStealth", "tdLineStealth", "btLineStealth", "miLineStealth", "LE_STEALTH_End", null, "atLineStealthRight"));
            // These five entries, DataBars through HideUnhide, follow the plain pattern: bt in the
            // fourth position and each string built from the key, for example "btTabColor",
            // "TabColor" and "TabColor_large".
            ControlsManager.AddDescriptor("DataBars", new RibbonControlDescriptor("DataBars", "ttDataBars", "tdDataBars", "btDataBars", "miDataBars", "DataBars", "DataBars_large", "atDataBars"));
            ControlsManager.AddDescriptor("ColorScales", new RibbonControlDescriptor("ColorScales", "ttColorScales", "tdColorScales", "btColorScales", "miColorScales", "ColorScales", "ColorScales_large", "atColorScales"));
            ControlsManager.AddDescriptor("ClearRules", new RibbonControlDescriptor("ClearRules", "ttClearRules", "tdClearRules", "btClearRules", "miClearRules", "ClearRules", "ClearRules_large", "atClearRules"));
            ControlsManager.AddDescriptor("TabColor", new RibbonControlDescriptor("TabColor", "ttTabColor", "tdTabColor", "btTabColor", "miTabColor", "TabColor", "TabColor_large", "atTabColor"));
            ControlsManager.AddDescriptor("HideUnhide", new RibbonControlDescriptor("HideUnhide", "ttHideUnhide", "tdHideUnhide", "btHideUnhide", "miHideUnhide", "HideUnhide", "HideUnhide_large", "atHideUnhide"));
            // FindSelect keeps its tt, td, bt, mi and at strings but takes its images from
            // "FindReplace". SheetsFind uses the images "Find" and "Find_large" and the at string
            // "atFind" rather than strings built from its key. SheetsFind is the first call after
            // the line and formatting block to set isShortcut: true again.
            ControlsManager.AddDescriptor("FindSelect", new RibbonControlDescriptor("FindSelect", "ttFindSelect", "tdFindSelect", "btFindSelect", "miFindSelect", "FindReplace", "FindReplace_large", "atFindSelect"));
            ControlsManager.AddDescriptor("SheetsFind", new RibbonControlDescriptor("SheetsFind", "ttSheetsFind", "tdSheetsFind", "btSheetsFind", "miSheetsFind", "Find", "Find_large", "atFind", isShortcut: true));
            // The four macro entries pass null for all seven resource strings. Each sets only the
            // id, which equals the key, and isShortcut: true.
            ControlsManager.AddDescriptor("RecordMacro", new RibbonControlDescriptor("RecordMacro", null, null, null, null, null, null, null, isShortcut: true));
            ControlsManager.AddDescriptor("StopRecordMacro", new RibbonControlDescriptor("StopRecordMacro", null, null, null, null, null, null, null, isShortcut: true));
            ControlsManager.AddDescriptor("ReplayMacro", new RibbonControlDescriptor("ReplayMacro", null, null, null, null, null, null, null, isShortcut: true));
            ControlsManager.AddDescriptor("MacroDataCheckPoint", new RibbonControlDescriptor("MacroDataCheckPoint", null, null, null, null, null, null, null, isShortcut: true));
            // FormatCellsDialog follows the plain pattern with a bt fourth argument:
            // "ttFormatCellsDialog", "tdFormatCellsDialog", "btFormatCellsDialog",
            // "miFormatCellsDialog", the key as the small image, "FormatCellsDialog_large" and
            // "atFormatCellsDialog".
            ControlsManager.AddDescriptor("FormatCellsDialog", new RibbonControlDescriptor("FormatCellsDialog", "ttFormatCellsDialog", "tdFormatCellsDialog", "btFormatCellsDialog", "miFormatCellsDialog", "FormatCellsDialog", "FormatCellsDialog_large", "atFormatCellsDialog", isShortcut: true));
            // The pivot field group and ungroup entries keep their own tt, td, bt, mi and at
            // strings. They reuse the "DataGroup" and "DataUngroup" image names shared with the
            // grouping entries above.
            ControlsManager.AddDescriptor("PivotFieldGroupBy", new RibbonControlDescriptor("PivotFieldGroupBy", "ttPivotFieldGroupBy", "tdPivotFieldGroupBy", "btPivotFieldGroupBy", "miPivotFieldGroupBy", "DataGroup", "DataGroup_large", "atPivotFieldGroupBy", isShortcut: true));
            ControlsManager.AddDescriptor("PivotFieldUngroup", new RibbonControlDescriptor("PivotFieldUngroup", "ttPivotFieldUngroup", "tdPivotFieldUngroup", "btPivotFieldUngroup", "miPivotFieldUngroup", "DataUngroup", "DataUngroup_large", "atPivotFieldUngroup", isShortcut: true));
            // The six formula-category entries pass null for the tt and td arguments. Their bt,
            // mi, image and at strings are all built from the key: for example, "TextFormulas"
            // gives "btTextFormulas", "miTextFormulas", "TextFormulas", "TextFormulas_large" and
            // "atTextFormulas".
            ControlsManager.AddDescriptor("FinancialFormulas", new RibbonControlDescriptor("FinancialFormulas", null, null, "btFinancialFormulas", "miFinancialFormulas", "FinancialFormulas", "FinancialFormulas_large", "atFinancialFormulas", isShortcut: true));
            ControlsManager.AddDescriptor("LogicalFormulas", new RibbonControlDescriptor("LogicalFormulas", null, null, "btLogicalFormulas", "miLogicalFormulas", "LogicalFormulas", "LogicalFormulas_large", "atLogicalFormulas", isShortcut: true));
            ControlsManager.AddDescriptor("TextFormulas", new RibbonControlDescriptor("TextFormulas", null, null, "btTextFormulas", "miTextFormulas", "TextFormulas", "TextFormulas_large", "atTextFormulas", isShortcut: true));
            ControlsManager.AddDescriptor("DateTimeFormulas", new RibbonControlDescriptor("DateTimeFormulas", null, null, "btDateTimeFormulas", "miDateTimeFormulas", "DateTimeFormulas", "DateTimeFormulas_large", "atDateTimeFormulas", isShortcut: true));
            ControlsManager.AddDescriptor("ReferenceFormulas", new RibbonControlDescriptor("ReferenceFormulas", null, null, "btReferenceFormulas", "miReferenceFormulas", "ReferenceFormulas", "ReferenceFormulas_large", "atReferenceFormulas", isShortcut: true));
            ControlsManager.AddDescriptor("MathsFormulas", new RibbonControlDescriptor("MathsFormulas", null, null, "btMathsFormulas", "miMathsFormulas", "MathsFormulas", "MathsFormulas_large", "atMathsFormulas", isShortcut: true));
            // Called last, after every explicit registration above. An explicit descriptor added
            // after this call would be registered only after InitAutomaticDescriptors has already
            // run, so new entries belong above it.
            InitAutomaticDescriptors();
        }
    }
}

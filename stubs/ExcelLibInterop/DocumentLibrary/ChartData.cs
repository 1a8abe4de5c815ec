// Stand-in for the document library's chart types (DocumentLibrary): plain enums and data, no file formats.
using System.Collections.Generic;

namespace DocumentLibrary
{
    // Values follow the order of the macro recorder's chart insert types, so a recorded type casts back to the same chart.
    public enum InsertType
    {
        xlBarClustered, xlBarStacked, xlBarStacked100, xlBarClustered3D, xlBarStacked3D, xlBarStacked100_3D, xlColumn3D,
        xlLineNormal, xlLineStacked, xlLineStacked100, xlLineNormalWithMarkers, xlLineStackedWithMarkers, xlLineStacked100WithMarkers, xlLine3D,
        xlPie, xlPieExploded, xlPieOfPie, xlBarOfPie, xlDoughnut,
        xlBarClustered_H, xlBarStacked_H, xlBarStacked100_H, xlBarClustered3D_H, xlBarStacked3D_H, xlBarStacked100_3D_H,
        xlArea, xlAreaStacked, xlAreaStacked100, xlArea3D, xlAreaStacked3D, xlAreaStacked100_3D,
        xlXYScatter, xlXYScatterSmooth, xlXYScatterSmoothNoMarkers, xlXYScatterLines, xlXYScatterLinesNoMarkers,
        xlBubble, xlBubble3DEffect, xlStockHLC, xlStockOHLC, xlStockVHLC, xlStockVOHLC,
        xlSurface, xlSurfaceWireframe, xlSurfaceTopView, xlSurfaceTopViewWireframe, xlRadar, xlRadarMarkers, xlRadarFilled,
        insertChartTreeMap = 50, insertChartSunburst, insertChartHistogram, insertChartBoxWhisker = 54, insertChartWaterFall,
        xlCombination = 57, xlOfficeDrawingML, iChart, I_NoneRange, _COUNT,
        SCATTER_CHART = xlXYScatter, I_Chart_B_Pie = xlPie
    }

    public enum DataLabelPosition
    {
        dlpNone = -1, DataLabelShow,
        DataLabelCenter, DataLabelInside_End, DataLabelInside_Base, DataLabelOutSide_End,
        DataLabelLeft, DataLabelRight, DataLabelAbove, DataLabelBelow, DataLabelBestFit,
        dlpCenter = DataLabelCenter, dlpInsideEnd = DataLabelInside_End, dlpInsideBase = DataLabelInside_Base, dlpOutSideEnd = DataLabelOutSide_End,
        dlpLeft = DataLabelLeft, dlpRight = DataLabelRight, dlpTop = DataLabelAbove, dlpBottom = DataLabelBelow, dlpBestFit = DataLabelBestFit,
        ChartEditorLabelCenter = DataLabelCenter, ChartEditorLabelInEnd = DataLabelInside_End, ChartEditorLabelInBase = DataLabelInside_Base,
        ChartEditorLabelOutEnd = DataLabelOutSide_End, ChartEditorLabelLeft = DataLabelLeft, ChartEditorLabelRight = DataLabelRight,
        ChartEditorLabelTop = DataLabelAbove, ChartEditorLabelBottom = DataLabelBelow, BestFit = DataLabelBestFit
    }

    public enum DataLabelParts { DataLabelPart_Series, DataLabelPart_Category, DataLabelPart_Value, DataLabelPart_X, DataLabelPart_Y, DataLabelPart_BubbleSize, DataLabelPart_Percent }

    public enum LegendPosition { bottom, left, right, top, topRight }

    public enum TickMark { cross, inside, outside, unknown }

    public enum PredefinedColor { }

    public enum ChartStyleType { }

    public enum FormulaStatus { FS_ok, FS_literal }

    public class IntVector : List<int> { }

    public class DataLabelsPositionsVector : List<DataLabelPosition> { }

    public sealed class EditorAxisInfo
    {
        public enum Pos { a_horizontal, a_vertical, a_none = -1, posBottom = a_horizontal }
        public enum Type { VAL_AXIS = 1 }
        public Pos _pos;
        public Type _type;
    }

    public sealed class ColorsPreview
    {
        public List<Color> _colors = new List<Color>();
        public PredefinedColor _palette;
    }

    public sealed class SkBitmapWrapper { }

    public sealed class SerieFormula
    {
        readonly string _value = "";
        readonly FormulaStatus _status;

        public SerieFormula() { }
        SerieFormula(string value, FormulaStatus status) { _value = value ?? ""; _status = status; }

        public static SerieFormula makeFormula(string formula) => new SerieFormula(formula, FormulaStatus.FS_ok);
        public static SerieFormula makeLiteral(string text) => new SerieFormula(text, FormulaStatus.FS_literal);
        public string getValue() => _value;
        public FormulaStatus getStatus() => _status;
        public override string ToString() => _value;
    }
}

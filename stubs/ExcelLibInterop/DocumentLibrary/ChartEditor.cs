// Stand-in for the document library's chart editor (DocumentLibrary): plain in-memory chart state, nothing is drawn.
using System.Collections.Generic;

namespace DocumentLibrary
{
    public interface IChartEditor
    {
        bool hasChartSelection();
        InsertType getChartType();
        bool canChangeChartType(InsertType type);
        void changeChartType(InsertType type);

        bool hasTitle();
        SerieFormula getTitle();
        void setTitle(SerieFormula title);
        void removeTitle();

        bool hasLegend();
        void addLegend(LegendPosition position);
        void removeLegend();
        LegendPosition getLegendPosition();
        void setLegendPosition(LegendPosition position);

        bool supportsDataLabels();
        bool hasDataLabels();
        void removeDataLabels();
        DataLabelPosition getDataLabelsPosition();
        void setDataLabelsPosition(DataLabelPosition position);
        IntVector getAllowedDataLabelParts();
        DataLabelsPositionsVector getAllowedDataLabelPositions();
        bool getShowSeriesName();
        void setShowSeriesName(bool show);
        bool getShowCategoryName();
        void setShowCategoryName(bool show);
        bool getShowValue();
        void setShowValue(bool show);
        bool getShowBubbleSize();
        void setShowBubbleSize(bool show);
        bool getShowPercent();
        void setShowPercent(bool show);
        string getSeparator();
        void setSeparator(string separator);

        uint getAxesCount();
        EditorAxisInfo getAxisInfo(uint axis);
        bool axisDeleted(uint axis);
        void setAxisDeleted(uint axis, bool deleted);
        bool hasAxisLine(uint axis);
        void setAxisLine(uint axis, bool on);
        TickMark getAxisMajorTickMark(uint axis);
        void setAxisMajorTickMark(uint axis, TickMark mark);
        TickMark getAxisMinorTickMark(uint axis);
        void setAxisMinorTickMark(uint axis, TickMark mark);
        bool isLogScale(uint axis);
        double getLogBase(uint axis);
        void setLogBase(uint axis, double logBase);
        void removeLogScale(uint axis);
        bool supportsGridlines(uint axis);
        bool hasMajorGridlines(uint axis);
        void setMajorGridlines(uint axis, bool on);
        bool hasMinorGridlines(uint axis);
        void setMinorGridlines(uint axis, bool on);

        uint getSeriesCount();
        string getSerieDisplayName(uint serie);
        SerieFormula getSerieName(uint serie);
        void setSerieName(uint serie, SerieFormula name);
        SerieFormula getXFormula(uint serie);
        void setXFormula(uint serie, SerieFormula formula);
        bool supportsXFormula(uint serie);
        SerieFormula getYFormula(uint serie);
        void setYFormula(uint serie, SerieFormula formula);
        bool supportsYFormula(uint serie);
        SerieFormula getZFormula(uint serie);
        void setZFormula(uint serie, SerieFormula formula);
        bool supportsZFormula(uint serie);
        void setCategoryAxisLabelsFormula(SerieFormula formula);

        uint getChartStylesCount();
        IntVector getAvailableChartStyles();
        int getCurrentChartStyleID();
        void setStyleByID(int id);
        SkBitmapWrapper getChartStylePreview(uint index, int width, int height, int dpi);
        uint getChartLayoutsCount();
        SkBitmapWrapper getChartLayoutPreview(uint index, double width, double height, int dpi);
        List<string> getChartLayoutTooltip(uint index);
        void setLayout(uint index);
        List<ColorsPreview> getColorsPreview();
        PredefinedColor getPredefinedColor();
        void setColors(PredefinedColor colors);
    }

    // The stand-in holds no chart shapes, so nothing counts as a selected chart and the chart has no series, axes,
    // styles or layouts; every value set is kept and read back.
    internal sealed class ChartState : IChartEditor
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        T Get<T>(string key, T fallback = default) => _values.TryGetValue(key, out object v) ? (T)v : fallback;
        void Set(string key, object value) => _values[key] = value;
        bool Has(string key) => _values.ContainsKey(key);

        public bool hasChartSelection() => false;
        public InsertType getChartType() => Get("type", InsertType.I_NoneRange);
        public bool canChangeChartType(InsertType type) => hasChartSelection();
        public void changeChartType(InsertType type) => Set("type", type);

        public bool hasTitle() => Has("title");
        public SerieFormula getTitle() => Get("title", new SerieFormula());
        public void setTitle(SerieFormula title) => Set("title", title);
        public void removeTitle() => _values.Remove("title");

        public bool hasLegend() => Has("legend");
        public void addLegend(LegendPosition position) => Set("legend", position);
        public void removeLegend() => _values.Remove("legend");
        public LegendPosition getLegendPosition() => Get<LegendPosition>("legend");
        public void setLegendPosition(LegendPosition position) => Set("legend", position);

        public bool supportsDataLabels() => hasChartSelection();
        public bool hasDataLabels() => Has("labels");
        public void removeDataLabels() => _values.Remove("labels");
        public DataLabelPosition getDataLabelsPosition() => Get("labels", DataLabelPosition.dlpNone);
        public void setDataLabelsPosition(DataLabelPosition position) => Set("labels", position);
        public IntVector getAllowedDataLabelParts() => new IntVector();
        public DataLabelsPositionsVector getAllowedDataLabelPositions() => new DataLabelsPositionsVector();
        public bool getShowSeriesName() => Get<bool>("showSeries");
        public void setShowSeriesName(bool show) => Set("showSeries", show);
        public bool getShowCategoryName() => Get<bool>("showCategory");
        public void setShowCategoryName(bool show) => Set("showCategory", show);
        public bool getShowValue() => Get<bool>("showValue");
        public void setShowValue(bool show) => Set("showValue", show);
        public bool getShowBubbleSize() => Get<bool>("showBubble");
        public void setShowBubbleSize(bool show) => Set("showBubble", show);
        public bool getShowPercent() => Get<bool>("showPercent");
        public void setShowPercent(bool show) => Set("showPercent", show);
        public string getSeparator() => Get<string>("separator");
        public void setSeparator(string separator) => Set("separator", separator);

        public uint getAxesCount() => 0;
        public EditorAxisInfo getAxisInfo(uint axis) => new EditorAxisInfo { _pos = EditorAxisInfo.Pos.a_none };
        public bool axisDeleted(uint axis) => Get<bool>("deleted" + axis);
        public void setAxisDeleted(uint axis, bool deleted) => Set("deleted" + axis, deleted);
        public bool hasAxisLine(uint axis) => Get<bool>("line" + axis);
        public void setAxisLine(uint axis, bool on) => Set("line" + axis, on);
        public TickMark getAxisMajorTickMark(uint axis) => Get<TickMark>("majorTick" + axis);
        public void setAxisMajorTickMark(uint axis, TickMark mark) => Set("majorTick" + axis, mark);
        public TickMark getAxisMinorTickMark(uint axis) => Get<TickMark>("minorTick" + axis);
        public void setAxisMinorTickMark(uint axis, TickMark mark) => Set("minorTick" + axis, mark);
        public bool isLogScale(uint axis) => Has("log" + axis);
        public double getLogBase(uint axis) => Get("log" + axis, 10.0);
        public void setLogBase(uint axis, double logBase) => Set("log" + axis, logBase);
        public void removeLogScale(uint axis) => _values.Remove("log" + axis);
        public bool supportsGridlines(uint axis) => axis < getAxesCount();
        public bool hasMajorGridlines(uint axis) => Get<bool>("major" + axis);
        public void setMajorGridlines(uint axis, bool on) => Set("major" + axis, on);
        public bool hasMinorGridlines(uint axis) => Get<bool>("minor" + axis);
        public void setMinorGridlines(uint axis, bool on) => Set("minor" + axis, on);

        public uint getSeriesCount() => 0;
        public string getSerieDisplayName(uint serie) => getSerieName(serie).getValue();
        public SerieFormula getSerieName(uint serie) => Get("name" + serie, new SerieFormula());
        public void setSerieName(uint serie, SerieFormula name) => Set("name" + serie, name);
        public SerieFormula getXFormula(uint serie) => Get("x" + serie, Get("categories", new SerieFormula()));
        public void setXFormula(uint serie, SerieFormula formula) => Set("x" + serie, formula);
        public bool supportsXFormula(uint serie) => serie < getSeriesCount();
        public SerieFormula getYFormula(uint serie) => Get("y" + serie, new SerieFormula());
        public void setYFormula(uint serie, SerieFormula formula) => Set("y" + serie, formula);
        public bool supportsYFormula(uint serie) => serie < getSeriesCount();
        public SerieFormula getZFormula(uint serie) => Get("z" + serie, new SerieFormula());
        public void setZFormula(uint serie, SerieFormula formula) => Set("z" + serie, formula);
        public bool supportsZFormula(uint serie) => serie < getSeriesCount();
        public void setCategoryAxisLabelsFormula(SerieFormula formula) => Set("categories", formula);

        public uint getChartStylesCount() => 0;
        public IntVector getAvailableChartStyles() => new IntVector();
        public int getCurrentChartStyleID() => Get<int>("style");
        public void setStyleByID(int id) => Set("style", id);
        public SkBitmapWrapper getChartStylePreview(uint index, int width, int height, int dpi) => null;
        public uint getChartLayoutsCount() => 0;
        public SkBitmapWrapper getChartLayoutPreview(uint index, double width, double height, int dpi) => null;
        public List<string> getChartLayoutTooltip(uint index) => new List<string>();
        public void setLayout(uint index) => Set("layout", index);
        public List<ColorsPreview> getColorsPreview() => new List<ColorsPreview>();
        public PredefinedColor getPredefinedColor() => Get<PredefinedColor>("colors");
        public void setColors(PredefinedColor colors) => Set("colors", colors);
    }
}

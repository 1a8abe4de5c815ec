// Stand-in for the document library's shapes, pictures and drawing colours (DocumentLibrary): plain in-memory state, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DocumentLibrary
{
    public enum ShapeType { INVALID = -1, TextBox }

    public enum LineEndType { None, NONE = None }

    public enum SHAPE_DRAG_TYPE { SHAPE_CHART = 2 }

    public enum TextAlignment { LEFT, H_CENTER, RIGHT }

    public enum VerticalTextAlignment { TOP, V_CENTER, BOTTOM }

    public record struct RectF(float X, float Y, float Width, float Height);

    public sealed record ShapeIdType(uint Value)
    {
        public static readonly ShapeIdType None = new ShapeIdType(uint.MaxValue);
        public uint getValue() => Value;
    }

    public sealed class Shape
    {
        readonly ShapeIdType _id;
        readonly bool _hyperlink;

        public Shape(ShapeIdType id, bool hyperlink) { _id = id; _hyperlink = hyperlink; }
        public ShapeIdType getShapeId() => _id;
        public bool hasHyperlink() => _hyperlink;
    }

    public interface IShapeEditor { }

    public interface IShapeLineEditor { }

    public sealed class AutoShapes
    {
        public AutoShapes(IntPtr builder, bool owns) { }
    }

    public sealed class ImageInfo
    {
        public string ImagePath { get; set; }
        public string MimeType { get; set; }
    }

    public sealed class OriginalImageInfo
    {
        public string FileExt { get; set; } = "";
    }

    public sealed class Color
    {
        readonly int _a, _r, _g, _b;

        public Color(int alpha, int red, int green, int blue) { _a = alpha; _r = red; _g = green; _b = blue; }
        public int getAlpha() => _a;
        public int getRed() => _r;
        public int getGreen() => _g;
        public int getBlue() => _b;
    }

    public sealed class DrawMLColor
    {
        readonly Color _color;

        DrawMLColor(Color color) => _color = color;
        public static DrawMLColor createFromColor(Color color) => new DrawMLColor(color);
        public Color getColor() => _color;
    }

    public sealed class String
    {
        readonly string _text;

        public String(string text) => _text = text ?? "";
        public string toString() => _text;
    }

    internal sealed class TextProps
    {
        public bool Bold, Italic, Strikethrough, Underline;
        public string FontName;
        public float FontSize;
        public TextAlignment Alignment;
        public VerticalTextAlignment VerticalAlignment;
    }

    // Wraps the engine's per-sheet shapes handle; wrappers made from the same handle share one state. The stand-in
    // holds no shapes, so hit tests and shape queries answer empty and nothing is drawn.
    public sealed class ShapesSheetEditor : TextEditing.ICommonShapeEditor
    {
        sealed class SheetShapes
        {
            public readonly List<ShapeIdType> Selection = new List<ShapeIdType>();
            public readonly ChartState Chart = new ChartState();
            public readonly TextProps Text = new TextProps();
            public int OpenChanges;
        }

        static readonly Dictionary<IntPtr, SheetShapes> Sheets = new Dictionary<IntPtr, SheetShapes>();
        readonly SheetShapes _sheet;

        public ShapesSheetEditor(IntPtr sheetShapes, bool owns)
        {
            if (!Sheets.TryGetValue(sheetShapes, out _sheet))
                Sheets[sheetShapes] = _sheet = new SheetShapes();
        }

        internal TextProps Text => _sheet.Text;

        public IChartEditor getChartEditor() => _sheet.Chart;

        public void beginChanges() => _sheet.OpenChanges++;

        public bool commitChanges()
        {
            if (_sheet.OpenChanges == 0)
                return false;
            _sheet.OpenChanges--;
            return true;
        }

        public void cancelChanges()
        {
            if (_sheet.OpenChanges > 0)
                _sheet.OpenChanges--;
        }

        public int getSelectionCount() => _sheet.Selection.Count;
        public ShapeIdType getSelectedShapeID(int index) => index >= 0 && index < _sheet.Selection.Count ? _sheet.Selection[index] : ShapeIdType.None;
        public int getSelectedSheetIndex() => 0;
        public bool isSelected(ShapeIdType id, int sheetIndex) => _sheet.Selection.Contains(id);
        public void clearShapeSelection() => _sheet.Selection.Clear();

        public void selectShape(ShapeIdType id, int sheetIndex)
        {
            if (!_sheet.Selection.Contains(id))
                _sheet.Selection.Add(id);
        }

        public List<Shape> getShapesInRect(RectF rect, int sheetIndex) => new List<Shape>();
        public ImageSource DrawInsertedShape(Size size, Rect view, bool selected, ImageSource target) => null;
        public IShapeEditor getShapeEditor() => null;
        public IShapeLineEditor getShapeLineEditor() => null;
        public DrawMLColor getLastUsedFontColor() => null;
        public String getSelectedText() => new String("");
        public void setStrikethrough(bool on) => Text.Strikethrough = on;
        public void setUnderline(bool on) => Text.Underline = on;
        public VerticalTextAlignment getTextVerticalAlignment() => Text.VerticalAlignment;
        public void setTextVerticalAlignment(VerticalTextAlignment alignment) => Text.VerticalAlignment = alignment;
    }
}

// Stand-in for the host application framework (commonDotNet): shape side-bar editor contracts and their view models.
using System;
using System.Collections.Generic;
using DocumentLibrary;
using MobiSystems.Wpf.Controls;

namespace MSAppNS.Controls
{
    public interface IShapeGenericEditBase
    {
        ThemeColorsViewModel ThemeColorsViewModel { get; }
        ColorItem ToColorItem(DrawMLColor drawMLColor);
        DrawMLColor ToDrawMLColor(ColorItem colorItem);
        R ChangeShape<R>(Func<R> func);
        ShapesSheetEditor SheetEditor { get; }
        void CommitChange();
        bool CanEditFill { get; }
    }

    public interface IShapeSheetEdit : IShapeGenericEditBase { }

    public interface IPictureEdit : IShapeGenericEditBase
    {
        void ChangePicture();
    }

    public interface IShapeFillEdit : IShapeGenericEditBase
    {
        IShapeEditor IShapeEditor { get; }
    }

    public interface IShapeStrokeEdit : IShapeGenericEditBase
    {
        IShapeLineEditor IShapeEditor { get; }
    }

    public class ThemeColorsViewModel : Prism.Mvvm.BindableBase
    {
        IEnumerable<ColorItem> headerPaletteColors, mainPaletteColors;

        public IEnumerable<ColorItem> HeaderPaletteColors
        {
            get => headerPaletteColors;
            set { headerPaletteColors = value; RaisePropertyChanged(nameof(HeaderPaletteColors)); }
        }

        public IEnumerable<ColorItem> MainPaletteColors
        {
            get => mainPaletteColors;
            set { mainPaletteColors = value; RaisePropertyChanged(nameof(MainPaletteColors)); }
        }
    }

    public class ShapeFillViewModel
    {
        public ShapeFillViewModel(IShapeFillEdit editor) { }
        public SolidFillViewModel Solid { get; } = new SolidFillViewModel();
    }

    /// <summary>The solid fill colour picked last; it is also the one offered next.</summary>
    public class SolidFillViewModel : Prism.Mvvm.BindableBase
    {
        ColorItem color;

        public ColorItem FillColor
        {
            get => color;
            set { color = value; RaisePropertyChanged(nameof(LastShapeFillColor)); }
        }

        public ColorItem LastShapeFillColor => color;
    }

    /// <summary>A palette colour that keeps the drawing colour it came from.</summary>
    public class DrawMLColorItem : ColorItem
    {
        public DrawMLColorItem(DrawMLColor drawMLColor, System.Windows.Media.Color color, string toolTip) : base(color, toolTip) => DrawMLColor = drawMLColor;
        public DrawMLColor DrawMLColor { get; }
    }

    public class ShapeStrokeViewModel
    {
        public ShapeStrokeViewModel(IShapeStrokeEdit editor) { }
    }

    public static class AllShapes
    {
        public static AutoShapes AutoShapes { get; set; }
    }
}

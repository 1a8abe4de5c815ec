/*
 * Backs the shape formatting sidebar. It exposes sheet, picture, fill and stroke editors that are
 * created lazily, only while the current selection can be formatted. Each time an object is
 * selected or removed, all four are dropped and the next read rebuilds them for the new selection.
 * Initialize and Shutdown attach and detach those global event handlers, so they must be called as
 * a pair. Edits go through BeginChangingShape, which ends text editing, opens a change batch on
 * the selection's shape editor, runs the edit and then notifies that editor. The class also
 * converts between DrawML colors and color items and builds theme palettes from the library.
 */
using ExcelLibInterop;
using MobiSystems.Wpf.Controls;
using MSAppNS;
using MSAppNS.Controls;
using MSAppNS.ResourceManagement;
using MSAppNS.Utils;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using DocumentLibrary;
using System.ComponentModel;
using Spreadsheet.EventSources;
using Color = System.Windows.Media.Color;
using String = System.String;

namespace Spreadsheet.ViewModels.SideBars
{

    public class ShapeFormatViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Cached editors. Each is created on the first read of its property while allowed. It is
        /// reset to null when that property finds formatting no longer allowed, and when the
        /// selected object changes.
        /// </summary>
        private MSAppNS.Controls.IShapeSheetEdit _shapeSheetEditor = null;
        private MSAppNS.Controls.IPictureEdit _pictureEditor = null;
        MSAppNS.Controls.ShapeFillViewModel _sideBarShapeFillEditor = null;
        MSAppNS.Controls.ShapeStrokeViewModel _sideBarShapeStrokeEditor = null;
        /// <summary>
        /// Index of the visible format page. The setter raises FormatPageIndex only when the value
        /// actually changes.
        /// </summary>
        int _formatPageIndex = 0;
        #endregion Fields

        #region Public properties
        /// <summary>
        /// CanFormatShape is checked on every read. When it is false, the cached editor is
        /// discarded, so a later read builds a fresh one for whatever is selected then.
        /// </summary>
        public MSAppNS.Controls.IShapeSheetEdit ShapeSheetEditor
        {
            get
            {
                if (CanFormatShape)
                {
                    if (_shapeSheetEditor == null)
                        _shapeSheetEditor = new ShapeSheetEditor(this);
                    return _shapeSheetEditor;
                }
                else
                {
                    _shapeSheetEditor = null;
                    return null;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern but is gated on CanCrop, which itself also requires
        /// CanFormatShape.
        /// </summary>
        public MSAppNS.Controls.IPictureEdit PictureEditor
        {
            get
            {
                if (CanCrop)
                {
                    if (_pictureEditor == null)
                        _pictureEditor = new PictureEditor(this);
                    return _pictureEditor;
                }
                else
                {
                    _pictureEditor = null;
                    return null;
                }
            }
        }

        /// <summary>
        /// On first creation, the solid fill's PropertyChanged is hooked so that solid fill edits
        /// are forwarded as sidebar-changed events. The new editor is also announced once with null
        /// args.
        /// </summary>
        public MSAppNS.Controls.ShapeFillViewModel SideBarShapeFillEditor
        {
            get
            {
                if (CanFormatShape)
                {
                    if (_sideBarShapeFillEditor == null)
                    {
                        _sideBarShapeFillEditor = new MSAppNS.Controls.ShapeFillViewModel(new FillEditor(this));
                        _sideBarShapeFillEditor.Solid.PropertyChanged += OnShapeFillPropChange;

                        GlobalControlEvents.OnShapeSidebarChanged(this, null);
                    }

                    return _sideBarShapeFillEditor;
                }
                else
                {
                    _sideBarShapeFillEditor = null;
                    return null;
                }
            }
        }

        /// <summary>
        /// Passes the solid fill's own sender and args on unchanged.
        /// </summary>
        private void OnShapeFillPropChange(object sender, PropertyChangedEventArgs e)
        {
            GlobalControlEvents.OnShapeSidebarChanged(sender, e);
        }

        public MSAppNS.Controls.ShapeStrokeViewModel SideBarShapeStrokeEditor
        {
            get
            {
                if (CanFormatShape)
                {
                    if (_sideBarShapeStrokeEditor == null)
                        _sideBarShapeStrokeEditor = new MSAppNS.Controls.ShapeStrokeViewModel(new StrokeEditor(this));

                    return _sideBarShapeStrokeEditor;
                }
                else
                {
                    _sideBarShapeStrokeEditor = null;
                    return null;
                }
            }
        }
        #endregion public properties

        #region Reload flow
        /// <summary>
        /// The handlers sit on static events, which keep this view model referenced until Shutdown
        /// removes them.
        /// </summary>
        public void Initialize()
        {
            GlobalControlEvents.ObjectSelected += OnObjectChanged;
            GlobalControlEvents.ObjectRemoved += OnObjectChanged;
        }

        public void Shutdown()
        {
            GlobalControlEvents.ObjectSelected -= OnObjectChanged;
            GlobalControlEvents.ObjectRemoved -= OnObjectChanged;
        }

        /// <summary>
        /// The caches are cleared before the notifications, so bindings that re-read these
        /// properties get editors built for the new selection. CanCrop is raised too because it
        /// depends on the selected object.
        /// </summary>
        private void OnObjectChanged(object sender, IntEventArgs args)
        {
            _sideBarShapeFillEditor = null;
            _sideBarShapeStrokeEditor = null;
            _shapeSheetEditor = null;
            _pictureEditor = null;

            OnPropertyChanged("ShapeSheetEditor");
            OnPropertyChanged("PictureEditor");
            OnPropertyChanged("SideBarShapeFillEditor");
            OnPropertyChanged("SideBarShapeStrokeEditor");
            OnPropertyChanged("CanCrop");

            GlobalControlEvents.OnShapeSidebarChanged(sender, null);
        }

        /// <summary>
        /// Does nothing when the selection has no shape editor view model.
        /// </summary>
        void OnSelectedShapeChanged()
        {
            ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel?.OnShapeChanged();
        }
        #endregion Reload flow

        #region Public properties
        public bool SupportsFill { get { return true; } }

        public int FormatPageIndex
        {
            get
            {
                return _formatPageIndex;
            }
            set
            {
                if (value != _formatPageIndex)
                {
                    _formatPageIndex = value;
                    OnPropertyChanged("FormatPageIndex");
                }
            }
        }
        #endregion Public properties

        #region Shape Format
        /// <summary>
        /// The order matters. Text editing is stopped first. BeginChanges is called only when no
        /// batch is open, so nested calls share the outer batch. Then func runs and the shape
        /// editor is told the shape changed. The result of func is returned, and committing is left
        /// to the caller through CommitChanges.
        /// </summary>
        public R BeginChangingShape<R>(System.Func<R> func)
        {
            if (IsEditingText)
                StopTextEditing();

            if (!IsPerformingChanges)
                ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.BeginChanges();

            R r = func();

            OnSelectedShapeChanged();

            return r;
        }

        /// <summary>
        /// These four members forward to the selection's shape editor view model.
        /// </summary>
        public bool IsEditingText { get { return ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.IsEditingText; } }
        public bool IsPerformingChanges { get { return ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.IsPerformingChanges; } }
        public void CommitChanges() { ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.CommitChanges(); }
        public void StopTextEditing() { ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.StopTextEditing(); }

        /// <summary>
        /// Runs the shared change-picture command only if CanExecute agrees with the same
        /// arguments.
        /// </summary>
        public void ChangePicture()
        {
            var command = OfficeCommandsBase.ChangePictureFile;
            if (command.CanExecute("", null))
                command.Execute("", null);
        }
        #endregion Shape Format

        public DocumentLibrary.ShapesSheetEditor ShapesSheetEditor
        {
            get { return ViewModelsFactory.SelectionViewModel.ShapesSheetEditor; }
        }

        #region CanFormatShape
        public bool CanCrop
        {
            get { return CanFormatShape && ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.CanCrop; }
        }
        public bool CanFormatShape
        {
            get { return ViewModelsFactory.SelectionViewModel.CanFormatShape(); }
        }
        #endregion CanFormatShape

        #region Color

        /// <summary>
        /// A null DrawML color maps to this single shared transparent item, which stands for the
        /// automatic color.
        /// </summary>
        static readonly ColorItem AutomaticColor = new ColorItem(Colors.Transparent);

        public ColorItem ToColorItem(DrawMLColor c, string toolTip = null)
        {
            if (c == null)
                return AutomaticColor;

            return new DrawMLColorItem(c, SelectionViewModel.ToWindowsColor(c), toolTip);
        }

        /// <summary>
        /// Items that were made from a DrawML color return the stored DrawMLColor object itself
        /// instead of one rebuilt from RGB. Any other item is converted from its Windows color.
        /// </summary>
        public DrawMLColor ToDrawMLColor(ColorItem colorItem)
        {
            if (colorItem is DrawMLColorItem clrItem)
                return clrItem.DrawMLColor;

            return DrawMLColor.createFromColor(colorItem.Color.ToLibraryColor());
        }

        #endregion Color

        #region Shape properties
        /// <summary>
        /// Returns null when the selection has no ShapesSheetEditor.
        /// </summary>
        public DocumentLibrary.IShapeEditor getShapeEditor()
        {
            return ViewModelsFactory.SelectionViewModel.ShapesSheetEditor?.getShapeEditor();
        }

        public DocumentLibrary.IShapeLineEditor getShapeLineEditor()
        {
            return ViewModelsFactory.SelectionViewModel.ShapesSheetEditor?.getShapeLineEditor();
        }
        #endregion Shape properties

        #region Theme colors
        public ThemeColorsViewModel ThemeColorsViewModel
        {
            get { return ViewModelsFactory.SelectionViewModel.ThemeColorsViewModel; }
        }
        /// <summary>
        /// Nothing changes if the library returns no name list. The header palette gets one color
        /// per theme name, and the main palette gets every shade of every name.
        /// </summary>
        public void LoadThemeColors()
        {
            List<String> colorNames = ExcelLib.getThemeColorNames();
            if (colorNames != null)
            {
                ThemeColorsViewModel.HeaderPaletteColors = LoadHeaderPalette(colorNames);
                ThemeColorsViewModel.MainPaletteColors = LoadMainPalette(colorNames);
            }
        }

        /// <summary>
        /// Unpacks a packed ARGB int. For example, 0xFF336699 gives A=255, R=0x33=51, G=0x66=102,
        /// B=0x99=153.
        /// </summary>
        private ColorItem getThemeColorRGB (string themeColorName)
        {
            int clr = ExcelLib.getThemeColorRGB(themeColorName);
            Color colorPic = new Color();
            colorPic.A = (byte)((clr >> 24) & 0xFF);
            colorPic.R = (byte)((clr >> 16) & 0xFF);
            colorPic.G = (byte)((clr >> 8) & 0xFF);
            colorPic.B = (byte)(clr & 0xFF);
            return new ColorItem(colorPic);
        }

        /// <summary>
        /// Select is deferred, so getThemeColorRGB calls into the library when the palette is
        /// enumerated, not here.
        /// </summary>
        private IEnumerable<ColorItem> LoadHeaderPalette(IEnumerable<string> colorNames)
        {
            return colorNames.Select(getThemeColorRGB);
        }

        /// <summary>
        /// Each shade uses the same ARGB layout as getThemeColorRGB. The list is filled eagerly, in
        /// the library's order.
        /// </summary>
        private IEnumerable<ColorItem> getColorShadesRGB(string themeColorName)
        {
            List<int> lumMods = ExcelLib.getColorShadesRGB(themeColorName);
            List<ColorItem> colorItems = new List<ColorItem>();
            foreach (var clr in lumMods)
            {
                Color colorPic = new Color();
                colorPic.A = (byte)((clr >> 24) & 0xFF);
                colorPic.R = (byte)((clr >> 16) & 0xFF);
                colorPic.G = (byte)((clr >> 8) & 0xFF);
                colorPic.B = (byte)(clr & 0xFF);

                colorItems.Add(new ColorItem(colorPic));
            }
            return colorItems;
        }

        /// <summary>
        /// Flattens the shades in name order: all shades of the first theme color, then all of the
        /// second, and so on. With 10 names and 5 shades each, that gives 50 items.
        /// </summary>
        private IEnumerable<ColorItem> LoadMainPalette(IEnumerable<string> colorNames)
        {
            return colorNames.Select(getColorShadesRGB).SelectMany(colorShades =>
            {
                return colorShades;
            });
        }
        #endregion Theme colors
    }
}

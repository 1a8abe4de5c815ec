/*
 * Adapters that expose a ShapeFormatViewModel through the shape-editing interfaces. ColorEditor
 * converts colors in both directions and exposes the theme colors. GenericShapeEditor adds shape
 * changes run through BeginChangingShape, a commit that only acts while changes are in progress,
 * the sheet editor and fill support. The subclasses implement one interface each, forwarding a
 * picture change or handing out the fill or line editor.
 */
using System;

using MobiSystems.Wpf.Controls;
using MSAppNS.Controls;
using DocumentLibrary;

namespace Spreadsheet.ViewModels.SideBars
{
    public class ColorEditor
    {
        protected readonly ShapeFormatViewModel ViewModel;
        public ColorEditor(ShapeFormatViewModel vm) 
        {
            ViewModel = vm;
        }

        public MSAppNS.Controls.ThemeColorsViewModel ThemeColorsViewModel => ViewModel.ThemeColorsViewModel;
        public MobiSystems.Wpf.Controls.ColorItem ToColorItem(DocumentLibrary.DrawMLColor drawMLColor) 
        { 
            return ViewModel.ToColorItem(drawMLColor, null);
        }
        public DocumentLibrary.DrawMLColor ToDrawMLColor(MobiSystems.Wpf.Controls.ColorItem colorItem)
        { 
            return ViewModel.ToDrawMLColor(colorItem);
        }
    }
    public class GenericShapeEditor : ColorEditor, IShapeGenericEditBase
    {
        public GenericShapeEditor(ShapeFormatViewModel vm) : base(vm)
        {
        }

        /// <summary>
        /// Runs func through the view model's BeginChangingShape and returns func's result.
        /// CommitChange is the matching call that finishes the change.
        /// </summary>
        public virtual R ChangeShape<R>(Func<R> func)
        {
            return ViewModel.BeginChangingShape(func);
        }

        public DocumentLibrary.ShapesSheetEditor SheetEditor => ViewModel.ShapesSheetEditor;

        /// <summary>
        /// Does nothing when the view model reports no changes in progress, so an extra call is
        /// harmless.
        /// </summary>
        public virtual void CommitChange()
        {
            if (ViewModel.IsPerformingChanges)
            {
                ViewModel.CommitChanges();
            }
        }

        public bool CanEditFill => ViewModel.SupportsFill;
    }

    public class ShapeSheetEditor : GenericShapeEditor, IShapeSheetEdit
    {
        public ShapeSheetEditor(ShapeFormatViewModel vm) : base(vm)
        {

        }

        public override void CommitChange()
        {
            base.CommitChange();
        }

       
    }

    public class PictureEditor : GenericShapeEditor, IPictureEdit
    {
        public PictureEditor(ShapeFormatViewModel vm) : base(vm)
        {
        }

        public void ChangePicture()
        {
            ViewModel.ChangePicture();
        }

        public override void CommitChange()
        {
            base.CommitChange();
        }

    }

    public class FillEditor : GenericShapeEditor, IShapeFillEdit
    {
        public FillEditor(ShapeFormatViewModel vm) : base(vm) { }

        /// <summary>
        /// Asks the view model for a shape editor on every read rather than storing one.
        /// </summary>
        public IShapeEditor IShapeEditor => ViewModel.getShapeEditor();

        public override void CommitChange()
        {
            base.CommitChange();
        }
    }

    public class StrokeEditor : GenericShapeEditor, IShapeStrokeEdit
    {
        public StrokeEditor(ShapeFormatViewModel vm) : base(vm) { }
        /// <summary>
        /// Asks the view model for a line editor on every read rather than storing one.
        /// </summary>
        public IShapeLineEditor IShapeEditor => ViewModel.getShapeLineEditor();

        public override void CommitChange()
        {
            base.CommitChange();
        }
    }
}

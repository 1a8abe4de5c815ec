/*
 * Backs a borders editor. It keeps one "pen" border (style, weight, color) in BorderToApply, plus
 * the outside borders and the inner horizontal and vertical borders of the selection. The
 * constructor loads those borders, either through ExcelLib.CollectBorders or, for conditional
 * formats, from the given Format, then seeds the pen from the first visible border. The three
 * commands stamp Clone() results of the pen onto the outside or inside borders, or replace every
 * border with a new one of style 0. Setters and commands set IsModified and raise PropertyChanged,
 * and the edited borders are exposed through OutsideBorders, InnerHBorder and InnerVBorder.
 */
using ExcelLibInterop;
using MSAppNS;
using OfficeSuite.Localization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using MSWindowsMedia = System.Windows.Media;

namespace Spreadsheet.ViewModels.Dialogs
{
    internal class BordersPageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// With conditionalFormats true, diagonal borders are hidden, inner borders are reported
        /// absent, and borders come from data.Borders instead of ExcelLib; otherwise data is not
        /// read at all.
        /// </summary>
        public BordersPageViewModel(Format data, bool conditionalFormats = false)
        {
            currentBorderStyle = new Border();
            hasDiagonalBorders = !conditionalFormats;
            borderColor = MSWindowsMedia.Color.FromRgb(0, 0, 0);

            // Eleven preset pen styles. The list must exist before update_selection runs, because
            // that method searches it for a preset that matches the loaded border.
            lineStyles = 
            [
                new LineStyleItem() { LineStyle = EBorderStyle.Continuous, LineWeight = EBorderWeight.xlThin },
                new LineStyleItem() { LineStyle = EBorderStyle.Continuous, LineWeight = EBorderWeight.xlHairline },
                new LineStyleItem() { LineStyle = EBorderStyle.Dash, LineWeight = EBorderWeight.xlThin },
                new LineStyleItem() { LineStyle = EBorderStyle.DashDot, LineWeight = EBorderWeight.xlThin },
                new LineStyleItem() { LineStyle = EBorderStyle.DashDotDot, LineWeight = EBorderWeight.xlThin },
                new LineStyleItem() { LineStyle = EBorderStyle.Dot, LineWeight = EBorderWeight.xlThin },
                new LineStyleItem() { LineStyle = EBorderStyle.DashDot, LineWeight = EBorderWeight.xlMedium },
                new LineStyleItem() { LineStyle = EBorderStyle.DashDotDot, LineWeight = EBorderWeight.xlMedium },
                new LineStyleItem() { LineStyle = EBorderStyle.Dot, LineWeight = EBorderWeight.xlMedium },
                new LineStyleItem() { LineStyle = EBorderStyle.Continuous, LineWeight = EBorderWeight.xlMedium },
                new LineStyleItem() { LineStyle = EBorderStyle.Continuous, LineWeight = EBorderWeight.xlThick },
            ];

            // Defaults to the first preset (continuous, thin), so a selection exists even if no
            // loaded border matches any preset.
            selectedLineStyleItem = lineStyles[0];

            //corner case to ensure it is not null
            BorderToApply.Color = MSWindowsMedia.Color.FromRgb(0, 0, 0);
            // Mirrors the default preset into the pen, so the pen and the selected preset agree
            // from the start.
            BorderToApply.Style = selectedLineStyleItem.LineStyle;
            BorderToApply.Weight = selectedLineStyleItem.LineWeight;

            // The five fields are passed by ref so that the call can set them, including whether
            // the selection has inner horizontal or vertical edges.
            if (!conditionalFormats)
                ExcelLib.CollectBorders(ref outsideBorders, ref insideHBorder, ref insideVBorder,
                    ref hasInnerH, ref hasInnerV);
            else
            {
                // In this mode inner borders are not offered; only the format's own Borders set is
                // edited.
                outsideBorders = data.Borders;
                hasInnerH = false;
                hasInnerV = false;
            }
            // Must run last: it needs outsideBorders and lineStyles set, and it reads the inner
            // borders through their properties.
            update_selection();
        }

        /// <summary>
        /// The pen. Its Style, Weight and Color are edited in place, and the commands hand out
        /// Clone() results of it rather than the object itself.
        /// </summary>
        private Border currentBorderStyle;
        private bool hasOutlineBorders = true;
        private bool hasInnerH = true;
        private bool hasInnerV = true;
        private bool hasDiagonalBorders = true;
        private MSWindowsMedia.Color borderColor = MSWindowsMedia.Color.FromRgb(0, 0, 0);
        /// <summary>
        /// Set by every setter and command that changes a border or the pen; nothing in this class
        /// clears it.
        /// </summary>
        internal bool IsModified { get; set; }

        public bool HasInnerVBorder
        {
            get
            {
                return hasInnerV;
            }
        }

        public bool HasInnerHBorder
        {
            get
            {
                return hasInnerH;
            }
        }

        public bool HasOutlineBorders
        {
            get
            {
                return hasOutlineBorders;
            }
        }

        public bool IsNoBorders
        {
            get { return false; }
        }

        public bool IsOutsideBorders
        {
            get { return false; }
        }

        public bool IsInsideBorders
        {
            get { return false; }
        }

        public bool HasDiagonalBorders
        {
            get
            {
                return hasDiagonalBorders;
            }
        }

        /// <summary>
        /// Each command is created on first read and cached, so the view gets the same instance
        /// every time. The parameter is passed on, but the handlers do not read it.
        /// </summary>
        public ICommand SetOutsideBorders
        {
            get
            {
                return setOutsideBorders ??= new DelegateCommand(p =>
                {
                    ApplyOutsideBorders(p);
                });
            }
        }

        public ICommand SetInsideBorders
        {
            get
            {
                return setInsideBorders ??= new DelegateCommand(p =>
                {
                    ApplyInsideBorders(p);
                });
            }
        }

        public ICommand ClearBorders
        {
            get
            {
                return clearBorders ??= new DelegateCommand(p =>
                {
                    DoClearBorders(p);
                });
            }
        }

        /// <summary>
        /// Returns the pen object itself, so a caller that changes its members directly bypasses
        /// IsModified and the change notifications.
        /// </summary>
        public Border BorderToApply
        {
            get
            {
                return currentBorderStyle;
            }
        }

        /// <summary>
        /// Assigning through this setter, as ApplyInsideBorders does, marks the model modified and
        /// notifies. DoClearBorders writes the field directly and raises the notification itself.
        /// </summary>
        public Border InnerHBorder
        {
            get { return insideHBorder; }
            set
            {
                if (insideHBorder != value)
                {
                    insideHBorder = value;
                    IsModified = true;
                    RaisePropertyChanged(nameof(this.InnerHBorder));
                }
            }
        }

        public Border InnerVBorder
        {
            get { return insideVBorder; }
            set
            {
                if (insideVBorder != value)
                {
                    insideVBorder = value;
                    IsModified = true;
                    RaisePropertyChanged(nameof(this.InnerVBorder));
                }
            }
        }

        public Borders OutsideBorders
        {
            get
            {
                return outsideBorders;
            }

            set
            {
                if (outsideBorders != value)
                {
                    outsideBorders = value;
                    IsModified = true;
                    RaisePropertyChanged(nameof(this.OutsideBorders));
                }
            }
        }

        /// <summary>
        /// Falls back to black when the pen has no color, for example after update_selection copied
        /// a null Color from a loaded border.
        /// </summary>
        public MSWindowsMedia.Color BorderColor
        {
            get
            {
                if (currentBorderStyle.Color == null)
                    return MSWindowsMedia.Color.FromRgb(0, 0, 0);
                else
                    return currentBorderStyle.Color.Value;
            }
            set
            {
                // Color is nullable, so when the pen color is null, any assigned value counts as a
                // change and is stored.
                if (currentBorderStyle.Color != value)
                {
                    currentBorderStyle.Color = value;

                    IsModified = true;
                    // BorderToApply is raised as well, because the pen object was changed in place
                    // and views bound to it need to refresh.
                    RaisePropertyChanged(nameof(this.BorderToApply));
                    RaisePropertyChanged(nameof(this.BorderColor));
                }
            }
        }

        public List<LineStyleItem> LineStyles
        {
            get { return lineStyles; }
            private set
            {
                if (lineStyles != value)
                {
                    lineStyles = value;
                    IsModified = true;
                    RaisePropertyChanged(nameof(this.LineStyles));
                }
            }
        }

        private LineStyleItem selectedLineStyleItem;
        /// <summary>
        /// Choosing a preset writes its style and weight into the pen. Setting null stores null and
        /// raises the notification, but leaves the pen and IsModified unchanged.
        /// </summary>
        public LineStyleItem SelectedLineStyleItem
        {
            get { return selectedLineStyleItem; }
            set
            {
                if (selectedLineStyleItem != value)
                {
                    selectedLineStyleItem = value;
                    if (value != null)
                    {
                        currentBorderStyle.Style = selectedLineStyleItem.LineStyle;
                        currentBorderStyle.Weight = selectedLineStyleItem.LineWeight;

                        IsModified = true;
                        RaisePropertyChanged(nameof(this.BorderToApply));
                    }
                    RaisePropertyChanged(nameof(SelectedLineStyleItem));
                }
            }
        }

        /// <summary>
        /// Picks the border that seeds the pen. It checks left, top, right, bottom, inner vertical,
        /// inner horizontal, diagonal left and diagonal right in that order, skipping null or
        /// None-styled ones. Example: if left is None and top is Dash, it returns top. If none is
        /// visible, it returns a new black, continuous, thin border. outsideBorders must be
        /// non-null here.
        /// </summary>
        private Border get_first_border()
        {
            if ((outsideBorders.Left != null) && (outsideBorders.Left.Style != EBorderStyle.None))
                return outsideBorders.Left;

            if ((outsideBorders.Top != null) && (outsideBorders.Top.Style != EBorderStyle.None))
                return outsideBorders.Top;

            if ((outsideBorders.Right != null) && (outsideBorders.Right.Style != EBorderStyle.None))
                return outsideBorders.Right;

            if ((outsideBorders.Bottom != null) && (outsideBorders.Bottom.Style != EBorderStyle.None))
                return outsideBorders.Bottom;

            if ((InnerVBorder != null) && (InnerVBorder.Style != EBorderStyle.None))
                return InnerVBorder;

            if ((InnerHBorder != null) && (InnerHBorder.Style != EBorderStyle.None))
                return InnerHBorder;

            if ((outsideBorders.DiagonalLeft != null) && (outsideBorders.DiagonalLeft.Style != EBorderStyle.None))
                return outsideBorders.DiagonalLeft;

            if ((outsideBorders.DiagonalRight != null) && (outsideBorders.DiagonalRight.Style != EBorderStyle.None))
                return outsideBorders.DiagonalRight;

            return new Border()
            {
                Color = System.Windows.Media.Colors.Black,
                Style = EBorderStyle.Continuous,
                Weight = EBorderWeight.xlThin
            };
        }

        /// <summary>
        /// Copies the chosen border's color, style and weight into the pen and selects the preset
        /// with the same style and weight. It writes the selectedLineStyleItem field rather than
        /// the property, so construction raises no notification and leaves IsModified unset.
        /// </summary>
        private void update_selection()
        {
            var current_border = get_first_border();

            if (current_border != null)
            {
                BorderToApply.Color = current_border.Color;
                BorderToApply.Style = current_border.Style;
                BorderToApply.Weight = current_border.Weight;

                // Example: a medium Dot border matches the ninth preset. A thick Dash border
                // matches none, so the earlier selection stays while the pen holds thick Dash.
                var known_border = lineStyles.Find(p => (p.LineStyle == current_border.Style && p.LineWeight == current_border.Weight));
                if (known_border != null)
                    selectedLineStyleItem = known_border;
            }
        }

        

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gives the inner horizontal and vertical borders each a Clone() of the pen through their
        /// property setters, which mark the model modified and notify. The three Is... properties
        /// are raised again for bound views.
        /// </summary>
        private void ApplyInsideBorders(object p)
        {
            InnerHBorder = BorderToApply.Clone();
            InnerVBorder = BorderToApply.Clone();
            IsModified = true;
            RaisePropertyChanged("IsInsideBorders");
            RaisePropertyChanged("IsNoBorders");
            RaisePropertyChanged("IsOutsideBorders");
        }

        /// <summary>
        /// Replaces every outside, diagonal and inner border with a new Border of style 0. Because
        /// the fields are written directly, IsModified and all notifications are set by hand at the
        /// end.
        /// </summary>
        private void DoClearBorders(object p)
        {
            outsideBorders = new Borders();

            outsideBorders.Bottom = new Border();
            outsideBorders.Bottom.Style = 0;
            outsideBorders.Top = new Border();
            outsideBorders.Top.Style = 0;
            outsideBorders.Left = new Border();
            outsideBorders.Left.Style = 0;
            outsideBorders.Right = new Border();
            outsideBorders.Right.Style = 0;
            outsideBorders.DiagonalLeft = new Border();
            outsideBorders.DiagonalLeft.Style = 0;
            outsideBorders.DiagonalRight = new Border();
            outsideBorders.DiagonalRight.Style = 0;

            insideHBorder = new Border();
            insideHBorder.Style = 0;
            insideVBorder = new Border();
            insideVBorder.Style = 0;

            IsModified = true;
            RaisePropertyChanged("OutsideBorders");
            RaisePropertyChanged("InnerHBorder");
            RaisePropertyChanged("InnerVBorder");
            RaisePropertyChanged("IsInsideBorders");
            RaisePropertyChanged("IsNoBorders");
            RaisePropertyChanged("IsOutsideBorders");
        }

        /// <summary>
        /// Puts a Clone() of the pen on the four sides and carries over the current diagonal
        /// borders by reference. Assigning the new Borders object goes through the OutsideBorders
        /// setter, which notifies and marks the model modified. OutsideBorders must be non-null,
        /// since its diagonals are read.
        /// </summary>
        private void ApplyOutsideBorders(object p)
        {
            var borders = new Borders();
            borders.Top = BorderToApply.Clone();
            borders.Bottom = BorderToApply.Clone();
            borders.Left = BorderToApply.Clone();
            borders.Right = BorderToApply.Clone();
            borders.DiagonalLeft = OutsideBorders.DiagonalLeft;
            borders.DiagonalRight = OutsideBorders.DiagonalRight;
            OutsideBorders = borders;
            IsModified = true;
            RaisePropertyChanged("IsInsideBorders");
            RaisePropertyChanged("IsNoBorders");
            RaisePropertyChanged("IsOutsideBorders");
        }

        private bool IsOutsideBordersNull()
        {
            return (outsideBorders == null) ||
                (outsideBorders.Left == null && outsideBorders.Right == null && outsideBorders.Top == null &&
                 outsideBorders.Bottom == null && outsideBorders.DiagonalLeft == null &&
                 outsideBorders.DiagonalRight == null);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Set by the constructor; ApplyOutsideBorders and DoClearBorders replace it with a new
        /// object rather than changing the old one.
        /// </summary>
        private Borders outsideBorders;
        private Border insideHBorder;
        private Border insideVBorder;
        private DelegateCommand setOutsideBorders;
        private DelegateCommand setInsideBorders;
        private DelegateCommand clearBorders;
        private List<LineStyleItem> lineStyles;
    }
}

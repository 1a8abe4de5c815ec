/*
 * Applies border presets to the current cell selection and reports whether border commands may
 * run. Each Do* handler builds a new Format holding a new Borders, sets only the sides its preset
 * needs, passes it to ExcelLib.ApplySelectionFormat, and then records the invoking command as the
 * last used one. Initialize subscribes to the browse-for-argument start and finish events, and
 * Shutdown removes the same handlers, so the two calls must be paired. CanExecute combines four
 * conditions and raises CanChangeBorders only when the combined result flips.
 */
using ExcelLibInterop;
using Spreadsheet.EventSources;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ExcelApp;
using Spreadsheet.ViewModels;


namespace Spreadsheet.ViewModels
{
    public class BordersFormatRibbonViewModel : BindableBordersFormatBase
    {
        #region Borders

        /// <summary>
        /// The presets are shared: the same instance is assigned to every side that a preset sets,
        /// in every call.
        /// </summary>
        private Border thin_border = new Border()
        {
            Style = EBorderStyle.eBorderContinuous,
            Weight = EBorderWeight.eWeightThin,
            Color = Colors.Black
        };

        private Border thick_border = new Border()
        {
            Style = EBorderStyle.eBorderContinuous,
            Weight = EBorderWeight.eWeightThick,
            Color = Colors.Black
        };

        /// <summary>
        /// Only Style is set here; Weight and Color keep whatever defaults Border has.
        /// </summary>
        private Border no_border = new Border()
        {
            Style = EBorderStyle.eBorderNone
        };

        #endregion
        #region Border commands

        /// <summary>
        /// Starts as "BottomBorder" to match the initial command ExcelCommands.BottomBorder below.
        /// UpdateLastUsedCommands keeps the id and the command in step.
        /// </summary>
        private string last_border_command_id = "BottomBorder";

        public string LastUsedBorderCommandId
        {
            get
            {
                return last_border_command_id;
            }

            set
            {
                // The equality check keeps PropertyChanged from firing when the same id is
                // assigned again.
                if (value != last_border_command_id)
                {
                    last_border_command_id = value;
                    OnPropertyChanged("LastUsedBorderCommandId");
                }
            }
        }

        ICommand last_border_command = ExcelCommands.BottomBorder;

        public ICommand LastUsedBorderCommand
        {
            get
            {
                return last_border_command;
            }

            set
            {
                // ICommand is an interface, so != compares references here; assigning the same
                // command object raises no notification.
                if (value != last_border_command)
                {
                    last_border_command = value;
                    OnPropertyChanged("LastUsedBorderCommand");
                }
            }
        }

        /// <summary>
        /// Are the border commands available (one or more cells selected)
        /// </summary>
        public bool CanChangeBorders
        {
            get
            {
                // Reading this property runs CanExecute, which may itself raise a CanChangeBorders
                // change notification when the result has flipped.
                return CanExecute();
            }
        }

        #endregion

        /// <summary>
        /// Calling this twice without Shutdown in between registers each handler twice.
        /// </summary>
        internal void Initialize(ExcelViewModel mainModel)
        {
            GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted += OnBrowseForArgStarted;
        }

        internal void Shutdown()
        {
            GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
            GlobalControlEvents.BrowseForArgStarted -= OnBrowseForArgStarted;
        }

        internal void DoClearBorders(object sender, ExecutedRoutedEventArgs e)
        {
            Format format = new Format();
            format.Borders = new Borders();
            format.Borders.Bottom = no_border;
            format.Borders.Top = no_border;
            format.Borders.Left = no_border;
            format.Borders.Right = no_border;
            // The outer sides and both extra arguments all get no_border. DoSetAllBorders passes
            // thin_border in those same two extra positions, while the outline-only handlers omit
            // them.
            ExcelLib.ApplySelectionFormat(format, no_border, no_border);
            UpdateLastUsedCommands(e);
        }

        internal void DoSetOutsideBorders(object sender, ExecutedRoutedEventArgs e)
        {
            Format format = new Format();
            format.Borders = new Borders();
            format.Borders.Bottom = thin_border;
            format.Borders.Top = thin_border;
            format.Borders.Left = thin_border;
            format.Borders.Right = thin_border;
            ExcelLib.ApplySelectionFormat(format);
            UpdateLastUsedCommands(e);
        }

        /// <summary>
        /// Same shape as DoSetOutsideBorders; the only difference is the thick preset's weight.
        /// </summary>
        internal void DoSetThickOutsideBorders(object sender, ExecutedRoutedEventArgs e)
        {
            Format format = new Format();
            format.Borders = new Borders();
            format.Borders.Bottom = thick_border;
            format.Borders.Top = thick_border;
            format.Borders.Left = thick_border;
            format.Borders.Right = thick_border;
            ExcelLib.ApplySelectionFormat(format);
            UpdateLastUsedCommands(e);
        }

        internal void DoSetAllBorders(object sender, ExecutedRoutedEventArgs e)
        {
            Format format = new Format();
            format.Borders = new Borders();
            format.Borders.Bottom = thin_border;
            format.Borders.Top = thin_border;
            format.Borders.Left = thin_border;
            format.Borders.Right = thin_border;
            ExcelLib.ApplySelectionFormat(format, thin_border, thin_border);
            UpdateLastUsedCommands(e);
        }

        /// <summary>
        /// The single-side handlers leave the other three sides of the new Borders unassigned, so
        /// only one side is sent.
        /// </summary>
        internal void DoSetRightBorder(object sender, ExecutedRoutedEventArgs e)
        {
            Format format = new Format();
            format.Borders = new Borders();
            format.Borders.Right = thin_border;
            ExcelLib.ApplySelectionFormat(format);
            UpdateLastUsedCommands(e);
        }

        internal void DoSetLeftBorder(object sender, ExecutedRoutedEventArgs e)
        {
            Format format = new Format();
            format.Borders = new Borders();
            format.Borders.Left = thin_border;
            ExcelLib.ApplySelectionFormat(format);
            UpdateLastUsedCommands(e);
        }

        internal void DoSetTopBorder(object sender, ExecutedRoutedEventArgs e)
        {
            Format format = new Format();
            format.Borders = new Borders();
            format.Borders.Top = thin_border;
            ExcelLib.ApplySelectionFormat(format);
            UpdateLastUsedCommands(e);
        }

        internal void DoSetBottomBorder(object sender, ExecutedRoutedEventArgs e)
        {
            Format format = new Format();
            format.Borders = new Borders();
            format.Borders.Bottom = thin_border;
            ExcelLib.ApplySelectionFormat(format);
            UpdateLastUsedCommands(e);
        }

        private void UpdateLastUsedCommands(ExecutedRoutedEventArgs e)
        {
            // The remembered command changes only when the parameter is a non-empty string. A
            // command run with no parameter, or with a non-string one, still applies its borders
            // but leaves the remembered id and command as they were.
            string parameter = e.Parameter as string;
            if (!String.IsNullOrEmpty(parameter))
            {
                LastUsedBorderCommandId = parameter;
                LastUsedBorderCommand = e.Command;
            }
        }

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecute();
        }

        private void OnBrowseForArgStarted(object sender, EventArgs e)
        {
            // Recomputing right away raises CanChangeBorders at once rather than waiting for the
            // next query.
            inBrowseForArgs = true;
            CanExecute();
        }

        private void OnBrowseForArgFinished(object sender, EventArgs e)
        {
            inBrowseForArgs = false;
            CanExecute();
        }

        /// <summary>
        /// Caches the last computed availability, starting at false. The first call that computes
        /// true therefore raises a notification.
        /// </summary>
        private bool oldCanExecute;
        private bool inBrowseForArgs;

        private bool CanExecute()
        {
            bool b = !ViewModelsFactory.DocumentViewModel.IsInLongOperation &&
              !inBrowseForArgs &&
              ExcelLib.CanApplyCellFormat() &&
                !ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited;

            // Notifies only on a flip. For example, a sequence of results false, true, true raises
            // CanChangeBorders once, at the second call.
            if (oldCanExecute != b)
            {
                oldCanExecute = b;
                OnPropertyChanged("CanChangeBorders");
            }
            return oldCanExecute;
        }
    }
}

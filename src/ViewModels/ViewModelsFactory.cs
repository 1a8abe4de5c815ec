/*
 * Keeps one instance of each view model type in a static table, so the static properties and the
 * IViewModelsFactory members that forward to them all share the same objects. Shutdown does not
 * remove entries; it only marks them not live, so the next request initializes the same instance
 * again rather than replacing it. The main model sits outside the table: it is created on demand
 * by MainModel or Initialize and never shut down here, and some properties reach their models
 * through it. The OrNull properties read the table without creating or initializing anything.
 */
using System;
using System.Collections.Generic;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The one access point for the view models. Each is created once, on first use, and
    /// initialized with the main model; Shutdown shuts the live ones down, and the next use after
    /// it initializes them again. The main model initializes and shuts down the selection view
    /// model itself, and owns the font view model.
    /// </summary>
    internal sealed class ViewModelsFactory : IViewModelsFactory
    {
        /// <summary>
        /// Live is true from the first Get until Shutdown runs the entry's Down; Init and Down are
        /// closures over the created model, or null when none was given.
        /// </summary>
        sealed class Entry
        {
            public object Model;
            public Action Init, Down;
            public bool Live;
        }

        /// <summary>
        /// Keyed by the type argument T, so two properties asking for the same type would share one
        /// entry and the first one's init and down.
        /// </summary>
        static readonly Dictionary<Type, Entry> entries = new Dictionary<Type, Entry>();
        /// <summary>
        /// Set once, by Initialize or by the first MainModel read, and kept afterwards.
        /// </summary>
        static ExcelViewModel mainModel;

        /// <summary>
        /// A model without a shutdown is initialized only once, since its Initialize has no
        /// matching removal.
        /// </summary>
        static T Get<T>(Func<T> create, Action<T> init = null, Action<T> down = null) where T : class
        {
            // create runs once per type; entries are never removed, so the model stays in the
            // table and Shutdown never replaces it.
            if (!entries.TryGetValue(typeof(T), out Entry entry))
            {
                T model = create();
                entry = new Entry
                {
                    Model = model,
                    Init = init == null ? null : () => init(model),
                    Down = down == null ? null : () => down(model)
                };
                entries[typeof(T)] = entry;
            }

            // A fresh entry is not live, so the first Get initializes it; an entry without Init is
            // only marked live.
            if (!entry.Live)
            {
                // Marked live first, so a model that reads itself back while initializing does
                // not start a second initialization.
                entry.Live = true;
                entry.Init?.Invoke();
            }

            // The cast cannot fail, since the entry was stored under typeof(T).
            return (T)entry.Model;
        }

        static T Existing<T>() where T : class
        {
            // Returns null for a type never requested, and otherwise the stored model even if it
            // has been shut down; it never creates or initializes.
            return entries.TryGetValue(typeof(T), out Entry entry) ? (T)entry.Model : null;
        }

        public static void Initialize()
        {
            // ??= keeps an existing main model, including one already made by a MainModel read;
            // only the main model is created here.
            mainModel ??= new ExcelViewModel();
        }

        public static void Shutdown()
        {
            foreach (Entry entry in entries.Values)
            {
                if (entry.Live && entry.Down != null)
                {
                    // Live is cleared before Down runs, mirroring Get, which sets it before Init.
                    entry.Live = false;
                    entry.Down();
                }
            }
        }

        /// <summary>
        /// A read before Initialize creates the main model here, and Initialize then keeps it.
        /// </summary>
        public static ExcelViewModel MainModel => mainModel ??= new ExcelViewModel();

        public static FontFormatRibbonViewModel FontFormatViewModel => MainModel.FontFormatViewModel;

        /// <summary>
        /// The init and down lambdas read MainModel when they run, not when the entry is made.
        /// </summary>
        public static FormulaBoxViewModel FormulaBoxViewModel =>
            Get(() => new FormulaBoxViewModel(), m => m.Initialize(MainModel), m => m.Shutdown(MainModel));

        /// <summary>
        /// Initialize receives null as its second argument, and the shutdown takes no main model.
        /// </summary>
        public static SheetsViewModel SheetsViewModel =>
            Get(() => new SheetsViewModel(), m => m.Initialize(MainModel, null), m => m.Shutdown());

        /// <summary>
        /// No init or down: Get only creates the model and marks the entry live.
        /// </summary>
        public static SelectionViewModel SelectionViewModel => Get(() => new SelectionViewModel());

        public static UndoRedoViewModel UndoRedoViewModel => Get(() => new UndoRedoViewModel());

        public static ZoomViewModel ZoomViewModel => Get(() => new ZoomViewModel());

        public static AlignmentFormatRibbonViewModel AlignmentFormatViewModel =>
            Get(() => new AlignmentFormatRibbonViewModel(), m => m.Initialize(MainModel), m => m.Shutdown(MainModel));

        public static PatternFormatRibbonViewModel PatternViewModel =>
            Get(() => new PatternFormatRibbonViewModel(), m => m.Initialize(MainModel), m => m.Shutdown(MainModel));

        public static BordersFormatRibbonViewModel BordersViewModel =>
            Get(() => new BordersFormatRibbonViewModel(), m => m.Initialize(MainModel), m => m.Shutdown());

        public static ProtectionFormatRibbonViewModel ProtectionViewModel =>
            Get(() => new ProtectionFormatRibbonViewModel(), m => m.Initialize(MainModel), m => m.Shutdown());

        public static Ribbon.NumberFormatRibbonViewModel NumberFormatRibbonViewModel =>
            Get(() => new Ribbon.NumberFormatRibbonViewModel(), m => m.Initialize(MainModel), m => m.Shutdown(MainModel));

        public static DocumentViewModel DocumentViewModel =>
            Get(() => new DocumentViewModel(), m => m.Initialize(MainModel), m => m.Shutdown(MainModel));

        /// <summary>
        /// Lets callers check for the document model without creating or initializing one.
        /// </summary>
        public static DocumentViewModel DocumentViewModelOrNull => Existing<DocumentViewModel>();

        public static GraphicsViewModel GraphicsViewModel =>
            Get(() => new GraphicsViewModel(), m => m.Initialize(MainModel), m => m.Shutdown(MainModel));

        /// <summary>
        /// Taken from the main model, so it is outside the table and Shutdown does not touch it.
        /// </summary>
        public static Dialogs.SingleFilterViewModel SingleFilterViewModel => MainModel.SingleFilterViewModel;

        public static RefSelectionViewModel RefSelectionViewModel =>
            Get(() => new RefSelectionViewModel(), m => m.Initialize(MainModel), m => m.Shutdown(MainModel));

        public static CellStylesViewModel CellStylesViewModel => Get(() => new CellStylesViewModel(), m => m.Initialize());

        public static SideBars.FormatTableSideBarViewModel FormatTableSideBarViewModel =>
            Get(() => new SideBars.FormatTableSideBarViewModel(), m => m.Initialize(MainModel), m => m.Shutdown(MainModel));

        public static SideBars.PivotTableSideBarViewModel PivotTableSideBarViewModel =>
            Get(() => new SideBars.PivotTableSideBarViewModel(), m => m.Initialize(MainModel), m => m.Shutdown(MainModel));

        public static ChartTypesViewModel ChartTypesViewModel =>
            Get(() => new ChartTypesViewModel(), m => m.Initialize(), m => m.Shutdown());

        public static ChartDataOptionsViewModel ChartDataOptionsViewModel =>
            Get(() => new ChartDataOptionsViewModel(), m => m.Initialize(MainModel), m => m.Shutdown(MainModel));

        public static ColorSchemesViewModel ColorSchemesViewModel =>
            Get(() => new ColorSchemesViewModel(), m => m.Initialize(MainModel), m => m.Shutdown(MainModel));

        public static SideBars.ChartFormatViewModel ChartFormatViewModel =>
            Get(() => new SideBars.ChartFormatViewModel(), m => m.Initialize(MainModel), m => m.Shutdown(MainModel));

        /// <summary>
        /// Same pattern as DocumentViewModelOrNull: no creation, no initialization.
        /// </summary>
        public static SideBars.ChartFormatViewModel ChartFormatViewModelOrNull => Existing<SideBars.ChartFormatViewModel>();

        public static PageSetupPropertiesViewModel PageSetupPropertiesViewModel =>
            Get(() => new PageSetupPropertiesViewModel(), m => m.Initialize(MainModel), m => m.Shutdown(MainModel));

        /// <summary>
        /// No init or down, so this model and the save extension key below are only created, never
        /// initialized or shut down here.
        /// </summary>
        public static Dialogs.FindAndReplaceDialogViewModel FindAndReplaceViewModel =>
            Get(() => new Dialogs.FindAndReplaceDialogViewModel());

        /// <summary>
        /// Has an init but no down.
        /// </summary>
        public static ContextMenuViewModel ContextMenuViewModel =>
            Get(() => new ContextMenuViewModel(), m => m.Initialize(MainModel));

        public static SideBars.ShapeFormatViewModel ShapeFormatViewModel =>
            Get(() => new SideBars.ShapeFormatViewModel(), m => m.Initialize(), m => m.Shutdown());

        public static FileMenu.SaveAs.SheetsSaveExtensionKey SaveExtensionKeyViewModel =>
            Get(() => new FileMenu.SaveAs.SheetsSaveExtensionKey());

        /// <summary>
        /// Each interface member forwards to the static property for the same model, so code
        /// holding the factory through IViewModelsFactory gets the same cached instances and the
        /// same lazy initialization.
        /// </summary>
        FontFormatRibbonViewModel IViewModelsFactory.FontFormatViewModel => FontFormatViewModel;
        ExcelViewModel IViewModelsFactory.MainModel => MainModel;
        FormulaBoxViewModel IViewModelsFactory.FormulaBoxViewModel => FormulaBoxViewModel;
        SheetsViewModel IViewModelsFactory.SheetsViewModel => SheetsViewModel;
        SelectionViewModel IViewModelsFactory.SelectionViewModel => SelectionViewModel;
        UndoRedoViewModel IViewModelsFactory.UndoRedoViewModel => UndoRedoViewModel;
        ZoomViewModel IViewModelsFactory.ZoomViewModel => ZoomViewModel;
        AlignmentFormatRibbonViewModel IViewModelsFactory.AlignmentFormatViewModel => AlignmentFormatViewModel;
        PatternFormatRibbonViewModel IViewModelsFactory.PatternViewModel => PatternViewModel;
        BordersFormatRibbonViewModel IViewModelsFactory.BordersViewModel => BordersViewModel;
        ProtectionFormatRibbonViewModel IViewModelsFactory.ProtectionViewModel => ProtectionViewModel;
        Ribbon.NumberFormatRibbonViewModel IViewModelsFactory.NumberFormatRibbonViewModel => NumberFormatRibbonViewModel;
        DocumentViewModel IViewModelsFactory.DocumentViewModel => DocumentViewModel;
        DocumentViewModel IViewModelsFactory.DocumentViewModelOrNull => DocumentViewModelOrNull;
        GraphicsViewModel IViewModelsFactory.GraphicsViewModel => GraphicsViewModel;
        Dialogs.SingleFilterViewModel IViewModelsFactory.SingleFilterViewModel => SingleFilterViewModel;
        RefSelectionViewModel IViewModelsFactory.RefSelectionViewModel => RefSelectionViewModel;
        CellStylesViewModel IViewModelsFactory.CellStylesViewModel => CellStylesViewModel;
        SideBars.FormatTableSideBarViewModel IViewModelsFactory.FormatTableSideBarViewModel => FormatTableSideBarViewModel;
        SideBars.PivotTableSideBarViewModel IViewModelsFactory.PivotTableSideBarViewModel => PivotTableSideBarViewModel;
        ChartTypesViewModel IViewModelsFactory.ChartTypesViewModel => ChartTypesViewModel;
        ChartDataOptionsViewModel IViewModelsFactory.ChartDataOptionsViewModel => ChartDataOptionsViewModel;
        ColorSchemesViewModel IViewModelsFactory.ColorSchemesViewModel => ColorSchemesViewModel;
        SideBars.ChartFormatViewModel IViewModelsFactory.ChartFormatViewModel => ChartFormatViewModel;
        SideBars.ChartFormatViewModel IViewModelsFactory.ChartFormatViewModelOrNull => ChartFormatViewModelOrNull;
        PageSetupPropertiesViewModel IViewModelsFactory.PageSetupPropertiesViewModel => PageSetupPropertiesViewModel;
        Dialogs.FindAndReplaceDialogViewModel IViewModelsFactory.FindAndReplaceViewModel => FindAndReplaceViewModel;
        /// <summary>
        /// The interface's ConteMenuViewModel member maps to ContextMenuViewModel.
        /// </summary>
        ContextMenuViewModel IViewModelsFactory.ConteMenuViewModel => ContextMenuViewModel;
        SideBars.ShapeFormatViewModel IViewModelsFactory.ShapeFormatViewModel => ShapeFormatViewModel;
        FileMenu.SaveAs.SheetsSaveExtensionKey IViewModelsFactory.SaveExtensionKeyViewModel => SaveExtensionKeyViewModel;
        /// <summary>
        /// Forwards to the static Shutdown, which works on the shared table.
        /// </summary>
        void IViewModelsFactory.Shutdown() => Shutdown();
    }
}

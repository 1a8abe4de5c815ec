/*
 * Hosts the file menu. The constructor resolves the menu's dependencies from the global service
 * locator, builds one FileMenuWindowViewModel and makes it the DataContext. The public members are
 * thin pass-throughs to that view model, and its close request is re-raised as
 * FileMenuCloseRequested so the hosting window can react. Every service used must already be
 * registered with the service locator when this control is constructed, because resolution happens
 * inside the constructor.
 */
using MSAppNS.Controls.FileMenuWindow.About;
using MSAppNS.Controls.FileMenuWindow.Account.ViewModels;
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Spreadsheet.Views.FileMenu
{
    /// <summary>
    /// Interaction logic for FileMenuView.xaml
    /// </summary>
    public partial class FileMenuView : UserControl
    {
        private MSAppNS.FileMenuWindowViewModel _fileMenuWindowViewModel;

        public event EventHandler FileMenuCloseRequested;

        public FileMenuView()
        {
             // The view model is created and assigned as DataContext before InitializeComponent,
             // so bindings in the XAML resolve against it as soon as the markup loads.
             _fileMenuWindowViewModel = CreateViewModel();
            DataContext = _fileMenuWindowViewModel;
            // Subscribed once for the control's lifetime; this is the only source of
            // FileMenuCloseRequested.
            _fileMenuWindowViewModel.CloseRequested += FileMenuCloseRequestedHandler;
            InitializeComponent();
        }

        /// <summary>
        /// Builds the about-page model from the language code, the what's-new content, the
        /// libraries list and two resolved services. It then hands it, with the other resolved
        /// services and the save-extension view model, to CommonFileMenuItemsFactory, which the
        /// window view model receives.
        /// </summary>
        private MSAppNS.FileMenuWindowViewModel CreateViewModel()
        {
            var languageCode = OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code;
            var whatsNew = new Spreadsheet.Settings.SheetsWhatIsNew();
            var librariesUsedProvider = new OfficeSuiteLibrariesUsedProvider();
            // A factory delegate rather than an instance is resolved, so the about page can create
            // beta-channel view models itself.
            var betaChannelVmFactory = CommonServiceLocator.ServiceLocator.Current.GetInstance<Func<IBetaChannelViewModel>>();
            var aboutViewModel = new MSAppNS.FileMenuAboutViewModel(CommonServiceLocator.ServiceLocator.Current.GetInstance<MSAppNS.AutoUpdate.IUpdateChannelStore>(),
            betaChannelVmFactory,
            whatsNew,
            librariesUsedProvider, languageCode);

            var eventAggregator = CommonServiceLocator.ServiceLocator.Current
                .GetInstance<Prism.Events.IEventAggregator>();

            var officeSuiteUrlBuilder = CommonServiceLocator.ServiceLocator.Current
                .GetInstance<MSAppNS.OfficeSuiteUrl.IOfficeSuiteUrlBuilder>();

            var recoveryFilesManager = CommonServiceLocator.ServiceLocator.Current.GetInstance<MSAppNS.IRecoveryFilesManager>();

            var appMode = CommonServiceLocator.ServiceLocator.Current.GetInstance<MSAppNS.AppMode.IApplicationMode>();

            var paidTemplates = CommonServiceLocator.ServiceLocator.Current.GetInstance<MSAppNS.Controls.FileMenuWindow.FileNew.IPaidTemplates>();

            var backstageAnalytics = CommonServiceLocator.ServiceLocator.Current.GetInstance<MSAppNS.Utils.Analytics.IGA4Analytics>();

            var profileImages = CommonServiceLocator.ServiceLocator.Current.GetInstance<MSAppNS.Services.ProfileImages>();

            var sharedSettingsRepository = CommonServiceLocator.ServiceLocator.Current.GetInstance<OfficeSuite.Settings.ISharedSettingsRepository>();


            return new MSAppNS.FileMenuWindowViewModel(new MSAppNS.Controls.FileMenuWindow.CommonFileMenuItemsFactory(aboutViewModel,
                Spreadsheet.ViewModels.ViewModelsFactory.SaveExtensionKeyViewModel, officeSuiteUrlBuilder,
                eventAggregator,
                recoveryFilesManager, appMode, paidTemplates, backstageAnalytics, profileImages, sharedSettingsRepository), true);
        }

        public ICommand BackCommand
        {
            get
            {
                return _fileMenuWindowViewModel?.BackCommand;
            }
        }

        /// <summary>
        /// Passes the menu key, the back-command flag and the optional parameters unchanged to
        /// ActivateFileMenu; nothing happens when no view model exists.
        /// </summary>
        public void SelectFileMenu(string selectedMenu, bool disableBackCommand = false, MSAppNS.Controls.FileMenuWindow.IFileMenuItemParameters parameters = null)
        {
            if (_fileMenuWindowViewModel != null)
            {
                _fileMenuWindowViewModel.ActivateFileMenu(selectedMenu, disableBackCommand, parameters);
            }
        }

        /// <summary>
        /// Lets the view model react when the menu stops being shown.
        /// </summary>
        public void FileMenuDeactivated()
        {
            _fileMenuWindowViewModel.OnFileMenuDeactivated();
        }

        /// <summary>
        /// Re-raises with the view model as sender and the original args; does nothing when there
        /// are no subscribers.
        /// </summary>
        private void FileMenuCloseRequestedHandler(object sender, EventArgs e)
        {
            FileMenuCloseRequested?.Invoke(sender, e);
        }

    }

}

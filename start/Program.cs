using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using Microsoft.Extensions.DependencyInjection;
using MSAppNS;
using MSAppNS.Controls.FileMenuWindow.Account.ViewModels;
using MSAppNS.ViewModels;
using OfficeSuite.Settings;
using Spreadsheet;

namespace SpreadsheetStart
{
    /// <summary>
    /// The host's part: the services the control resolves through the service locator, the
    /// application and its main window, and the workbook named on the command line or a new one.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string dataDir = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Spreadsheet")).FullName;
            IServiceProvider provider = new ServiceCollection()
                .RegisterSpreadsheetDependencies()
                .AddSingleton<IApplicationSettingsRepository>(new ApplicationSettingsRepository(Path.Combine(dataDir, "settings.json")))
                .AddSingleton<ISharedSettingsRepository>(new SharedSettingsRepository(Path.Combine(dataDir, "shared-settings.json")))
                .AddSingleton<MSAppNS.AppMode.IApplicationMode>(MSAppNS.MSConnect.MSConnect.Instance.ApplicationMode)
                .AddSingleton<Prism.Events.IEventAggregator, Prism.Events.EventAggregator>()
                .AddSingleton<MSAppNS.AutoUpdate.IUpdateChannelStore, MSAppNS.AutoUpdate.UpdateChannelStore>()
                .AddSingleton<Func<IBetaChannelViewModel>>(() => new BetaChannelViewModel())
                .AddSingleton<MSAppNS.OfficeSuiteUrl.IOfficeSuiteUrlBuilder, MSAppNS.OfficeSuiteUrl.OfficeSuiteUrlBuilder>()
                .AddSingleton<IRecoveryFilesManager, RecoveryFilesManager>()
                .AddSingleton<MSAppNS.Controls.FileMenuWindow.FileNew.IPaidTemplates, MSAppNS.Controls.FileMenuWindow.FileNew.PaidTemplates>()
                .AddSingleton<MSAppNS.Utils.Analytics.IGA4Analytics, MSAppNS.Utils.Analytics.GA4Analytics>()
                .AddSingleton<MSAppNS.Services.ProfileImages>()
                .BuildServiceProvider();
            var locator = new ServiceProviderLocator(provider);
            ServiceLocator.SetLocatorProvider(() => locator);

            // The command set registers its manual commands (the Paste, Find, data bar, ... aliases)
            // before any view reads a command.
            new ExcelApp.ExcelCommands().Initialize();

            string path = args.Length > 0 ? Path.GetFullPath(args[0]) : null;
            var app = new MSApplication();
            app.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/Spreadsheet;component/SideBars/SideBars.xaml") });
            app.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/Spreadsheet;component/Views/ApplicationResources.xaml") });
            var window = new OfficeWindowBase { Title = MSApplication.ApplicationName, Width = 1200, Height = 800 };
            window.DataContext = new OfficeWindowViewModel { Document = new OfficeDocumentViewModel { CurrentFile = new OfficeFile { FilePath = path, FileName = Path.GetFileName(path) } } };
            // The control's views hook the main window while they are built.
            app.MainWindow = window;
            var control = new ExcelControl();
            // Side bars dock themselves into this panel when they first open; the control fills the rest.
            window.Content = new DockPanel { Children = { control } };

            string tempDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Spreadsheet")).FullName;
            if (path != null)
                control.viewModel.Open(path, Path.GetFileName(path), tempDir);
            else
                control.viewModel.New("", tempDir);
            app.Run(window);
        }
    }

    /// <summary>The CommonServiceLocator over the container; a service that is not registered throws.</summary>
    sealed class ServiceProviderLocator : ServiceLocatorImplBase
    {
        readonly IServiceProvider provider;

        public ServiceProviderLocator(IServiceProvider provider) => this.provider = provider;

        protected override object DoGetInstance(Type serviceType, string key) => provider.GetRequiredService(serviceType);

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => provider.GetServices(serviceType);
    }
}

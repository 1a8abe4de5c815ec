// Stand-in for the host application framework (commonDotNet): back-stage (file menu) view models and the services it is built from.
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MSAppNS.Controls.FileMenuWindow;
using MSAppNS.Controls.FileMenuWindow.About;
using MSAppNS.Controls.FileMenuWindow.Account.ViewModels;
using MSAppNS.Controls.FileMenuWindow.SaveAs.ViewModels;

namespace MSAppNS
{
    public interface IRecoveryFilesManager { }

    public class RecoveryFilesManager : IRecoveryFilesManager { }

    /// <summary>The back-stage: the page shown and how it is left.</summary>
    public class FileMenuWindowViewModel : Prism.Mvvm.BindableBase
    {
        bool backDisabled;

        public FileMenuWindowViewModel(CommonFileMenuItemsFactory itemsFactory, bool showBackButton)
        {
            BackCommand = new DelegateCommand(p => CloseRequested?.Invoke(this, EventArgs.Empty), p => !backDisabled);
        }

        public event EventHandler CloseRequested;

        public ICommand BackCommand { get; }
        public string SelectedMenu { get; private set; }

        public void ActivateFileMenu(string selectedMenu, bool disableBackCommand, IFileMenuItemParameters parameters)
        {
            SelectedMenu = selectedMenu;
            backDisabled = disableBackCommand;
            RaisePropertyChanged(nameof(SelectedMenu));
            CommandManager.InvalidateRequerySuggested();
        }

        public void OnFileMenuDeactivated()
        {
            SelectedMenu = null;
            backDisabled = false;
            RaisePropertyChanged(nameof(SelectedMenu));
        }
    }

    public class FileMenuAboutViewModel
    {
        public FileMenuAboutViewModel(AutoUpdate.IUpdateChannelStore updateChannelStore, Func<IBetaChannelViewModel> betaChannelViewModelFactory,
            NewFeatures.WhatIsNewFeatures whatIsNew, OfficeSuiteLibrariesUsedProvider librariesUsedProvider, string languageCode) { }
    }
}

namespace MSAppNS.AutoUpdate
{
    public interface IUpdateChannelStore { }

    public class UpdateChannelStore : IUpdateChannelStore { }
}

namespace MSAppNS.OfficeSuiteUrl
{
    public interface IOfficeSuiteUrlBuilder { }

    public class OfficeSuiteUrlBuilder : IOfficeSuiteUrlBuilder { }
}

namespace MSAppNS.Services
{
    public class ProfileImages { }
}

namespace MSAppNS.Controls.FileMenuWindow
{
    public interface IFileMenuItemParameters { }

    /// <summary>What the back-stage pages are built from.</summary>
    public class CommonFileMenuItemsFactory
    {
        public CommonFileMenuItemsFactory(FileMenuAboutViewModel aboutViewModel, ISaveExtensionKey saveExtensionKey, OfficeSuiteUrl.IOfficeSuiteUrlBuilder urlBuilder,
            Prism.Events.IEventAggregator eventAggregator, IRecoveryFilesManager recoveryFilesManager, AppMode.IApplicationMode applicationMode,
            FileNew.IPaidTemplates paidTemplates, Utils.Analytics.IGA4Analytics analytics, Services.ProfileImages profileImages,
            OfficeSuite.Settings.ISharedSettingsRepository sharedSettingsRepository) { }
    }
}

namespace MSAppNS.Controls.FileMenuWindow.FileNew
{
    public interface IPaidTemplates { }

    public class PaidTemplates : IPaidTemplates { }
}

namespace MSAppNS.Controls.FileMenuWindow.About
{
    public class OfficeSuiteLibrariesUsedProvider { }
}

namespace MSAppNS.Controls.FileMenuWindow.Account.ViewModels
{
    public interface IBetaChannelViewModel { }

    public class BetaChannelViewModel : IBetaChannelViewModel { }
}

namespace MSAppNS.Controls.FileMenuWindow.SaveAs.ViewModels
{
    public interface ISaveExtensionKey
    {
        string Key();
    }
}

namespace MSAppNS.Controls.FileMenuWindow.Settings.ViewModels
{
    public abstract class SettingsViewModelBase : Prism.Mvvm.BindableBase { }

    public class SelectableItemViewModel : SettingsViewModelBase
    {
        bool isSelected;

        public SelectableItemViewModel(string title, string id)
        {
            Title = title;
            Id = id;
        }

        public string Title { get; }
        public string Id { get; }

        public bool IsSelected
        {
            get => isSelected;
            set { isSelected = value; RaisePropertyChanged(nameof(IsSelected)); }
        }
    }

    /// <summary>The settings page; the host asks it for its option pages.</summary>
    public class FileMenuSettingsViewModel : SettingsViewModelBase
    {
        public FileMenuSettingsViewModel(bool enableUpdateOptions, bool enableReceiveNotificationsOption) { }

        protected virtual ObservableCollection<SettingsViewModelBase> GenerateOptions() => new ObservableCollection<SettingsViewModelBase>();
    }
}

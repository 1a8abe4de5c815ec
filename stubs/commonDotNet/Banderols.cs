// Stand-in for the host application framework (commonDotNet): banners (banderols) shown above the document; plain view models.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace MSAppNS.Banderols.UI
{
    public abstract class BanderolViewModelBase : Prism.Mvvm.BindableBase { }

    public class BanderolsViewModel
    {
        public BanderolsViewModel() => CloseBanderolCommand = new DelegateCommand(p => Banderols.Remove(p as BanderolViewModelBase));

        public ObservableCollection<BanderolViewModelBase> Banderols { get; } = new ObservableCollection<BanderolViewModelBase>();
        public ICommand CloseBanderolCommand { get; }

        public void AddBanderol(BanderolViewModelBase banderol)
        {
            if (!Banderols.Contains(banderol))
                Banderols.Add(banderol);
        }

        public void RemoveBanderol<T>() where T : BanderolViewModelBase
        {
            foreach (var banderol in Banderols.OfType<T>().ToList())
                Banderols.Remove(banderol);
        }
    }
}

namespace MSAppNS.Banderols.UI.FormulaErrorsBanderol
{
    public class FormulaErrorsBanderolViewModel : BanderolViewModelBase
    {
        bool isButtonsVisible = true;

        public ICommand ReplaceWrongFormulasCommand { get; set; }
        public ICommand ReviewWrongFormulasCommand { get; set; }

        public bool IsButtonsVisible
        {
            get => isButtonsVisible;
            set { isButtonsVisible = value; RaisePropertyChanged(nameof(IsButtonsVisible)); }
        }
    }
}

namespace MSAppNS.Banderols.UI.ExternalLinksBanderol
{
    public class ExternalLinksBanderolViewModel : BanderolViewModelBase
    {
        public string Message { get; set; }
        public ICommand UpdateExternalLinks { get; set; }
        public ICommand StopUpdatingExternalLinks { get; set; }
    }
}

namespace MSAppNS.Banderols.UI.UnsupportedPivotFeaturesBanderol
{
    public class UnsupportedPivotFeaturesBanderolViewModel : BanderolViewModelBase
    {
        public ICommand ShowDetailsCommand { get; set; }
        public ICommand CloseCommand { get; set; }
    }

    public class UnsupportedPivotFeaturesDialogViewModel
    {
        public List<string> UnsupportedFeatures { get; set; }
    }
}

namespace MSAppNS.Banderols.UI.PossibleDataLossBanderol
{
    /// <summary>Whether the possible-data-loss banner is turned off; kept for the running app.</summary>
    public class PossibleDataLossBanderolSettngs
    {
        static bool isDisabled;
        public bool IsDisabled { get => isDisabled; set => isDisabled = value; }
    }
}

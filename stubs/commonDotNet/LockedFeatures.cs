// Stand-in for the host application framework (commonDotNet): premium/locked features. Nothing is purchased here: every premium feature stays locked unless a test unlocks the app mode.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using MSAppNS.Utils.Analytics;

namespace MSAppNS.LockedFeatures
{
    public interface IRelatedFeatures
    {
        IEnumerable<string> GetRelatedFeatures(string featureId);
    }

    public abstract class CommonRelatedFeatures : IRelatedFeatures
    {
        public abstract IEnumerable<string> GetRelatedFeatures(string featureId);
    }

    public abstract class LockedFeaturesBase
    {
        protected abstract void RegisterFeatures();

        protected void AddFeature(string featureId, string titleKey, string messageKey, string imageSource, IEnumerable<string> relatedFeatures, bool showWatermarkOption = false) { }

        protected IEnumerable<string> GetConvertAppleiWorkFilesRelatedFeatures()
            => Array.Empty<string>();
    }

    public class LockedFeatureDialogResult
    {
        public bool IsDisplayed { get; set; }
        public bool Continue { get; set; }
    }

    /// <summary>Premium app: the feature runs. Otherwise it stays locked (the upsell is shown and not accepted).</summary>
    public class LockedFeaturesDialogService
    {
        public static LockedFeaturesDialogService Default { get; } = new LockedFeaturesDialogService();

        public LockedFeatureDialogResult ShowLockedFeatureDialogIfNeeded(string featureId, Window owner, TriggeredBySource source)
        {
            bool premium = MSConnect.MSConnect.Instance.ApplicationMode.IsPremium;
            return new LockedFeatureDialogResult { IsDisplayed = !premium, Continue = premium };
        }
    }
}

namespace MSAppNS.Controls.Dialogs.TipOfTheDay
{
    public class TipOfTheDayViewModel
    {
        public TipOfTheDayViewModel(string imageSource, string titleKey, string messageKey, string featureId, IEnumerable<string> relatedFeatures) { }
    }

    public abstract class TipsOfTheDaysBase
    {
        public abstract Dictionary<int, Func<TipOfTheDayViewModel>> Tips { get; }
    }
}

namespace MSAppNS.Controls.Dialogs.WelcomeOnboarding
{
    public interface IWelcomeDialogData
    {
        WelcomeDialogInfo DialogInfo { get; }
    }

    public class WelcomeDialogInfo
    {
        public WelcomeDialogInfo(string titleKey, string imageSource, IEnumerable<PaidFeature> features) { }
    }

    public class PaidFeature
    {
        public PaidFeature(string titleKey, string descriptionKey) { }
    }
}

namespace MSAppNS.NewFeatures
{
    public class WhatIsNewResult
    {
    }

    /// <summary>No what's-new service is reached: no page is found.</summary>
    public abstract class WhatIsNewFeatures
    {
        public abstract Task<WhatIsNewResult> TryGetUrl(string language, CancellationToken cancellationToken);

        protected Task<WhatIsNewResult> TryGetUrlCore(string feature, string language, CancellationToken cancellationToken)
            => Task.FromResult(new WhatIsNewResult());
    }
}

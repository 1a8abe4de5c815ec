/*
 * Checks that Excel preferences written through ExcelSettingsService are kept in an
 * ApplicationSettingsRepository rather than in the service instance, and that subscribers hear
 * about changes. It also checks that the static ExcelSharedSettings reads stored values, falls
 * back to defaults, and stores nothing for values already in force. ExcelSharedSettings finds the
 * service through the global service locator, so the two tests that use it must build a Locator
 * first.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using ExcelLibInterop;
using Microsoft.Extensions.DependencyInjection;
using OfficeSuite.Settings;
using Spreadsheet.Services;
using Spreadsheet.Settings;
using Spreadsheet.Utils;
using Xunit;

namespace Spreadsheet.Tests
{
    public class SharedSettingsTests
    {
        /// <summary>What the program's container gives the locator: the settings repository and the module's registrations.</summary>
        sealed class Locator : ServiceLocatorImplBase
        {
            /// <summary>
            /// Keyed by service type, so a later registration for the same type replaces an earlier
            /// one.
            /// </summary>
            readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

            public Locator(IApplicationSettingsRepository repository)
            {
                services[typeof(IApplicationSettingsRepository)] = repository;
                // CreateInstance resolves constructor parameters through this locator. Only the
                // repository and registrations already added by this loop can be supplied.
                foreach (var registration in new ServiceCollection().RegisterSpreadsheetDependencies())
                    services[registration.ServiceType] = ActivatorUtilities.CreateInstance(this, registration.ImplementationType);
                // Installs this instance as the global provider for the static
                // ExcelSharedSettings, so the most recently built Locator wins.
                ServiceLocator.SetLocatorProvider(() => this);
            }

            public IExcelSettingsService Service => (IExcelSettingsService)services[typeof(IExcelSettingsService)];

            /// <summary>
            /// The key is ignored, and an unregistered type yields null instead of an instance.
            /// </summary>
            protected override object DoGetInstance(Type serviceType, string key) => services.GetValueOrDefault(serviceType);

            /// <summary>
            /// Always a single-element array, whose element is null for an unregistered type.
            /// </summary>
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new[] { DoGetInstance(serviceType, null) };
        }

        [Fact]
        public void PreferencesWrittenByTheServiceAreReadBackAndNullClearsThem()
        {
            var repository = new ApplicationSettingsRepository();
            // A throwaway service writes the value and a second one reads it, so the value must
            // come from the repository.
            new ExcelSettingsService(repository).LastUserPageSettings = new PageSettings { Width = 8.5, Height = 11 };

            var service = new ExcelSettingsService(repository);
            Assert.True(new PageSettings { Width = 8.5, Height = 11 }.ValueEquals(service.LastUserPageSettings));

            service.LastUserPageSettings = null;
            Assert.Null(service.LastUserPageSettings);
            // An empty byte array written straight into the repository reads back as null, the
            // same as clearing through the service.
            repository.Write(s => s.LastUserPageSettings = new byte[0]);
            Assert.Null(service.LastUserPageSettings);
        }

        [Fact]
        public void SubscribersHearTheNamesOfTheChangedPreferences()
        {
            var repository = new ApplicationSettingsRepository();
            var changed = new List<string>();
            // Disposing the subscription ends it, so only the names reported during the write are
            // collected.
            using (repository.SubscribeForNotifications<IApplicationSettings>(names => changed.AddRange(names)))
                new ExcelSettingsService(repository).AutoComplete = new AutoCompleteSettings();

            Assert.Equal(new[] { "AutoComplete" }, changed);
        }

        [Fact]
        public void SharedSettingsReadStoredPreferencesAndFallBackToDefaults()
        {
            var locator = new Locator(new ApplicationSettingsRepository());
            // Only AutoComplete is stored here; every other assertion reads a default.
            locator.Service.AutoComplete = new AutoCompleteSettings { AutoComplete = false };

            Assert.False(ExcelSharedSettings.AutoComplete.AutoComplete);
            Assert.Null(ExcelSharedSettings.LastUserMargins);
            Assert.Equal(KeyDirection.Down, ExcelSharedSettings.KeyEnterDirection.Key);
            Assert.False(ExcelSharedSettings.InsertPasteSettings.CanInsertPaste);
            Assert.True(ExcelSharedSettings.UseLocalizedFunctions.UseLocalizedFunctions);
            Assert.True(ExcelSharedSettings.ShowLocalizationSettingsBanderol.Show);
        }

        [Fact]
        public void SettingTheValueInForceStoresNothing()
        {
            var locator = new Locator(new ApplicationSettingsRepository());

            // Both values match the ones already in force, so the service records nothing for
            // them.
            ExcelSharedSettings.KeyEnterDirection = new EnterKeyDirectionSetting { Key = KeyDirection.Down };
            ExcelSharedSettings.AutoComplete = new AutoCompleteSettings { AutoComplete = true };

            Assert.Null(locator.Service.KeyEnterDirection);
            Assert.Null(locator.Service.AutoComplete);
        }
    }
}

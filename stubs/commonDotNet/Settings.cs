// Stand-in for the host application framework (commonDotNet): app settings contracts, the old dynamic settings store (in memory) and settings migrations.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Runtime.CompilerServices;
using MobiSystems.Configuration.LocalStorageSettings;
using MSAppNS.Settings.Migrations;

namespace OfficeSuite.Settings
{
    public interface IApplicationSettingsRepository : ISettingsRepository { }

    public interface ISharedSettingsRepository : ISettingsRepository { }

    /// <summary>The application's own settings, in memory or in the JSON file given.</summary>
    public class ApplicationSettingsRepository : SettingsRepository, IApplicationSettingsRepository
    {
        public ApplicationSettingsRepository(string filePath = null) : base(filePath) { }
    }

    /// <summary>Settings shared by the suite's applications, in memory or in the JSON file given.</summary>
    public class SharedSettingsRepository : SettingsRepository, ISharedSettingsRepository
    {
        public SharedSettingsRepository(string filePath = null) : base(filePath) { }
    }

    public interface IFileAssociationSettings
    {
        bool SuppressFileAssociationsPrompt { get; set; }
    }

    public static class IFileAssociationSettingsExtensions
    {
        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode) where T : class, IFileAssociationSettings
            => repository.Load<Impl>(dataLoadingMode) as T;

        public static void Write(this ISettingsRepository repository, IFileAssociationSettings settings) => repository.Store(settings as Impl);

        class Impl : MobiSystems.Configuration.LocalStorageSettings.Settings, IFileAssociationSettings
        {
            const string Name = nameof(SuppressFileAssociationsPrompt);
            static readonly Key key = new Key(Name, "FileAssociationSettings");
            public bool SuppressFileAssociationsPrompt { get => GetProperty<bool>(Name); set => SetProperty(value, Name); }
            protected override T GetDefaultValue<T>(string propertyName) => default;
            protected override IReadOnlyCollection<Key> GetKeys() => new[] { key };
            protected override Key GetKey(string propertyName) => key;
        }
    }
}

namespace OfficeSuite.Settings.Migrations
{
    public interface IMigrationDefinition
    {
    }

    public class MigrationDefinition<T> : IMigrationDefinition where T : DynamicSettingsMigration, new()
    {
        public MigrationDefinition(int version) { }
    }
}

namespace MSAppNS.Settings
{
    /// <summary>Old module settings store: ModuleSettings.AppSettings.Excel.X reads a stored value, or null.</summary>
    public static class ModuleSettings
    {
        public static AppSettingsSections AppSettings { get; } = new AppSettingsSections(false);
    }

    public class AppSettingsSections
    {
        public AppSettingsSections(bool wrapValues) => Excel = new DynamicSettingsSection(wrapValues);
        public dynamic Excel { get; }
    }

    /// <summary>Dictionary-backed section of the old settings store; set members are read back, missing ones read as null.</summary>
    public class DynamicSettingsSection : DynamicObject
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly bool wrapValues;

        public DynamicSettingsSection(bool wrapValues) => this.wrapValues = wrapValues;

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            values.TryGetValue(binder.Name, out result);
            if (wrapValues)
                result = new DynamicSettingValue(result);
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            values[binder.Name] = value is DynamicSettingValue v ? v.Value : value;
            return true;
        }
    }

    public class DynamicSettingValue : DynamicObject
    {
        public DynamicSettingValue(object value) => Value = value;
        public object Value { get; }

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            var type = Nullable.GetUnderlyingType(binder.Type) ?? binder.Type;
            result = Value == null || type.IsInstanceOfType(Value) ? Value : Convert.ChangeType(Value, type);
            return true;
        }
    }

    public static class OfficeSuiteConfiguration
    {
        public static ModuleConfiguration Module { get; } = new ModuleConfiguration();
    }

    public class ModuleConfiguration
    {
        public ModuleConfigurationData ReadOnly { get; } = new ModuleConfigurationData();

        public void Open(Action<ModuleConfigurationData> edit)
        {
            lock (ReadOnly)
                edit(ReadOnly);
        }
    }

    public class ModuleConfigurationData
    {
        public SheetsAppConfiguration SheetsApp { get; } = new SheetsAppConfiguration();
    }

    public class SheetsAppConfiguration
    {
        public bool IsFormulaBoxExpanded { get; set; }
    }
}

namespace MSAppNS.Settings.Migrations
{
    /// <summary>Old shared settings store: DynamicSettings.Excel.X.Value reads a stored value, or null.</summary>
    public static class DynamicSettings
    {
        static readonly MSAppNS.Settings.AppSettingsSections sections = new MSAppNS.Settings.AppSettingsSections(true);
        public static dynamic Excel => sections.Excel;
    }

    public abstract class DynamicSettingsMigration
    {
        public abstract void Execute(ISettingsRepository settingsRepository);

        protected void RunSafelyAndLogOnFail(Action action, [CallerArgumentExpression(nameof(action))] string description = null)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Settings migration step {description} failed: {ex}");
            }
        }
    }

    public class DynamicSettingsMigrator
    {
        public DynamicSettingsMigrator(string sharedSettingsFilePath, string moduleSettingsFilePath, OfficeSuite.Settings.Migrations.IMigrationDefinition[] migrations) { }
    }
}

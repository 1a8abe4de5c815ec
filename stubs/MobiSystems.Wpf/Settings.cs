// Stand-in for the control and infrastructure library (MobiSystems.Wpf): settings storage, kept in memory and optionally in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;

namespace MobiSystems.Configuration.LocalStorageSettings
{
    public enum DataLoadingMode { Lazy, Eager }

    public sealed record Key(string Name, string Category);

    /// <summary>Marks a settings interface; the argument names the category its values are stored under.</summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class GenerateSettingsRepositoryExtensionMethodsAttribute : Attribute
    {
        public GenerateSettingsRepositoryExtensionMethodsAttribute(string categoryName) { }
    }

    public interface ISettingsRepository
    {
        T Load<T>(DataLoadingMode dataLoadingMode = DataLoadingMode.Lazy) where T : Settings, new();

        void Store(Settings settings);

        void LoadAndStore<T>(Action<T> action, DataLoadingMode dataLoadingMode = DataLoadingMode.Lazy) where T : Settings, new();

        /// <summary>Load, action and store run under one lock, so no other store comes between them.</summary>
        void LoadAndStoreAtomic<T>(Action<T> action) where T : Settings, new();

        /// <summary>Calls back with the names of the keys of the category whose values a store changed; dispose to unsubscribe.</summary>
        IDisposable SubscribeForValueChanges(string category, Action<IEnumerable<string>> callback, SynchronizationContext synchronizationContext = null);
    }

    /// <summary>
    /// A settings object: reads go to the values set on it, then to the repository (all keys read at load
    /// time when eager, each on access when lazy), then to the default; sets stay local until stored.
    /// </summary>
    public abstract class Settings
    {
        SettingsRepository repository;
        Dictionary<Key, string> snapshot;
        readonly Dictionary<string, object> changes = new Dictionary<string, object>();

        protected abstract T GetDefaultValue<T>(string propertyName);

        protected abstract IReadOnlyCollection<Key> GetKeys();

        protected abstract Key GetKey(string propertyName);

        protected T GetProperty<T>(string propertyName)
        {
            if (changes.TryGetValue(propertyName, out var value))
                return (T)value;
            var key = GetKey(propertyName);
            string json = null;
            if (snapshot != null)
                snapshot.TryGetValue(key, out json);
            else
                repository?.TryRead(key, out json);
            return json != null ? JsonSerializer.Deserialize<T>(json) : GetDefaultValue<T>(propertyName);
        }

        protected void SetProperty<T>(T value, string propertyName) => changes[propertyName] = value;

        internal void Attach(SettingsRepository owner, DataLoadingMode mode)
        {
            repository = owner;
            if (mode != DataLoadingMode.Eager)
                return;
            snapshot = new Dictionary<Key, string>();
            foreach (var key in GetKeys())
                if (owner.TryRead(key, out var json))
                    snapshot[key] = json;
        }

        internal IEnumerable<(Key key, string json)> Changes()
            => changes.Select(c => (GetKey(c.Key), JsonSerializer.Serialize(c.Value, c.Value?.GetType() ?? typeof(object)))).ToList();
    }

    public class SettingsRepository : ISettingsRepository
    {
        readonly object gate = new object();
        readonly string filePath;
        readonly Dictionary<string, Dictionary<string, string>> values;
        readonly List<Subscription> subscriptions = new List<Subscription>();

        /// <param name="filePath">JSON file the values are read from and written to; null keeps them in memory only.</param>
        public SettingsRepository(string filePath = null)
        {
            this.filePath = filePath;
            values = filePath != null && File.Exists(filePath)
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(filePath)) ?? new()
                : new();
        }

        internal bool TryRead(Key key, out string json)
        {
            lock (gate)
            {
                json = null;
                return values.TryGetValue(key.Category, out var category) && category.TryGetValue(key.Name, out json);
            }
        }

        public T Load<T>(DataLoadingMode dataLoadingMode = DataLoadingMode.Lazy) where T : Settings, new()
        {
            var settings = new T();
            settings.Attach(this, dataLoadingMode);
            return settings;
        }

        public void Store(Settings settings) => Notify(Commit(settings));

        public void LoadAndStore<T>(Action<T> action, DataLoadingMode dataLoadingMode = DataLoadingMode.Lazy) where T : Settings, new()
        {
            var settings = Load<T>(dataLoadingMode);
            action(settings);
            Store(settings);
        }

        public void LoadAndStoreAtomic<T>(Action<T> action) where T : Settings, new()
        {
            List<Key> changed;
            lock (gate)
            {
                var settings = Load<T>(DataLoadingMode.Eager);
                action(settings);
                changed = Commit(settings);
            }
            Notify(changed);
        }

        public IDisposable SubscribeForValueChanges(string category, Action<IEnumerable<string>> callback, SynchronizationContext synchronizationContext = null)
        {
            var subscription = new Subscription(this, category, callback, synchronizationContext);
            lock (subscriptions)
                subscriptions.Add(subscription);
            return subscription;
        }

        List<Key> Commit(Settings settings)
        {
            ArgumentNullException.ThrowIfNull(settings);
            var changed = new List<Key>();
            lock (gate)
            {
                foreach (var (key, json) in settings.Changes())
                {
                    if (!values.TryGetValue(key.Category, out var category))
                        values[key.Category] = category = new Dictionary<string, string>();
                    if (category.TryGetValue(key.Name, out var old) && old == json)
                        continue;
                    category[key.Name] = json;
                    changed.Add(key);
                }
                if (changed.Count > 0 && filePath != null)
                    File.WriteAllText(filePath, JsonSerializer.Serialize(values));
            }
            return changed;
        }

        void Notify(List<Key> changed)
        {
            Subscription[] current;
            lock (subscriptions)
                current = subscriptions.ToArray();
            foreach (var s in current)
            {
                var names = changed.Where(k => k.Category == s.Category).Select(k => k.Name).ToList();
                if (names.Count == 0)
                    continue;
                if (s.Context != null)
                    s.Context.Post(_ => s.Callback(names), null);
                else
                    s.Callback(names);
            }
        }

        sealed record Subscription(SettingsRepository Owner, string Category, Action<IEnumerable<string>> Callback, SynchronizationContext Context) : IDisposable
        {
            public void Dispose()
            {
                lock (Owner.subscriptions)
                    Owner.subscriptions.Remove(this);
            }
        }
    }

    [GenerateSettingsRepositoryExtensionMethods(CategoryName)]
    public interface IInfoPopupSettings
    {
        /// <summary>JSON of the popup name to InfoPopupState map.</summary>
        string InfoPopups { get; set; }

        internal const string CategoryName = "InfoPopupSettings";
    }

    public static class IInfoPopupSettingsExtensions
    {
        public static T Read<T>(this ISettingsRepository repository) where T : class, IInfoPopupSettings
            => repository.Load<InfoPopupSettings>() as T;

        public static void Write(this ISettingsRepository repository, IInfoPopupSettings settings)
            => repository.Store(settings as InfoPopupSettings);

        sealed class InfoPopupSettings : Settings, IInfoPopupSettings
        {
            static readonly Key InfoPopupsKey = new Key(nameof(InfoPopups), IInfoPopupSettings.CategoryName);

            public string InfoPopups { get => GetProperty<string>(nameof(InfoPopups)); set => SetProperty(value, nameof(InfoPopups)); }

            protected override T GetDefaultValue<T>(string propertyName) => default;

            protected override IReadOnlyCollection<Key> GetKeys() => new[] { InfoPopupsKey };

            protected override Key GetKey(string propertyName) => InfoPopupsKey;
        }
    }
}

namespace MobiSystems.Wpf.Controls.Popups.Helpers
{
    public enum InfoPopupState { NotShown, Shown, Dismissed }
}

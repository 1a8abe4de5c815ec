/*
 * Exposes the application settings through extension methods on ISettingsRepository, each of which
 * delegates to the repository using one private nested implementation class. Reads load that class
 * and cast it to the requested T, and writes cast the given settings back to it, so only objects
 * obtained from a read round-trip unchanged. The nested class binds every property to a Key in the
 * category held by CategoryName. Change notifications for that category are translated from key
 * names back to property names before they reach the caller. Adding a setting needs a property
 * plus matching entries in both name dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MobiSystems.Configuration.LocalStorageSettings;

namespace Spreadsheet.Settings
{
    public static class IApplicationSettingsExtensions
    {
        /// <summary>
        /// Loads the nested implementation and casts it with as, so the result is null when T is a
        /// type the nested class does not implement.
        /// </summary>
        public static T Read<T>(this ISettingsRepository repository)
            where T : class, IApplicationSettings
        {
            return repository.Load<IApplicationSettingsImpl>() as T;
        }

        /// <summary>
        /// Same as the overload above, with the loading mode forwarded to Load.
        /// </summary>
        public static T Read<T>(this ISettingsRepository repository, DataLoadingMode dataLoadingMode)
            where T : class, IApplicationSettings
        {
            return repository.Load<IApplicationSettingsImpl>(dataLoadingMode) as T;
        }

        public static IDisposable SubscribeForNotifications<T>(this ISettingsRepository repository, Action<IEnumerable<string>> action, 
            System.Threading.SynchronizationContext observeOnSynchronizationContext = null)
                where T : class, IApplicationSettings
        {
            // Subscribes to the whole category rather than to single keys. The Select is lazy, so
            // each key name is mapped only as the callback enumerates it, and a key absent from
            // keyNameToPropertyName throws KeyNotFoundException at that point.
            return repository.SubscribeForValueChanges(IApplicationSettingsImpl.CategoryName, (changedKeyNames) =>
            {
                action(changedKeyNames.Select(keyName => IApplicationSettingsImpl.GetPropertyName(keyName)));
            }, observeOnSynchronizationContext);
        }

        public static void Write(this ISettingsRepository repository, IApplicationSettings settings)
        {
            // The as cast turns any IApplicationSettings that is not the nested implementation
            // into null, so only an object obtained from Read reaches Store as itself.
            repository.Store(settings as IApplicationSettingsImpl);
        }

        public static void Write(this ISettingsRepository repository, Action<IApplicationSettings> action, DataLoadingMode dataLoadingMode)
        {
            repository.LoadAndStore<IApplicationSettingsImpl>(action, dataLoadingMode);
        }

        public static void Write(this ISettingsRepository repository, Action<IApplicationSettings> action)
        {
            repository.LoadAndStore<IApplicationSettingsImpl>(action);
        }

        public static void ReadWriteAtomic(this ISettingsRepository repository, Action<IApplicationSettings> action)
        {
            repository.LoadAndStoreAtomic<IApplicationSettingsImpl>(action);
        }

        class IApplicationSettingsImpl : MobiSystems.Configuration.LocalStorageSettings.Settings, IApplicationSettings
        {
            /// <summary>
            /// Category for every Key below and the filter for subscriptions. It must stay declared
            /// above propertyNameToKey, because static field initializers run in textual order and
            /// CreateNewKey reads it.
            /// </summary>
            public static string CategoryName = "SheetsApplicationSettings";
            
            /// <summary>
            /// Empty, so GetDefaultValue falls back to default(T) for every property, which is null
            /// for the string and byte[] settings.
            /// </summary>
            static Dictionary<string, object> defaultValues = new Dictionary<string, object>()
            {
            };

            /// <summary>
            /// Starts empty and is replaced by the static constructor, which runs after all field
            /// initializers. Each entry maps a key name to an identical property name.
            /// </summary>
            static Dictionary<string, string> keyNameToPropertyName = new Dictionary<string, string>();
            
            /// <summary>
            /// Keyed by the same strings that the property accessors pass to GetProperty and
            /// SetProperty, and that GetKey looks up here.
            /// </summary>
            static Dictionary<string, Key> propertyNameToKey = new Dictionary<string, Key>()
            {
                {"ShowClipboardCopyType", CreateNewKey("ShowClipboardCopyType")}, 
                {"LastUserMargins", CreateNewKey("LastUserMargins")}, 
                {"LastUserPrintScaling", CreateNewKey("LastUserPrintScaling")}, 
                {"LastUserPageSettings", CreateNewKey("LastUserPageSettings")}, 
                {"KeyEnterDirection", CreateNewKey("KeyEnterDirection")}, 
                {"InsertPasteSettings", CreateNewKey("InsertPasteSettings")}, 
                {"AutoComplete", CreateNewKey("AutoComplete")}, 
                {"UseLocalizedFunctions", CreateNewKey("UseLocalizedFunctions")}, 
                {"ShowLocalizationSettingsBanderol", CreateNewKey("ShowLocalizationSettingsBanderol")}
            };

            static Key CreateNewKey(String name)
            {
                return new Key(name, CategoryName);
            }
            
            static IApplicationSettingsImpl()
            {
                keyNameToPropertyName = new Dictionary<string, string>()
                {
                    { "ShowClipboardCopyType", "ShowClipboardCopyType" },
                    { "LastUserMargins", "LastUserMargins" },
                    { "LastUserPrintScaling", "LastUserPrintScaling" },
                    { "LastUserPageSettings", "LastUserPageSettings" },
                    { "KeyEnterDirection", "KeyEnterDirection" },
                    { "InsertPasteSettings", "InsertPasteSettings" },
                    { "AutoComplete", "AutoComplete" },
                    { "UseLocalizedFunctions", "UseLocalizedFunctions" },
                    { "ShowLocalizationSettingsBanderol", "ShowLocalizationSettingsBanderol" },
                };
            }

            public string ShowClipboardCopyType { get { return GetProperty<string>("ShowClipboardCopyType"); } set { SetProperty(value, "ShowClipboardCopyType"); } }
            public byte[] LastUserMargins { get { return GetProperty<byte[]>("LastUserMargins"); } set { SetProperty(value, "LastUserMargins"); } }
            public byte[] LastUserPrintScaling { get { return GetProperty<byte[]>("LastUserPrintScaling"); } set { SetProperty(value, "LastUserPrintScaling"); } }
            public byte[] LastUserPageSettings { get { return GetProperty<byte[]>("LastUserPageSettings"); } set { SetProperty(value, "LastUserPageSettings"); } }
            public byte[] KeyEnterDirection { get { return GetProperty<byte[]>("KeyEnterDirection"); } set { SetProperty(value, "KeyEnterDirection"); } }
            public byte[] InsertPasteSettings { get { return GetProperty<byte[]>("InsertPasteSettings"); } set { SetProperty(value, "InsertPasteSettings"); } }
            public byte[] AutoComplete { get { return GetProperty<byte[]>("AutoComplete"); } set { SetProperty(value, "AutoComplete"); } }
            public byte[] UseLocalizedFunctions { get { return GetProperty<byte[]>("UseLocalizedFunctions"); } set { SetProperty(value, "UseLocalizedFunctions"); } }
            public byte[] ShowLocalizationSettingsBanderol { get { return GetProperty<byte[]>("ShowLocalizationSettingsBanderol"); } set { SetProperty(value, "ShowLocalizationSettingsBanderol"); } }

            protected override T GetDefaultValue<T>(string propertyName)
            {
                object value;

                // A stored default of a different type would make this cast throw
                // InvalidCastException.
                if (defaultValues.TryGetValue(propertyName, out value))
                {
                    return (T)value;
                }

                return default(T);
            }

            protected override IReadOnlyCollection<Key> GetKeys()
            {
                return propertyNameToKey.Values;
            }

            /// <summary>
            /// Uses the indexer, so an unknown key name throws KeyNotFoundException instead of
            /// returning null.
            /// </summary>
            public static string GetPropertyName(string keyName)
            {
                return keyNameToPropertyName[keyName];
            }

            /// <summary>
            /// An unknown property name throws KeyNotFoundException here.
            /// </summary>
            protected override Key GetKey(string propertyName)
            {
                return propertyNameToKey[propertyName];
            }
        }
    }
}

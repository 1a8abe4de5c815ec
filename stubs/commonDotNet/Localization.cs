// Stand-in for the host application framework (commonDotNet): localization registry; no translations are shipped.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace OfficeSuite.Localization
{
    public interface ILocalizer
    {
        string Localize(string key);
    }

    public static class LocalizersRegistry
    {
        static readonly List<ILocalizer> localizers = new List<ILocalizer>();

        public static void Register(ILocalizer localizer) => localizers.Add(localizer);

        public static string Localize(string key)
        {
            foreach (var localizer in localizers)
            {
                var text = localizer.Localize(key);
                if (text != null)
                    return text;
            }
            return key;
        }
    }

    public class LString
    {
        public LString() { }
        public LString(string key) => Key = key;
        public string Key { get; set; }
        public string Value => LocalizersRegistry.Localize(Key);
        public override string ToString() => Value;
    }

    public class FourLetterLanguageProvider
    {
        public static FourLetterLanguageProvider Instance { get; } = new FourLetterLanguageProvider();
        public string Code => CultureInfo.CurrentUICulture.Name;
    }
}

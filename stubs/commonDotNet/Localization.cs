// Stand-in for the host application framework (commonDotNet): localization registry; no translations are shipped.
using System.Globalization;

namespace OfficeSuite.Localization
{
    public static class LocalizersRegistry
    {
        public static string Localize(string key) => key;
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

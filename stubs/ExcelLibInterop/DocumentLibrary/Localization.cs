// Stand-in for the document library's localizer hooks (DocumentLibrary): the host supplies the strings.
using System;
using System.Globalization;

namespace DocumentLibrary
{
    public abstract class StringToStdStringLocalizerAdapter
    {
        public abstract string localizeString(string lstr);
        public abstract string localizeString(string lstr, string language);
        public abstract string getCurrentUILanguage();
        public abstract string getLocalizedDateTimeFromTemplateInString(string templateStr, long dateTime, string localeCode);
    }

    public static class DateTimeFromTemplateInString
    {
        // A template with date parts gives a short date, with time parts a long time, with both a general date and time;
        // dateTime counts milliseconds since 1970 (UTC).
        public static string Localize(string templateStr, long dateTime, string localeCode)
        {
            string t = (templateStr ?? "").ToLowerInvariant();
            bool date = t.IndexOfAny(new[] { 'd', 'y' }) >= 0, time = t.IndexOfAny(new[] { 'h', 's' }) >= 0;
            CultureInfo culture;
            try { culture = string.IsNullOrEmpty(localeCode) ? CultureInfo.CurrentCulture : CultureInfo.GetCultureInfo(localeCode); }
            catch (CultureNotFoundException) { culture = CultureInfo.CurrentCulture; }
            DateTime value = DateTimeOffset.FromUnixTimeMilliseconds(dateTime).UtcDateTime;
            return value.ToString(date && time ? "G" : time ? "T" : "d", culture);
        }
    }
}

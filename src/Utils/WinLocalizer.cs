using DocumentLibrary;
using OfficeSuite.Localization;

namespace Spreadsheet.Utils
{
    /// <summary>
    /// Adapts LocalizersRegistry to the document library's localizer interface. String lookups made
    /// through this class never return null.
    /// </summary>
    public class WinLocalizer : StringToStdStringLocalizerAdapter
    {
        public override string localizeString(string lstr)
        {
            string text = LocalizersRegistry.Localize(lstr);
            // A missing translation becomes an empty string, so callers can use the result without
            // a null check.
            if (text == null)
            {
                return string.Empty;
            }
            return text;
        }

        /// <summary>
        /// The language argument is ignored. The text always comes from the registry's current
        /// language.
        /// </summary>
        public override string localizeString(string lstr, string language)
        {
            return this.localizeString(lstr);
        }

        public override string getCurrentUILanguage()
        {
            // Passes the provider's four-letter code through unchanged.
            return FourLetterLanguageProvider.Instance.Code;
        }

        /// <summary>
        /// ECMA-376-1:2016 specifies possible date/time formats. This utility method will 
        /// produce a localized date OR a localized time OR a locale date time, based on the arguments.
        /// </summary>
        /// <example>
        /// if templateStr = "m/d/yyyy", then the result will be a localized date.
        /// if templateStr = "h:mm:ss", then the result will be a localized time.
        /// if templateStr = "mmm d, yyyy h:mm:ss", then the result will be a locale date time
        /// </example>
        /// <param name="templateStr"> one of the specified date/time formats in ECMA-376-1:2016 §17.3.1.22 </param>
        /// <param name="dateTime"> utc date time, aka the default time format in QuareFen.Date </param>
        /// <param name="localeCode"> locales codes are aligned with .Net Framework 4.0.. https://msdn.microsoft.com/en-us/library/ee825488(v=cs.20).aspx </param>
        /// <returns> formatted string</returns>
        public override string getLocalizedDateTimeFromTemplateInString(string templateStr, long dateTime, string localeCode)
        {
            return DateTimeFromTemplateInString.Localize(templateStr, dateTime, localeCode);
        }
    }
}

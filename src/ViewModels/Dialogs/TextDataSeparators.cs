/*
 * Supplies the lists that the text import and export dialogs choose from, and turns a chosen entry
 * back into characters. Tab, space and the line endings are shown by localized names, and the
 * conversions translate those names. Every other entry is its own character. The decimal and
 * thousands lists start with the current culture's separator when it is not already among them.
 */
using System.Collections.Generic;
using System.Globalization;
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The separator choices of the text import and export dialogs. Tab and space are shown by
    /// name, line endings by platform; the conversions turn a shown choice back into characters.
    /// </summary>
    internal class TextDataSeparators
    {
        readonly string tab = LocalizersRegistry.Localize("TextSeparator_Tab");
        readonly string space = LocalizersRegistry.Localize("TextSeparator_Space");
        /// <summary>
        /// Maps each localized name to its characters. The three names must differ, because a
        /// duplicate key throws while the field is initialized.
        /// </summary>
        readonly Dictionary<string, string> lineEndings = new Dictionary<string, string>
        {
            { LocalizersRegistry.Localize("TextEOL_Windows"), "\r\n" },
            { LocalizersRegistry.Localize("TextEOL_Unix"), "\n" },
            { LocalizersRegistry.Localize("TextEOL_Mac"), "\r" }
        };

        internal TextDataSeparators()
        {
            ColumnSeparators = new List<string> { tab, ",", ";", ":", space, "|" };
            EOLs = new List<string>(lineEndings.Keys);
            // The empty entry is the "no text qualifier" choice.
            TextQualifiers = new List<string> { "\"", "'", string.Empty };
            // A culture whose decimal separator is "," keeps the list as ".", ","; a separator
            // that is not listed is inserted first.
            DecimalSeparators = WithCurrent(new List<string> { ".", "," }, CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            ThousandSeparators = WithCurrent(new List<string> { ",", ".", " ", "'" }, CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
        }

        internal List<string> ColumnSeparators { get; }
        internal List<string> EOLs { get; }
        internal List<string> TextQualifiers { get; }
        internal List<string> DecimalSeparators { get; }
        internal List<string> ThousandSeparators { get; }

        internal string SeparatorCharToString(char separator)
        {
            // For example, '\t' gives the localized tab name and ';' gives ";". StringToSeparator
            // reverses this, so each shown entry round-trips to one character.
            return separator == '\t' ? tab : separator == ' ' ? space : separator.ToString();
        }

        internal string StringToSeparator(string shown)
        {
            return shown == tab ? "\t" : shown == space ? " " : shown;
        }

        internal string StringToLineEnding(string shown)
        {
            // A null or unknown name falls back to "\r\n".
            return shown != null && lineEndings.TryGetValue(shown, out string ending) ? ending : "\r\n";
        }

        static List<string> WithCurrent(List<string> choices, string current)
        {
            if (!string.IsNullOrEmpty(current) && !choices.Contains(current))
                choices.Insert(0, current);
            return choices;
        }
    }
}

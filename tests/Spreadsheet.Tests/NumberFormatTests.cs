/*
 * Tests the number format model: choosing a category fills its variations and applies one, and
 * assigning a format works back to its category, variation and currency. Each test builds a fresh
 * model. The expected lists come from CultureInfo.CurrentCulture, as the model's do, so the tests
 * hold for any culture they run under.
 */
using System.Globalization;
using System.Linq;
using ExcelLibInterop;
using Spreadsheet.Dialogs;
using Spreadsheet.ViewModels.Bindables;
using Xunit;

namespace Spreadsheet.Tests
{
    // A change that keeps the format's type refreshes the negative samples' brushes (WPF), so each case here changes the type.
    public class NumberFormatTests
    {
        /// <summary>
        /// The model's category list is read only after Initialize, called here with null.
        /// </summary>
        static BindableNumberFormatBase Model()
        {
            var model = new BindableNumberFormatBase();
            model.Initialize(null);
            return model;
        }

        /// <summary>
        /// Single throws unless exactly one entry matches. The date and time categories both have
        /// FMT_DATE and differ only by IsTime.
        /// </summary>
        static NumberFormatData Entry(BindableNumberFormatBase model, EFormatTypes type, bool isTime = false)
            => model.NumberFormatNames.Single(d => d.FormatType == type && d.IsTime == isTime);

        [Fact]
        public void ChoosingTheDateCategoryOffersTheLocaleDatesAndAppliesTheFirst()
        {
            var model = Model();
            // Selecting the category is what fills Variations with the locale's date patterns and
            // selects the first of them.
            model.CurrentFormatData = Entry(model, EFormatTypes.FMT_DATE);

            string[] dates = NumberFormat.PredefinedDateFormats(CultureInfo.CurrentCulture.LCID);
            Assert.Equal(dates, model.Variations.Select(v => v.Pattern));
            Assert.Same(model.Variations[0], model.CurrentVariation);
            Assert.Equal(EFormatTypes.FMT_DATE, model.Type);
            Assert.Equal(dates[0], model.Pattern);
            Assert.True(model.HasVariations && model.HasLocation && !model.HasDecimalPlaces);
        }

        [Fact]
        public void ACellTimeFormatSelectsTheTimeCategoryAndItsVariation()
        {
            var model = Model();
            string time = NumberFormat.PredefinedTimeFormats(CultureInfo.CurrentCulture.LCID).Last();

            // Assigning a format goes the other way: the model finds the time category and the
            // variation with the last predefined time pattern.
            model.NumberFormat = NumberFormat.Time(time);

            Assert.Same(Entry(model, EFormatTypes.FMT_DATE, isTime: true), model.CurrentFormatData);
            Assert.Equal(time, model.CurrentVariation.Pattern);
            Assert.True(model.CurrentVariation.IsTime);
        }

        [Fact]
        public void ACurrencyIsMatchedByLocaleOrByItsSymbol()
        {
            var byLocale = Model();
            byLocale.NumberFormat = NumberFormat.Accounting(CultureInfo.CurrentCulture.LCID, 2);
            var bySymbol = Model();
            // A format given by a symbol is matched against SupportedCurrencySymbols. "$" is the
            // entry at index 1, and index 0 has an empty symbol.
            bySymbol.NumberFormat = NumberFormat.Accounting("$", 2);

            Assert.Equal(CultureInfo.CurrentCulture.LCID, byLocale.CurrentCurrency.Locale.Lcid);
            Assert.Same(bySymbol.SupportedCurrencySymbols[1], bySymbol.CurrentCurrency);
            Assert.Equal("$", bySymbol.CurrentCurrency.Symbol);
            Assert.Equal("", bySymbol.SupportedCurrencySymbols[0].Symbol);
        }

        [Fact]
        public void TheShownPatternDropsEscapesWhileTypedTextIsKept()
        {
            var model = Model();
            // The C# literal is the pattern 0\ \k\g: each backslash escape is shown as its plain
            // character, giving "0 kg".
            model.Pattern = "0\\ \\k\\g";
            Assert.Equal("0 kg", model.DisplayPattern);

            // Typed display text is stored as typed, backslash included, not escaped again.
            model.DisplayPattern = "0 \\k";
            Assert.Equal("0 \\k", model.Pattern);
        }
    }
}

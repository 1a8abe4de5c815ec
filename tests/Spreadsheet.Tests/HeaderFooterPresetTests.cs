/*
 * Tests the header and footer presets: how a preset's shown text is built from its coded parts,
 * and how eq matches a preset against a section's texts and formats.
 */
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using Xunit;

namespace Spreadsheet.Tests
{
    // PageSetupHeaderFooterViewModel builds its presets from Application.Current (WPF): only the presets themselves run here.
    public class HeaderFooterPresetTests
    {
        [Fact]
        public void APresetCodesItsNonEmptyPartsLeftCentreRight()
        {
            // The parts are coded left, centre, right. The empty centre is left out, so "Page &P",
            // "" and "&A" give "&lPage &P&r&A", which ExcelLib converts and titles just as the
            // preset does.
            var preset = new PreddefinedHF("Page &P", "", "&A");

            Assert.Equal(ExcelLib.GenerateTitleForHFPreset(ExcelLib.ConvertHFtoUI("&lPage &P&r&A")), preset.DisplayText);
        }

        [Fact]
        public void PresetsMatchOnTextAndFormatsAndEmptyOnesAlwaysMatch()
        {
            var section = new HeaderFooterUISection { Left = "&D", Right = "&P" };
            var preset = new PreddefinedHF(section);
            var none = new PreddefinedHF((HeaderFooterUISection)null);

            HeaderFooterUISection Like(string right, Format left) => new HeaderFooterUISection
                { Left = "&D", Right = right, LeftFormat = left, CenterFormat = section.CenterFormat, RightFormat = section.RightFormat };

            // Only the same texts with the same formats match: another right text (&N) or another
            // left format (indent 2) fails.
            Assert.True(preset.eq(Like("&P", section.LeftFormat)));
            Assert.False(preset.eq(Like("&N", section.LeftFormat)));
            Assert.False(preset.eq(Like("&P", new Format { Alignment = new Alignment { Indent = 2 } })));
            // A preset with no section matches a section whose only text is empty, even with a
            // changed format, but not one with text.
            Assert.True(none.eq(new HeaderFooterUISection { Center = "", CenterFormat = new Format { Alignment = new Alignment { Indent = 2 } } }));
            Assert.False(none.eq(section));
        }
    }
}

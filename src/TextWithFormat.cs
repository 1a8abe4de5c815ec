/*
 * Splits a string into formatted runs at the start positions of a list of font runs. Each run's
 * text ends where the next run begins, an unformatted run covers any text before the first
 * position, and a paragraph-level font can be taken from the first entry. Length and Text rebuild
 * their values from Runs on every read.
 */
#nullable enable
using ExcelLibInterop;
using Spreadsheet.Views;

using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Spreadsheet
{
    public class TextWithFormat
    {
        public List<FormattedTextRun> Runs { get; set; } = null!;
        public int Length
        {
            get
            {
                int l = 0;
                foreach (var run in Runs)
                {
                    l += run.Text.Length;
                }
                return l;
            }
        }

        public string Text
        {
            get
            {
                string result = string.Empty;
                foreach (var run in Runs)
                    result += run.Text;
                return result;
            }
        }

        public Font? ParagraphFont;

        /// <summary>
        /// The caller's list is changed: when its first entry becomes the paragraph font, that
        /// entry is removed. The remaining positions are used as ascending offsets into
        /// formulaText.
        /// </summary>
        internal static TextWithFormat Create(string formulaText, List<FontRun>? runs = null)
        {

            TextWithFormat result = new TextWithFormat();
            result.Runs = new List<FormattedTextRun>();

            if (runs != null && runs.Count > 0)
            {
                // The first entry is taken as the paragraph font when there is no text or its
                // position is negative. It is then no longer treated as a run.
                if (string.IsNullOrEmpty(formulaText) || runs[0].Pos < 0)
                {
                    result.ParagraphFont = runs[0].Font;
                    runs.RemoveAt(0);
                }
            }

            if (runs != null && runs.Count > 0 && !string.IsNullOrEmpty(formulaText))
            {
                // Text before the first run's position gets no format. For "Hello" with a first
                // run at 2, this adds "He".
                if (runs[0].Pos > 0)
                {
                    result.Runs.Add(new FormattedTextRun()
                    {
                        Format = null,
                        Text = formulaText.Substring(0, Math.Min(formulaText.Length, runs[0].Pos)),
                    });
                }
                for (int i = 0; i < runs.Count; i++)
                {
                    // Runs starting at or past the end of the text are skipped, and each end is
                    // clamped to the text length. For "Hello" with runs at 0 and 3, this gives
                    // "Hel" and "lo".
                    if (formulaText.Length > runs[i].Pos)
                    {
                        if (i == runs.Count - 1)
                        {
                            result.Runs.Add(new FormattedTextRun()
                            {
                                Format = runs[i].Font,
                                Text = formulaText.Substring(runs[i].Pos),
                            });
                        }
                        else
                        {
                            result.Runs.Add(new FormattedTextRun()
                            {
                                Format = runs[i].Font,
                                Text = formulaText.Substring(runs[i].Pos, Math.Min(formulaText.Length, runs[i + 1].Pos) - runs[i].Pos),
                            });
                        }
                    }
                }
            }
            else
            {
                // When no runs remain, or the text is empty, the whole string becomes a single run
                // with no format.
                result.Runs.Add(new FormattedTextRun()
                {
                    Format = null,
                    Text = formulaText
                });
            }

            return result;
        }
    }
}

/*
 * Adds an export-to-PDF command to the shared print settings view model. The command is created on
 * first access and is enabled only when there is at least one page. It checks the page range
 * before calling the base Export.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using ExcelLibInterop;
using MSAppNS;
using MSAppNS.Commands;
using MSAppNS.Utils;
using Spreadsheet.LibAsyncs;
using Spreadsheet.ViewModels.Ribbon;

namespace Spreadsheet.ViewModels
{
	public partial class ExportToPDFSettingsViewModel : SpreadsheetPrintSettingsFileMenuViewModel
	{
		private ICommand exportToPDF;

		protected override bool IsPrinting => false;

		public ICommand ExportToPDF
		{
			get
			{
				ICommand obj = exportToPDF;
				if (obj == null)
				{
					obj = (exportToPDF = new PremiumFeatureCommand(new DelegateCommand(delegate
					{
						ExportToPDFCore();
					}, (object p) => GetNumberOfPages() > 0), "Export To PDF"));
				}
				return obj;
			}
		}

		/// <summary>
		/// Marks the options as exporting and forces repagination before the first page count.
		/// </summary>
		public ExportToPDFSettingsViewModel(PageSetupUIOptions options)
			: base(options)
		{
			opt.IsExporting = true;
			_repagination_dirty = true;
		}

		/// <summary>
		/// Returns null without exporting when the page range is invalid or cannot be converted.
		/// </summary>
		private Task ExportToPDFCore()
		{
			if (!IsPageRangeValid)
			{
				ShowInvalidPageRangeWarrning();
				return null;
			}
			List<Tuple<int, int>> ranges = new List<Tuple<int, int>>();
			try
			{
				ranges = ConvertPrintPages(GetPrintWhatPages(), GetNumberOfPages());
			}
			catch (ArgumentException)
			{
				return null;
			}
			opt.PrintRanges = ranges;
			return Export();
		}
	}
}

/*
 * Backs an insert/edit hyperlink dialog whose four link types are web address, e-mail, cell range
 * in the workbook and defined name. The constructor fills the fields from an existing
 * HyperlinkProperties object, working out the type from Location or RelTarget. Edits to any field
 * ask UpdateDisplayText to refresh the shown text unless the user has typed their own. While no
 * text is typed, reading DisplayText builds the link into the properties object as a side effect.
 * OK writes the final values with UpdateSource and hands the object to ExcelLib.SetHyperlink. Both
 * OK and Cancel detach the browse-finished handler the constructor attached.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using Spreadsheet.EventSources;
using System.Windows.Input;
using MSAppNS;
using System.Text.RegularExpressions;
using System.Windows.Data;
using OfficeSuite.Localization;

namespace Spreadsheet.ViewModels
{
    class InsertHyperlinkDialogViewModel : INotifyPropertyChanged
	{
		#region fields

		/// <summary>
		/// The object that is edited and passed to SetHyperlink on OK; the constructor creates a
		/// new one when given null.
		/// </summary>
		ExcelLibInterop.HyperlinkProperties hyperlink;

		/// <summary>
		/// 0 is web address, 1 is e-mail, 2 is a workbook range and 3 is a defined name.
		/// HyperlinkType and LinkType both read and write this one field.
		/// </summary>
		int linkType;
		string displayText;

        /// <summary>
        /// Created on first use and shared by all instances.
        /// </summary>
        static Regex rx;

		ICommand okCommand;
		ICommand cancelCommand;


		/// <summary>
		/// Entry 0 is "all names" and entry 1 is "workbook names"; the sheet names follow.
		/// </summary>
		private List<string> _scopeList;
		private string _selectedScope;

		/// <summary>
		/// Names for the selected scope; replaced wholesale by InitScopeNames.
		/// </summary>
		List<ExcelLibInterop.NameData> _scopeNames;
		string _selectedScopeName;

		private string cellReference;
		private SheetTabItem selectedSheet;

		DefinedNamesWithCategoryViewModel defNameWithCat;

		#endregion

		#region Data

		public event PropertyChangedEventHandler PropertyChanged;

		string webAddress = string.Empty;
		string emailAddress = string.Empty;
		string subject = string.Empty;

		string displayTextGenerated = string.Empty;
		/// <summary>
		/// While false, DisplayText returns the generated text instead of displayText.
		/// </summary>
		bool _user_has_changed_text;

		/// <summary>
		/// Set when a browse finishes, so the next cell reference that includes a sheet is
		/// normalized once through ExcelRange.
		/// </summary>
		bool reparseNextCellAddress;

		#endregion

		internal InsertHyperlinkDialogViewModel(ExcelLibInterop.HyperlinkProperties data)
		{
            // Must run before the parsing below, which reads _scopeList and calls InitScopeNames.
            // Setting SelectedScope here also loads the "all names" list.
            this.InitSheetNames();

            hyperlink = data;
            if (this.hyperlink == null)
            {
                hyperlink = new ExcelLibInterop.HyperlinkProperties();
            }

            // no tooltip even if hyperlink already have one:
            // when editing a hyperlink with a preset tooltip
            // the text mistakenly appears in Tooltip box
            hyperlink.Tooltip = ""; 

            this.displayText = hyperlink.DisplayString;
            if (string.IsNullOrEmpty(displayText))
            {
                this.displayText = ExcelLibInterop.ExcelLib.FormulaText;
            }

            string target = string.IsNullOrEmpty(hyperlink.Location) ? hyperlink.RelTarget : hyperlink.Location;

            // Display text equal to the link target counts as not typed by the user, so it keeps
            // following the target as fields change.
            this._user_has_changed_text = !string.IsNullOrEmpty(this.displayText) && this.displayText != target;

            this.selectedSheet = ViewModelsFactory.SheetsViewModel.SelectedSheetItem;

            // Location marks an internal link. It starts as a range (2) and becomes a defined name
            // (3) when the part after "!" is not a valid range by IsValidChartDataRange.
            if (!string.IsNullOrEmpty(hyperlink.Location))
            {
                this.linkType = 2;

				if (hyperlink.Location.Contains("!"))
				{
                    if (rx == null)
                    {
                        // The greedy first group takes everything before the last "!". For
                        // example, "'My Sheet'!A1:B2" gives "'My Sheet'" and "A1:B2".
                        rx = new Regex("(\\'?.*\\'?)\\!(.*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                    }

                    Match match = rx.Match(hyperlink.Location);
                    if (match.Groups.Count > 2)
                    {
                        // A quoted sheet name loses its quotes, so "'My Sheet'" gives "My Sheet".
                        string sheetName = match.Groups[1].Value;
                        if (sheetName.Length > 1 && sheetName.StartsWith("'") && sheetName.EndsWith("'"))
                        {
                            sheetName = sheetName.Substring(1, sheetName.Length - 2).Replace("''", "'");
                        }
                        // Not a range, so the part after "!" is treated as a name scoped to that
                        // sheet.
                        if (!ExcelLibInterop.ExcelLib.IsValidChartDataRange(match.Groups[2].Value))
                        {
                            this._selectedScope = sheetName;
                            this.InitScopeNames();
                            this._selectedScopeName = match.Groups[2].Value;
                            this.RaisePropertyChange("SelectedScopeName");

                            this.linkType = 3;
                        }
                        else
                        {
							this.selectedSheet = ViewModelsFactory.SheetsViewModel.SheetNameToTabItem(sheetName);
                            this.cellReference = match.Groups[2].Value;
                        }
                    }
				else
				{
					string[] parts = hyperlink.Location.Split('!');
					if (!ExcelLibInterop.ExcelLib.IsValidChartDataRange(parts?.ElementAt(1)))
					{
						this._selectedScope = parts[0];
						this.InitScopeNames();
						this._selectedScopeName = parts[1];
						this.RaisePropertyChange("SelectedScopeName");

						this.linkType = 3;
					}
					else
					{
						this.selectedSheet = ViewModelsFactory.SheetsViewModel.SheetNameToTabItem(parts[0]);
						if (parts.Length > 1)
						{
							this.cellReference = parts[1];
						}
					}
				}
				}
                else
                {
                    // A location without "!" is treated as a workbook-level name.
                    this._selectedScope = this._scopeList[1];
                    this.InitScopeNames();
                    this._selectedScopeName = hyperlink.Location;
                    this.RaisePropertyChange("SelectedScopeName");

                    this.linkType = 3;
                }
            }
            else if (!string.IsNullOrEmpty(hyperlink.RelTarget))
            {
                // Only a mailto URI becomes an e-mail link. Other URIs, and text Uri cannot parse,
                // fall through to the web-address branch.
                try
                {
                    Uri u = new Uri(hyperlink.RelTarget);
                    if (u.Scheme == "mailto")
                    {
                        // The unescaped user part is joined to the host with "@", and the subject
                        // is the query text without its "?subject=" prefix.
                        this.emailAddress = Uri.UnescapeDataString(u.UserInfo) + "@" + u.Host;
                        this.subject = u.Query.Replace("?subject=", "");

                        this.linkType = 1;
                    }
                }
                catch (FormatException)
                {
                }

                // Still 0 here means the target was not a mailto URI.
                if (this.linkType == 0)
                {
                    webAddress = hyperlink.RelTarget;
                    this.linkType = 0;
                }
            }

            // Removed again by the OK and Cancel commands.
            GlobalControlEvents.BrowseForArgFinished += this.GlobalControlEvents_BrowseForArgFinished;
        }

		private void GlobalControlEvents_BrowseForArgFinished(object sender, EventArgs e)
		{
			this.reparseNextCellAddress = true;
		}

		public bool AllowChangeDısplayStrıng { get; set; }

		#region Properties
		/// <summary>
		/// Same field as LinkType, but it raises the HyperlinkType notification.
		/// </summary>
		public int HyperlinkType 
		{ 
			get { return this.linkType; }
			set
			{
				if (this.linkType != value)
				{
                    this.linkType = value;
                    this.RaisePropertyChange("HyperlinkType");
					this.UpdateDisplayText();
				}
			}
		}

		public string DisplayText 
		{ 
			get
            {
                // Reading the generated text also writes the link into the properties object.
                return this._user_has_changed_text ? this.displayText : this.DisplayTextGenerated;
            }

			set
			{
				// Compared with the text currently shown, so entering exactly the generated text
				// does not mark it as user-typed.
				if (this.DisplayText != value)
				{
                    this.displayText = value;
					this._user_has_changed_text = true;
					this.RaisePropertyChange("DisplayText");
				}
			}
		}

		public string WebAddress 
		{ 
			get { return this.webAddress; }
			set
			{
				if (this.webAddress != value)
				{
					this.webAddress = value;
					this.RaisePropertyChange("WebAddress");
					this.UpdateDisplayText();
				}
			}
		}

		public string EmailAddress 
		{ 
			get { return this.emailAddress; }
			set
			{
				if (this.emailAddress != value)
				{
					this.emailAddress = value;
					this.RaisePropertyChange("EmailAddress");
					this.UpdateDisplayText();
				}
			}
		}

		public string Subject 
		{ 
			get { return this.subject; } 
			set
			{
				if (this.subject != value)
				{
					this.subject = value;
					this.RaisePropertyChange("Subject");
					this.UpdateDisplayText();
				}
			}
		}

		public int LinkType 
		{
			get { return this.linkType; }
			set
			{
				if (this.linkType != value)
				{
                    this.linkType = value;
                    this.RaisePropertyChange("LinkType");
					this.UpdateDisplayText();
				}
            }
		}

		public ICommand CancelCommand 
		{ 
			get
			{
				if (this.cancelCommand == null)
				{
					this.cancelCommand = new DelegateCommand(
						new Action<object>((object p) =>
						{
							GlobalControlEvents.BrowseForArgFinished -= this.GlobalControlEvents_BrowseForArgFinished;
						}),
						new System.Predicate<object>((object p) =>
						{
							return true;
						}));
				}
				return this.cancelCommand;
			}
		}

		public ICommand OkCommand
		{
			get
			{
				if (this.okCommand == null)
				{
					// Runs only when CanUpdateSource allows it; the link is then written and a
					// selection change is raised.
					this.okCommand = new DelegateCommand(
						new Action<object>((object p) =>
						{
							GlobalControlEvents.BrowseForArgFinished -= this.GlobalControlEvents_BrowseForArgFinished;
							this.UpdateSource();
							ExcelLibInterop.ExcelLib.SetHyperlink(this.hyperlink);
							GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, false));
						}),
						new System.Predicate<object>((object p) =>
						{
							return this.CanUpdateSource();
						}));
				}
				return this.okCommand;
			}
		}

		public string CellReference 
		{ 
			get { return this.cellReference; }
			set
			{
				if (this.cellReference != value)
				{
                    // A reference that carries a sheet name also switches SelectedSheet to the tab
                    // with that name, if one exists.
                    ExcelLibInterop.ExcelRangeData range = ExcelLibInterop.ExcelLib.CellAddressData(value);
                    if (range != null && !string.IsNullOrEmpty(range.StartSheet))
                    {
						foreach (SheetTabItem Sheet in ViewModelsFactory.SheetsViewModel.SheetNames)
						{
							if (Sheet.Name == range.StartSheet)
							{
								this.SelectedSheet = Sheet;
								break;
							}
						}

						// After a browse, the value is rewritten to ExcelRange's Address form
						// once, and the flag is cleared.
						if (this.reparseNextCellAddress)
						{
							ExcelLibInterop.ExcelRange Range = new ExcelLibInterop.ExcelRange(value);
							this.cellReference = Range.Address;
							this.reparseNextCellAddress = false;
                        }
                        else
                        {
							this.cellReference = value;
                        }
                    }
                    else
                    {
						this.cellReference = value;
					}

					this.UpdateDisplayText();
					this.RaisePropertyChange("CellReference");
				}
			}
		}

        public SheetTabItem SelectedSheet 
		{ 
			get { return this.selectedSheet; } 
			set
			{
				if (this.selectedSheet != value)
				{
					this.selectedSheet = value;
					this.RaisePropertyChange("SelectedSheet");
					this.UpdateDisplayText();
				}
			}
		}

        public List<string> Scopes { get { return this._scopeList; } }
        public System.Windows.Data.ListCollectionView ScopeNames
        {
			get
            {
				// A new wrapper view is built on every read.
				this.defNameWithCat = new DefinedNamesWithCategoryViewModel(this._scopeNames);
				return this.defNameWithCat.View;
            }
		}

		public bool ScopeNamesEnabled { get { return this._scopeNames.Count > 0; } }

		public string SelectedScope
		{
			get { return this._selectedScope; }
			set
			{
				if (value != this._selectedScope)
				{
					this._selectedScope = value;
					this.RaisePropertyChange("SelectedScope");
					this.InitScopeNames();
					this.UpdateDisplayText();
				}
			}
		}

		public string SelectedScopeName
		{
			get { return this._selectedScopeName; }
			set
			{
				if (value != this._selectedScopeName)
				{
                    this._selectedScopeName = value;
					this.RaisePropertyChange("SelectedScopeName");
					this.UpdateDisplayText();
				}
			}
		}

		#endregion

		#region Protected

		/// <summary>
		/// Returns an empty string while the fields cannot form a link. Otherwise it runs
		/// UpdateSourceInternal, which rewrites the properties object, and returns RelTarget or,
		/// failing that, Location.
		/// </summary>
		string DisplayTextGenerated 
		{
			get
			{
				if (!this.CanUpdateSource())
				{
					return string.Empty;
				}

				this.UpdateSourceInternal();

				if (!string.IsNullOrEmpty(this.hyperlink.RelTarget))
				{
					return this.hyperlink.RelTarget;
				}
				else
				{
					return this.hyperlink.Location;
				}
			}
		}

        /// <summary>
        /// Decides per link type whether the fields can form a link; this drives OK's enabled state
        /// and whether any text is generated.
        /// </summary>
        bool CanUpdateSource() 
		{
			bool ret = false;

			switch (this.linkType)
			{
                case 0://Label = 1008_WebAddress
                    if (!string.IsNullOrEmpty(this.WebAddress))
                    {
                        ret = true;
                    }
                    break;
                case 1://Label = 1009_EmailAddress
                    if (!string.IsNullOrEmpty(this.EmailAddress))
                    {
                        try
                        {
                            // An address is accepted only if Uri can parse the full mailto string;
                            // any exception rejects it.
                            new Uri("mailto:" + this.EmailAddress + "?subject=" + this.subject);
                            ret = true;
                        }
                        catch
                        {
                        }
                    }
                    break;
                case 2://Label = 1010_WorkbookRange
                    return this.SelectedSheet != null && !string.IsNullOrEmpty(this.CellReference);
                case 3://Label = 1011_WorkbookNames
                    // Only requires that the scope has names, not that one is selected.
                    return this._scopeNames != null && this._scopeNames.Count > 0;
            }

			return ret;
		}


		internal void UpdateSource() 
		{
			// The shown text, generated or typed, is fixed before the target is written, so the
			// display-string fallbacks below only apply when it is empty.
			this.hyperlink.DisplayString = this.DisplayText;
			this.UpdateSourceInternal();
		}

		/// <summary>
		/// Writes the fields for the current link type into the properties object, clearing the
		/// field the other kinds use.
		/// </summary>
		internal void UpdateSourceInternal() 
		{
			switch (this.linkType)
			{
				case 0://Label = 1008_WebAddress
					this.hyperlink.Location = string.Empty;
					this.hyperlink.RelTarget = this.WebAddress;
					if (string.IsNullOrEmpty(this.hyperlink.DisplayString))
					{
						this.hyperlink.DisplayString = this.hyperlink.RelTarget;
					}
					// add http:// if needed
					try
					{
						Uri uri = new Uri(this.hyperlink.RelTarget);
					}
					catch (Exception)
					{
						if (!System.IO.Directory.Exists(this.hyperlink.RelTarget))
						{
							this.hyperlink.RelTarget = "http://" + this.hyperlink.RelTarget;
						}
					}
					break;
				case 1://Label = 1009_EmailAddress
					this.hyperlink.Location = string.Empty;
					this.hyperlink.RelTarget = "mailto:" + this.EmailAddress + "?subject=" + this.subject;
					if (string.IsNullOrEmpty(this.hyperlink.DisplayString))
					{
						this.hyperlink.DisplayString = this.hyperlink.RelTarget;
					}
					break;
				case 2://Label = 1010_WorkbookRange
					this.hyperlink.RelTarget = string.Empty;

                    ExcelLibInterop.ExcelRangeData Range = ExcelLibInterop.ExcelLib.CellAddressData(this.CellReference);

					// A reference that names its own sheet is used as the library returns it;
					// otherwise the selected sheet is prefixed, as in "Sheet1!A1".
					if (!string.IsNullOrEmpty(Range?.StartSheet))
					{
						this.hyperlink.Location = Range.Text;
					}
					else
					{
						this.hyperlink.Location = this.SelectedSheet.Name + "!" + this.CellReference;
					}

				if (string.IsNullOrEmpty(this.hyperlink.DisplayString))
				{
					this.hyperlink.DisplayString = this.hyperlink.Location;
				}
					break;
				case 3://Label = 1011_WorkbookNames
					this.hyperlink.RelTarget = string.Empty;

                    ExcelLibInterop.ExcelRangeData RangeTemp = ExcelLibInterop.ExcelLib.CellAddressData(this.CellReference);

                    // Only a sheet scope qualifies the name. A sheet name with a space is quoted,
                    // so scope "My Sheet" and name "Total" give "'My Sheet'!Total".
                    if (!this._scopeList[0].Equals(this._selectedScope) && !this._scopeList[1].Equals(this._selectedScope))
					{
						string tempscope = this._selectedScope;
						if (tempscope.Contains(' '))
						{
							tempscope = "'" + tempscope + "'";
						}

						this.hyperlink.Location = tempscope + "!" + this._selectedScopeName;
					}
					else
					{
						this.hyperlink.Location = this._selectedScopeName;
					}
					if (string.IsNullOrEmpty(this.hyperlink.DisplayString))
					{
						this.hyperlink.DisplayString = this.hyperlink.Location;
					}
					break;
			}
		}

		protected void RaisePropertyChange(string name)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

        #endregion

        private void InitSheetNames()
        {
            this._scopeList = new List<string>();
            this._scopeList.Add(LocalizersRegistry.Localize("AllNames"));
            this._scopeList.Add(LocalizersRegistry.Localize("WorkbookNames"));
			// One scope entry per sheet tab, after the two fixed entries.
			foreach (SheetTabItem Sheet in ViewModelsFactory.SheetsViewModel.SheetNames)
			{
				this._scopeList.Add(Sheet.Name);
			}

			this.SelectedScope = this._scopeList[0];
        }

        /// <summary>
        /// Loads the names for the selected scope and resets the selected name to the first one, or
        /// to an empty string when the scope has none.
        /// </summary>
        private void InitScopeNames()
		{
            List<ExcelLibInterop.NameData> names;
			if (this.SelectedScope == this._scopeList[0])
			{
				names = ExcelLibInterop.ExcelLib.GetAllNamesQualified();
			}
			else if (this.SelectedScope == this._scopeList[1])
			{
				names = ExcelLibInterop.ExcelLib.GetNamesForWorkbook();
			}
			else
			{
				names = ExcelLibInterop.ExcelLib.GetNamesForSheet(this.SelectedScope);
			}

			this._scopeNames = names;
			this.RaisePropertyChange("ScopeNames");
			this.RaisePropertyChange("ScopeNamesEnabled");

			if (this._scopeNames.Count > 0)
			{
				this._selectedScopeName = this._scopeNames[0].Name;
			}
			else
			{
				this._selectedScopeName = string.Empty;
			}

			this.RaisePropertyChange("SelectedScopeName");
		}

        /// <summary>
        /// Drops the user-typed state when the typed text is empty, so the generated text is shown
        /// again; typed non-empty text is left alone.
        /// </summary>
        private void UpdateDisplayText()
		{
			if (!this._user_has_changed_text || string.IsNullOrEmpty(this.displayText))
			{
				this._user_has_changed_text = false;
				this.RaisePropertyChange("DisplayText");
			}
		}
     }
}

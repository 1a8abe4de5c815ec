/*
 * Filters a list of spreadsheet functions by name as the user types, debouncing the search with a
 * dispatcher timer. UpdateFunctions installs the category list and uses, as the source list, the
 * category whose name matches the localized "FUNCCAT_AllString" resource. Each non-empty change to
 * SearchText restarts the timer. The single tick that fires after 100 ms without changes runs a
 * case-insensitive substring filter and publishes Results. IsFiltered follows whether SearchText
 * is empty.
 */
using MobiSystems;
using MSAppNS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Spreadsheet.ViewModels
{
	class FunctionsLookupViewModel : ViewModelBase
	{
        private List<FunctionUIData> allFunctions;
        private List<FunctionUIData> results;
        public List<FunctionUIData> Results
        {
            get
            {
                return results;
            }
            set
            {
                if (results == value) return;

                results = value;
                OnPropertyChanged("Results");
            }
        }

        private DispatcherTimer updateTimer;
        private string searchText;
        /// <summary>
        /// The timer works as a one-shot: SearchText starts it and its own tick stops it.
        /// </summary>
        public FunctionsLookupViewModel()
        {
            updateTimer = new DispatcherTimer();
            updateTimer.Interval = TimeSpan.FromMilliseconds(100);
            updateTimer.Tick += new EventHandler(UpdateTimer_Tick);
        }

        /// <summary>
        /// Because the timer stops after filtering, each burst of typing yields one update. Typing
        /// "S", "SU" and "SUM" less than 100 ms apart filters once, for "SUM".
        /// </summary>
        void UpdateTimer_Tick(object sender, EventArgs e)
        {
            UpdateResults();
            OnPropertyChanged("IsFiltered");
            updateTimer.Stop();
        }

        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                if (searchText != value)
                {
                    searchText = value;

                    // Clearing the text only cancels a pending filter. Results keeps its last
                    // value while IsFiltered becomes false.
                    if (!String.IsNullOrEmpty(searchText))
                    {
                        // Stopping and then starting resets the interval to zero, which holds the
                        // filter back until typing pauses.
                        if (updateTimer.IsEnabled)
                        {
                            updateTimer.Stop();
                        }

                        updateTimer.Start();
                    }
                    else
                    {
                        updateTimer.Stop();
                    }

                    OnPropertyChanged("SearchText");
                    OnPropertyChanged("IsFiltered");
                }
            }
        }

        public bool IsFiltered
        {
            get
            {
                return !String.IsNullOrEmpty(SearchText);
            }
        }

        /// <summary>
        /// Does nothing until AllFunctions is set. Both sides are lower-cased before Contains, so
        /// "sum" matches "SUMIF". The new list is assigned through the application dispatcher with
        /// BeginInvoke, so Results changes after this method has returned.
        /// </summary>
        private void UpdateResults()
        {
            if (AllFunctions != null)
            {
                var newRes = (from f in allFunctions
                              where f.Name.ToLower().Contains(SearchText.ToLower())
                              select f).ToList();

                MSApplication.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    Results = newRes;
                }));
            }
        }

        private List<FunctionCategoryUIData> functionCategories;
        public List<FunctionCategoryUIData> FunctionCategories
        {
            get
            {
                return functionCategories;
            }
            set
            {
                if (functionCategories == value)
                    return;

                functionCategories = value;
                OnPropertyChanged("FunctionCategories");
            }
        }

        public List<FunctionUIData> AllFunctions
        {
            get
            {
                return allFunctions;
            }
            set
            {
                if (allFunctions == value)
                    return;

                allFunctions = value;
                OnPropertyChanged("AllFunctions");
            }
        }

		/// <summary>
		/// AllFunctions is cleared first. If no category name equals the localized "all" string, it
		/// stays null and UpdateResults filters nothing, while FunctionCategories still takes the
		/// new list.
		/// </summary>
		internal void UpdateFunctions(List<FunctionCategoryUIData> newList)
		{
			AllFunctions = null;
			FunctionCategories = newList;

			var allFunctionsLocalizedKey = (MSApplication.Current.Resources["FUNCCAT_AllString"] as OfficeSuite.Localization.LString);
            var allFunctionsCategory = newList.FirstOrDefault(fc => fc.Name.Equals(allFunctionsLocalizedKey.Value));

            if (allFunctionsCategory != null)
			{
                AllFunctions = allFunctionsCategory.Functions;
			}
		}

	}
}

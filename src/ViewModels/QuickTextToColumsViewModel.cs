/*
 * Backs a quick text-to-columns panel in which every delimiter change immediately splits the
 * selection again. Checkbox setters add or remove their character in the delimiters set and call
 * executeCommand. executeCommand undoes the previous split if it succeeded, builds the delimiter
 * string from the built-in and custom sets, and runs ExcelLib.DoTextToColumns only when a
 * delimiter exists. Typed custom text goes through OnCustomInputDelimiter, which routes tab,
 * comma, space, period and semicolon to their checkboxes and keeps every other character as a
 * custom delimiter. SplitDelimiters is tri-state: true while custom delimiters are applied, false
 * when they are off, and null while the text is being edited. CustomDelimiterState moves it
 * between these states in response to edit events.
 */
using ExcelLibInterop;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Spreadsheet.ViewModels
{
    public class QuickTextToColumsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Tri-state: true means custom delimiters are applied, false means off, and null means the
        /// custom text is being edited.
        /// </summary>
        private bool? splitDelimiters = false;

        private string customInput = string.Empty;

        private bool isTabChecked;
        private bool isCommaChecked;
        private bool isSemicolonChecked;
        private bool isPeriodChecked;
        private bool isSpaceChecked;

        /// <summary>
        /// Records whether the last DoTextToColumns succeeded, so the next run undoes it first
        /// instead of splitting already split cells.
        /// </summary>
        private bool isTextSplitted;

        private HashSet<char> delimiters;
        private HashSet<char> customDelimiters;

        private QuickTextToColumnsOptions options = new QuickTextToColumnsOptions();

        /// <summary>
        /// Static, so shared by every instance; it is true only while executeCommand runs.
        /// </summary>
        private static bool isCommandExecuting = false;

        public QuickTextToColumsViewModel()
        {
            customDelimiters = new HashSet<char>();
            delimiters = new HashSet<char>();
            options.FixedSize = new System.Collections.Generic.List<int>();
            // Adjacent delimiters are treated as one, and no fixed-width columns are used.
            options.DelimitersAsOne = true;
        }

        public bool? SplitDelimiters
        {
            get { return splitDelimiters; }
            set
            {
                if(splitDelimiters != value)
                {
                    // Leaving the null editing state always commits as true, whatever value is
                    // assigned: with the value null, assigning false still results in true.
                    if (!splitDelimiters.HasValue)
                    {
                        splitDelimiters = true;
                    }
                    else
                    {
                        splitDelimiters = value;
                    }

                    if (splitDelimiters.HasValue)
                    {
                        if (splitDelimiters.Value == true)
                        {
                            // Reparses the custom text and replaces it with the unique custom
                            // characters, each followed by a space: "a;b" checks semicolon and
                            // becomes "a b ".
                            customInput = OnCustomInputDelimiter(CustomInput);
                        }
                        else
                        {
                            // Turning custom delimiters off strips the display spaces, and the
                            // empty parse clears the custom set and reruns the split using only
                            // the checkboxes.
                            customInput = customInput.Replace(" ", "");
                            OnCustomInputDelimiter(string.Empty);
                        }                           
                    }
                    else
                    {
                        // While editing, the display spaces are removed so the user sees the raw
                        // characters.
                        customInput = customInput.Replace(" ", "");
                    }

                    // Both notices are raised here because customInput was assigned directly,
                    // bypassing the CustomInput setter.
                    RaisePropertyChanged("CustomInput");
                    RaisePropertyChanged("SplitDelimiters");
                }
            }
        }

        public bool IsTabChecked
        {
            get { return isTabChecked; }
            set
            {
                if (value != isTabChecked)
                {
                    // Every change reruns the split at once, undoing the previous one; the other
                    // checkbox setters behave the same way.
                    isTabChecked = value;
                    if (isTabChecked)
                    {
                        delimiters.Add('\t');
                        executeCommand();
                    }
                    else
                    {
                        delimiters.Remove('\t');
                        executeCommand();
                    }
                    RaisePropertyChanged("IsTabChecked");
                }
            }
        }

        public bool IsCommaChecked
        {
            get { return isCommaChecked; }
            set
            {
                if (value != isCommaChecked)
                {
                    isCommaChecked = value;
                    if (isCommaChecked)
                    {
                        delimiters.Add(',');
                        executeCommand();
                    }
                    else
                    {
                        delimiters.Remove(',');
                        executeCommand();
                    }
                    RaisePropertyChanged("IsCommaChecked");
                }
            }
        }

        public bool IsSemicolonChecked
        {
            get { return isSemicolonChecked; }
            set
            {
                if (value != isSemicolonChecked)
                {
                    isSemicolonChecked = value;
                    if (isSemicolonChecked)
                    {
                        delimiters.Add(';');
                        executeCommand();
                    }
                    else
                    {
                        delimiters.Remove(';');
                        executeCommand();
                    }
                    RaisePropertyChanged("IsSemicolonChecked");
                }
            }
        }

        public bool IsPeriodChecked
        {
            get { return isPeriodChecked; }
            set
            {
                if (value != isPeriodChecked)
                {
                    isPeriodChecked = value;
                    if (isPeriodChecked)
                    {
                        delimiters.Add('.');
                        executeCommand();
                    }
                    else
                    {
                        delimiters.Remove('.');
                        executeCommand();
                    }
                    RaisePropertyChanged("IsPeriodChecked");
                }
            }
        }

        public bool IsSpaceChecked
        {
            get { return isSpaceChecked; }
            set
            {
                if (value != isSpaceChecked)
                {
                    isSpaceChecked = value;
                    if (isSpaceChecked)
                    {
                        delimiters.Add(' ');
                        executeCommand();
                    }
                    else
                    {
                        delimiters.Remove(' ');
                        executeCommand();
                    }


                    RaisePropertyChanged("IsSpaceChecked");
                }
            }
        }

        public string CustomInput
        {
            get { return customInput; }
            set
            {
                if (customInput != value)
                {
                    customInput = value;
                    RaisePropertyChanged("CustomInput");
                }
            }
        }

        /// <summary>
        /// Writes the checkbox backing fields directly rather than through their setters, so
        /// parsing runs the split once at the end instead of once per character. Found checkboxes
        /// are only ever set, never cleared.
        /// </summary>
        public string OnCustomInputDelimiter(string CustomDelimiters)
        {
            string str = string.Empty;
            customDelimiters.Clear();
            foreach (var ch in CustomDelimiters)
            {
                switch (ch)
                {
                    case '\t':
                        this.isTabChecked = true;
                        delimiters.Add(ch);
                        break;
                    case ',':
                        this.isCommaChecked = true;
                        delimiters.Add(ch);
                        break;
                    case ' ':
                        this.isSpaceChecked = true;
                        delimiters.Add(ch);
                        break;
                    case '.':
                        this.isPeriodChecked = true;
                        delimiters.Add(ch);
                        break;
                    case ';':
                        this.isSemicolonChecked = true;
                        delimiters.Add(ch);
                        break;
                    default:
                        // HashSet.Add returns false for a repeat, so each custom character appears
                        // once in the returned text.
                        if(customDelimiters.Add(ch))
                        {
                            str += ch;
                            str += " ";
                        }
                      
                        break;
                }
            }

            executeCommand();
            CustomDelimiters = str;
            RaisePropertyChanged("IsCommaChecked");
            RaisePropertyChanged("IsTabChecked");
            RaisePropertyChanged("IsPeriodChecked");
            RaisePropertyChanged("IsSemicolonChecked");
            RaisePropertyChanged("IsSpaceChecked");

            return str;
        }

        public static bool IsCommandExecuting
        {
            get { return isCommandExecuting; }
        }

        /// <summary>
        /// The undo must come before the new split, because each split changes the cells the next
        /// one reads. If both sets are empty the previous split is undone and nothing new is
        /// applied.
        /// </summary>
        private void executeCommand()
        {
            isCommandExecuting = true;
            if (isTextSplitted)
            {
                ExcelLib.Undo();
            }

            isTextSplitted = false;
            options.Delimiters = string.Empty;
            foreach (var ch in delimiters)
            {
                options.Delimiters += ch.ToString();
            }
            foreach(var ch in customDelimiters)
            {
                options.Delimiters += ch.ToString();
            }

            if (delimiters.Count > 0 || customDelimiters.Count > 0)
            {
                isTextSplitted = ExcelLib.DoTextToColumns(options);
            }
            
            isCommandExecuting = false;
        }

        public enum DelimitersInputEvent
        {
            onEdit,
            doneEdit,
            forceApply
        }
        /// <summary>
        /// onEdit moves an applied state (true) to null; doneEdit commits only from null;
        /// forceApply always requests true, and since &amp;&amp; binds tighter than ||, forceApply
        /// does not depend on the current state.
        /// </summary>
        public void CustomDelimiterState(DelimitersInputEvent inputEvent)
        {
            if (inputEvent == DelimitersInputEvent.onEdit)
            {
                if (SplitDelimiters != null && splitDelimiters.Value == true)
                {
                    SplitDelimiters = null;
                }
            }
            else if (inputEvent == DelimitersInputEvent.doneEdit && SplitDelimiters == null || inputEvent == DelimitersInputEvent.forceApply)
            {
                SplitDelimiters = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local so a concurrent unsubscribe cannot null it between the
        /// check and the call.
        /// </summary>
        protected void RaisePropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}

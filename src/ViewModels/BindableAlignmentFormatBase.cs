/*
 * Exposes one ExcelLibInterop.Alignment as bindable properties. Each setter writes a single field
 * into data and raises PropertyChanged only when the value differs. Set, reached through the Data
 * property, replaces the whole object and then raises one notification for each field that
 * differs. Initialize and Shutdown are empty.
 */
using System.ComponentModel;
using Spreadsheet.Utils;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    public class BindableAlignmentFormatBase : IBaseViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private Alignment data = new Alignment();

        /// <summary>
        /// Assigning Data goes through Set, so bindings hear about each changed field rather than
        /// one bulk change.
        /// </summary>
        protected ExcelLibInterop.Alignment Data
        {
            set
            {
                Set(value);
            }

            get
            {
                return data;
            }
        }

        /// <summary>
        /// These static names are shared by the setters and Set, so both raise the same names,
        /// which must match the public property names.
        /// </summary>
        static string horizontalPropertyName = "Horizontal";
        public ExcelLibInterop.EAlignHor? Horizontal
        {
            set
            {
                // Nullable comparison: null against a value, or a value against null, counts as a
                // change and notifies.
                if (data.Horizontal != value)
                {
                    data.Horizontal = value;
                    OnPropertyChanged(horizontalPropertyName);
                }
            }
            get
            {
                return (ExcelLibInterop.EAlignHor?)data.Horizontal;
            }
        }

        //vertical type
        static string verticalPropertyName = "Vertical";
        public ExcelLibInterop.EAlignVert? Vertical
        {
            set
            {
                if (data.Vertical != value)
                {
                    data.Vertical = value;
                    OnPropertyChanged(verticalPropertyName);
                }
            }
            get
            {
                return (ExcelLibInterop.EAlignVert?)data.Vertical;
            }
        }

        //text angle (relative to horizontal axis)
        static string anglePropertyName = "Angle";
        public int? Angle
        {
            set
            {
                if (data.Angle != value)
                {
                    data.Angle = value;
                    OnPropertyChanged(anglePropertyName);
                }
            }
            get
            {
                return (int?)data.Angle;
            }
        }

        //text indentation
        static string indentPropertyName = "Indent";
        public uint? Indent
        {
            set
            {
                if (data.Indent != value)
                {
                    data.Indent = value;
                    OnPropertyChanged(indentPropertyName);
                }
            }
            get
            {
                return (uint?)data.Indent;
            }
        }

        //text direction
        static string directionPropertyName = "Direction";
        public ExcelLibInterop.EAlignTextDir? Direction
        {
            set
            {
                if (data.Direction != value)
                {
                    data.Direction = value;
                    OnPropertyChanged(directionPropertyName);
                }
            }
            get
            {
                return (ExcelLibInterop.EAlignTextDir?)data.Direction;
            }
        }

        //wrap
        static string wrapPropertyName = "Wrap";
        public bool? Wrap
        {
            set
            {
                if (data.Wrap != value)
                {
                    data.Wrap = value;
                    OnPropertyChanged(wrapPropertyName);
                }
            }
            get
            {
                return (bool?)data.Wrap;
            }
        }

        //shrink to fit
        static string shrinkToFitPropertyName = "ShrinkToFit";
        public bool? ShrinkToFit
        {
            set
            {
                if (data.ShrinkToFit != value)
                {
                    data.ShrinkToFit = value;
                    OnPropertyChanged(shrinkToFitPropertyName);
                }
            }
            get
            {
                return (bool?)data.ShrinkToFit;
            }
        }

        //rotate text vertical
        static string verticalTextPropertyName = "VerticalText";
        public bool? VerticalText
        {
            set
            {
                if (data.VerticalText != value)
                {
                    data.VerticalText = value;
                    OnPropertyChanged(verticalTextPropertyName);
                }
            }
            get
            {
                return (bool?)data.VerticalText;
            }
        }

        //Justify
        static string justifyPropertyName = "Justify";
        public bool? Justify
        {
            set
            {
                if (data.Justify != value)
                {
                    data.Justify = value;
                    OnPropertyChanged(justifyPropertyName);
                }
            }
            get
            {
                return (bool?)data.Justify;
            }
        }

        /// <summary>
        /// Both lifecycle methods are empty, so this view model holds no parent reference.
        /// </summary>
        public void Initialize(ExcelViewModel parent)
        {
        }

        public void Shutdown(ExcelViewModel parent)
        {
        }

        /// <summary>
        /// The comparisons run before the field is overwritten, since afterwards every field would
        /// compare equal. Notifications fire after the new object is stored, so handlers read the
        /// new values. For example, when only Wrap differs, exactly one Wrap notification is
        /// raised.
        /// </summary>
        protected void Set(ExcelLibInterop.Alignment data)
        {
            var tracker = new PropertyChangeTracker();

            // Each call records a property name with whether it differs; names that end up in
            // updatedProperties get a notification below.
            tracker.Track(horizontalPropertyName, this.data.Horizontal != data.Horizontal);
            tracker.Track(verticalPropertyName, this.data.Vertical != data.Vertical);
            tracker.Track(anglePropertyName, this.data.Angle != data.Angle);
            tracker.Track(indentPropertyName, this.data.Indent != data.Indent);
            tracker.Track(directionPropertyName, this.data.Direction != data.Direction);
            tracker.Track(wrapPropertyName, this.data.Wrap != data.Wrap);
            tracker.Track(shrinkToFitPropertyName, this.data.ShrinkToFit != data.ShrinkToFit);
            tracker.Track(verticalTextPropertyName, this.data.VerticalText != data.VerticalText);
            tracker.Track(justifyPropertyName, this.data.Justify != data.Justify);

            this.data = data;

            foreach (var upd in tracker.updatedProperties)
                OnPropertyChanged(upd);
        }

        protected void OnPropertyChanged(string name)
        {
            // Without subscribers, nothing is raised and the change is silent.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}

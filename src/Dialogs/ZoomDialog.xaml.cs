/*
 * Zoom picker bound to itself that holds one factor, zoom, chosen either as a preset (200, 100,
 * 75, 50, 25 percent) or as a typed custom percentage. Preset flags are computed from zoom and the
 * custom flag, and every change re-raises PropertyChanged for all flags and ZoomText so the bound
 * controls stay in step. OK sets DialogResult to true on the owning window.
 */
using System.Collections.Generic;
using System.ComponentModel;
using MobiSystems.Wpf.Dialogs;
using System.Windows;
using System;

namespace Spreadsheet.Dialogs
{
    //
    // Summary:
    //     Interaction logic for ZoomDialog.xaml
    public partial class ZoomDialog : MobiSystems.Wpf.Dialogs.DialogWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// The keys also form the middle of the preset property names, so UpdateAllProperties
        /// raises "Is200Zoom" and so on; a new entry needs a matching property.
        /// </summary>
        private Dictionary<string, double> zooms = new Dictionary<string, double>
        {
            {
                "200",
                2.0
            },
            {
                "100",
                1.0
            },
            {
                "75",
                0.75
            },
            {
                "50",
                0.5
            },
            {
                "25",
                0.25
            }
        };

        private bool isCustomZoom;

        private double zoom;

        public double Zoom
        {
            get
            {
                return zoom;
            }
            set
            {
                if (zoom != value)
                {
                    zoom = value;
                    // The flag is cleared first because IsZoom returns false while it is set. The
                    // preset checks then decide it: 0.75 matches "75" and leaves it false, while
                    // 1.3 matches nothing and sets it true.
                    isCustomZoom = false;
                    IsCustomZoom = (!Is200Zoom && !Is100Zoom && !Is75Zoom && !Is50Zoom && !Is25Zoom);
                    UpdateAllProperties();
                }
            }
        }

        public bool Is200Zoom
        {
            get
            {
                return IsZoom("200");
            }
            // The assigned value is not read, so any assignment selects this preset.
            set
            {
                SetZoom("200");
            }
        }

        public bool Is100Zoom
        {
            get
            {
                return IsZoom("100");
            }
            set
            {
                SetZoom("100");
            }
        }

        public bool Is75Zoom
        {
            get
            {
                return IsZoom("75");
            }
            set
            {
                SetZoom("75");
            }
        }

        public bool Is50Zoom
        {
            get
            {
                return IsZoom("50");
            }
            set
            {
                SetZoom("50");
            }
        }

        public bool Is25Zoom
        {
            get
            {
                return IsZoom("25");
            }
            set
            {
                SetZoom("25");
            }
        }

        public bool IsCustomZoom
        {
            get
            {
                return isCustomZoom;
            }
            set
            {
                if (value != isCustomZoom)
                {
                    isCustomZoom = value;
                    UpdateAllProperties();
                }
            }
        }

        public int ZoomText
        {
            get
            {
                // Rounded to a whole percent, e.g. zoom 1.234 gives 123.
                return (int)Math.Round(zoom * 100.0);
            }
            set
            {
                if (value != ZoomText)
                {
                    zoom = (double)value / 100.0;
                    // A typed value always marks the zoom as custom, so typing 100 sets zoom to
                    // 1.0 but leaves Is100Zoom false.
                    IsCustomZoom = true;
                    // Needed when the custom flag was already set, because its setter then raises
                    // nothing.
                    UpdateAllProperties();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ZoomDialog()
        {
            // zoom is still 0 here, so no preset matches and the dialog starts in custom mode.
            isCustomZoom = (!Is200Zoom && !Is100Zoom && !Is75Zoom && !Is50Zoom && !Is25Zoom);
            InitializeComponent();
            base.DataContext = this;
        }

        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void UpdateAllProperties()
        {
            foreach (string key in zooms.Keys)
            {
                OnPropertyChanged("Is" + key + "Zoom");
            }
            OnPropertyChanged("IsCustomZoom");
            OnPropertyChanged("ZoomText");
        }

        private void SetZoom(string zoom)
        {
            this.zoom = zooms[zoom];
            isCustomZoom = false;
            UpdateAllProperties();
        }

        private bool IsZoom(string zoom)
        {
            // Uses exact double comparison, so only a zoom equal to the stored factor counts.
            return !isCustomZoom && this.zoom == zooms[zoom];
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            // Uses the dialog itself if it is a Window, otherwise its parent; if neither is a
            // Window, nothing happens.
            Window window = (this as Window) ?? (base.Parent as Window);
            if (window != null)
            {
                window.DialogResult = true;
            }
        }
    }
}

/*
 * Holds the bindable state of one sheet tab: its name, tab color, and a protection icon with its
 * visibility. Each setter raises PropertyChanged through OnPropertyChanged only when the value
 * actually changes. The two icon images are static and shared by every tab, and the constructor
 * loads both whenever either is still missing. ChangeProtectedIcon picks one of them and can skip
 * the notification.
 */
using MSAppNS;
using System;
using System.Windows;
using System.Windows.Media;

namespace Spreadsheet.ViewModels
{
    public class SheetTabItem : System.ComponentModel.INotifyPropertyChanged
    {
        public SheetTabItem()
        {
            // Both images are reloaded if either is null, which keeps the pair consistent.
            if (whiteIcon == null || grayIcon == null)
            {
                whiteIcon = DpiAwareImageTools.LoadImage("ProtectedSheet_White", "png");
                grayIcon = DpiAwareImageTools.LoadImage("ProtectedSheet", "png");
            }
        }

        private string name = String.Empty;
        public string Name
        {
            get {
                return name;
            }
            set {
                if (value != name)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private Visibility protectedIconVisibillity = Visibility.Collapsed;
        public Visibility ProtectedIconVisibillity
        {
            get {
                return protectedIconVisibillity;
            }
            set {
                if (value != protectedIconVisibillity)
                {
                    protectedIconVisibillity = value;
                    OnPropertyChanged("ProtectedIconVisibillity");
                }
            }
        }

        private ImageSource icon = null;
        static ImageSource whiteIcon;
        static ImageSource grayIcon;
        /// <summary>
        /// Writes the field directly instead of going through ProtectedIcon, so the change is
        /// announced only when notify is true, even if the icon already equals the chosen image.
        /// With notify false, bindings keep showing the old image until ProtectedIcon is announced
        /// later.
        /// </summary>
        public void ChangeProtectedIcon(bool white, bool notify)
        {
            if (white)
            {
                icon = whiteIcon;
            }
            else
            {
                icon = grayIcon;
            }

            if (notify)
            {
                OnPropertyChanged("ProtectedIcon");
            }
        }

        public ImageSource ProtectedIcon
        {
            get
            {
                return icon;
            }
            set
            {
                if (value != icon)
                {
                    icon = value;
                    OnPropertyChanged("ProtectedIcon");
                }
            }
        }

        private Color color;
        public Color Color
        {
            get {
                return color;
            }
            set {
                if (value != color)
                {
                    color = value;
                    OnPropertyChanged("Color");
                }
            }
        }

        #region INotifyPropertyChanged implementation

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when any handler is attached. The setters
        /// pass strings that match their property names so that bindings refresh.
        /// </summary>
        private void OnPropertyChanged(string v)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(v));
        }

        #endregion
    }
}

// Stand-in for the host application framework (commonDotNet): application, windows, message boxes, account/app mode and utilities.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MSAppNS.Banderols.UI;
using MSAppNS.LockedFeatures;
using MSAppNS.ViewModels;

namespace MSAppNS
{
    public class MSApplication : Application
    {
        public static new MSApplication Current => Application.Current as MSApplication;
        public static MSApplication CurrentMSApp => Current;
        public static string ApplicationName { get; set; } = "Sheets";

        public OfficeWindowViewModel WindowViewModel => MainWindow?.DataContext as OfficeWindowViewModel;
        public FileDialogs.LastOpenedLocationStore LastOpenedPictureStore { get; } = new FileDialogs.LastOpenedLocationStore();
        public LockedFeaturesDialogService LockedFeaturesDialogService => LockedFeaturesDialogService.Default;
    }

    public class MSWindow : Window
    {
        public OfficeWindowViewModel ViewModel => DataContext as OfficeWindowViewModel;
    }

    public class OfficeWindowBase : MSWindow { }

    public class OfficeDocumentViewModel
    {
        public OfficeFile CurrentFile { get; set; } = new OfficeFile();
        public string CurrentAuthor { get; set; } = Environment.UserName;
    }

    public class OfficeFile
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
    }

    public enum MSMessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }

    public enum MSMessageBoxImage { None = 0, Error = 16, Question = 32, Warning = 48 }

    public enum MSMessageBoxResult { OK = 1, Cancel = 2, Yes = 6, No = 7 }

    /// <summary>WPF message boxes; the values match MessageBoxButton, MessageBoxImage and MessageBoxResult.</summary>
    public static class MSMessageBox
    {
        public static MSMessageBoxResult Show(string message, string caption = null, MSMessageBoxButton button = MSMessageBoxButton.OK,
            MSMessageBoxImage image = MSMessageBoxImage.None, Window owner = null)
            => Show(owner, message, caption, button, image);

        public static MSMessageBoxResult Show(Window owner, string message, string caption, MSMessageBoxButton button, MSMessageBoxImage image)
        {
            caption ??= MSApplication.ApplicationName;
            return (MSMessageBoxResult)(owner != null
                ? MessageBox.Show(owner, message, caption, (MessageBoxButton)button, (MessageBoxImage)image)
                : MessageBox.Show(message, caption, (MessageBoxButton)button, (MessageBoxImage)image));
        }
    }

    public static class AppConfiguration
    {
        public static MobiSystems.Wpf.Enums.AutomationMode AutomationMode { get; set; }
        public static bool ShowDebugCommands { get; set; }
        public static bool ShowTestButtons { get; set; }
    }

    public static class DpiAwareImageTools
    {
        /// <summary>Finds the image among the application resources by name; null when it is not there.</summary>
        public static ImageSource LoadImage(string name, string extension) => Application.Current?.TryFindResource(name) as ImageSource;
    }

    public static class ResourceImageExtensions
    {
        public static BitmapImage Image(this ResourceDictionary resources, string key) => resources?[key] as BitmapImage;
    }

    public static class MSDispatcher
    {
    }
}

namespace MSAppNS.ViewModels
{
    public class OfficeWindowViewModel : Prism.Mvvm.BindableBase
    {
        OfficeDocumentViewModel document;

        public BanderolsViewModel BanderolsViewModel { get; } = new BanderolsViewModel();

        public OfficeDocumentViewModel Document
        {
            get => document;
            set
            {
                document = value;
                RaisePropertyChanged(nameof(Document));
                RaisePropertyChanged(nameof(HasDocument));
            }
        }

        public bool HasDocument => document != null;
    }
}

namespace MSAppNS.Utils
{
    public static class UIHelper
    {
        public static int GetCurrentDPI()
        {
            var source = Application.Current?.MainWindow != null ? PresentationSource.FromVisual(Application.Current.MainWindow) : null;
            return source?.CompositionTarget != null ? (int)Math.Round(96 * source.CompositionTarget.TransformToDevice.M11) : 96;
        }
    }

    public static class UriUtils
    {
        public static void Open(string uri, bool checkScheme)
        {
            if (string.IsNullOrEmpty(uri))
                return;
            if (checkScheme && !(Uri.TryCreate(uri, UriKind.Absolute, out var u) && (u.Scheme == Uri.UriSchemeHttp || u.Scheme == Uri.UriSchemeHttps || u.Scheme == Uri.UriSchemeMailto)))
                return;
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
    }

    public static class ShapeEditingExtensions
    {
        /// <summary>The stand-in engine draws nothing, so there is no picture to convert.</summary>
        public static ImageSource ToImageSource(this DocumentLibrary.SkBitmapWrapper bitmap, Size? size = null) => null;

        /// <summary>The stand-in shape gallery maps each shape to itself, with plain line ends.</summary>
        public static (DocumentLibrary.ShapeType, DocumentLibrary.LineEndType, DocumentLibrary.LineEndType) ToLibraryShapeType(this DocumentLibrary.ShapeType type)
            => (type, DocumentLibrary.LineEndType.None, DocumentLibrary.LineEndType.None);

        public static DocumentLibrary.Color ToLibraryColor(this Color color) => new DocumentLibrary.Color(color.A, color.R, color.G, color.B);

        /// <summary>Writes the picture in the format its file extension names (PNG otherwise).</summary>
        public static void SaveAsPicture(this BitmapSource image, string fileName)
        {
            BitmapEncoder encoder = System.IO.Path.GetExtension(fileName).ToLowerInvariant() switch
            {
                ".jpg" or ".jpeg" => new JpegBitmapEncoder(),
                ".bmp" => new BmpBitmapEncoder(),
                ".gif" => new GifBitmapEncoder(),
                ".tif" or ".tiff" => new TiffBitmapEncoder(),
                _ => new PngBitmapEncoder(),
            };
            encoder.Frames.Add(BitmapFrame.Create(image));
            using var stream = System.IO.File.Create(fileName);
            encoder.Save(stream);
        }
    }
}

namespace MSAppNS.Utils.AttachedBehaviors
{
    public enum SortState { None, Unsorted, Sorted, Ascending, Descending }
}

namespace MSAppNS.Utils.Analytics
{
    public enum TriggeredBySource { Ribbon }

    public interface IGA4Analytics { }

    public class GA4Analytics : IGA4Analytics { }

    /// <summary>No analytics service is reached; events are written to the trace.</summary>
    public static class MSGA4Analytics
    {
        public static void TrackEvent(Enum eventName, Dictionary<Enum, object> properties)
            => Trace.WriteLine($"analytics: {eventName} ({properties?.Count ?? 0} properties)");
    }
}

namespace MSAppNS.AppMode
{
    public class ApplicationModeChangedEventArgs : EventArgs { }

    public interface IApplicationMode : INotifyPropertyChanged
    {
    }

    /// <summary>Not premium and not view-only unless a test sets it.</summary>
    public class ApplicationMode : Prism.Mvvm.BindableBase, IApplicationMode
    {
        bool isViewMode, isPremium;

        public event EventHandler<ApplicationModeChangedEventArgs> ModeChanged;

        public bool IsViewMode
        {
            get => isViewMode;
            set { SetProperty(ref isViewMode, value); ModeChanged?.Invoke(this, new ApplicationModeChangedEventArgs()); }
        }

        public bool IsPremium
        {
            get => isPremium;
            set { SetProperty(ref isPremium, value); ModeChanged?.Invoke(this, new ApplicationModeChangedEventArgs()); }
        }
    }
}

namespace MSAppNS.MSConnect
{
    public class MSConnect
    {
        public static MSConnect Instance { get; } = new MSConnect();
        public AppMode.ApplicationMode ApplicationMode { get; } = new AppMode.ApplicationMode();
        public ConnectUser CurrentUser { get; set; }
    }

    public class ConnectUser
    {
        public string Name { get; set; }
    }
}

namespace MSAppNS.FileDialogs
{
    public class LastOpenedLocationStore
    {
        public string Directory { get; set; }
    }

    public class OpenFileSelector
    {
        readonly LastOpenedLocationStore store;

        public OpenFileSelector(LastOpenedLocationStore store) => this.store = store;

        public bool TryGetFileName(string filter, string title, out string fileName)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = filter, Title = title, InitialDirectory = store?.Directory };
            fileName = dialog.ShowDialog() == true ? dialog.FileName : null;
            if (fileName != null && store != null)
                store.Directory = System.IO.Path.GetDirectoryName(fileName);
            return fileName != null;
        }
    }
}

namespace OnlineImageSearch
{
    public class ImageResult
    {
        public string Path { get; set; }
        public string MIME { get; set; }
    }

    public class DisposableList<T> : List<T>, IDisposable
    {
        public void Dispose()
        {
            foreach (var item in this)
                (item as IDisposable)?.Dispose();
            Clear();
        }
    }

    /// <summary>No online image service is reached: the gallery returns no pictures.</summary>
    public static class OnlineGallery
    {
        public static DisposableList<ImageResult> ShowGallery(string[] mimeTypes, bool singleSelection) => null;
    }
}

namespace MarkupConverter
{
    /// <summary>Shows the HTML flavour of the clipboard as it would be pasted.</summary>
    public class HTMLPasteDiagnostics : Window
    {
        public HTMLPasteDiagnostics()
        {
            Title = "HTML paste diagnostics";
            Width = 700;
            Height = 500;
            var text = System.Windows.Clipboard.ContainsText(TextDataFormat.Html) ? System.Windows.Clipboard.GetText(TextDataFormat.Html) : string.Empty;
            Content = new System.Windows.Controls.TextBox
            {
                Text = text, IsReadOnly = true, AcceptsReturn = true, TextWrapping = TextWrapping.NoWrap,
                VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto
            };
        }
    }
}

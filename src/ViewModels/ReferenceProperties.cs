/*
 * Bindable data for one highlighted formula reference: its color, box, position and length in the
 * formula text, and whether it is active. The box is stored enlarged by 3 on each side unless it
 * is empty, both in the constructor and in SetBox, so Top, Left, Width and Height describe the
 * padded rectangle. Setters raise notices only on real changes, the constructor raises none, and
 * SetBox notifies every property derived from the box.
 */
using ExcelLibInterop;
using System.ComponentModel;
using System.Windows;
using Size = System.Windows.Size;
using System.Windows.Media;

namespace Spreadsheet.ViewModels
{
    public class ReferenceProperties : INotifyPropertyChanged
    {
        /// <summary>The border part of a reference box that was grabbed.</summary>
        public enum Sides { Left, Top, Right, Bottom, TopLeft, TopRight, BottomLeft, BottomRight }

        private int _index;
        private Brush _color;
        private Rect _rect;
        private int _text_pos;
        private int _text_len;
        private bool _is_active;
        public int Index
        {
            get => _index;
            set
            {
                if (value != _index)
                {
                    _index = value;
                    RaisePropertyChanged(nameof(Index));
                }
            }
        }
        public Rect BoundingBox => _rect;
        /// <summary>
        /// False for Rect.Empty, which marks a reference with no box on screen.
        /// </summary>
        public bool IsVisible => !_rect.IsEmpty;
        public Brush Color
        {
            get => _color;
            internal set
            {
                // Brushes are compared by reference, so the new SolidColorBrush that
                // UpdateReferneces assigns raises a notice even when the color is the same.
                if (value != _color)
                {
                    _color = value;
                    RaisePropertyChanged(nameof(Color));
                }
            }
        }
        public double Top => _rect.Top;
        public double Left => _rect.Left;
        public double Width => _rect.Width;
        public double Height => _rect.Height;
        public bool IsActive
        {
            get { return _is_active; }
            set
            {
                if (IsActive != value)
                {
                    _is_active = value;
                    RaisePropertyChanged(nameof(IsActive));
                }
            }
        }
        public int TextPos
        {
            get => _text_pos;
            set
            {
                if (value != _text_pos)
                {
                    _text_pos = value;
                    RaisePropertyChanged(nameof(TextPos));
                }
            }
        }
        public int TextLen
        {
            get => _text_len;
            set
            {
                if (value != _text_len)
                {
                    _text_len = value;
                    RaisePropertyChanged(nameof(TextLen));
                }
            }
        }

        public ReferenceProperties(int index, Color color, Rect r, int text_pos, int text_len, bool is_active)
        {
            _index = index;
            _color = new SolidColorBrush(color);
            _rect = r;
            // Rect.Inflate throws on Rect.Empty, so empty boxes are stored unchanged.
            if(!_rect.IsEmpty)
            {
                // Grows each side by 3: a box at (10,10) with size 20x20 becomes (7,7) with size
                // 26x26.
                _rect.Inflate(new Size(3, 3));
            }
            _text_len = text_len;
            _text_pos = text_pos;
            _is_active = is_active;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The incoming box is padded before comparing, so passing the same unpadded box again
        /// raises no notices.
        /// </summary>
        internal void SetBox(Rect boundingBox)
        {
            Rect tmp = boundingBox;
            if (!tmp.IsEmpty)
            {
                tmp.Inflate(new Size(3, 3));
            }

            if (_rect != tmp)
            {
                _rect = tmp;
                RaisePropertyChanged(nameof(Top));
                RaisePropertyChanged(nameof(Left));
                RaisePropertyChanged(nameof(Width));
                RaisePropertyChanged(nameof(Height));
                RaisePropertyChanged(nameof(BoundingBox));
                RaisePropertyChanged(nameof(IsVisible));
                RaisePropertyChanged(nameof(BoundingBox));
            }
        }
    }
}

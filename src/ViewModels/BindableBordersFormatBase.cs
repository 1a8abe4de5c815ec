/*
 * Groups six BindableBorderFormatBase sides into a bindable set of borders. Each getter always
 * returns the same inner instance. A setter copies the incoming values into that instance, then
 * raises the side's name, so bindings to the inner object survive. The inner objects raise their
 * own Style, Weight and Color notifications as the copy runs.
 */
using System.ComponentModel;

namespace Spreadsheet.ViewModels
{
    public class BindableBordersFormatBase : IBordersFormat, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Created once and never replaced. Assigning a side copies values into these instances
        /// rather than storing the argument.
        /// </summary>
        private IBorderFormat bottom = new BindableBorderFormatBase();
        private IBorderFormat diagonalLeft = new BindableBorderFormatBase();
        private IBorderFormat diagonalRight = new BindableBorderFormatBase();
        private IBorderFormat left = new BindableBorderFormatBase();
        private IBorderFormat right = new BindableBorderFormatBase();
        private IBorderFormat top = new BindableBorderFormatBase();

        public IBorderFormat Bottom
        {
            get { return bottom; }
            set
            {
                // IsSame compares effective values, so an unset inner field matching a default
                // incoming value skips the copy and stays unset.
                if (bottom.IsSame(value) == false)
                {
                    // Copying raises the inner object's own notifications first; the side name
                    // follows below.
                    bottom.Set(value);
                    OnPropertyChanged("Bottom");
                }
            }
        }

        public IBorderFormat DiagonalLeft
        {
            get { return diagonalLeft; }
            set
            {
                if (diagonalLeft.IsSame(value) == false)
                {
                    diagonalLeft.Set(value);
                    OnPropertyChanged("DiagonalLeft");
                }
            }
        }

        public IBorderFormat DiagonalRight
        {
            get { return diagonalRight; }
            set
            {
                if (diagonalRight.IsSame(value) == false)
                {
                    diagonalRight.Set(value);
                    OnPropertyChanged("DiagonalRight");
                }
            }
        }

        public IBorderFormat Left
        {
            get { return left; }
            set
            {
                if (left.IsSame(value) == false)
                {
                    left.Set(value);
                    OnPropertyChanged("Left");
                }
            }
        }

        public IBorderFormat Right
        {
            get { return right; }
            set
            {
                if (right.IsSame(value) == false)
                {
                    right.Set(value);
                    OnPropertyChanged("Right");
                }
            }
        }

        public IBorderFormat Top
        {
            get { return top; }
            set
            {
                if (top.IsSame(value) == false)
                {
                    top.Set(value);
                    OnPropertyChanged("Top");
                }
            }
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}

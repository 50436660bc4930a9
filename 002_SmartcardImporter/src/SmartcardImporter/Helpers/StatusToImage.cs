/*
 * WPF value converters that turn either a bound bool, or a match between a bound string and the
 * converter parameter, into a Visibility. Each converter has a Collapse property that chooses how
 * the not-shown case appears: Collapsed frees the element's layout space, while Hidden keeps it.
 * ConvertBack only reports whether the visibility was Visible.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace SmartcardImporter.Helpers
{
    class BoolToVisibleOrHidden : IValueConverter
    {
        public bool Collapse { get; set; }
        public BoolToVisibleOrHidden() { }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing to bool means a null or non-bool bound value throws here instead of
            // producing a default visibility.
            var Val = (bool)value;
            if (Val)
            {
                return Visibility.Visible;
            }
            else
            {
                if (Collapse)
                    return Visibility.Collapsed;
                else
                    return Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
            // Hidden and Collapsed both convert back to false, so the Collapse setting has no
            // effect on ConvertBack.
            var Val = (Visibility)value;
            if (Val == Visibility.Visible)
                return true;
            else
                return false;
        }
    }

    class InverseBoolToVisibleOrHidden : IValueConverter
    {
        public bool Collapse { get; set; }
        public InverseBoolToVisibleOrHidden() { }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Uses the same mapping as BoolToVisibleOrHidden with the test inverted: false shows
            // the element and true hides it.
            var Val = (bool)value;
            if (!Val)
            {
                return Visibility.Visible;
            }
            else
            {
                if (Collapse)
                    return Visibility.Collapsed;
                else
                    return Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Visible converts back to false, and every other state converts back to true.
            var Val = (Visibility)value;
            if (Val == Visibility.Visible)
                return false;
            else
                return true;
        }
    }
    class PapercutTypeToVisibleOrHidden : IValueConverter
    {
        public bool Collapse { get; set; }
        public PapercutTypeToVisibleOrHidden() { }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Casts both the value and the parameter to string and compares them exactly,
            // including case. For example, value "API" with parameter "API" gives Visible, but
            // "api" does not. Two nulls count as a match.
            if ((string)value == (string)parameter)
            {
                return Visibility.Visible;
            }
            else
            {
                // if specified as collapsed, then we do that when not visible
                if(Collapse) 
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Hidden;
                }
                
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns a bool rather than the parameter string: true only for Visible.
            var Val = (Visibility)value;
            if (Val == Visibility.Visible)
                return true;
            else
                return false;
        }
    }
}

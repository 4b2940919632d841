/*
 * Turns a bound selected level into a background brush. The converter parameter names one level as
 * a digit string, and the result is dark orange only when that level equals the bound integer,
 * otherwise transparent. ConvertBack returns DependencyProperty.UnsetValue, so nothing is written
 * back.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Globalization;

namespace SolriLix.Scores
{
    public class ConverterBackgroundLevel : IValueConverter
    {
        static System.Windows.Media.Brush m_backgroundSelected = Brushes.DarkOrange;
        static Brush m_backgroundTransparent = Brushes.Transparent;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the parameter's first character is read: "3" gives 3, and "12" gives 1.
            int level = (parameter as string)[0] - '0';
            int selectedLevel = (int) value;
            return (level == selectedLevel) ? m_backgroundSelected : m_backgroundTransparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}

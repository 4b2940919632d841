/*
 * One-way converter that shows only the file-name part of a bound path, so C:\a\b.txt becomes
 * b.txt. A null value yields UnsetValue, which makes the binding use its fallback.
 */
using System;
using System.Windows;
using System.Windows.Data;

using System.IO;

namespace SolriLix.Tests
{
  [ValueConversion(typeof(string), typeof(string))]
  public class ConverterFileName : IValueConverter
    {
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
          if (value == null)
            {
              return DependencyProperty.UnsetValue;
            }
          return Path.GetFileName(value as string);
        }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
          throw new NotImplementedException();
        }
    }
}

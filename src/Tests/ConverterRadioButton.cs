/*
 * Each radio button carries its own integer as the converter parameter, so with parameter "2" a
 * value of 2 checks it. ConvertBack returns that integer only when checked; unchecking yields
 * UnsetValue and leaves the source alone.
 */
using System;
using System.Windows;
using System.Windows.Data;


namespace SolriLix.Tests
{
  // Radio button checked attribute binded on an integer value
  [ValueConversion(typeof(Int32), typeof(Boolean))]
  public class ConverterRadioButton : IValueConverter
    {
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
          Int32 v = (Int32)value;
          return Int32.Parse(parameter as string) == v;
        }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
          if (!(bool)value)
            {
              return DependencyProperty.UnsetValue;
            }
          return Int32.Parse(parameter as string);
        }
    }
}

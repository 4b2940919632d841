/*
 * Binds a Searches value to radio-style check boxes: a box is checked when the value's Searches.By
 * bits equal its parameter.
 */
using SolriLix.Contracts;
using System;
using System.Windows.Data;

namespace SolriLix.Search
{
  [ValueConversion(typeof(Searches), typeof(Boolean))]
  public class ConverterSearchBy : IValueConverter
  {
    public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      return ((Searches)value & Searches.By).Equals(parameter);
    }

    public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      // Unchecking returns DoNothing, so only the box being checked writes its parameter back to
      // the source.
      if (!value.Equals(true)) 
        return Binding.DoNothing;
      return parameter;
    }
  }
}

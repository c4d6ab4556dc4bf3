/*
 * Converts a bound value to true when it equals the converter parameter; converting back yields
 * the parameter for true and FalseValue for false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Wellevia.Windows.Converters
{
    public class ValueToBooleanConverter : IValueConverter
    {
        public Object FalseValue { get; set; }

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return Object.Equals(value, parameter);
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                // A null value converts to false and gives FalseValue; input that throws, such as
                // the string "yes", ends in null.
                Boolean result = System.Convert.ToBoolean(value);
                return result ? parameter : FalseValue;
            }
            catch { }

            return null;
        }
    }
}

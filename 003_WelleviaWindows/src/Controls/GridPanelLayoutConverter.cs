using System;
using System.ComponentModel;
using System.Globalization;

namespace Wellevia.Windows.Controls
{
    /// <summary>
    /// Lets XAML write GridLayout="2,3". The way back to a string is the base ToString call.
    /// </summary>
    public class GridPanelLayoutConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return GridPanelLayout.Parse((string)value);
        }
    }
}

/*
 * WPF value converter that divides a bound double by the converter parameter; converting back is
 * not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Brasatra.SharedLib.Dtm.Gui.Converter
{
	public class GaugeFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must box a double or the unboxing cast throws; for example, 24 with
            // parameter "2" gives 12, and parameter 0 gives infinity.
            return (double) value/System.Convert.ToDouble(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * One-way WPF converter that tests whether an integer value appears in an underscore-separated
 * list given as the parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Brasatra.ModbusDevice.Dtm.Gui.GuiConverters
{
    public class ValueToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Value must be a boxed int, or the cast throws. For parameter "1_3_5", a value of 3
            // gives true and 2 gives false. A non-numeric list entry makes int.Parse throw.
            var val = (int)value;
            var paras = Array.ConvertAll(parameter.ToString().Split('_'), int.Parse);
            if (Array.Exists(paras, element => element == val))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only one-way bindings are supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Reduces a WebNavigatingEventArgs to its Url for bindings. A null or non-matching value yields
 * null, and converting back throws NotImplementedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.Infrastructure.Converters
{
    public partial class WebNavigatingEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as WebNavigatingEventArgs)?.Url;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

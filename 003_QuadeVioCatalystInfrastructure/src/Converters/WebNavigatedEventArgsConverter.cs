using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.Infrastructure.Converters
{
    public partial class WebNavigatedEventArgsConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

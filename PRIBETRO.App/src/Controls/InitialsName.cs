using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace PRIBETRO.App
{
    /// <summary>
    /// Converts a name to its initials for a round badge: the first letters of the first and last
    /// words, in upper case ("Maria da Silva" gives "MS", "Empresa" gives "E"). A null or blank name
    /// gives "".
    /// </summary>
    public class InitialsName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var words = (value?.ToString() ?? string.Empty)
                .Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            if (words.Length == 0)
                return string.Empty;

            var initials = words[0].Substring(0, 1);
            if (words.Length > 1)
                initials += words.Last().Substring(0, 1);

            return initials.ToUpperInvariant();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Supplies a single pt-BR CultureInfo, created on the first read of Culture and reused on every
 * later read.
 */
using System.Globalization;

namespace PRIBETRO.App.Code
{
    public static class CultureProvider
    {
        private static CultureInfo _culture;

        public static CultureInfo Culture
        {
            get
            {
                if (_culture == null)
                {
                    _culture = new CultureInfo("pt-BR");
                }

                return _culture;
            }
        }
    }
}

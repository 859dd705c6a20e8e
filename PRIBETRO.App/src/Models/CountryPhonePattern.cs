/*
 * Country phone pattern; the constructor loads the Brasil defaults: prefix +55, a flag image, a
 * display mask and length 11.
 */
namespace PRIBETRO.App.Models
{
    public class CountryPhonePattern
    {
        private const string DEFAULT_NAME = "Brasil";
        private const string DEFAULT_FLAGPATH = "brazilFlag.png";
        /// <summary>
        /// Composite format string whose eleven # placeholders match DEFAULT_LENGTH;
        /// string.Format(Mask, 12345678901L) yields "(12) 3 4567-8901", while a string argument is
        /// printed unchanged.
        /// </summary>
        private const string DEFAULT_MASK = "{0:(##) # ####-####}";
        private const string DEFAULT_PREFIX = "+55";
        private const int DEFAULT_LENGTH = 11;

        public string Name { get; set; }
        public string Prefix { get; set; }
        public string FlagPath { get; set; }
        public string Mask { get; set; }
        public int Length { get; set; }

        public CountryPhonePattern()
        {
            Name = DEFAULT_NAME;
            FlagPath = DEFAULT_FLAGPATH;
            Mask = DEFAULT_MASK;
            Prefix = DEFAULT_PREFIX;
            Length = DEFAULT_LENGTH;
        }
    }
}

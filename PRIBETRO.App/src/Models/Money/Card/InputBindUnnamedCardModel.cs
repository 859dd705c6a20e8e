/*
 * Input collected to bind an unnamed card to a holder: the card identifier, the holder's personal
 * data and contact details. The tax number is stored exactly as entered and is read back two ways.
 */
using PRIBETRO.App.Code;
using System;
using System.Text.RegularExpressions;

namespace PRIBETRO.App.Models.Money.Card
{
    public class InputBindUnnamedCardModel
    {
        public string IdentifierCard { get; set; }
        private string _holderTaxNumber;

        public string HolderTaxNumber
        {
            // Strips every non-digit on each read, so a value set as "123.456.789-00" reads back
            // as "12345678900", while the stored text keeps its punctuation.
            get { return Regex.Replace(this._holderTaxNumber, "[^0-9]", string.Empty); }
            set { this._holderTaxNumber = value; }
        }

        /// <summary>
        /// Returns the tax number exactly as it was set, punctuation included.
        /// </summary>
        public string HolderTaxNumberFormatted => this._holderTaxNumber;

        public string IdentityDocument { get; set; }
        public string Nationality { get; set; }
        public string FullName { get; set; }
        public string MotherName { get; set; }
        public GenderType Gender { get; set; }
        public MaritalStatusType MaritalStatus { get; set; }
        public DateTime BirthDate { get; set; }
        public string Mail { get; set; }
        public string Phone { get; set; }
    }
}

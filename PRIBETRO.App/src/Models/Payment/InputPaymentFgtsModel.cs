using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Payment
{
    /// <summary>
    /// FGTS payment input read from the collection slip's line, with the employer's social
    /// connectivity code and digit.
    /// </summary>
    public class InputPaymentFgtsModel
    {
        public string Login { get; set; }
        public long PersonGroupId { get; set; }
        public string Description { get; set; }
        public string FgtsIdentifier { get; set; }
        public string ContributorTaxNumber { get; set; }
        public string CodeRevenue { get; set; }
        public string Barcode { get; set; }
        public string DigitableLine { get; set; }
        /// <summary>
        /// Defaults to DateTime.MinValue when never set.
        /// </summary>
        public DateTime PaymentDate { get; set; }
        /// <summary>
        /// The code and its check digit are kept as separate numeric fields.
        /// </summary>
        public long SocialConnectivityCode { get; set; }
        public int SocialConnectivityDigit { get; set; }
        /// <summary>
        /// Only a principal value is carried here, with no fine or interest parts.
        /// </summary>
        public decimal PrincipalValue { get; set; }
        /// <summary>
        /// Tags and Images start null; create the lists before adding to them.
        /// </summary>
        public List<string> Tags { get; set; }
        public string Identifier { get; set; }
        public string Token { get; set; }
        public string UseIpAddress { get; set; }
        public bool GenerateAuthorization { get; set; }
        public List<ImageModel> Images { get; set; }
        /// <summary>
        /// The debit account comes in the same four parts as LoginProvider's bank info.
        /// </summary>
        public string FromBank { get; set; }
        public string FromBankBranch { get; set; }
        public string FromBankAccount { get; set; }
        public string FromBankAccountDigit { get; set; }
    }
}

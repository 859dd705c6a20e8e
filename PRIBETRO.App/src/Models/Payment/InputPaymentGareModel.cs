/*
 * Holds one GARE payment as the user enters it: plain settable properties with no logic of their
 * own. ConfirmPaymentGare binds its page to an instance. It fills PersonGroupId, UseIpAddress and
 * Images just before handing the model to Finalization, so the typing page does not need to supply
 * those three.
 */
using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Payment
{
    /// <summary>
    /// GARE tax form payment input; the amount is split into principal, fine and interest values.
    /// </summary>
    public class InputPaymentGareModel
    {
        public string Login { get; set; }
        public long PersonGroupId { get; set; }
        public string Description { get; set; }
        public string ContributorTaxNumber { get; set; }
        public DateTime DueDate { get; set; }
        public string CodeRevenue { get; set; }
        public string StateRegistration { get; set; }
        public string ActiveDebit { get; set; }
        public string ReferenceNumber { get; set; }
        public string QuoteNumberNotification { get; set; }
        public decimal PrincipalValue { get; set; }
        public decimal FineValue { get; set; }
        public decimal InterestValue { get; set; }
        public DateTime PaymentDate { get; set; }
        public List<string> Tags { get; set; }
        public string Identifier { get; set; }
        public string Token { get; set; }
        public string UseIpAddress { get; set; }
        public bool GenerateAuthorization { get; set; }
        /// <summary>
        /// Stays unset until confirmation copies in the list kept by the separate
        /// InputPaymentImageModel.
        /// </summary>
        public List<ImageModel> Images { get; set; }
        public string FromBank { get; set; }
        public string FromBankBranch { get; set; }
        public string FromBankAccount { get; set; }
        public string FromBankAccountDigit { get; set; }
    }
}

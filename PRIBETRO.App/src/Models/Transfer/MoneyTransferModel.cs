/*
 * Money transfer request: the caller's login, token and IP; a favored id, token and type; the
 * person group; value, due and payment dates; tags, description and identifier; source bank
 * account fields; and attached ImageModel images.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Payment;
using System;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Transfer
{
    public class MoneyTransferModel
    {
        public string Login { get; set; }

        public string Token { get; set; }

        public string TokenFavored { get; set; }

        public string UseIpAddress { get; set; }

        public long FavoredId { get; set; }

        public FavoredType Type { get; set; }

        public long PersonGroupId { get; set; }

        public decimal Value { get; set; }

        public DateTime DueDate { get; set; }

        public DateTime PaymentDate { get; set; }

        /// <summary>
        /// Tags and Images have no initializer, so they stay null until set.
        /// </summary>
        public List<string> Tags { get; set; }

        public string Description { get; set; }

        public string Identifier { get; set; }

        public string FromBank { get; set; }

        public string FromBankBranch { get; set; }

        public string FromBankAccount { get; set; }

        public string FromBankAccountDigit { get; set; }

        public List<ImageModel> Images { get; set; }
    }
}

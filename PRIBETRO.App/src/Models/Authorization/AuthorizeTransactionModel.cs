/*
 * Carries an authorization request: the caller's token, IP address and login, a person group id,
 * and the payment items to authorize.
 */
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Authorization
{
    public class AuthorizeTransactionModel
    {
        public string Token { get; set; }

        public string UseIpAddress { get; set; }

        public string Login { get; set; }

        public long PersonGroupId { get; set; }

        public List<JsonItemToAuthorizationModel> ItemsToAuthorize { get; set; }

        public AuthorizeTransactionModel()
        {
            // The list starts empty, so items can be added right away without a null check.
            ItemsToAuthorize = new List<JsonItemToAuthorizationModel>();
        }
    }
}

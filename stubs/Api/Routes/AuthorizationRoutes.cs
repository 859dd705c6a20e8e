// Stand-in for the bank's REST API: authorization tokens, authorizing bills, bank lookup and token rules.
namespace PRIBETRO.Stubs.Api.Routes
{
    public static class AuthorizationRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
            Http.Post(app, store, "/Authorization/GenerateToken", GenerateToken);
            Http.Post(app, store, "/Authorization/AuthorizeTransaction", AuthorizeTransaction);
            Http.Post(app, store, "/Authorization/GetBank", GetBank);
            Http.Post(app, store, "/Payment/CheckAutomaticAuthorization", CheckAutomaticAuthorization);
        }

        static object GenerateToken(Req r)
        {
            var group = r.Group();
            r.Store.IssueToken(r.User, group.Id);
            return Http.Ok(message: $"Enviamos o token por SMS para o celular {Store.MaskPhone(r.User.PhoneNumber)}.");
        }

        /// <summary>
        /// Checks the token and pays the listed bills from the group's account (each must still be open and
        /// not authorized, with the type and value the list showed).
        /// </summary>
        static object AuthorizeTransaction(Req r)
        {
            var s = r.Store;
            var group = r.Group();
            var account = s.AccountOf(group);
            var items = r.List("ItemsToAuthorize");
            if (items.Count == 0)
                throw new ApiError("Selecione ao menos um pagamento para autorizar.");

            var bills = items.Select(i =>
            {
                var b = s.ItemsToPay.FirstOrDefault(x => x.Id == i.Long("PaymentId") && x.PersonGroupId == group.Id);
                if (b == null || b.Type != i.Int("PaymentType"))
                    throw new ApiError("Pagamento não encontrado.");
                if (!Store.IsOpen(b.Status) || b.WasAuthorized)
                    throw new ApiError($"O pagamento \"{b.Name}\" não está mais disponível para autorização.");
                if (i.Dec("TotalValue") != b.Value)
                    throw new ApiError($"O valor do pagamento \"{b.Name}\" mudou. Atualize a lista.");
                return b;
            }).Distinct().ToList();
            if (bills.Sum(b => b.Value) > account.Balance)
                throw new ApiError("Saldo insuficiente para autorizar os pagamentos selecionados.");

            s.UseToken(r.User, group.Id, r.Str("Token"));
            foreach (var b in bills)
                s.Pay(b, account, r.User);
            return Http.Ok(message: bills.Count == 1 ? "Pagamento autorizado com sucesso." : $"{bills.Count} pagamentos autorizados com sucesso.");
        }

        static object GetBank(Req r)
        {
            r.Group();
            var code = Store.Digits(r.Str("BankCode")).PadLeft(3, '0');
            var bank = r.Store.Banks.FirstOrDefault(b => b.Code == code) ?? throw new ApiError("Banco não encontrado.");
            return Http.Ok(new { Bank = new { bank.Code, bank.Name } });
        }

        /// <summary>
        /// Whether a payment of this type (or, with none given, of any type) needs a token in this group.
        /// </summary>
        static object CheckAutomaticAuthorization(Req r)
        {
            var group = r.Group();
            bool Needs(int type) => !group.PaymentTypesWithoutToken.Contains(type);
            return Http.Ok(new
            {
                IsNecessaryToken = r.Get("paymentType") == null ? Enumerable.Range(0, 7).Any(Needs) : Needs(r.Int("paymentType")),
                IsNecessaryTokenBoletoOut = Needs(1),
                IsNecessaryTokenDarfOut = Needs(2),
                IsNecessaryTokenGareOut = Needs(5),
                IsNecessaryTokenFgtsOut = Needs(6),
                IsNecessaryTokenGpsOut = Needs(4)
            });
        }
    }
}

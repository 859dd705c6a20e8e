// Stand-in for the bank's REST API: terms of use, permission, dashboard and the statement (entries).
using System.Text.Json;

namespace PRIBETRO.Stubs.Api.Routes
{
    public static class AccountRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
            Http.Post(app, store, "/TermsOfService/IsSigned", IsSigned);
            Http.Post(app, store, "/TermsOfService/Sign", Sign);
            Http.Post(app, store, "/Permission/CheckAccessToViewBankStatementPortal", CheckAccessToViewBankStatementPortal);
            Http.Post(app, store, "/Dashboard/GetBalance", GetBalance);
            Http.Post(app, store, "/Dashboard/GetDashboardSummary", GetDashboardSummary);
            Http.Post(app, store, "/Entry/GetEntry", GetEntry);
            Http.Post(app, store, "/Entry/GetEntryDetails", GetEntryDetails);
        }

        static object IsSigned(Req r)
        {
            var m = r.Store.MembershipOf(r.User, r.Long("PersonGroupId"));
            return Http.Ok(new
            {
                TermsOfService = new
                {
                    m.PersonGroupId,
                    SignatureDate = m.TermsSignedAt,
                    SignatureUser = m.TermsSignedAt == null ? null : r.User.Name,
                    IsSigned = m.TermsSignedAt != null
                }
            });
        }

        static object Sign(Req r)
        {
            var m = r.Store.MembershipOf(r.User, r.Long("PersonGroupId"));
            m.TermsSignedAt ??= DateTime.Now;
            return Http.Ok(message: "Termos de uso aceitos.");
        }

        static object CheckAccessToViewBankStatementPortal(Req r)
        {
            var m = r.Store.MembershipOf(r.User, r.Long("PersonGroupId"));
            return Http.Ok(new { HasAccessToViewBankStatementPortal = m.ViewStatement });
        }

        static object GetBalance(Req r)
        {
            var account = r.Account();
            return Http.Ok(new { account.Balance });
        }

        /// <summary>
        /// Balance plus the bills to pay not yet authorized and the bills to receive still open.
        /// </summary>
        static object GetDashboardSummary(Req r)
        {
            var s = r.Store;
            var account = r.Account();
            var toPay = s.ItemsToPay.Where(b => b.PersonGroupId == account.PersonGroupId && Store.IsOpen(b.Status) && !b.WasAuthorized).ToList();
            var toReceive = s.ItemsToReceive.Where(x => x.PersonGroupId == account.PersonGroupId && Store.IsOpen(x.Status)).ToList();
            return Http.Ok(new
            {
                Dashboard = new
                {
                    account.Balance,
                    TransactionQuantityToPay = toPay.Count,
                    TransactionTotalValueToPay = toPay.Sum(b => b.Value),
                    TransactionQuantityToReceive = toReceive.Count,
                    TransactionTotalValueToReceive = toReceive.Sum(x => x.Value)
                }
            });
        }

        /// <summary>
        /// Entries of the account from InitialDate to FinalDate (whole days), of TypeFilter unless 99 (all),
        /// newest first, in the Entry string; with the balance at the start of the first day and at the end
        /// of the last.
        /// </summary>
        static object GetEntry(Req r)
        {
            var s = r.Store;
            var account = r.Account();
            var from = (r.Date("InitialDate") ?? DateTime.Today).Date;
            var to = (r.Date("FinalDate") ?? DateTime.Today).Date.AddDays(1);
            var type = r.Get("TypeFilter") == null ? 99 : r.Int("TypeFilter");
            var entries = s.Entries.Where(e => e.AccountId == account.Id).ToList();

            var list = entries.Where(e => e.Date >= from && e.Date < to && (type == 99 || e.FilterType == type))
                .OrderByDescending(e => e.Date).ThenByDescending(e => e.Id)
                .Select(e => new
                {
                    InternalIdentifier = e.Id, EntryId = e.Id, e.Description, Subtype = e.Type, EntryDate = e.Date, EntryValue = e.Value,
                    e.Type, FilterType = (long)e.FilterType, e.Details, e.Name, account.Bank, e.PaymentId, e.PaymentType,
                    account.BankBranch, account.BankAccount, account.BankAccountDigit, PrincipalValue = Math.Abs(e.Value),
                    PaymentDate = e.Date, e.HideDetails, Tags = e.Tags.ToList()
                }).ToList();

            return Http.Ok(new
            {
                InicialBalance = account.Balance - entries.Where(e => e.Date >= from).Sum(e => e.Value),
                Balance = account.Balance - entries.Where(e => e.Date >= to).Sum(e => e.Value),
                Entry = JsonSerializer.Serialize(list, Http.Json)
            });
        }

        /// <summary>
        /// One entry (ApplicationIdentifier) as ExtractItemDetailsModel in a string, with the images of the bill it paid.
        /// </summary>
        static object GetEntryDetails(Req r)
        {
            var s = r.Store;
            var account = r.Account();
            var e = s.Entries.FirstOrDefault(x => x.Id == r.Long("ApplicationIdentifier") && x.AccountId == account.Id)
                ?? throw new ApiError("Lançamento não encontrado.");
            var bill = e.PaymentId == 0 ? null : s.ItemsToPay.FirstOrDefault(b => b.Id == e.PaymentId);
            var model = new
            {
                EntryId = e.Id, e.Description, PrincipalValue = Math.Abs(e.Value), PaymentDate = bill?.PaymentDate ?? e.Date,
                Tags = e.Tags, Status = bill?.Status ?? 5, e.PhoneFavored, e.OperationType,
                ReceiptFileName = Store.IsPaid(bill?.Status ?? 5) ? BillsRoutes.ReceiptUrl(r, "Entry", e.Id) : null
            };
            var images = e.PaymentId == 0 ? new List<PaymentImage>() : s.Images.Where(i => i.NoteId == e.PaymentId).ToList();
            return Http.Ok(new
            {
                ExtractItemDetailsModel = JsonSerializer.Serialize(model, Http.Json),
                Images = images.Select(BillsRoutes.ImageModel).ToList()
            });
        }
    }
}

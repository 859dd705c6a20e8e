// Stand-in for the bank's REST API: favoreds (payees), transfers to them, money sent to a phone that has no
// account yet, and money sent and received by QR code.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PRIBETRO.Stubs.Api.Routes
{
    /// <summary>
    /// Serves the payee ("favored") and transfer routes over the shared Store: Map loads the
    /// favoreds and hashTransactions sections into the store before registering the POST routes
    /// that use them. The routes resolve the caller's group first, then work on that group's
    /// favoreds, accounts and bills. A transfer to a favored becomes an ItemToPay that Store.Pay
    /// settles at once when it is dated today, with a fee entry when it goes to another bank;
    /// otherwise it is left authorized for its later date. A QR code is a HashTransaction:
    /// Receivable checks it when it is read, and AuthorizeHashTransaction pays it once, debiting
    /// the creator's account, crediting the receiver's and marking it received.
    /// </summary>
    public static class TransferRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
            store.Favoreds = store.Section<Favored>("favoreds");
            store.HashTransactions = store.Section<HashTransaction>("hashTransactions");

            Http.Post(app, store, "/Favored/GetFavoreds", GetFavoreds);
            Http.Post(app, store, "/Favored/GetBanksList", GetBanksList);
            Http.Post(app, store, "/Favored/SaveFavored", SaveFavored);
            Http.Post(app, store, "/Favored/DeleteFavored", DeleteFavored);
            Http.Post(app, store, "/Favored/GetFavoredByTaxNumber", r => FindFavored(r, f => f.Type == Store.FavoredDirect
                && f.TaxNumber == Store.Digits(r.Str("TaxNumber"))));
            Http.Post(app, store, "/Favored/GetFavoredByPhoneNumber", r => FindFavored(r, f => f.Type != Store.FavoredBank
                && Store.Digits(f.PhoneNumber) == Store.Digits(r.Str("PhoneNumber"))));
            Http.Post(app, store, "/Favored/CheckAccountPerson", CheckAccountPerson);
            Http.Post(app, store, "/Favored/CheckAccountPersonPhoneNumber", CheckAccountPersonPhoneNumber);

            Http.Post(app, store, "/Payment/GetRateValue", GetRateValue);
            Http.Post(app, store, "/Payment/GetExpectedDateMoneyTransfer", GetExpectedDateMoneyTransfer);
            Http.Post(app, store, "/Payment/GenerateMoneyTransfer", r => GenerateTransfer(r, 0));
            Http.Post(app, store, "/Payment/GenerateInternalTransfer", r => GenerateTransfer(r, 3));
            Http.Post(app, store, "/Payment/GeneratePendingInternalTransfer", GeneratePendingInternalTransfer);
            Http.Post(app, store, "/Payment/GenerateHashTransaction", GenerateHashTransaction);
            Http.Post(app, store, "/Payment/ReadHashTransaction", ReadHashTransaction);
            Http.Post(app, store, "/Payment/AuthorizeHashTransactionMoneyTransfer", AuthorizeHashTransaction);
        }

        /// <summary>
        /// A favored as the app's FavoredModel reads it, with the name of its bank.
        /// </summary>
        static object View(Store s, Favored f)
        {
            return new
            {
                f.FavoredId, f.PersonGroupId, f.Type, f.Name, f.TaxNumber, f.PhoneNumber, f.BankCode, f.BankBranch,
                f.BankAccount, f.BankAccountDigit, f.AccountType, f.Ownership,
                BankName = s.Banks.FirstOrDefault(b => b.Code == f.BankCode)?.Name
            };
        }

        /// <summary>
        /// A page of the group's favoreds: FavoredType 1 lists accounts at banks, any other type lists the
        /// account holders of this bank and the phone contacts.
        /// </summary>
        static object GetFavoreds(Req r)
        {
            var s = r.Store;
            var group = r.Group();
            var bank = r.Int("FavoredType") == Store.FavoredBank;
            var all = s.Favoreds.Where(f => f.PersonGroupId == group.Id && (f.Type == Store.FavoredBank) == bank)
                .OrderBy(f => f.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
            var size = r.Int("Size") > 0 ? r.Int("Size") : all.Count;
            return Http.Ok(new { Favoreds = all.Skip(Math.Max(0, r.Int("Index"))).Take(size).Select(f => View(s, f)), TotalRows = all.Count });
        }

        static object GetBanksList(Req r)
        {
            r.Store.GroupOf(r.User, r.Long("ClientParam"));
            return Http.Ok(new { Banks = r.Store.Banks.Select(b => new { b.Code, b.Name }) });
        }

        /// <summary>
        /// Creates a favored, or changes the one FavoredId names. An account holder of this bank takes name and
        /// account from the bank's records; an account at a bank needs a valid CPF/CNPJ and a known bank; a
        /// phone contact needs a mobile number.
        /// </summary>
        static object SaveFavored(Req r)
        {
            var s = r.Store;
            var group = r.Group();
            var id = r.Long("FavoredId");
            var f = id > 0 ? s.FavoredOf(group, id) : new Favored { PersonGroupId = group.Id, Type = r.Int("Type") };
            var taxNumber = Store.Digits(r.Str("TaxNumber"));
            var phone = Store.Digits(r.Str("PhoneNumber"));

            switch (f.Type)
            {
                case Store.FavoredDirect:
                    var holder = s.PersonGroups.FirstOrDefault(g => g.TaxNumber == taxNumber)
                        ?? throw new ApiError("Não encontramos uma conta no banco para este CPF/CNPJ.");
                    if (holder.Id == group.Id)
                        throw new ApiError("Não é possível cadastrar a própria conta como favorecido.");
                    var account = s.AccountOf(holder);
                    f.Name = holder.Name;
                    f.TaxNumber = holder.TaxNumber;
                    f.BankCode = account.Bank;
                    f.BankBranch = account.BankBranch;
                    f.BankAccount = account.BankAccount;
                    f.BankAccountDigit = account.BankAccountDigit;
                    if (phone.Length > 0)
                        f.PhoneNumber = phone;
                    break;
                case Store.FavoredBank:
                    if (string.IsNullOrWhiteSpace(r.Str("Name")))
                        throw new ApiError("Informe o nome do favorecido.");
                    if (!IsTaxNumber(taxNumber))
                        throw new ApiError("CPF/CNPJ inválido.");
                    if (!s.Banks.Any(b => b.Code == r.Str("BankCode")))
                        throw new ApiError("Banco não encontrado.");
                    var branch = Store.Digits(r.Str("BankBranch"));
                    var number = Store.Digits(r.Str("BankAccount"));
                    var digit = Store.Digits(r.Str("BankAccountDigit"));
                    if (branch.Length == 0 || number.Length == 0 || digit.Length == 0)
                        throw new ApiError("Informe agência, conta e dígito.");
                    f.Name = r.Str("Name").Trim();
                    f.TaxNumber = taxNumber;
                    f.BankCode = r.Str("BankCode");
                    f.BankBranch = branch;
                    f.BankAccount = number;
                    f.BankAccountDigit = digit;
                    f.AccountType = r.Int("AccountType");
                    f.Ownership = r.Str("Ownership");
                    break;
                default:
                    if (!Store.IsMobile(phone))
                        throw new ApiError("Número de celular inválido.");
                    f.Name = string.IsNullOrWhiteSpace(r.Str("Name")) ? Store.MaskPhone(phone) : r.Str("Name").Trim();
                    f.PhoneNumber = phone;
                    break;
            }

            var same = s.Favoreds.FirstOrDefault(x => x != f && x.PersonGroupId == group.Id && x.Type == f.Type
                && (f.Type == Store.FavoredDirect ? x.TaxNumber == f.TaxNumber
                    : f.Type == Store.FavoredBank ? x.BankCode == f.BankCode && x.BankBranch == f.BankBranch && x.BankAccount == f.BankAccount && x.BankAccountDigit == f.BankAccountDigit
                    : x.PhoneNumber == f.PhoneNumber));
            if (same != null)
                throw new ApiError($"{same.Name} já está cadastrado como favorecido.");

            if (id > 0)
                return Http.Ok(new { f.FavoredId }, "Favorecido alterado com sucesso.");
            f.FavoredId = s.NextId();
            s.Favoreds.Add(f);
            return Http.Ok(new { f.FavoredId }, "Favorecido cadastrado com sucesso.");
        }

        static object DeleteFavored(Req r)
        {
            var f = r.Store.FavoredOf(r.Group(), r.Long("FavoredId"));
            r.Store.Favoreds.Remove(f);
            return Http.Ok(message: $"Favorecido {f.Name} excluído.");
        }

        static object FindFavored(Req r, Func<Favored, bool> match)
        {
            var group = r.Group();
            var f = r.Store.Favoreds.FirstOrDefault(x => x.PersonGroupId == group.Id && match(x));
            return Http.Ok(new { HasFavored = f != null, Favored = f == null ? null : View(r.Store, f) });
        }

        /// <summary>
        /// Whether the CPF/CNPJ holds an account at this bank (other than the asking group's own).
        /// </summary>
        static object CheckAccountPerson(Req r)
        {
            var group = r.Group();
            var holder = r.Store.PersonGroups.FirstOrDefault(g => g.TaxNumber == Store.Digits(r.Str("TaxOnlyNumbers")) && g.Id != group.Id);
            return Http.Ok(new { ExistsAccountValid = holder != null, holder?.Name });
        }

        /// <summary>
        /// Whether money can be sent to this phone: it must be a mobile number; a user of the bank with that
        /// phone is named.
        /// </summary>
        static object CheckAccountPersonPhoneNumber(Req r)
        {
            r.Group();
            var phone = Store.Digits(r.Str("PhoneNumber"));
            if (!Store.IsMobile(phone))
                throw new ApiError("Número de celular inválido.");
            var user = r.Store.Users.FirstOrDefault(u => u.PhoneNumber == phone);
            return Http.Ok(new { ExistsAccountValid = user != null, user?.Name });
        }

        static decimal Fee(Store s, bool internalTransfer, string toBankCode)
        {
            return internalTransfer || toBankCode == s.OwnBankCode ? 0m : s.OtherBankTransferFee;
        }

        static object GetRateValue(Req r)
        {
            var s = r.Store;
            var group = r.Group();
            if (r.Dec("transferValue") <= 0)
                throw new ApiError("Informe o valor da transferência.");
            if (r.Long("favoredId") > 0)
                s.FavoredOf(group, r.Long("favoredId"));
            return Http.Ok(new { RateValue = Fee(s, r.Bool("isInternalTransfer") == true, r.Str("toBankCode")) });
        }

        /// <summary>
        /// When a transfer asked for at actualDate reaches the payee: at once within this bank, else the same
        /// day before the cut-off on a business day, or the next business day.
        /// </summary>
        static object GetExpectedDateMoneyTransfer(Req r)
        {
            var s = r.Store;
            r.Group();
            var asked = r.Date("actualDate") ?? DateTime.Now;
            var expected = r.Str("bankCode") == s.OwnBankCode ? asked.Date
                : asked.TimeOfDay >= s.TransferCutOff ? Store.BusinessDay(asked.Date.AddDays(1)) : Store.BusinessDay(asked.Date);
            return Http.Ok(new { ExpectedDate = expected.ToString("yyyy-MM-ddTHH:mm:ss") });
        }

        /// <summary>
        /// A transfer to a favored (paymentType 0: to an account at another bank; 3: to an account holder of
        /// this bank): needs the SMS token unless the group waives it for that type; paid now when its payment
        /// date is today (with the fee), else scheduled.
        /// </summary>
        static object GenerateTransfer(Req r, int paymentType)
        {
            var s = r.Store;
            var group = r.Group();
            var account = s.AccountOf(group, r.Str("FromBank"), r.Str("FromBankBranch"), r.Str("FromBankAccount"), r.Str("FromBankAccountDigit"));
            var favored = s.FavoredOf(group, r.Long("FavoredId"));
            if ((favored.Type == Store.FavoredBank) != (paymentType == 0))
                throw new ApiError(paymentType == 0 ? "Este favorecido tem conta no próprio banco: use a transferência entre contas."
                    : "Este favorecido tem conta em outro banco: use a transferência para outro banco.");
            var value = r.Dec("Value");
            if (value <= 0)
                throw new ApiError("Informe o valor da transferência.");
            var identifier = r.Str("Identifier");
            if (!string.IsNullOrEmpty(identifier) && s.ItemsToPay.Any(b => b.PersonGroupId == group.Id && b.Details?["Identifier"]?.ToString() == identifier))
                throw new ApiError("Esta transferência já foi enviada.");
            // An account holder without a tax number is found by phone, as the app finds such a favored.
            var to = paymentType == 3 ? s.PersonGroups.FirstOrDefault(g => !string.IsNullOrEmpty(favored.TaxNumber) ? g.TaxNumber == favored.TaxNumber
                : s.Users.Any(u => u.PhoneNumber == favored.PhoneNumber && u.Groups.Any(m => m.PersonGroupId == g.Id)))
                ?? throw new ApiError("Não encontramos uma conta no banco para este favorecido.") : null;
            if (!group.PaymentTypesWithoutToken.Contains(paymentType))
                s.UseToken(r.User, group.Id, r.Str("Token"));

            var fee = Fee(s, paymentType == 3, favored.BankCode);
            var date = (r.Date("PaymentDate") ?? DateTime.Today).Date;
            if (date < DateTime.Today)
                date = DateTime.Today;
            var payNow = date == DateTime.Today;
            if (payNow && value + fee > account.Balance)
                throw new ApiError("Saldo insuficiente.");

            var details = paymentType == 0
                ? new JsonObject
                {
                    ["PrincipalValue"] = value, ["DraweeName"] = favored.Name, ["BankName"] = s.Banks.FirstOrDefault(b => b.Code == favored.BankCode)?.Name,
                    ["DraweeTaxNumber"] = favored.TaxNumber, ["BankBranch"] = favored.BankBranch, ["BankAccount"] = favored.BankAccount,
                    ["BankAccountDigit"] = favored.BankAccountDigit, ["RateValue"] = fee
                }
                : new JsonObject
                {
                    ["FromPersonTaxNumber"] = group.TaxNumber, ["ToPersonTaxNumber"] = to.TaxNumber, ["FromPersonName"] = group.Name,
                    ["ToPersonName"] = to.Name, ["RateValue"] = fee
                };
            details["Identifier"] = identifier;
            var bill = new ItemToPay
            {
                Id = s.NextId(), PersonGroupId = group.Id, Type = paymentType, Value = value, CreationDate = DateTime.Now, DueDate = date,
                Name = (paymentType == 0 ? "TED para " : "Transferência para ") + favored.Name,
                Description = r.Str("Description"), Tags = r.Strings("Tags"), Details = details
            };
            s.ItemsToPay.Add(bill);
            foreach (var image in r.List("Images"))
                s.Images.Add(new PaymentImage { Id = s.NextId(), NoteId = bill.Id, PersonGroupId = group.Id, ImageType = image.Int("ImageType"), Base64 = image.Str("Base64") });

            if (payNow)
            {
                s.Pay(bill, account, r.User);
                if (fee > 0)
                    s.Post(account, new Entry
                    {
                        Value = -fee, Description = "Tarifa de transferência", Name = bill.Name, Details = "Tarifa de TED",
                        Type = 20, FilterType = 0, OperationType = 22, HideDetails = true
                    });
            }
            else
            {
                bill.WasAuthorized = true;
                bill.AuthorizationDate = DateTime.Now;
                bill.UserAuthorization = r.User.Name;
            }
            details["Status"] = bill.Status;
            return Http.Ok(new { NoteId = bill.Id },
                payNow ? "Transferência realizada com sucesso." : $"Transferência agendada para {date:dd/MM/yyyy}.");
        }

        /// <summary>
        /// Sends money to a phone with no account: checks the token, debits the account and texts the phone
        /// the activation code that claims it when an account is opened.
        /// </summary>
        static object GeneratePendingInternalTransfer(Req r)
        {
            var s = r.Store;
            var group = s.GroupOf(r.User, r.Long("PersonGroupId"));
            var account = s.AccountOf(group, r.Str("Bank"), r.Str("BankBranch"), r.Str("BankAccount"), r.Str("BankAccountDigit"));
            var contact = new Fields(r.Get("FavoredMerged") ?? default);
            var phone = Store.Digits(contact.Str("Number"));
            if (!Store.IsMobile(phone))
                throw new ApiError("Número de celular inválido.");
            var value = r.Dec("TransferValue");
            if (value <= 0)
                throw new ApiError("Informe o valor da transferência.");
            if (value > account.Balance)
                throw new ApiError("Saldo insuficiente.");
            s.UseToken(r.User, group.Id, r.Str("Token"));

            var pending = new PendingTransfer
            {
                Id = s.NextId(), FromPersonGroupId = group.Id, PhoneNumber = phone, Value = value, Code = Store.RandomDigits(6), CreationDate = DateTime.Now
            };
            s.PendingTransfers.Add(pending);
            s.Post(account, new Entry
            {
                Value = -value, Description = "Transferência por SMS", Name = contact.Str("Name") ?? Store.MaskPhone(phone),
                Details = "Aguardando abertura de conta", Type = 6, FilterType = 9, OperationType = 13, PhoneFavored = phone
            });
            s.Sms(phone, $"{group.Name} enviou R$ {value.ToString("N2", Store.PtBr)} para você. Abra sua conta no app com o código {pending.Code}.", pending.Code);
            return Http.Ok(new
            {
                Payload = new { OwnerPersonId = group.Id, Identifier = pending.Id.ToString(), PhoneNumber = phone, TransferValue = value, Status = 0 }
            }, "Transferência enviada. O contato receberá um SMS com o código para abrir a conta.");
        }

        /// <summary>
        /// Offers an amount of the account by QR code; the reply's QrCode is itself a JSON document with the code.
        /// </summary>
        static object GenerateHashTransaction(Req r)
        {
            var s = r.Store;
            var group = s.GroupOf(r.User, r.Long("clientId"));
            var account = s.AccountOf(group, r.Str("bank"), r.Str("bankBranch"), r.Str("bankAccount"), r.Str("bankAccountDigit"));
            var value = r.Dec("value");
            if (value <= 0)
                throw new ApiError("Informe o valor a enviar.");
            if (value > account.Balance)
                throw new ApiError("Saldo insuficiente.");
            var hash = new HashTransaction
            {
                Id = s.NextId(), PersonGroupId = group.Id, AccountId = account.Id, Value = value, CreationDate = DateTime.Now,
                HashCode = Guid.NewGuid().ToString("N").Substring(0, 20).ToUpperInvariant()
            };
            s.HashTransactions.Add(hash);
            return Http.Ok(new { QrCode = JsonSerializer.Serialize(new { Success = true, Message = (string)null, hash.HashCode }) });
        }

        /// <summary>
        /// The QR code the receiving group read, if it may still be received.
        /// </summary>
        static HashTransaction Receivable(Store s, PersonGroup receiver, string code)
        {
            var hash = s.HashTransactions.FirstOrDefault(h => h.HashCode == code?.Trim().ToUpperInvariant())
                ?? throw new ApiError("QR Code inválido.");
            if (hash.ReceivedByPersonGroupId != null)
                throw new ApiError("Este QR Code já foi recebido.");
            if (hash.PersonGroupId == receiver.Id)
                throw new ApiError("Este QR Code foi gerado pela sua própria conta.");
            return hash;
        }

        /// <summary>
        /// Reads a QR code for the group that scanned it. The reply is wrapped twice, as the app reads it: the
        /// outer Payload is a JSON reply whose Payload is the QrCodeReaded document.
        /// </summary>
        static object ReadHashTransaction(Req r)
        {
            var s = r.Store;
            var receiver = s.GroupOf(r.User, r.Long("usr_seq", "PersonGroupId"));
            object inner;
            try
            {
                var hash = Receivable(s, receiver, r.Str("trans_seq", "Token"));
                var owner = s.Group(hash.PersonGroupId);
                inner = new
                {
                    Success = true, Message = (string)null,
                    Payload = JsonSerializer.Serialize(new { HashTransactionId = hash.Id, TransactionValue = hash.Value, OwnerTaxNumber = owner.TaxNumber, OwnerName = owner.Name })
                };
            }
            catch (ApiError e)
            {
                inner = new { Success = false, e.Message, Payload = (string)null };
            }
            return Http.Ok(new { Payload = JsonSerializer.Serialize(inner, Http.Json) });
        }

        /// <summary>
        /// Receives the QR code's money into the receiving group's account.
        /// </summary>
        static object AuthorizeHashTransaction(Req r)
        {
            var s = r.Store;
            var receiver = s.GroupOf(r.User, r.Long("ReceiptPersonGroupId"));
            var to = s.AccountOf(receiver, r.Str("Bank"), r.Str("BankBranch"), r.Str("BankAccount"), r.Str("BankAccountDigit"));
            var hash = Receivable(s, receiver, r.Str("HashPassword"));
            if (hash.Id != r.Long("Hash"))
                throw new ApiError("QR Code inválido.");
            var from = s.Accounts.First(a => a.Id == hash.AccountId);
            if (hash.Value > from.Balance)
                throw new ApiError("A conta de quem gerou o QR Code não tem saldo para esta transferência.");
            var owner = s.Group(hash.PersonGroupId);

            s.Post(from, new Entry
            {
                Value = -hash.Value, Description = "Transferência por QR Code", Name = receiver.Name, Details = "QR Code",
                Type = 6, FilterType = 9, OperationType = 6
            });
            s.Post(to, new Entry
            {
                Value = hash.Value, Description = "Transferência recebida", Name = owner.Name, Details = "QR Code",
                Type = 6, FilterType = 9, OperationType = 6
            });
            hash.ReceivedByPersonGroupId = receiver.Id;
            return Http.Ok(message: $"Você recebeu R$ {hash.Value.ToString("N2", Store.PtBr)} de {owner.Name}.");
        }

        /// <summary>
        /// CPF (11 digits) or CNPJ (14 digits) with both modulo 11 check digits right.
        /// </summary>
        public static bool IsTaxNumber(string digits)
        {
            if ((digits.Length != 11 && digits.Length != 14) || digits.Distinct().Count() == 1)
                return false;
            int Check(int length)
            {
                int sum = 0;
                for (int i = 0; i < length; i++)
                {
                    int weight = digits.Length == 11 ? length + 1 - i : (length - i - 1) % 8 + 2;
                    sum += (digits[i] - '0') * weight;
                }
                var rest = sum % 11;
                return rest < 2 ? 0 : 11 - rest;
            }
            var n = digits.Length - 2;
            return Check(n) == digits[n] - '0' && Check(n + 1) == digits[n + 1] - '0';
        }
    }
}

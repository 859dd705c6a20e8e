// Stand-in for the bank's REST API: the Payment routes (slip lookup in the registry, concessionaires, cut-off
// date, and paying boletos, DARF, GPS, GARE and FGTS).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PRIBETRO.Stubs.Api
{
    /// <summary>
    /// A utility company that issues collection slips: Code is the slip's concessionaire code (barcode digits
    /// 16-19), Segment its segment digit (barcode digit 2), Module the check-digit module (10 or 11).
    /// </summary>
    public class Concessionaire
    {
        public string Code { get; set; }
        public string Segment { get; set; }
        public string Name { get; set; }
        public string Module { get; set; }
    }

    public partial class Store
    {
        public List<Concessionaire> Concessionaires { get; set; }

        /// <summary>
        /// Slips paid after this time of day (or on a Saturday or Sunday) are settled on the next business day.
        /// </summary>
        public TimeSpan PaymentCutOff { get; set; } = new TimeSpan(20, 0, 0);
    }
}

namespace PRIBETRO.Stubs.Api.Routes
{
    public static class PaymentRoutes
    {
        const int Boleto = 1, Darf = 2, Gps = 4, Gare = 5, Fgts = 6;

        public static void Map(WebApplication app, Store store)
        {
            store.Concessionaires = store.Section<Concessionaire>("concessionaires");

            Http.Post(app, store, "/Payment/GetInfosCIPByBarcode", GetInfosCIPByBarcode);
            Http.Post(app, store, "/Payment/GetConcessionaire", GetConcessionaire);
            Http.Post(app, store, "/Payment/GetExpectedDatePayment", GetExpectedDatePayment);
            Http.Post(app, store, "/Payment/GeneratePayments", GeneratePayments);
            Http.Post(app, store, "/Payment/GenerateBoletoOutPayment", r => GenerateOne(r, Boleto));
            Http.Post(app, store, "/Payment/GenerateDarfPayment", r => GenerateOne(r, Darf));
        }

        /// <summary>
        /// What the slip registry holds for a 44-digit barcode: a slip registered as a bill of this bank gives its
        /// beneficiary, payer, value and due date; any other slip only what its barcode says. PaymentWasMade
        /// tells whether a payment of this barcode was already settled.
        /// </summary>
        static object GetInfosCIPByBarcode(Req r)
        {
            var s = r.Store;
            r.Group();
            var barcode = Store.Digits(r.Str("barcode"));
            if (barcode.Length != 44)
                throw new ApiError("Código de barras inválido.");

            var bills = s.ItemsToPay.Where(b => BarcodeOf(b) == barcode).ToList();
            var registered = bills.FirstOrDefault(b => Store.IsOpen(b.Status)) ?? bills.FirstOrDefault();
            var details = registered?.Details;
            decimal? value = registered?.Value ?? BarcodeValue(barcode);
            return Http.Ok(new
            {
                Value = value,
                NominalValue = value,
                DueDate = registered?.DueDate ?? BarcodeDueDate(barcode),
                DiscountValue = registered == null ? null : Dec(details, "DiscountValue"),
                TaxNumberBeneficiary = Text(details, "BeneficiaryTaxNumber"),
                BeneficiaryName = Text(details, "BeneficiaryName"),
                TaxNumberDrawee = Text(details, "PayerTaxNumber"),
                DraweeName = Text(details, "PayerName"),
                PaymentWasMade = bills.Any(b => Store.IsPaid(b.Status))
            });
        }

        static object GetConcessionaire(Req r)
        {
            r.Group();
            var code = r.Str("concessionaireCode");
            var segment = r.Str("concessionaireSegment");
            var found = r.Store.Concessionaires.FirstOrDefault(c => c.Code == code && (segment == null || c.Segment == segment))
                ?? throw new ApiError("Concessionária não encontrada.");
            return Http.Ok(new { found.Code, found.Name, found.Module });
        }

        /// <summary>
        /// The day a payment made at actualDate is settled: the same day before the cut-off on a business day,
        /// otherwise the next business day.
        /// </summary>
        static object GetExpectedDatePayment(Req r)
        {
            r.Group();
            var actual = r.Date("actualDate") ?? DateTime.Now;
            var expected = Store.BusinessDay(actual.TimeOfDay >= r.Store.PaymentCutOff ? actual.Date.AddDays(1) : actual.Date);
            return Http.Ok(new { ExpectedDatePayment = expected });
        }

        /// <summary>
        /// Pays the queued payments of each kind. A token is required when a kind paid here needs one in this
        /// group (and checked whenever one is sent). Each payment becomes a bill record paid from the account
        /// (statement entry, lower balance); one that cannot be paid is answered Success "false" with its reason.
        /// </summary>
        static object GeneratePayments(Req r)
        {
            var group = r.Group();
            var items = r.List("JsonGenerateBoletoOutPayment").Select(i => (Type: Boleto, Item: i))
                .Concat(r.List("JsonGenerateDarfPayment").Select(i => (Type: Darf, Item: i)))
                .Concat(r.List("JsonGenerateGarePayment").Select(i => (Type: Gare, Item: i)))
                .Concat(r.List("JsonGenerateFgtsPayment").Select(i => (Type: Fgts, Item: i)))
                .Concat(r.List("JsonGenerateGpsPayment").Select(i => (Type: Gps, Item: i)))
                .ToList();
            if (items.Count == 0)
                throw new ApiError("Nenhum pagamento foi informado.");

            CheckToken(r, group, items.Select(i => i.Type));

            var payments = items.Select(i => Settle(r, group, i.Type, i.Item)).ToList();
            var failed = payments.Count(p => p.Success == "false");
            var message = failed == 0
                ? (payments.Count == 1 ? "Pagamento realizado com sucesso." : $"{payments.Count} pagamentos realizados com sucesso.")
                : failed == payments.Count ? "Nenhum pagamento foi realizado." : $"{payments.Count - failed} de {payments.Count} pagamentos realizados.";
            return Http.Ok(new { Payments = payments }, message);
        }

        /// <summary>
        /// One boleto or DARF paid on its own (the model is the body); its bill record is the NoteId.
        /// </summary>
        static object GenerateOne(Req r, int type)
        {
            var group = r.Group();
            CheckToken(r, group, new[] { type });
            var result = Settle(r, group, type, r);
            if (result.Success == "false")
                throw new ApiError(result.Message);
            return Http.Ok(new { result.NoteId }, result.Message);
        }

        static void CheckToken(Req r, PersonGroup group, IEnumerable<int> types)
        {
            var token = r.Str("Token");
            if (!string.IsNullOrEmpty(token) || types.Any(t => !group.PaymentTypesWithoutToken.Contains(t)))
                r.Store.UseToken(r.User, group.Id, token);
        }

        public class PaymentResult
        {
            public int PaymentType { get; set; }
            public long? DocumentNumber { get; set; }
            public long? EntryId { get; set; }
            public long? NoteId { get; set; }
            public string Identifier { get; set; }
            public string Success { get; set; }
            public string Message { get; set; }
            public string DueDate { get; set; }
            public decimal Value { get; set; }
        }

        /// <summary>
        /// Records one payment as a bill of the group (an open bill with the same barcode is the one paid) and
        /// pays it from the account named in the item; images sent with it are stored under the bill.
        /// </summary>
        static PaymentResult Settle(Req r, PersonGroup group, int type, Fields item)
        {
            var s = r.Store;
            var barcode = Store.Digits(item.Str("Barcode"));
            var value = type == Boleto ? item.Dec("AmountToBePaid")
                : type == Fgts ? item.Dec("PrincipalValue")
                : type == Gps ? item.Dec("PrincipalValue") + item.Dec("OtherValues") + item.Dec("FineInterestValue")
                : item.Dec("PrincipalValue") + item.Dec("FineValue") + item.Dec("InterestValue");
            var dueDate = (item.Date("DueDate") is DateTime d && d.Year > 1) ? d : item.Date("PaymentDate") ?? DateTime.Today;
            var result = new PaymentResult
            {
                PaymentType = type, Identifier = item.Str("Identifier"), DueDate = dueDate.ToString("dd/MM/yyyy"), Value = value,
                Success = "false"
            };

            if (value <= 0)
            {
                result.Message = "Informe o valor do pagamento.";
                return result;
            }
            if (barcode.Length > 0 && s.ItemsToPay.Any(b => BarcodeOf(b) == barcode && Store.IsPaid(b.Status)))
            {
                result.Message = "Este boleto já foi pago.";
                return result;
            }

            var account = s.AccountOf(group, item.Str("FromBank", "Bank"), item.Str("FromBankBranch", "BankBranch"),
                item.Str("FromBankAccount", "BankAccount"), item.Str("FromBankAccountDigit", "BankAccountDigit"));
            var bill = barcode.Length > 0
                ? s.ItemsToPay.FirstOrDefault(b => b.PersonGroupId == group.Id && b.Type == type && BarcodeOf(b) == barcode && Store.IsOpen(b.Status))
                : null;
            if (bill == null)
            {
                var description = item.Str("Description");
                bill = new ItemToPay
                {
                    Id = s.NextId(), PersonGroupId = group.Id, Type = type, CreationDate = DateTime.Now, DueDate = dueDate,
                    Name = string.IsNullOrWhiteSpace(description) ? item.Str("BeneficiaryName") ?? Store.PaymentKinds[type].Name : description,
                    Description = description, Tags = item.Strings("Tags"), Details = Details(type, item)
                };
                s.ItemsToPay.Add(bill);
            }
            bill.Value = value;

            try
            {
                var entry = s.Pay(bill, account, r.User);
                result.Success = "true";
                result.Message = "Pagamento realizado.";
                result.EntryId = entry.Id;
            }
            catch (ApiError e)
            {
                bill.Status = 4;
                bill.StatusReasons.Add(e.Message);
                result.Message = e.Message;
            }
            result.NoteId = result.DocumentNumber = bill.Id;

            foreach (var image in item.List("Images"))
                s.Images.Add(new PaymentImage
                {
                    Id = s.NextId(), NoteId = bill.Id, PersonGroupId = group.Id, ImageType = image.Int("ImageType"), Base64 = image.Str("Base64")
                });
            return result;
        }

        /// <summary>
        /// The bill's details in the app's names for its type (BoletoOutModel, DarfOutModel, GpsOutModel…).
        /// </summary>
        static JsonObject Details(int type, Fields i)
        {
            object details;
            switch (type)
            {
                case Boleto:
                    details = new
                    {
                        DraweeName = i.Str("PayerName"), TitleValue = i.Dec("PrincipalValue"), DiscountValue = i.Dec("DiscountValue"),
                        ExtraValue = i.Dec("ExtraValue"), BarCode = Store.Digits(i.Str("Barcode")), BeneficiaryTaxNumber = Store.Digits(i.Str("BeneficiaryTaxNumber")),
                        BeneficiaryName = i.Str("BeneficiaryName"), PayerTaxNumber = Store.Digits(i.Str("PayerTaxNumber")), PayerName = i.Str("PayerName")
                    };
                    break;
                case Darf:
                    var contributor = Store.Digits(i.Str("ContributorTaxNumber"));
                    details = new
                    {
                        CodeRevenue = i.Str("RevenueCode"), TypeCompanyInscription = contributor.Length > 11 ? "CNPJ" : "CPF",
                        NumberCompanyInscription = contributor, PeriodCalculation = i.Date("CalculationPeriod"), NumberReference = i.Str("ReferenceNumber"),
                        PrincipalValue = i.Dec("PrincipalValue"), FineValue = i.Dec("FineValue"), ValueInterestCharges = i.Dec("InterestValue"),
                        ValueRecipeGrossAccumulated = i.Dec("GrossRevenueValue"), PercentageRecipeGrossAccumulated = i.Dec("GrossRevenuePercentage")
                    };
                    break;
                case Gps:
                    details = new
                    {
                        ContributorTaxNumber = Store.Digits(i.Str("ContributorTaxNumber")), PrincipalValue = i.Dec("PrincipalValue"),
                        FineInterestValue = i.Dec("FineInterestValue"), OtherValues = i.Dec("OtherValues"), PaymentCode = i.Str("PaymentCode"),
                        JurisdictionDate = Store.Digits(i.Str("JurisdictionDate"))
                    };
                    break;
                case Gare:
                    details = new
                    {
                        ContributorTaxNumber = Store.Digits(i.Str("ContributorTaxNumber")), PrincipalValue = i.Dec("PrincipalValue"),
                        CodeRevenue = i.Str("CodeRevenue"), StateRegistration = i.Str("StateRegistration"), ActiveDebit = i.Str("ActiveDebit"),
                        NumberReference = Store.Digits(i.Str("ReferenceNumber")), QuoteNumberNotification = i.Str("QuoteNumberNotification"),
                        FineValue = i.Dec("FineValue"), InterestValue = i.Dec("InterestValue")
                    };
                    break;
                default:
                    details = new
                    {
                        ContributorTaxNumber = Store.Digits(i.Str("ContributorTaxNumber")), BarCode = Store.Digits(i.Str("Barcode")),
                        DigitableLine = i.Str("DigitableLine"), PrincipalValue = i.Dec("PrincipalValue"), CodeRevenue = i.Str("CodeRevenue"),
                        FgtsIdentifier = i.Str("FgtsIdentifier"), SocialConnectivityCode = i.Long("SocialConnectivityCode"),
                        SocialConnectivityDigit = i.Int("SocialConnectivityDigit")
                    };
                    break;
            }
            return JsonSerializer.SerializeToNode(details, Http.Json).AsObject();
        }

        static string BarcodeOf(ItemToPay b) => Store.Digits(b.Details?["BarCode"]?.ToString());

        static string Text(JsonObject details, string name) => details?[name]?.ToString();

        static decimal? Dec(JsonObject details, string name)
        {
            return decimal.TryParse(details?[name]?.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null;
        }

        /// <summary>
        /// The amount a barcode carries, in cents: digits 10-19 of a bank slip, 5-15 of a collection slip.
        /// </summary>
        static decimal BarcodeValue(string barcode)
        {
            return decimal.Parse(barcode[0] == '8' ? barcode.Substring(4, 11) : barcode.Substring(9, 10), CultureInfo.InvariantCulture) / 100;
        }

        /// <summary>
        /// A bank slip's due date: its factor (digits 6-9) restarted at 1000 on 2025-02-22 and counts days from
        /// there; a collection slip has none.
        /// </summary>
        static DateTime? BarcodeDueDate(string barcode)
        {
            var factor = int.Parse(barcode.Substring(5, 4), CultureInfo.InvariantCulture);
            return barcode[0] == '8' || factor == 0 ? null : new DateTime(2025, 2, 22).AddDays(factor - 1000);
        }
    }
}

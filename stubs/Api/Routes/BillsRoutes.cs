// Stand-in for the bank's REST API: bills to pay (list, details, cancel, tags, images), bills to receive and the receipts of paid records.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PRIBETRO.Stubs.Api.Routes
{
    public static class BillsRoutes
    {
        /// <summary>
        /// The cancel route of each PaymentType (0-6), as BillsToPayDetails builds them.
        /// </summary>
        static readonly string[] CancelRoutes =
        {
            "CancelMoneyTransferOutPayment", "CancelBoletoOutPayment", "CancelDarfPayment", "CancelInternalTransfer",
            "CancelGpsPayment", "CancelGarePayment", "CancelFgtsPayment"
        };

        public static void Map(WebApplication app, Store store)
        {
            Http.Post(app, store, "/Payment/GetItemsToPay", GetItemsToPay);
            Http.Post(app, store, "/Payment/GetItemsToPayDetails", GetItemsToPayDetails);
            for (int type = 0; type < CancelRoutes.Length; type++)
            {
                var paymentType = type;
                Http.Post(app, store, "/Payment/" + CancelRoutes[type], r => Cancel(r, paymentType));
            }
            Http.Post(app, store, "/Payment/GetTags", GetTags);
            Http.Post(app, store, "/Payment/GetPaymentImage", GetPaymentImage);
            Http.Post(app, store, "/Payment/SavePaymentImage", SavePaymentImage);
            Http.Post(app, store, "/Payment/GetSpecificPaymentImage", GetSpecificPaymentImage);
            Http.Post(app, store, "/Receivement/GetReceiveItems", GetReceiveItems);
            Http.Post(app, store, "/Receivement/GetReceiveDetail", GetReceiveDetail);
            app.MapGet("/Receipt/{kind}/{id}", (RequestDelegate)(ctx => Receipt(ctx, store)));
        }

        /// <summary>
        /// Address of the receipt of a paid bill ("Payment") or a settled statement entry ("Entry") on the host the
        /// app called; the phone opens it in its browser, so the route takes no session.
        /// </summary>
        public static string ReceiptUrl(Req r, string kind, long id)
        {
            return $"{r.Http.Request.Scheme}://{r.Http.Request.Host}/Receipt/{kind}/{id}";
        }

        /// <summary>
        /// The receipt, a small text document built from the paid bill or the settled entry its address names.
        /// </summary>
        static Task Receipt(HttpContext ctx, Store store)
        {
            var kind = ctx.Request.RouteValues["kind"]?.ToString();
            long.TryParse(ctx.Request.RouteValues["id"]?.ToString(), out var id);
            var lines = new List<string>();
            lock (store)
            {
                var bill = kind == "Payment" ? store.ItemsToPay.FirstOrDefault(b => b.Id == id) : null;
                var entry = kind == "Entry" ? store.Entries.FirstOrDefault(e => e.Id == id) : null;
                if (entry != null)
                {
                    var account = store.Accounts.First(a => a.Id == entry.AccountId);
                    var paid = entry.PaymentId == 0 ? null : store.ItemsToPay.FirstOrDefault(b => b.Id == entry.PaymentId);
                    if (paid == null || Store.IsPaid(paid.Status))
                        lines.AddRange(new[]
                        {
                            "Comprovante", entry.Description, entry.Name, entry.Details,
                            (entry.Value < 0 ? "Débito: " : "Crédito: ") + Math.Abs(entry.Value).ToString("C", Store.PtBr),
                            "Data: " + entry.Date.ToString("dd/MM/yyyy HH:mm"),
                            $"Agência {account.BankBranch} - conta {account.BankAccount}-{account.BankAccountDigit}",
                            paid == null ? null : "Autenticação: " + paid.PaymentAuthentication
                        });
                }
                else if (bill != null && Store.IsPaid(bill.Status))
                    lines.AddRange(new[]
                    {
                        "Comprovante de pagamento", Store.PaymentKinds[bill.Type].Name, bill.Name,
                        "Valor: " + bill.Value.ToString("C", Store.PtBr),
                        "Pago em: " + bill.PaymentDate?.ToString("dd/MM/yyyy HH:mm"),
                        "Autorizado por: " + bill.UserAuthorization,
                        "Autenticação: " + bill.PaymentAuthentication
                    });
            }
            ctx.Response.ContentType = "text/plain; charset=utf-8";
            if (lines.Count == 0)
            {
                ctx.Response.StatusCode = 404;
                return ctx.Response.WriteAsync("Comprovante não encontrado.");
            }
            return ctx.Response.WriteAsync(string.Join("\n", lines.Where(l => l != null).Distinct()) + "\n");
        }

        /// <summary>
        /// Status text of a bill to pay, equal to the AppMsg text BillsToPayList colours it by: APP0215
        /// "Autorizado" (paid), APP0178 "Cancelado", APP0176 "Rejeitado", APP0179 "Erro", APP0361 "Em
        /// processamento", APP0214 "Agendado" (authorized, not yet due), APP0213 "Vencido" (overdue), APP0209 "A
        /// vencer".
        /// </summary>
        static string PayStatus(ItemToPay b)
        {
            switch (b.Status)
            {
                case 3:
                case 5: return "Autorizado";
                case 7: return "Cancelado";
                case 4: return "Rejeitado";
                case 8: return "Erro";
                case 2: return "Em processamento";
                default:
                    if (b.WasAuthorized)
                        return "Agendado";
                    return b.DueDate.Date < DateTime.Today ? "Vencido" : "A vencer";
            }
        }

        /// <summary>
        /// Status text of a bill to receive, as BillsToReceiveList compares it.
        /// </summary>
        static string ReceiveStatus(ItemToReceive x)
        {
            switch (x.Status)
            {
                case 3:
                case 5: return "Recebido";
                case 7: return "Cancelado";
                case 4: return "Rejeitado";
                case 8: return "Erro";
                default: return x.DueDate.Date < DateTime.Today ? "Atrasado" : "A vencer";
            }
        }

        /// <summary>
        /// The date a filter's dateType (0 creation, 1 due, 2 payment) looks at; an unpaid bill's payment date is its due date.
        /// </summary>
        static DateTime DateOf(ItemToPay b, int dateType)
        {
            return dateType == 0 ? b.CreationDate : dateType == 1 ? b.DueDate : b.PaymentDate ?? b.CancellationDate ?? b.DueDate;
        }

        static bool InRange(DateTime date, DateTime? from, DateTime? to)
        {
            return (from == null || date.Date >= from.Value.Date) && (to == null || date.Date <= to.Value.Date);
        }

        static object GetItemsToPay(Req r)
        {
            var group = r.Group();
            var dateType = r.Int("dateType");
            var wasAuthorized = r.Bool("wasAuthorized");
            var paymentType = r.Get("paymentType") == null ? 99 : r.Int("paymentType");
            var kind = r.Int("billsToPayType");
            var tags = r.Strings("tags").Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
            var from = r.Date("fromDate");
            var to = r.Date("toDate");

            var found = r.Store.ItemsToPay.Where(b => b.PersonGroupId == group.Id
                    && (wasAuthorized == null || b.WasAuthorized == wasAuthorized)
                    && (paymentType == 99 || b.Type == paymentType)
                    && Store.IsOfKind(kind, b.Status, b.DueDate)
                    && (tags.Count == 0 || b.Tags.Any(t => tags.Contains(t, StringComparer.OrdinalIgnoreCase)))
                    && InRange(DateOf(b, dateType), from, to))
                .OrderByDescending(b => DateOf(b, dateType)).ThenByDescending(b => b.Id).ToList();
            var size = r.Int("size") > 0 ? r.Int("size") : 10;

            return Http.Ok(new
            {
                ItemsToPay = found.Skip(Math.Max(0, r.Int("index"))).Take(size).Select(b => new
                {
                    ItemId = b.Id, ItemName = b.Name, Type = (long)b.Type, b.Value, Date = DateOf(b, dateType), DateType = dateType,
                    Tags = b.Tags.ToList(), PaymentId = b.Id, b.Status, TimelineType = Store.IsOpen(b.Status) ? 0 : 1,
                    StatusDescription = PayStatus(b), b.WasAuthorized
                }).ToList(),
                TotalValue = found.Sum(b => b.Value),
                TotalRows = found.Count
            });
        }

        static ItemToPay BillOf(Req r, long id, PersonGroup group)
        {
            return r.Store.ItemsToPay.FirstOrDefault(b => b.Id == id && b.PersonGroupId == group.Id)
                ?? throw new ApiError("Pagamento não encontrado.");
        }

        /// <summary>
        /// The bill as ItemToPayDetails, with its Details under the section of its type (BoletoOut, DarfOut…).
        /// </summary>
        static object GetItemsToPayDetails(Req r)
        {
            var b = BillOf(r, r.Long("itemId"), r.Group());
            var details = b.Details?.DeepClone().AsObject() ?? new JsonObject();
            details["DueDate"] = b.DueDate;
            details["PaymentDate"] = b.PaymentDate ?? b.DueDate;
            if (b.Type == 2 && details["PeriodCalculation"] == null)
                details["PeriodCalculation"] = new DateTime(b.DueDate.Year, b.DueDate.Month, 1).AddMonths(-1);
            if (b.Type == 4 && details["JurisdictionDate"] == null)
                details["JurisdictionDate"] = b.DueDate.AddMonths(-1).ToString("MMyyyy");

            var model = JsonSerializer.SerializeToNode(new
            {
                Type = (long)b.Type, TypeDescription = Store.PaymentKinds[b.Type].Name, b.Value, b.DueDate, PaymentId = b.Id,
                Description = b.Description ?? b.Name, Tags = b.Tags, b.WasAuthorized, b.AuthorizationDate, b.UserAuthorization,
                b.Status, StatusReasonList = b.StatusReasons, b.PaymentAuthentication, CreationDate = (DateTime?)b.CreationDate,
                b.CancellationDate, IsScheduled = Store.IsOpen(b.Status) && b.WasAuthorized, IsReceipt = Store.IsPaid(b.Status),
                ReceiptUrl = Store.IsPaid(b.Status) ? ReceiptUrl(r, "Payment", b.Id) : null
            }, Http.Json).AsObject();
            model[Store.PaymentKinds[b.Type].Section] = details;
            return Http.Ok(new { ItemToPayDetails = model });
        }

        static object Cancel(Req r, int type)
        {
            var b = BillOf(r, r.Long("paymentId"), r.Group());
            if (b.Type != type)
                throw new ApiError("Pagamento não encontrado.");
            if (!Store.IsOpen(b.Status))
                throw new ApiError("Este pagamento não pode mais ser cancelado.");

            b.Status = 7;
            b.CancellationDate = DateTime.Now;
            b.StatusReasons.Add("Cancelado por " + r.User.Name);
            return Http.Ok(message: "Pagamento cancelado com sucesso.");
        }

        /// <summary>
        /// Up to 10 tags of the group (its own and those on its bills) containing the text typed.
        /// </summary>
        static object GetTags(Req r)
        {
            var group = r.Group();
            var text = r.Str("tag") ?? "";
            var tags = r.Store.Tags.Where(t => t.PersonGroupId == group.Id).Select(t => t.Name)
                .Concat(r.Store.ItemsToPay.Where(b => b.PersonGroupId == group.Id).SelectMany(b => b.Tags))
                .Where(t => t.Contains(text, StringComparison.OrdinalIgnoreCase))
                .Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(t => t).Take(10);
            return Http.Ok(new { Tags = tags.Select(t => new { Tag = t }).ToList() });
        }

        public static object ImageModel(PaymentImage i)
        {
            return new { i.Base64, ImageType = (long)i.ImageType, i.NoteId, PaymentImageId = i.Id };
        }

        static object GetPaymentImage(Req r)
        {
            var group = r.Group();
            var noteId = r.Long("noteId");
            return Http.Ok(new { Images = r.Store.Images.Where(i => i.NoteId == noteId && i.PersonGroupId == group.Id).Select(ImageModel).ToList() });
        }

        /// <summary>
        /// Stores the images of a bill (NoteId): an image with a known PaymentImageId is replaced, others are added.
        /// A retaken photo comes as a new entry beside the stored entry of its slot (NumberImage), flagged
        /// WasChanged: the new entry replaces that stored image, and the flagged entry itself is not saved.
        /// </summary>
        static object SavePaymentImage(Req r)
        {
            var s = r.Store;
            var group = r.Group();
            var images = r.List("Images");
            foreach (var image in images)
            {
                var flagged = images.Where(i => i.Long("PaymentImageId") != 0 && i.Bool("WasChanged") == true && i.Int("NumberImage") == image.Int("NumberImage"));
                if (flagged.Contains(image) && images.Any(i => i.Long("PaymentImageId") == 0 && i.Int("NumberImage") == image.Int("NumberImage")))
                    continue;
                var id = image.Long("PaymentImageId") != 0 ? image.Long("PaymentImageId") : flagged.Select(i => i.Long("PaymentImageId")).FirstOrDefault();
                var bill = BillOf(r, image.Long("NoteId"), group);
                var base64 = image.Str("Base64");
                try
                {
                    Convert.FromBase64String(base64 ?? "");
                }
                catch (FormatException)
                {
                    throw new ApiError("Imagem inválida.");
                }
                var stored = s.Images.FirstOrDefault(i => i.Id == id && i.NoteId == bill.Id);
                if (stored == null)
                {
                    if (s.Images.Count(i => i.NoteId == bill.Id) >= 2)
                        throw new ApiError("Cada pagamento aceita no máximo duas imagens.");
                    stored = new PaymentImage { Id = s.NextId(), NoteId = bill.Id, PersonGroupId = group.Id };
                    s.Images.Add(stored);
                }
                stored.Base64 = base64;
                stored.ImageType = image.Int("ImageType");
            }
            return Http.Ok(message: "Imagens salvas com sucesso.");
        }

        static object GetSpecificPaymentImage(Req r)
        {
            var group = r.Group();
            var image = r.Store.Images.FirstOrDefault(i => i.Id == r.Long("paymentImageId") && i.PersonGroupId == group.Id)
                ?? throw new ApiError("Imagem não encontrada.");
            return Http.Ok(new { Image = ImageModel(image) });
        }

        static DateTime DateOf(ItemToReceive x, int dateType)
        {
            return dateType == 0 ? x.CreationDate : dateType == 1 ? x.DueDate : x.PaymentDate ?? x.DueDate;
        }

        /// <summary>
        /// Bills to receive by filter, one page (index, size) as a JSON string; TotalValue is the page's sum. "A receber"
        /// (2) is what is neither received nor cancelled, whatever its due date.
        /// </summary>
        static object GetReceiveItems(Req r)
        {
            var group = r.Group();
            var dateType = r.Int("dateType");
            var kind = r.Int("billsToReceiveType");
            var payer = r.Str("payer") ?? "";
            var from = r.Date("fromDate");
            var to = r.Date("toDate");

            var found = r.Store.ItemsToReceive.Where(x => x.PersonGroupId == group.Id
                    && (kind == 2 ? !Store.IsPaid(x.Status) && x.Status != 7 : Store.IsOfKind(kind, x.Status, x.DueDate))
                    && (x.CustomerName ?? "").Contains(payer, StringComparison.OrdinalIgnoreCase)
                    && InRange(DateOf(x, dateType), from, to))
                .OrderByDescending(x => DateOf(x, dateType)).ThenByDescending(x => x.Id).ToList();
            var size = r.Int("size") > 0 ? r.Int("size") : 10;
            var page = found.Skip(Math.Max(0, r.Int("index"))).Take(size).ToList();

            var items = page.Select(x => new
            {
                x.Value, ItemName = x.Name, ItemId = x.Id, ImageType = (long)x.OperationType, Date = DateOf(x, dateType),
                DateType = dateType, x.Status, StatusDescription = ReceiveStatus(x)
            }).ToList();
            return Http.Ok(new { ItemsToReceive = JsonSerializer.Serialize(items, Http.Json), TotalValue = page.Sum(x => x.Value), TotalRows = found.Count });
        }

        static object GetReceiveDetail(Req r)
        {
            var group = r.Group();
            var x = r.Store.ItemsToReceive.FirstOrDefault(i => i.Id == r.Long("itemId") && i.PersonGroupId == group.Id)
                ?? throw new ApiError("Recebimento não encontrado.");
            return Http.Ok(new
            {
                ReceiveDetail = new
                {
                    TotalValue = x.Value, OperationType = (long)x.OperationType, x.OperationTypeDescription, DueDate = (DateTime?)x.DueDate,
                    TransferDate = x.PaymentDate ?? x.DueDate, x.PaymentDate, CreationDate = (DateTime?)x.CreationDate, x.CustomerName,
                    OperationProducts = x.Products, x.Status, StatusDescription = ReceiveStatus(x)
                }
            });
        }
    }
}

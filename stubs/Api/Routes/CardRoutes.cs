// Stand-in for the bank's REST API: the Card routes (card list, activation, block and unblock, card PIN, the
// SMS code that lets a received card be activated, binding an unnamed card) and the card holder's account.
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PRIBETRO.Stubs.Api
{
    /// <summary>
    /// A prepaid card. SubType is the app's CardSubType (0 named, 1 unnamed), Status its CardStatus (0 inactive,
    /// 1 active); Pin is the card PIN in clear (null: none yet). An unnamed card has no Holder and no
    /// PersonGroupId until it is bound.
    /// </summary>
    public class Card
    {
        public string IdentifierCard { get; set; }
        public long? PersonGroupId { get; set; }
        public int SubType { get; set; }
        public int Status { get; set; }
        public bool IsBlocked { get; set; }
        public int? BlockReason { get; set; }
        public string Pin { get; set; }
        public string PanLastDigits { get; set; }
        public decimal LimitValue { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public DateTime? UnlockedDate { get; set; }
        public DateTime? LastBlockedDate { get; set; }
        public CardHolder Holder { get; set; }
        public string Phone { get; set; }
        public string Mail { get; set; }
        public List<CardAction> Actions { get; set; } = new List<CardAction>();

        /// <summary>
        /// The last SMS code sent for this card; TokenValidated once it was confirmed (until the PIN is set).
        /// </summary>
        [JsonIgnore] public string Token { get; set; }
        [JsonIgnore] public DateTime TokenExpiresAt { get; set; }
        [JsonIgnore] public bool TokenValidated { get; set; }
    }

    /// <summary>
    /// Gender and MaritalStatus are the app's GenderType and MaritalStatusType.
    /// </summary>
    public class CardHolder
    {
        public string TaxNumber { get; set; }
        public string FullName { get; set; }
        public string MotherName { get; set; }
        public string Nationality { get; set; }
        public string IdentityDocument { get; set; }
        public int Gender { get; set; }
        public int MaritalStatus { get; set; }
        public DateTime BirthDate { get; set; }
    }

    /// <summary>
    /// A request made on a card: Action is the app's CardActionType (0 change PIN, 1 activate, 2 block,
    /// 3 unblock), Status its CardActionStatus (0 created, 1 processed, 2 error, 3 still processing).
    /// </summary>
    public class CardAction
    {
        public int Action { get; set; }
        public int Status { get; set; }
        public DateTime Date { get; set; }
    }

    public partial class Store
    {
        public List<Card> Cards { get; set; }
    }
}

namespace PRIBETRO.Stubs.Api.Routes
{
    public static class CardRoutes
    {
        const int Active = 1, Unnamed = 1;
        const int ChangePin = 0, Activate = 1, Block = 2, Unblock = 3;
        const int Processed = 1, Processing = 3;

        static readonly string[] ActionNames = { "alteração de senha", "ativação", "bloqueio", "desbloqueio" };

        public static void Map(WebApplication app, Store store)
        {
            store.Cards = store.Section<Card>("cards");

            Http.Post(app, store, "/Card/GetCardList", GetCardList);
            Http.Post(app, store, "/Card/GetCardByIdentifier", GetCardByIdentifier, session: false);
            Http.Post(app, store, "/Card/GetCardInformationByIdentifier", GetCardInformationByIdentifier, session: false);
            Http.Post(app, store, "/Card/GetPinCardActiveByIdentifierCard", GetPinCardActiveByIdentifierCard, session: false);
            Http.Post(app, store, "/Card/GetCardActionStatus", GetCardActionStatus, session: false);
            Http.Post(app, store, "/Card/ActivateCard", ActivateCard, session: false);
            Http.Post(app, store, "/Card/BlockCard", BlockCard);
            Http.Post(app, store, "/Card/UnblockCard", UnblockCard);
            Http.Post(app, store, "/Card/ChangePinCard", ChangePinCard, session: false);
            Http.Post(app, store, "/Card/GenerateCardToken", GenerateCardToken, session: false);
            Http.Post(app, store, "/Card/GetCardHolderContactByTokenAndIdentifier", GetCardHolderContactByTokenAndIdentifier, session: false);
            Http.Post(app, store, "/Card/ValidateCardToken", ValidateCardToken, session: false);
            Http.Post(app, store, "/Card/VerifyCardIsBound", VerifyCardIsBound, session: false);
            Http.Post(app, store, "/Card/BindUnnamedCard", BindUnnamedCard, session: false);
            Http.Post(app, store, "/Accounts/GetAccountByIdentifierCardAndTaxNumber", GetAccountByIdentifierCardAndTaxNumber, session: false);
        }

        static Card FindCard(Req r)
        {
            var id = Store.Digits(r.Str("IdentifierCard"));
            return r.Store.Cards.FirstOrDefault(c => c.IdentifierCard == id) ?? throw new ApiError("Cartão não encontrado.");
        }

        /// <summary>
        /// The card of the group the body names, which the signed-in user must belong to.
        /// </summary>
        static Card OwnCard(Req r)
        {
            var group = r.Group();
            var card = FindCard(r);
            if (card.PersonGroupId != group.Id)
                throw new ApiError("Cartão não encontrado para este cliente.");
            return card;
        }

        /// <summary>
        /// Routes open before sign-in act on a card only for a signed-in member of its group or after the SMS
        /// code sent for it was confirmed.
        /// </summary>
        static void CheckAccess(Req r, Card card)
        {
            if (card.TokenValidated)
                return;
            var header = r.Http.Request.Headers.Authorization.ToString();
            var user = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? r.Store.CheckSession(header.Substring(7).Trim()) : null;
            if (user == null || card.PersonGroupId == null || !user.Groups.Any(m => m.PersonGroupId == card.PersonGroupId))
                throw new ApiError("Confirme o código enviado por SMS para continuar.");
        }

        /// <summary>
        /// A PIN as the app sends it (Base64 of its UTF-8 text), in clear; null when absent.
        /// </summary>
        static string DecodePin(string base64)
        {
            if (string.IsNullOrEmpty(base64))
                return null;
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
            }
            catch (FormatException)
            {
                throw new ApiError("Senha inválida.");
            }
        }

        static void CheckPin(Card card, string base64)
        {
            if (card.Pin == null || DecodePin(base64) != card.Pin)
                throw new ApiError("Senha do cartão incorreta.");
        }

        static void CheckNotProcessing(Card card, int action)
        {
            if (card.Actions.Any(a => a.Action == action && a.Status == Processing))
                throw new ApiError($"Já existe uma solicitação de {ActionNames[action]} em processamento.");
        }

        static void Done(Card card, int action)
        {
            card.Actions.Add(new CardAction { Action = action, Status = Processed, Date = DateTime.Now });
        }

        static string Info(Card card)
        {
            var state = card.Status != Active ? "Aguardando ativação" : card.IsBlocked ? "Bloqueado" : "Ativo";
            return $"Final {card.PanLastDigits} - {state}";
        }

        /// <summary>
        /// The card as the app's Models.Card.CardModel, with the business unit and wallet of its group.
        /// </summary>
        static object CardModel(Store s, Card card)
        {
            var group = card.PersonGroupId == null ? null : s.Group(card.PersonGroupId.Value);
            return new
            {
                card.IdentifierCard,
                BusinessUnit = new
                {
                    Id = group?.BusinessUnitId ?? 1,
                    PrimaryBusinessUnit = new { Id = group?.PrimaryBusinessUnitId ?? 1 },
                    Wallet = new { Id = group?.WalletId ?? 1 }
                },
                card.Status,
                card.SubType
            };
        }

        static string Json(object value) => JsonSerializer.Serialize(value, Http.Json);

        static object GetCardList(Req r)
        {
            var group = r.Store.GroupOf(r.User, r.Long("id"));
            var cards = r.Store.Cards.Where(c => c.PersonGroupId == group.Id).Select(c => new
            {
                c.IdentifierCard,
                c.Holder?.FullName,
                Info = Info(c),
                c.Status,
                c.SubType,
                c.IsBlocked
            }).ToList();
            return Http.Ok(new { CardInfoList = cards });
        }

        static object GetCardByIdentifier(Req r)
        {
            var card = FindCard(r);
            return Http.Ok(message: Json(CardModel(r.Store, card)));
        }

        static object GetCardInformationByIdentifier(Req r)
        {
            var card = FindCard(r);
            return Http.Ok(message: Json(new
            {
                Card = CardModel(r.Store, card),
                card.PanLastDigits,
                card.LimitValue,
                card.ExpirationDate,
                card.UnlockedDate,
                card.LastBlockedDate
            }));
        }

        /// <summary>
        /// The card's PIN state (the PIN itself is never sent); a card with no PIN answers a failure.
        /// </summary>
        static object GetPinCardActiveByIdentifierCard(Req r)
        {
            var card = FindCard(r);
            if (card.Pin == null)
                throw new ApiError("O cartão ainda não tem senha cadastrada.");
            return Http.Ok(message: Json(new { Card = CardModel(r.Store, card), Status = 1, IsActive = true }));
        }

        /// <summary>
        /// The state of the last request of this kind on the card; with none, nothing is pending (processed).
        /// </summary>
        static object GetCardActionStatus(Req r)
        {
            var card = FindCard(r);
            var action = r.Int("Action");
            var last = card.Actions.LastOrDefault(a => a.Action == action);
            var status = last?.Status ?? Processed;
            var description = status == Processing
                ? $"Solicitação de {ActionNames[action]} em processamento."
                : last == null ? "Nenhuma solicitação pendente." : $"Solicitação de {ActionNames[action]} concluída.";
            return Http.Ok(new { Status = status, ResultDescription = description });
        }

        static object ActivateCard(Req r)
        {
            var card = FindCard(r);
            CheckAccess(r, card);
            if (card.Status == Active)
                throw new ApiError("Este cartão já está ativo.");
            if (card.Holder == null)
                throw new ApiError("Vincule o cartão a um titular antes de ativá-lo.");
            CheckNotProcessing(card, Activate);
            card.Status = Active;
            Done(card, Activate);
            return Http.Ok(message: "Cartão ativado.");
        }

        static object BlockCard(Req r)
        {
            var card = OwnCard(r);
            if (card.Status != Active || card.IsBlocked)
                throw new ApiError("Só um cartão ativo e desbloqueado pode ser bloqueado.");
            CheckNotProcessing(card, Block);
            CheckPin(card, r.Str("Pin"));
            card.IsBlocked = true;
            card.BlockReason = r.Int("ReasonCode");
            card.LastBlockedDate = DateTime.Now;
            Done(card, Block);
            return Http.Ok(message: "Cartão bloqueado.");
        }

        static object UnblockCard(Req r)
        {
            var card = OwnCard(r);
            if (!card.IsBlocked)
                throw new ApiError("O cartão não está bloqueado.");
            CheckNotProcessing(card, Unblock);
            CheckPin(card, r.Str("Pin"));
            card.IsBlocked = false;
            card.BlockReason = null;
            card.UnlockedDate = DateTime.Now;
            Done(card, Unblock);
            return Http.Ok(message: "Cartão desbloqueado.");
        }

        /// <summary>
        /// Creates the PIN of a card that has none, or changes it given the current one; 4 digits, confirmed.
        /// </summary>
        static object ChangePinCard(Req r)
        {
            var card = FindCard(r);
            CheckAccess(r, card);
            if (card.Status != Active)
                throw new ApiError("Ative o cartão antes de cadastrar a senha.");
            CheckNotProcessing(card, ChangePin);
            if (card.Pin != null)
                CheckPin(card, r.Str("CurrentPin"));
            var pin = DecodePin(r.Str("Pin"));
            if (pin == null || pin.Length != 4 || !pin.All(char.IsDigit))
                throw new ApiError("A senha do cartão deve ter 4 dígitos.");
            if (pin != DecodePin(r.Str("PinCheck")))
                throw new ApiError("A confirmação não confere com a nova senha.");
            card.Pin = pin;
            card.TokenValidated = false;
            Done(card, ChangePin);
            return Http.Ok(message: "Senha do cartão cadastrada.");
        }

        /// <summary>
        /// Sends a 6-digit code by SMS to the phone typed (or, with none, the holder's) for a card not yet
        /// active; confirming it lets the card be bound, activated and given a PIN before sign-in.
        /// </summary>
        static object GenerateCardToken(Req r)
        {
            var s = r.Store;
            var card = FindCard(r);
            if (card.Status == Active)
                throw new ApiError("Este cartão já está ativo.");
            var phone = Store.Digits(r.Str("CellPhone"));
            if (phone.Length == 0)
                phone = Store.Digits(card.Phone);
            if (phone.Length == 10 || phone.Length == 11)
                phone = "55" + phone;
            if (phone.Length < 12)
                throw new ApiError("Informe um número de celular válido.");

            card.Token = Store.RandomDigits(6);
            card.TokenExpiresAt = DateTime.Now + s.TokenLifetime;
            card.TokenValidated = false;
            s.Sms(phone, $"Seu código para ativar o cartão final {card.PanLastDigits} é {card.Token}. Não o informe a ninguém.", card.Token);
            return Http.Ok(message: "Código enviado por SMS para " + Store.MaskPhone(phone) + ".");
        }

        static void CheckToken(Card card, string code)
        {
            if (card.Token == null || string.IsNullOrEmpty(code) || card.Token != code.Trim())
                throw new ApiError("Código inválido. Confira o código recebido por SMS.");
            if (card.TokenExpiresAt < DateTime.Now)
                throw new ApiError("Código expirado. Solicite um novo código.");
        }

        /// <summary>
        /// The holder and contact of the card, for whoever holds the code sent for it (the code stays valid).
        /// </summary>
        static object GetCardHolderContactByTokenAndIdentifier(Req r)
        {
            var s = r.Store;
            var card = FindCard(r);
            CheckToken(card, r.Str("Token"));
            if (card.Holder == null)
                throw new ApiError("Este cartão ainda não tem titular.");
            var h = card.Holder;
            var group = card.PersonGroupId == null ? null : s.Group(card.PersonGroupId.Value);
            return Http.Ok(message: Json(new
            {
                CardHolder = new
                {
                    BusinessUnit = new { Id = group?.BusinessUnitId ?? 1 },
                    h.TaxNumber, h.Nationality, h.MotherName, h.Gender, h.FullName, h.BirthDate, h.MaritalStatus
                },
                card.Mail,
                card.Phone
            }));
        }

        static object ValidateCardToken(Req r)
        {
            var card = FindCard(r);
            CheckToken(card, r.Str("VerificationCode"));
            card.Token = null;
            card.TokenValidated = true;
            return Http.Ok(message: "Código confirmado.");
        }

        static object VerifyCardIsBound(Req r)
        {
            var card = FindCard(r);
            if (card.Holder == null)
                throw new ApiError("O cartão ainda não está vinculado.");
            return Http.Ok(message: "Cartão vinculado.");
        }

        /// <summary>
        /// Binds an unnamed card to the holder typed in the app; the card goes to the account of the holder's
        /// tax number.
        /// </summary>
        static object BindUnnamedCard(Req r)
        {
            var s = r.Store;
            var card = FindCard(r);
            if (card.SubType != Unnamed)
                throw new ApiError("Só um cartão não nomeado pode ser vinculado.");
            if (card.Holder != null)
                throw new ApiError("Este cartão já está vinculado.");
            CheckAccess(r, card);

            var holder = r.Get("CardHolder") is JsonElement h ? new Fields(h) : new Fields(default);
            var contact = r.Get("CardHolderContact") is JsonElement c ? new Fields(c) : new Fields(default);
            var taxNumber = Store.Digits(holder.Str("HolderTaxNumber"));
            var group = s.PersonGroups.FirstOrDefault(g => g.TaxNumber == taxNumber && taxNumber.Length > 0)
                ?? throw new ApiError("O titular do cartão não possui conta.");
            if (string.IsNullOrWhiteSpace(holder.Str("FullName")))
                throw new ApiError("Informe o nome completo do titular.");

            card.Holder = new CardHolder
            {
                TaxNumber = taxNumber,
                FullName = holder.Str("FullName").Trim(),
                MotherName = holder.Str("MotherName"),
                Nationality = holder.Str("Nationality"),
                IdentityDocument = holder.Str("IdentityDocument"),
                Gender = holder.Int("Gender"),
                MaritalStatus = holder.Int("MaritalStatus"),
                BirthDate = holder.Date("BirthDate") ?? default
            };
            card.Phone = Store.Digits(contact.Str("Phone"));
            card.Mail = contact.Str("Mail");
            card.PersonGroupId = group.Id;
            return Http.Ok(message: "Cartão vinculado.");
        }

        /// <summary>
        /// The account of the tax number, which must be the card holder's when the card has one.
        /// </summary>
        static object GetAccountByIdentifierCardAndTaxNumber(Req r)
        {
            var s = r.Store;
            var card = FindCard(r);
            var taxNumber = Store.Digits(r.Str("TaxNumber"));
            if (card.Holder != null && card.Holder.TaxNumber != taxNumber)
                throw new ApiError("O CPF informado não é do titular do cartão.");
            var group = s.PersonGroups.FirstOrDefault(g => g.TaxNumber == taxNumber && taxNumber.Length > 0)
                ?? throw new ApiError("O titular do cartão não possui conta.");
            var account = s.AccountOf(group);
            return Http.Ok(new { Account = new { account.Bank, account.BankBranch, account.BankAccount, account.BankAccountDigit } });
        }
    }
}

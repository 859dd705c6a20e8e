// Stand-in for the bank's REST API: users and devices (device authorization, login, passwords, new accounts).
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace PRIBETRO.Stubs.Api.Routes
{
    public static class UserRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
            Http.Post(app, store, "/UserAuthorization/GenerateUserAuthorization", GenerateUserAuthorization, session: false);
            Http.Post(app, store, "/UserAuthorization/ValidateAuthCode", ValidateAuthCode, session: false);
            Http.Post(app, store, "/User/Login", Login, session: false);
            Http.Post(app, store, "/User/ValidateLogin", r => Http.Ok(message: "Sessão válida."));
            Http.Post(app, store, "/User/ChangePassword", ChangePassword);
            Http.Post(app, store, "/User/GenerateNewPassword", GenerateNewPassword, session: false);
            Http.Post(app, store, "/User/CreateAccount", CreateAccount, session: false);
            Http.Post(app, store, "/User/CreateUser", CreateUser, session: false);
            Http.Post(app, store, "/User/GetUserGeneric", GetUserGeneric, session: false);
            Http.Post(app, store, "/Payment/CheckPendingAccount", CheckPendingAccount, session: false);
        }

        const string DeviceNotAuthorized = "Este aparelho não está autorizado para este CPF. Procure a central de atendimento.";

        static bool IsAuthorizedDevice(Store s, string login, string authCode)
        {
            return s.DeviceAuthorizations.Any(d => d.Login == login && d.AuthCode == authCode);
        }

        /// <summary>
        /// Registers the code the app made for this device and login; the user is told by SMS.
        /// </summary>
        static object GenerateUserAuthorization(Req r)
        {
            var s = r.Store;
            var user = s.FindUser(r.Str("Login")) ?? throw new ApiError("CPF não cadastrado.");
            var code = r.Str("AuthCode");
            if (string.IsNullOrWhiteSpace(code))
                throw new ApiError("Código do aparelho não informado.");
            var device = string.IsNullOrWhiteSpace(r.Str("DeviceName")) ? "novo aparelho" : r.Str("DeviceName");

            s.DeviceAuthorizations.RemoveAll(d => d.Login == user.Login && d.AuthCode == code);
            s.DeviceAuthorizations.Add(new DeviceAuthorization
            {
                Login = user.Login, AuthCode = code, DeviceName = device, DeviceVersion = r.Str("DeviceVersion"), CreationDate = DateTime.Now
            });
            s.Sms(user.PhoneNumber, $"O aparelho \"{device}\" foi autorizado a acessar sua conta (código {code}). Se não foi você, ligue para a central.", code);
            return Http.Ok(message: "Aparelho autorizado. Toque em Entrar novamente para acessar sua conta.");
        }

        static object ValidateAuthCode(Req r)
        {
            var user = r.Store.FindUser(r.Str("Login")) ?? throw new ApiError("CPF não cadastrado.");
            if (!IsAuthorizedDevice(r.Store, user.Login, r.Str("AuthCode")))
                throw new ApiError(DeviceNotAuthorized);
            return Http.Ok(message: "Aparelho autorizado.");
        }

        static object Login(Req r)
        {
            var s = r.Store;
            var user = s.FindUser(r.Str("SocialSecurity"));
            if (user == null || user.Password != r.Str("Pwd"))
                throw new ApiError("CPF ou senha inválidos.");
            if (user.Locked)
                throw new ApiError("Usuário bloqueado. Procure a central de atendimento.");
            if (!IsAuthorizedDevice(s, user.Login, r.Str("AuthCode")))
                throw new ApiError(DeviceNotAuthorized);
            if (user.Groups.Count == 0)
                throw new ApiError("Nenhum cliente vinculado a este usuário.");

            return Http.Ok(new
            {
                User = new
                {
                    SocialSecurity = user.Login,
                    TokenCode = s.OpenSession(user),
                    user.Name,
                    user.WasPwdChanged,
                    PersonGroups = PersonGroupModels(s, user)
                }
            });
        }

        /// <summary>
        /// The user's person groups as the app's PersonGroupModel, each with its first account.
        /// </summary>
        static IEnumerable<object> PersonGroupModels(Store s, User user)
        {
            return user.Groups.Select(m => s.Group(m.PersonGroupId)).Where(g => g != null).Select(g =>
            {
                var a = s.AccountOf(g);
                return new
                {
                    PersonGroupId = g.Id, g.Name, g.TaxNumber, g.BusinessUnitId, g.IsCompany, IsLocked = false,
                    a.Bank, a.BankBranch, a.BankAccount, a.BankAccountDigit, g.PrimaryBusinessUnitId, g.WalletId
                };
            }).ToList();
        }

        static void CheckNewPassword(string password, string confirmation)
        {
            if (password != confirmation)
                throw new ApiError("A confirmação não confere com a nova senha.");
            if (password == null || !Regex.IsMatch(password, "^[a-zA-Z0-9]{6,}$"))
                throw new ApiError("A senha deve ter ao menos 6 letras ou números.");
        }

        static object ChangePassword(Req r)
        {
            var user = r.User;
            if (r.Str("OldPwd") != user.Password)
                throw new ApiError("Senha atual incorreta.");
            var password = r.Str("NewPwd");
            CheckNewPassword(password, r.Str("NewPwdConfirm"));
            if (password == user.Password)
                throw new ApiError("A nova senha deve ser diferente da atual.");

            user.Password = password;
            user.WasPwdChanged = true;
            return Http.Ok(message: "Senha alterada com sucesso.");
        }

        /// <summary>
        /// Sends a new temporary password by SMS. The app posts {n, t, c} from PasswordReset and
        /// {login, personGroupType} after creating an account.
        /// </summary>
        static object GenerateNewPassword(Req r)
        {
            var s = r.Store;
            var user = s.FindUser(r.Str("n", "login")) ?? throw new ApiError("CPF não cadastrado.");
            var authCode = r.Str("c");
            if (!string.IsNullOrEmpty(authCode) && !IsAuthorizedDevice(s, user.Login, authCode))
                throw new ApiError(DeviceNotAuthorized);

            SendPassword(s, user);
            foreach (var token in s.Sessions.Where(x => x.Value.Login == user.Login).Select(x => x.Key).ToList())
                s.Sessions.Remove(token);
            return Http.Ok(new { Payload = (string)null }, "Enviamos uma nova senha por SMS para o celular cadastrado.");
        }

        static void SendPassword(Store s, User user)
        {
            user.Password = Store.RandomDigits(6);
            user.WasPwdChanged = false;
            s.Sms(user.PhoneNumber, $"Sua senha de acesso é {user.Password}. Você deverá trocá-la no primeiro acesso.", user.Password);
        }

        static User NewUser(Store s, string login, string name, string phone, string mail, string password, bool wasPwdChanged, IEnumerable<PersonGroup> groups)
        {
            var user = new User
            {
                UserId = s.NextId(), Login = login, Name = name, PhoneNumber = phone, Mail = mail, Password = password,
                WasPwdChanged = wasPwdChanged, Groups = groups.Select(g => new Membership { PersonGroupId = g.Id }).ToList()
            };
            s.Users.Add(user);
            return user;
        }

        static bool IsCpf(string cpf)
        {
            if (cpf.Length != 11 || cpf.Distinct().Count() == 1)
                return false;
            for (int n = 9; n <= 10; n++)
            {
                int sum = 0;
                for (int i = 0; i < n; i++)
                    sum += (cpf[i] - '0') * (n + 1 - i);
                if (cpf[n] - '0' != sum * 10 % 11 % 10)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Activation code (sent by SMS with money transferred to a phone without account) → the account to
        /// create. The outer reply carries the inner one as a JSON string in Payload.
        /// </summary>
        static object CheckPendingAccount(Req r)
        {
            var s = r.Store;
            var code = r.Str("Codigo");
            var found = s.PendingTransfers.FirstOrDefault(p => p.Code == code && p.ToPersonGroupId == null);
            if (found == null)
                return Http.Ok(new { Payload = Http.Fail("Código de ativação inválido ou já utilizado.").ToJsonString(Http.Json) });

            var pending = s.PendingTransfers.Where(p => p.PhoneNumber == found.PhoneNumber && p.ToPersonGroupId == null).ToList();
            var inner = Http.Ok(new
            {
                Payload = new
                {
                    TransferValue = pending.Sum(p => p.Value).ToString("0.00", CultureInfo.InvariantCulture),
                    found.PhoneNumber,
                    PendingInternalTransferIds = pending.Select(p => p.Id).ToArray()
                }
            });
            return Http.Ok(new { Payload = inner.ToJsonString(Http.Json), s.Group(found.FromPersonGroupId)?.BusinessUnitId });
        }

        /// <summary>
        /// Opens an account (person group, account and user) for a CPF; the money waiting for the phone is
        /// credited to it and the access password is sent by SMS.
        /// </summary>
        static object CreateAccount(Req r)
        {
            var s = r.Store;
            var taxNumber = Store.Digits(r.Str("TaxNumber"));
            var name = r.Str("Name")?.Trim();
            var phone = Store.Digits(r.Str("PhoneNumber"));
            if (!IsCpf(taxNumber))
                throw new ApiError("CPF inválido.");
            if (string.IsNullOrEmpty(name))
                throw new ApiError("Informe o nome completo.");
            if (phone.Length < 11)
                throw new ApiError("Número de celular inválido.");
            if (s.FindUser(taxNumber) != null)
                throw new ApiError("Já existe um usuário para este CPF.");

            var group = s.PersonGroups.FirstOrDefault(g => g.TaxNumber == taxNumber) ?? s.NewPersonGroup(name, taxNumber, false, r.Long("BusinessUnitId"));
            var account = s.AccountOf(group);
            foreach (var p in s.PendingTransfers.Where(p => p.PhoneNumber == phone && p.ToPersonGroupId == null))
            {
                p.ToPersonGroupId = group.Id;
                s.Post(account, new Entry
                {
                    Value = p.Value, Description = "Transferência recebida por SMS", Name = s.Group(p.FromPersonGroupId)?.Name,
                    Details = "Transferência por SMS", Type = 6, FilterType = 9, OperationType = 13
                });
            }
            SendPassword(s, NewUser(s, taxNumber, name, phone, null, null, false, new[] { group }));

            var message = "Conta criada. Enviamos sua senha de acesso por SMS.";
            return Http.Ok(new { Payload = new { Success = true, Message = message }, group.BusinessUnitId }, message);
        }

        /// <summary>
        /// Creates the user of a card holder with the password typed in the app, with access to the groups of
        /// AccountsTaxNumber (or a new group and account for the CPF).
        /// </summary>
        static object CreateUser(Req r)
        {
            var s = r.Store;
            var login = Store.Digits(r.Str("Login", "SocialSecurity"));
            if (!IsCpf(login))
                throw new ApiError("CPF inválido.");
            if (s.FindUser(login) != null)
                throw new ApiError("Já existe um usuário para este CPF.");
            var password = r.Str("Password");
            CheckNewPassword(password, r.Str("PasswordConfirm"));
            var name = r.Str("Name")?.Trim();
            if (string.IsNullOrEmpty(name))
                throw new ApiError("Informe o nome completo.");

            var groups = r.Strings("AccountsTaxNumber").Select(t => s.PersonGroups.FirstOrDefault(g => g.TaxNumber == Store.Digits(t)))
                .Where(g => g != null).Distinct().ToList();
            if (groups.Count == 0)
                groups.Add(s.NewPersonGroup(name, login, false, r.Long("BusinessUnitId")));
            NewUser(s, login, name, Store.Digits(r.Str("Cellphone")), r.Str("Mail"), password, true, groups);
            return Http.Ok(message: "Usuário criado com sucesso.");
        }

        /// <summary>
        /// The user of LoginToQuery as the app's UserModel, serialized into the User string.
        /// </summary>
        static object GetUserGeneric(Req r)
        {
            var s = r.Store;
            var user = s.FindUser(r.Str("LoginToQuery", "SocialSecurity")) ?? throw new ApiError("Usuário não encontrado.");
            var model = new
            {
                SocialSecurity = user.Login,
                PersonGroupId = user.Groups.FirstOrDefault()?.PersonGroupId ?? 0,
                user.UserId, user.Name, user.PhoneNumber, user.Mail, user.WasPwdChanged, user.Locked,
                PersonGroups = PersonGroupModels(s, user)
            };
            return Http.Ok(new { User = JsonSerializer.Serialize(model, Http.Json) });
        }
    }
}

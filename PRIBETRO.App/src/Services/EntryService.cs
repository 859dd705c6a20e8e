/*
 * Requests statement entries for the signed-in user's account: either a list filtered by dates and
 * type, or the details of one entry. Each call adds the login, person group and bank account
 * fields from LoginProvider to its own parameters. It posts them through RestService.HttpPost and
 * deserializes the JSON reply. GetEntryAsync picks one of three parameter sets before sending.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Extract;
using PRIBETRO.App.Models.Extract.Json;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace PRIBETRO.App.Services
{
    public static class EntryService
    {
        private static JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Local,
        };

        #region [ Get Entry Details ]

        public async static Task<JsonGetEntryDetails> GetEntryDetailsAsync(long internalIdentifier)
        {
            // The caller's internalIdentifier is sent under the name ApplicationIdentifier.
            string jsonData = JsonConvert.SerializeObject(new
            {
                ApplicationIdentifier = internalIdentifier,
                Login = LoginProvider.SocialSecurity,
                PersonGroupId = LoginProvider.CurrentPersonGroupId,
                Bank = LoginProvider.Bank,
                BankBranch = LoginProvider.BankBranch,
                BankAccount = LoginProvider.BankAccount,
                BankAccountDigit = LoginProvider.BankAccountDigit
            }, JsonSerializerSettings);

            string result =  await RestService.HttpPost("/Entry/GetEntryDetails", jsonData);
            return JsonConvert.DeserializeObject<JsonGetEntryDetails>(result);
        }
        #endregion [ Get Entry Details ]

        #region [ Get Entry ]

        public async static Task<JsonGetEntry> GetEntryAsync(bool defaultFilter, ExtractListFilter filter)
        {
            // Default parameters set both dates to the current moment and the type to Unknown. The
            // filter is not read on this path, so it may be null when defaultFilter is true.
            var param = new
            {
                Login = LoginProvider.SocialSecurity,
                FinalDate = DateTime.Now,
                InitialDate = DateTime.Now,
                TypeFilter = TypeFilterTypeExtract.Unknown,
                PersonGroupId = LoginProvider.CurrentPersonGroupId,
                Bank = LoginProvider.Bank,
                BankBranch = LoginProvider.BankBranch,
                BankAccount = LoginProvider.BankAccount,
                BankAccountDigit = LoginProvider.BankAccountDigit

            };

            if (defaultFilter == false)
            {
                // Reassigning param compiles only because each anonymous object here has the same
                // property names, types and order, so all three share one type. Adding, renaming
                // or reordering a property in just one of them breaks the build.
                param = new
                {
                    Login = LoginProvider.SocialSecurity,
                    FinalDate = filter.FinalDate,
                    InitialDate = filter.InicialDate,
                    TypeFilter = filter.TypeFilter,
                    PersonGroupId = LoginProvider.CurrentPersonGroupId,
                    Bank = LoginProvider.Bank,
                    BankBranch = LoginProvider.BankBranch,
                    BankAccount = LoginProvider.BankAccount,
                    BankAccountDigit = LoginProvider.BankAccountDigit
                };

                // AllCredit and AllDebit are sent as Unknown together with the caller's dates. For
                // example, an AllDebit filter with its own date range sends TypeFilter Unknown and
                // that same range. Any other type is sent unchanged.
                if (filter.TypeFilter == TypeFilterTypeExtract.AllCredit || filter.TypeFilter == TypeFilterTypeExtract.AllDebit)
                {
                    param = new
                    {
                        Login = LoginProvider.SocialSecurity,
                        FinalDate = filter.FinalDate,
                        InitialDate = filter.InicialDate,
                        TypeFilter = TypeFilterTypeExtract.Unknown,
                        PersonGroupId = LoginProvider.CurrentPersonGroupId,
                        Bank = LoginProvider.Bank,
                        BankBranch = LoginProvider.BankBranch,
                        BankAccount = LoginProvider.BankAccount,
                        BankAccountDigit = LoginProvider.BankAccountDigit
                    };
                }
            }

            // Serialization uses local time-zone handling, so the chosen dates are written as
            // local times.
            string jsonData = JsonConvert.SerializeObject(param, JsonSerializerSettings);
            string result = await RestService.HttpPost("/Entry/GetEntry", jsonData);
            return JsonConvert.DeserializeObject<JsonGetEntry>(result);
        }
        #endregion [ Get Entry ]
    }
}

using System.Collections.Generic;
using PRIBETRO.App.Models.PersonGroup;

namespace PRIBETRO.App.Code
{
    /// <summary>
    /// The signed-in user's session: token, login, person groups and the group and bank account in
    /// use.
    /// </summary>
    public static class LoginProvider
    {
        /// <summary>
        /// These values are static and shared by the whole process. Nothing in this class clears
        /// them; each setter only overwrites.
        /// </summary>
        public static string Token { get; private set; }
        public static string SocialSecurity { get; private set; }
        public static string Name { get; private set; }
        /// <summary>
        /// Stores the caller's list reference, so later changes to that list show through here.
        /// </summary>
        public static List<PersonGroupModel> PersonGroups { get; private set; }
        /// <summary>
        /// 0 means no current group, because a null id is stored as 0.
        /// </summary>
        public static long CurrentPersonGroupId { get; private set; }
        public static string CurrentNamePersonGroup { get; private set; }
        public static string CurrentTaxNumberPersonGroup { get; private set; }
        public static string Bank { get; private set; }
        public static string BankBranch { get; private set; }
        public static string BankAccount { get; private set; }
        public static string BankAccountDigit { get; private set; }

        public static void SetLoginToken(string token) => Token = token;
        public static void SetSocialSecurity(string socialSecurity) => SocialSecurity = socialSecurity;
        public static void SetName(string name) => Name = name;
        public static void SetPersonGroups(List<PersonGroupModel> personGroups) => PersonGroups = personGroups;
        /// <summary>
        /// Null and 0 both end up as 0, so callers cannot tell a cleared group from one whose id is
        /// 0.
        /// </summary>
        public static void SetCurrentPersonGroupId(long? personGroupId) => CurrentPersonGroupId = personGroupId ?? 0;
        public static void SetCurrentNamePersonGroup(string name) => CurrentNamePersonGroup = name;
        public static void SetCurrentTaxNumberPersonGroup(string taxNumber) => CurrentTaxNumberPersonGroup = taxNumber;

        /// <summary>
        /// Replaces all four fields at once. Pass every part, since a null argument overwrites the
        /// previous value.
        /// </summary>
        public static void SetCurrentBankInfos(string bank, string bankBranch, string bankAccount, string bankAccountDigit)
        {
            Bank = bank;
            BankBranch = bankBranch;
            BankAccount = bankAccount;
            BankAccountDigit = bankAccountDigit;
        }
    }
}

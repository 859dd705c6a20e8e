/*
 * User and login data types: the full user record, a create-account result, the first-access
 * password change input and the login payload. UserModel and LoginModel both carry
 * PersonGroupModel lists and an external login authorization, and LoginModel adds white-label and
 * auth code fields.
 */
using System.Collections.Generic;
using PRIBETRO.App.Models.PersonGroup;

namespace PRIBETRO.App.Models.User
{
    public class UserModel
    {
        public string SocialSecurity { get; set; }
        /// <summary>
        /// Read-only and always equal to SocialSecurity, so changing SocialSecurity also changes
        /// Login.
        /// </summary>
        public string Login => this.SocialSecurity;
        public long PersonGroupId { get; set; }
        public long? UserId { get; set; }
        public string Pwd { get; set; }
        public string LastLogonIp { get; set; }
        public string TokenCode { get; set; }
        public bool WasPwdChanged { get; set; }
        public bool Locked { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string Mail { get; set; }
        public bool IsMaster { get; set; }
        public List<PersonGroupModel> PersonGroups { get; set; }
        public string ExternalLoginAuthorization { get; set; }
    }

    /// <summary>
    /// Result of account creation as a success flag and a message.
    /// </summary>
    public class CreateAccountReturn
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Password change on first access: the old password plus the new password and its
    /// confirmation.
    /// </summary>
    public class FirstAccessModel
    {
        public string SocialSecurity { get; set; }
        public string NewPwd { get; set; }
        public string NewPwdConfirm { get; set; }
        public string OldPwd { get; set; }
    }

    public class LoginModel
    {
        public string SocialSecurity { get; set; }
        public string Pwd { get; set; }
        public string TokenCode { get; set; }
        public string Name { get; set; }
        public bool WasPwdChanged { get; set; }
        public List<PersonGroupModel> PersonGroups { get; set; }
        public string ExternalLoginAuthorization { get; set; }
        public string Whitelabel { get; set; }
        public string AuthCode { get; set; }
    }
}

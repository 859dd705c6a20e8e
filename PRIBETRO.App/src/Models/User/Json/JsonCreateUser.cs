/*
 * Create-user request with identity, login, password and confirmation, contact data, profile ids
 * and account tax numbers. PersonGroupId and UserId are nullable and can be left null. Both
 * business unit ids are plain longs that default to zero when unset.
 */
using System.Collections.Generic;

namespace PRIBETRO.App.Models.User.Json
{
    public class JsonCreateUser
    {
        public string SocialSecurity { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string PasswordConfirm { get; set; }
        public string Cellphone { get; set; }
        public string Mail { get; set; }
        public string Name { get; set; }
        public List<long> ProfilesId { get; set; }

        public long? PersonGroupId { get; set; }
        public long? UserId { get; set; }

        public List<string> AccountsTaxNumber { get; set; }
        public long BusinessUnitId { get; set; }
        public long PrimaryBusinessUnitId { get; set; }
    }
}

/*
 * Maps the UserAuthorization SQLite table, which holds auth codes tied to a social security value,
 * with optional device and version details.
 */
using SQLite;

namespace PRIBETRO.App.Tables
{
    [Table("UserAuthorization")]
    class UserAuthorization
    {
        /// <summary>
        /// SQLite assigns this id on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement, NotNull, Unique]
        public int UserAuthorizationId { get; set; }

        [NotNull]
        public string SocialSecurity { get; set; }

        public string DeviceName { get; set; }

        [NotNull]
        public string AuthCode { get; set; }

        public string AppVersion { get; set; }

        public string DeviceVersion { get; set; }

    }
}

/*
 * Maps the UserInfo SQLite table. Name, tax number and phone number are each required and unique,
 * so a duplicate insert fails.
 */
using SQLite;

namespace PRIBETRO.App.Tables
{
    [Table("UserInfo")]
    class UserInfo
    {
        [PrimaryKey, AutoIncrement, NotNull, Unique]
        public int Id { get; set; }

        [NotNull, Unique]
        public string Name { get; set; }

        [NotNull, Unique]
        public string TaxNumber { get; set; }

        [NotNull, Unique]
        public string PhoneNumber { get; set; }

    }
}

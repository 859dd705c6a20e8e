/*
 * Maps the DeviceInfo SQLite table, one row per VendorIdentifier. Every column except Hash must be
 * non-null, and Hash may be null but cannot repeat.
 */
using SQLite;

namespace PRIBETRO.App.Tables
{
    [Table("DeviceInfo")]
    public class DeviceInfo
    {
        [NotNull]
        public string Model { get; set; }

        [NotNull]
        public string DeviceName { get; set; }

        [NotNull]
        public string VersionNumber { get; set; }

        [PrimaryKey, NotNull, Unique]
        public string VendorIdentifier { get; set; }

        [NotNull]
        public string Pin { get; set; }

        [Unique]
        public string Hash { get; set; }

    }
}

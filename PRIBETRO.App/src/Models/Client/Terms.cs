/*
 * Terms-of-service state for a person group: whether it is signed, who signed it and a nullable
 * signature date.
 */
using System;

namespace PRIBETRO.App.Models.Client
{
    public class Terms
    {
        public long PersonGroupId { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureUser { get; set; }
        public bool IsSigned { get; set; }
    }
}

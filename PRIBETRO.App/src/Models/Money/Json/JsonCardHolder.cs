/*
 * Holder identity block nested in JsonBindUnnamedCard. Its fields mirror the personal-data part of
 * InputBindUnnamedCardModel and use the same GenderType and MaritalStatusType enums.
 */
using PRIBETRO.App.Code;
using System;

namespace PRIBETRO.App.Models.Money.Json
{
    public class JsonCardHolder
    {
        public string HolderTaxNumber { get; set; }
        public string IdentityDocument { get; set; }
        public string Nationality { get; set; }
        public string MotherName { get; set; }
        public GenderType Gender { get; set; }
        public MaritalStatusType MaritalStatus { get; set; }
        public string FullName { get; set; }
        public DateTime BirthDate { get; set; }
    }
}

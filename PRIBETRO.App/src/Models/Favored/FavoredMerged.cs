/*
 * Merged contact entry with name, number, tax number and ContactType, plus three flags that switch
 * the visibility of two icons and of the tax number.
 */
using PRIBETRO.App.Code;
using PRIBETRO.App.Models.Extract;
using System;
using Xamarin.Forms;

namespace PRIBETRO.App.Models.Favored
{
    public class FavoredMerged
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string TaxNumber { get; set; }
        public ContactType Type { get; set; }
        public bool IsVisibleIconTransferd { get; set; }
        public bool IsVisibleIconFavoredGarriTia { get; set; }
        public bool IsVisibleTaxNumber { get; set; }
    }
}

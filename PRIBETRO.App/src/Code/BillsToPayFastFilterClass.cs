/*
 * Returns a new dictionary of quick filter options for bills to pay, keyed by the integers 1 to 10
 * and valued with localized AppMsg texts. Keys 1, 3, 7 and 10 reuse the labels that BillsToPayType
 * gives to All, Payed, ToWin and Canceled.
 */
using System.Collections.Generic;

namespace PRIBETRO.App.Code
{
    public static class BillsToPayFastFilterClass
    {
        public static Dictionary<int, object> GetFastFilterOptions()
        {
            return new Dictionary<int, object>
            {
                { 1, Resources.AppMsg.APP0144 },
                { 2, Resources.AppMsg.APP0227 },
                { 3, Resources.AppMsg.APP0177 },
                { 4, Resources.AppMsg.APP0214 },
                { 5, Resources.AppMsg.APP0282 },
                { 6, Resources.AppMsg.APP0213 },
                { 7, Resources.AppMsg.APP0209 },
                { 8, Resources.AppMsg.APP0228 },
                { 9, Resources.AppMsg.APP0229 },
                { 10, Resources.AppMsg.APP0178 }
            };
        }
    }
}

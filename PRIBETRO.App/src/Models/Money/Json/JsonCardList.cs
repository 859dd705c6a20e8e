/*
 * Wraps a list of CardModel entries under CardInfoList.
 */
using PRIBETRO.App.Models.Money.Card;
using System.Collections.Generic;

namespace PRIBETRO.App.Models.Money.Json
{
    public class JsonCardList
    {
        public List<CardModel> CardInfoList { get; set; }
    }
}

/*
 * List of ItemAuthorizedModel items carrying a creation-date title for the group.
 */
using System.Collections.Generic;

namespace PRIBETRO.App.Models
{
    public class ItemAuthorizedGroup : List<ItemAuthorizedModel>
    {
        public string CreationDateTitle { get; set; }
    }
}

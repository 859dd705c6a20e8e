/*
 * Builds a fresh dictionary from the GenderType values Female, Male and Other to their localized
 * AppMsg labels, with object keys.
 */
using System.Collections.Generic;

namespace PRIBETRO.App.Code
{
    public static class GenderTypeClass
    {
        public static Dictionary<object, object> GetGenderType()
        {
            return new Dictionary<object, object>
            {
                { GenderType.Female, Resources.AppMsg.GenderFemale },
                { GenderType.Male, Resources.AppMsg.GenderMale },
                { GenderType.Other, Resources.AppMsg.GenderOther }
            };
        }
    }
}

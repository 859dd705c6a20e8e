/*
 * Builds a new dictionary that maps seven MaritalStatusType values to their localized AppMsg
 * labels. The keys are boxed enum values typed as object, so a lookup must pass the enum value
 * itself. A boxed integer with the same number does not compare equal and will not match.
 */
using System.Collections.Generic;

namespace PRIBETRO.App.Code
{
    public static class MaritalStatusTypeClass
    {
        public static Dictionary<object, object> GetMaritalStatus()
        {
            return new Dictionary<object, object>
            {
                { MaritalStatusType.NotMarried, Resources.AppMsg.MaritalStatusTypeNotMarried },
                { MaritalStatusType.Married, Resources.AppMsg.MaritalStatusTypeMarried },
                { MaritalStatusType.Divorced, Resources.AppMsg.MaritalStatusTypeDivorced },
                { MaritalStatusType.Separate, Resources.AppMsg.MaritalStatusTypeSeparate },
                { MaritalStatusType.Widower, Resources.AppMsg.MaritalStatusTypeWidower },
                { MaritalStatusType.Single, Resources.AppMsg.MaritalStatusTypeSingle },
                { MaritalStatusType.Other, Resources.AppMsg.MaritalStatusTypeOther }
            };
        }
    }   
}

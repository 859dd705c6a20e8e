/*
 * Maps NoteStatus values to display labels in a newly built dictionary, with labels shared across
 * statuses. Created, CanBeRegister and ErrorBalance use APP0234, Registering alone uses APP0235,
 * and Registered, Rejected, Settlement, Canceled and Error use APP0236.
 */
using System.Collections.Generic;

namespace PRIBETRO.App.Code
{
    public static class NoteStatusClass
    {
        public static Dictionary<object, object> GetNoteStatus()
        {
            return new Dictionary<object, object>
            {
                { NoteStatus.Created, Resources.AppMsg.APP0234 },
                { NoteStatus.CanBeRegister, Resources.AppMsg.APP0234 },
                { NoteStatus.Registering, Resources.AppMsg.APP0235 },
                { NoteStatus.Registered, Resources.AppMsg.APP0236 },
                { NoteStatus.Rejected, Resources.AppMsg.APP0236 },
                { NoteStatus.Settlement, Resources.AppMsg.APP0236 },
                { NoteStatus.Canceled, Resources.AppMsg.APP0236 },
                { NoteStatus.Error, Resources.AppMsg.APP0236 },
                { NoteStatus.ErrorBalance, Resources.AppMsg.APP0234 }
            };
        }
    }
}

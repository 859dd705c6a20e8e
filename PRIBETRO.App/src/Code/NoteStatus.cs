/*
 * Note states with explicit integer codes from Created 0 to ErrorBalance 9, where value 6 is left
 * undefined.
 */
namespace PRIBETRO.App.Code
{
    public enum NoteStatus
    {
        Created = 0,
        CanBeRegister = 1,
        Registering = 2,
        Registered = 3,
        Rejected = 4,
        Settlement = 5,
        Canceled = 7,
        Error = 8,
        ErrorBalance = 9
    }
}

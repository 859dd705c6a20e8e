/*
 * Result holder with a success flag, a message and an untyped Object.
 */
namespace PRIBETRO.App.Models.OfflinePIN
{
    class SqLiteObject
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public object Object { get; set; }
    }
}

/*
 * Result shape with a success flag, a message and a QrCode string.
 */
namespace PRIBETRO.App.Models.BillsToReceive.JSON
{
    class JsonTokenReceived
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public string QrCode { get; set; }
    }
}

/*
 * Result shape with a success flag, a message and a HashCode string.
 */
namespace PRIBETRO.App.Models.QrCode
{
    class QrCodeReceived
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public string HashCode { get; set; }
    }
}

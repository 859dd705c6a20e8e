/*
 * Result shape with a success flag, a message and a Payload string.
 */
namespace PRIBETRO.App.Models.BillsToReceive.JSON
{
    class JsonTokenValidated
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public string Payload { get; set; }
    }
}

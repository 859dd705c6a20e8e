namespace PRIBETRO.App.Code
{
    /// <summary>
    /// Base of every reply from the REST service. On success some calls carry a JSON payload in
    /// Message.
    /// </summary>
    public class JsonBase
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string Code { get; set; }
        public bool CheckPermission { get; set; }
    }
}

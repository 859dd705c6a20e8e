/*
 * Generic response envelope: success flag, message, untyped Validation, business unit id,
 * HasFavored and a Payload of type T.
 */
namespace PRIBETRO.App.Models
{
    public class JsonDefaultResponse<T>
    {
        public bool Success { get; set; }
        public bool HasFavored { get; set; }
        public string Message { get; set; }
        public object Validation { get; set; }
        public long BusinessUnitId { get; set; }
        public T Payload { get; set; }
    }
}

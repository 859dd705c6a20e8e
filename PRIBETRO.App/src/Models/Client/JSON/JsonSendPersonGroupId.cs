/*
 * Request body that carries only a person group id.
 */
namespace PRIBETRO.App.Models.Client.JSON
{
    public class JsonSendPersonGroupId
    {
        public long PersonGroupId { get; set; }
    }
}

/*
 * Request body with a login and a person group id for a balance query.
 */
namespace PRIBETRO.App.Models
{
    public class GetBalanceModel
    {
        public string Login { get; set; }
        public long PersonGroupId { get; set; }
    }
}

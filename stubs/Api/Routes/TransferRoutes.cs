// Stand-in for the bank's REST API: the Transfer routes.
namespace PRIBETRO.Stubs.Api.Routes
{
    public static class TransferRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
        }
    }
}

// Stand-in for the bank's REST API: the Card routes.
namespace PRIBETRO.Stubs.Api.Routes
{
    public static class CardRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
        }
    }
}

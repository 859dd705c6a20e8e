// Stand-in for the bank's REST API: the Payment routes.
namespace PRIBETRO.Stubs.Api.Routes
{
    public static class PaymentRoutes
    {
        public static void Map(WebApplication app, Store store)
        {
        }
    }
}

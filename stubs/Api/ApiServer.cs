// Stand-in for the bank's REST API: builds the web app, maps every route and starts it on 127.0.0.1.
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using PRIBETRO.Stubs.Api.Routes;

namespace PRIBETRO.Stubs.Api
{
    public static class ApiServer
    {
        /// <summary>
        /// State of the last started server, so tests can assert on it.
        /// </summary>
        public static Store Store { get; private set; }

        /// <summary>
        /// Builds, maps all routes, starts and returns the app. Port 0 picks a free port (see AddressOf).
        /// </summary>
        public static WebApplication Start(string urls = "http://127.0.0.1:0")
        {
            if (new Uri(urls).Host != "127.0.0.1")
                throw new ArgumentException("A API de teste só escuta em 127.0.0.1: " + urls);

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(urls);
            var app = builder.Build();

            var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            UserRoutes.Map(app, store);
            AccountRoutes.Map(app, store);
            BillsRoutes.Map(app, store);
            AuthorizationRoutes.Map(app, store);
            PaymentRoutes.Map(app, store);

            TransferRoutes.Map(app, store);

            CardRoutes.Map(app, store);

            app.StartAsync().GetAwaiter().GetResult();
            Store = store;
            return app;
        }

        /// <summary>
        /// The address the started app listens on, e.g. http://127.0.0.1:40123.
        /// </summary>
        public static string AddressOf(WebApplication app)
        {
            return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }
    }
}

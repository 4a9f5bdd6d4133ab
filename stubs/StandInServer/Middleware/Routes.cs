// Stand-in for the middleware server: its routes. Every route under api/ but Provision and ping
// needs an x-api-key the server handed out (401 otherwise).
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace StandInServer.Middleware
{
    public static class Routes
    {
        public static void Map(WebApplication app, MiddlewareStore store)
        {
            Provisioning.Map(app, store);
            var api = app.MapGroup("/api").AddEndpointFilter(async (context, next) =>
                store.Authorized(context.HttpContext.Request.Headers["x-api-key"]) ? await next(context) : Results.Unauthorized());
            Catalog.Map(api, store);
            ProductImages.Map(api, store);
            Advertisements.Map(api, store);
            Badges.Map(api, store);
            Weather.Map(api, store);
            Heartbeat.Map(api, store);
            Uploads.Map(api, store);
        }
    }
}

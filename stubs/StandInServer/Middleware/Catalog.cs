// Stand-in for the middleware server: products (with barcodes), planogram and displayograms,
// served from products.json, planogram.json and displayograms.json of the data folder.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace StandInServer.Middleware
{
    public static class Catalog
    {
        public static void Map(RouteGroupBuilder api, MiddlewareStore store)
        {
            api.MapGet("/products/{name}", () => Results.Text(store.ReadText("products.json") ?? "[]", "application/json"));
            api.MapGet("/planogram/{name}", () => Results.Text(store.ReadText("planogram.json") ?? "[]", "application/json"));
            api.MapGet("/displayograms/{name}", () => Results.Text(store.ReadText("displayograms.json") ?? "[]", "application/json"));
        }
    }
}

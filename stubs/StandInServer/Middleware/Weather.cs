// Stand-in for the middleware server: the weather at the kiosk, weather.json {Icon, Temperature};
// an empty reply when the folder holds none.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace StandInServer.Middleware
{
    public static class Weather
    {
        public static void Map(RouteGroupBuilder api, MiddlewareStore store)
        {
            api.MapGet("/weather/{name}", () => Results.Text(store.ReadText("weather.json") ?? "", "application/json"));
        }
    }
}

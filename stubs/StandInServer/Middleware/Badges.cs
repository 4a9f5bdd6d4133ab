// Stand-in for the middleware server: the badge list, badges.csv (BadgeNum,VendLimit).
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace StandInServer.Middleware
{
    public static class Badges
    {
        public static void Map(RouteGroupBuilder api, MiddlewareStore store)
        {
            api.MapGet("/Badges/{name}", () => Results.Text(store.ReadText("badges.csv") ?? "BadgeNum,VendLimit\n", "text/csv"));
        }
    }
}

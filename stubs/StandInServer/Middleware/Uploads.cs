// Stand-in for the middleware server: what kiosks post (sales, reloads, cash collections,
// messages, events, metadata) is kept in received/{name}/{kind}.json.
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace StandInServer.Middleware
{
    public static class Uploads
    {
        public static void Map(RouteGroupBuilder api, MiddlewareStore store)
        {
            // Sales, reloads and cash are answered with the literal true the kiosk waits for.
            Post(api, store, "sales", "true");
            Post(api, store, "reloads", "true");
            Post(api, store, "cash", "true");
            Post(api, store, "messages", "");
            Post(api, store, "events", "");
            Post(api, store, "MetadataUpdate", "");
        }

        private static void Post(RouteGroupBuilder api, MiddlewareStore store, string kind, string reply)
        {
            api.MapPost("/" + kind + "/{name}", async (string name, HttpRequest request) =>
            {
                JsonNode posted;
                try
                {
                    posted = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                }
                catch (JsonException)
                {
                    return Results.BadRequest();
                }
                store.Keep(name, kind, posted);
                return Results.Text(reply);
            });
        }
    }
}

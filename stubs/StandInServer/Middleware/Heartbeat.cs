// Stand-in for the middleware server: heartbeats. Each is kept (time and sub-component address)
// and answered with the next command queued in commands/{name}.txt, or nothing.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace StandInServer.Middleware
{
    public static class Heartbeat
    {
        public static void Map(RouteGroupBuilder api, MiddlewareStore store)
        {
            api.MapGet("/Heartbeat/{name}", (string name, HttpRequest request) =>
            {
                string command = store.NextCommand(name);
                store.Keep(name, "heartbeats", new JsonObject { ["Time"] = DateTime.UtcNow, ["SubcomponentIpAddress"] = request.Headers["subcomponentIpAddress"].ToString(), ["Command"] = command });
                return command == null ? Results.Text("") : Results.Json(new Dictionary<string, string> { { "Command", command } });
            });
        }
    }
}

// Stand-in for the middleware server: advertisements (advertisements.json) and the data files
// they name (files/{DataFileGuid}.{ext}).
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace StandInServer.Middleware
{
    public static class Advertisements
    {
        public static void Map(RouteGroupBuilder api, MiddlewareStore store)
        {
            api.MapGet("/advertisements/{name}", () => Results.Text(store.ReadText("advertisements.json") ?? "[]", "application/json"));
            api.MapGet("/DataFile/{name}", (Guid dataFileGuid) =>
            {
                string folder = store.PathOf("files");
                string file = Directory.Exists(folder) ? Directory.GetFiles(folder, dataFileGuid + ".*").FirstOrDefault() : null;
                if (file == null)
                    return Results.NotFound();
                return Results.Json(new { DataFileGuid = dataFileGuid, Filename = Path.GetFileName(file), MimeType = MiddlewareStore.MimeType(file), Data = File.ReadAllBytes(file) });
            });
        }
    }
}

// Stand-in for the middleware server: product images, one file a picture in images/ named
// {ProductCode}_{ImageType}.{ext}; the file's time is the image's LastUpdated.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace StandInServer.Middleware
{
    public static class ProductImages
    {
        public static void Map(RouteGroupBuilder api, MiddlewareStore store)
        {
            api.MapGet("/productImages/{name}", () => Results.Json(Files(store).Select(f => Describe(f, false))));
            api.MapGet("/productimage/{name}", (string productCode, string imageType) =>
            {
                string file = Files(store).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == productCode + "_" + imageType);
                return file == null ? Results.NotFound() : Results.Json(Describe(file, true));
            });
        }

        private static string[] Files(MiddlewareStore store) =>
            Directory.Exists(store.PathOf("images")) ? Directory.GetFiles(store.PathOf("images")) : new string[0];

        private static object Describe(string file, bool withData)
        {
            string key = Path.GetFileNameWithoutExtension(file);
            int split = key.LastIndexOf('_');
            byte[] data = File.ReadAllBytes(file);
            return new
            {
                Data = withData ? data : null,
                ProductCode = key.Substring(0, split),
                ImageType = key.Substring(split + 1),
                MimeType = MiddlewareStore.MimeType(file),
                LastUpdated = File.GetLastWriteTimeUtc(file),
                MD5Hash = Convert.ToHexString(MD5.HashData(data))
            };
        }
    }
}

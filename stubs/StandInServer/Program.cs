// Stand-in for the outside servers the kiosk reaches over HTTP (today the middleware server).
// One console program on 127.0.0.1: `dotnet run --project stubs/StandInServer -- [port] [dataFolder]`.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Json;
using Microsoft.Extensions.DependencyInjection;

namespace StandInServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            string dataFolder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
            Create(port, dataFolder).Run();
        }

        /// <summary>Builds the server on http://127.0.0.1:{port}, serving and keeping its data in dataFolder.</summary>
        public static WebApplication Create(int port, string dataFolder)
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            // PascalCase names, as the kiosk's DTOs are written.
            builder.Services.Configure<JsonOptions>(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            Middleware.Routes.Map(app, new Middleware.MiddlewareStore(dataFolder));
            return app;
        }
    }
}

// Stand-in for the outside servers the kiosk reaches over HTTP: the middleware server and the payment services.
// One console program on 127.0.0.1: `dotnet run --project stubs/StandInServer -- [port] [dataFolder] [httpsPort]`.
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
            int httpsPort = args.Length > 2 ? int.Parse(args[2]) : 5443;
            Create(port, dataFolder, httpsPort).Run();
        }

        /// <summary>Builds the server on http://127.0.0.1:{port} (and https://127.0.0.1:{httpsPort} when given),
        /// serving and keeping its data in dataFolder.</summary>
        public static WebApplication Create(int port, string dataFolder, int httpsPort = 0)
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            if (httpsPort > 0) Payments.CardGateway.ListenHttps(builder.WebHost, port, httpsPort, dataFolder);
            // PascalCase names, as the kiosk's DTOs are written.
            builder.Services.Configure<JsonOptions>(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            Middleware.Routes.Map(app, new Middleware.MiddlewareStore(dataFolder));
            Payments.CardGateway.Map(app, dataFolder);
            Payments.StoredValue.Map(app, dataFolder);
            Payments.CashCard.Map(app, dataFolder);
            Payments.OneCardService.Map(app, dataFolder);
            Payments.EPort.Map(app, dataFolder);
            Payments.Lynx.Map(app, dataFolder);
            Payments.CardManagement.Map(app, dataFolder);
            return app;
        }
    }
}

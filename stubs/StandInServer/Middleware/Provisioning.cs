// Stand-in for the middleware server: provisioning hands a new kiosk its name and API key.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StandInServer.Middleware
{
    public class ProvisionRequest
    {
        public int equipmentTypeId { get; set; }
        public string tag { get; set; }
        public string teamViewerId { get; set; }
    }

    public static class Provisioning
    {
        public static void Map(WebApplication app, MiddlewareStore store)
        {
            // A kiosk is known by its tag, so asking again gives back the same name and key.
            app.MapPost("/api/Provision", (ProvisionRequest request) =>
            {
                var kiosk = store.Provision(request.tag, request.equipmentTypeId, request.teamViewerId);
                return Results.Json(new { activationCode = kiosk.ActivationCode, apiKey = kiosk.ApiKey, name = kiosk.Name });
            });
            app.MapGet("/api/ping/{name}", () => Results.Text("PONG"));
        }
    }
}

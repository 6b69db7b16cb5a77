// Stand-in for the shop's REST server, the back end the app reaches through src/Helper/APIServices.cs:
// POST /api/Cleints/Cleints/<Name> with a JSON MInputModel {Model, Version, OS} and HTTP Basic auth
// (the customer's phone:password, or the anonymous user of shopdata.json's Settings for the calls
// APIServices.ApiBase sends anonymously), answering a JSON ResultModel {IsError, massage, Code, Model, UpdateInfo};
// GET /app/map.json gives the service area. State lives in memory, seeded from shopdata.json (or --data <file>).
// Run: dotnet run --project stubs/ShopServer -- --urls http://127.0.0.1:5080 [--data <file>]
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ShopServer
{
    public static class Server
    {
        public static async Task Main(string[] args)
        {
            var app = Build(args, null, null);
            await app.StartAsync();
            Console.WriteLine("[shop] listening on " + string.Join(", ", app.Urls));
            await app.WaitForShutdownAsync();
        }

        // Starts a server with fresh state on url (port 0 = a free port: read app.Urls); stop it with StopAsync.
        // change, if given, edits the data file's JSON before the shop is seeded from it.
        public static async Task<WebApplication> StartAsync(string url, string dataFile = null, Action<JObject> change = null)
        {
            var app = Build(new[] { "--urls", url }, dataFile, change);
            await app.StartAsync();
            return app;
        }

        static WebApplication Build(string[] args, string dataFile, Action<JObject> change)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ApplicationName = typeof(Server).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.Logging.ClearProviders();
            var data = JObject.Parse(File.ReadAllText(dataFile ?? builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "shopdata.json")));
            change?.Invoke(data);
            var shop = new Shop(data.ToObject<ShopData>());
            builder.Services.AddSingleton(shop);
            var app = builder.Build();
            app.MapPost("/api/Cleints/Cleints/{name}", (string name, HttpContext context) => Handle(shop, name, context));
            app.MapGet("/app/map.json", () => Results.Content(JsonConvert.SerializeObject(shop.Data.ServiceArea), "application/json"));
            return app;
        }

        static async Task<IResult> Handle(Shop shop, string name, HttpContext context)
        {
            if (!shop.Api.TryGetValue(name, out var call))
            {
                return Results.NotFound();
            }
            string[] login = { "", "" };
            string header = context.Request.Headers.Authorization;
            if (header != null && header.StartsWith("Basic "))
            {
                try
                {
                    login = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(':', 2);
                }
                catch (FormatException)
                {
                }
            }
            JObject input;
            try
            {
                input = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            }
            catch (JsonReaderException)
            {
                return Results.BadRequest();
            }
            Reply reply;
            lock (shop)
            {
                var user = shop.SignIn(login[0], login.Length > 1 ? login[1] : "", name, out bool allowed);
                if (!allowed)
                {
                    return Results.Unauthorized();
                }
                try
                {
                    var answer = call(user, input["Model"], input);
                    reply = answer as Reply ?? new Reply { Model = answer };
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[shop] {name}: {e.Message}");
                    return Results.BadRequest();
                }
            }
            return Results.Content(JsonConvert.SerializeObject(reply), "application/json");
        }
    }

    // The app's ResultModel.
    public class Reply
    {
        public bool IsError { get; set; }
        public string massage { get; set; } = "";
        public string Code { get; set; } = "200";
        public object Model { get; set; }
        public object UpdateInfo { get; set; }

        public static Reply Fail(string model) => new Reply { IsError = true, Code = "400", massage = model, Model = model };
    }
}

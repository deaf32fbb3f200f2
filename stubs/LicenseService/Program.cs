// Stand-in for the licence service that LicenseManager:Port (8200) names: the licence server of the
// appliance, which cannot be had. It listens on 127.0.0.1 only and ALWAYS refuses: it reports that no
// licence is installed, refuses every licence file it is given (with the reason) and has nothing to
// remove. It makes no key and keeps no licence.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LicenseServiceStandIn
{
    public static class Program
    {
        public const int DefaultPort = 8200;

        public static void Main(string[] args)
        {
            int port = args.Length > 1 && args[0] == "--port" ? int.Parse(args[1]) : DefaultPort;
            Build(port).Run();
        }

        public static WebApplication Build(int port)
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseKestrel(options => options.Listen(IPAddress.Loopback, port));
            var app = builder.Build();

            app.MapGet("/license", () => Json(new { LicenseInstalled = false, License = (object)null }));
            app.MapPost("/license/apply", async (HttpRequest request) => Json(new
            {
                Success = false,
                Message = RefusalReason(await ReadLicense(request)),
                DetailedResult = "ValidateFileLicenseError"
            }));
            app.MapPost("/license/remove", () => Json(new { Success = false, Message = "No license is installed." }));
            return app;
        }

        /// <summary>
        /// Why the licence file is refused; a well-formed file is refused too, as no licence can be
        /// verified here.
        /// </summary>
        public static string RefusalReason(string license)
        {
            if (string.IsNullOrWhiteSpace(license))
                return "The license file is empty.";

            byte[] content;
            try
            {
                content = Convert.FromBase64String(license);
            }
            catch (FormatException)
            {
                return "The license file is not readable.";
            }

            return $"The license file ({content.Length} bytes) could not be verified: this license service accepts no license.";
        }

        private static async Task<string> ReadLicense(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            string body = await reader.ReadToEndAsync();
            try
            {
                return (string)JObject.Parse(body)["License"];
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static IResult Json(object value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");
    }
}

// Stand-in for the Zenmebex web API (a server): an ASP.NET Core server on 127.0.0.1 with in-memory state, saved to a file when given.
// This file starts and stops it, normalises the app's double slashes, checks bearer tokens and saves the state after each change.
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ZenmebexApi
{
    /// <summary>The Zenmebex web API stand-in, listening on the loopback address only.</summary>
    public sealed class ApiServer : IAsyncDisposable
    {
        private readonly WebApplication _app;
        private readonly Store _store;

        private ApiServer(WebApplication app, Store store, string address)
        {
            _app = app;
            _store = store;
            Address = address;
        }

        /// <summary>The base address the app is pointed at, "http://127.0.0.1:PORT/".</summary>
        public string Address { get; }

        /// <summary>Makes every token issued so far expired (still known to refreshtoken): lets a test take the app's refresh path.</summary>
        public void ExpireTokens() => _store.ExpireTokens();

        /// <summary>Starts the server on 127.0.0.1 (port 0: a free port), continuing the state saved in stateFile (null: in memory only).</summary>
        public static async Task<ApiServer> StartAsync(int port = 0, string stateFile = null)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ApplicationName = typeof(ApiServer).Assembly.GetName().Name });
            builder.Logging.ClearProviders().AddConsole().SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            builder.Services.AddSingleton<IHostLifetime, NoConsoleLifetime>();
            var app = builder.Build();

            var store = new Store(stateFile);
            app.Use(async (ctx, next) =>
            {
                var path = ctx.Request.Path.Value;
                if (path != null && path.Contains("//"))
                    ctx.Request.Path = new PathString(Regex.Replace(path, "/{2,}", "/"));
                await next(ctx);
                if (!HttpMethods.IsGet(ctx.Request.Method))
                    store.Save();
            });
            app.UseRouting();

            // Unauthenticated calls
            app.MapPost("/authentication/login", store.Login);
            app.MapPost("/authentication/refreshtoken", store.RefreshToken);
            app.MapPost("/customer", store.Register);
            app.MapPost("/customer/reset", store.ResetPassword);
            app.MapGet("/system/privacy-policy-url", (HttpContext ctx) => Results.Text($"http://{ctx.Request.Host}/privacy", "text/plain"));
            app.MapGet("/privacy", () => Results.Text(
                "Zenmebex privacy policy\n\nWe store your account data (name, company, e-mail) and the projects and tool operations you upload, only to provide this service. We do not pass them on. You can change your data under My account or ask us to delete it.\n",
                "text/plain"));

            // Authenticated calls (Bearer token)
            var auth = app.MapGroup("").AddEndpointFilter(async (ctx, next) =>
            {
                var account = store.Authenticate(ctx.HttpContext.Request.Headers.Authorization.ToString());
                if (account == null)
                    return Results.Unauthorized();
                ctx.HttpContext.Items[typeof(Account)] = account;
                return await next(ctx);
            });
            auth.MapGet("/me", store.GetMe);
            auth.MapPut("/me", store.PutMe);
            auth.MapGet("/projects", store.GetProjects);
            auth.MapGet("/projects/{id:int}", store.GetProject);
            auth.MapPost("/projects", store.CreateProject);
            auth.MapPut("/projects/{id:int}", store.UpdateProject);
            auth.MapDelete("/projects/{id:int}", store.DeleteProject);
            auth.MapPost("/projects/{id:int}/steps", store.CheckIn);
            auth.MapPut("/projects/{id:int}/steps", store.CheckOut);
            auth.MapPost("/projects/{id:int}/steps/operations", store.AddOperations);
            auth.MapPut("/projects/{id:int}/steps/toolseries/{serial}/operations/{n:int}", store.CommentOperation);
            auth.MapGet("/toolseries/{serial}", store.GetToolSeries);

            await app.StartAsync();
            var bound = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            return new ApiServer(app, store, $"http://127.0.0.1:{bound.Port}/");
        }

        /// <summary>Stops the server.</summary>
        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }

        /// <summary>Leaves Ctrl+C and SIGTERM to the process that hosts the server.</summary>
        private sealed class NoConsoleLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }
    }
}

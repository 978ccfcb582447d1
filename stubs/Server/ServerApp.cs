// Stand-in for the RENSARIX app server, written for this project: options, data, state and the /v1
// endpoints that BaseService and its subclasses call, served on 127.0.0.1 only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace RENSARIX.Server
{
    public class ServerOptions
    {
        public int Port { get; set; } = 5080;
        public string DataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "sample-data.json");
        public string User { get; set; } = "mobileApp";
        public string Password { get; set; } = "<API_PASSWORD>";
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromMinutes(60);

        public static ServerOptions Parse(string[] args)
        {
            var o = new ServerOptions();
            for (int i = 0; i < args.Length; i++)
            {
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{args[i]} needs a value");
                int Number() { var s = Next(); return int.TryParse(s, out var n) && n > 0 ? n : throw new ArgumentException($"not a positive number: {s}"); }
                switch (args[i])
                {
                    case "--port": o.Port = Number(); break;
                    case "--data": o.DataPath = Path.GetFullPath(Next()); break;
                    case "--user": o.User = Next(); break;
                    case "--password": o.Password = Next(); break;
                    case "--token-minutes": o.TokenLifetime = TimeSpan.FromMinutes(Number()); break;
                    case "--token-seconds": o.TokenLifetime = TimeSpan.FromSeconds(Number()); break;
                    default: throw new ArgumentException($"unknown option: {args[i]}");
                }
            }
            return o;
        }
    }

    // The data file's objects, served with the property names as written here (PascalCase).
    public record Answer(string Title, string AnswerType, string Explanation);
    public record Question(string Id, string Title, string Description, List<Answer> Answers);
    public record Quiz(string Id, string Title, string Description, long CreatedDate, long UpdatedDate, List<Question> Questions);
    public record Notification(string Id, string MessageTitle, string MessageContent, string Location, long? DateSent);
    public record ServerData(List<Quiz> Quizzes, List<Notification> Notifications);

    public record LoginRequest(string UserName, string Password);
    /// <summary>A push registration as the app posts it; Active is false once unregistered with RegisterStatus true (kept, paused).</summary>
    public record PushRegistration(string PushId, bool RegisterStatus, string OsName, bool Active = true);

    /// <summary>
    /// The server's live state: push registrations and when each undated notification was first served,
    /// in memory. Tokens are "expiry.nonce.signature", signed with a key from the account, so they stay
    /// good across restarts until they expire.
    /// </summary>
    public class ServerState
    {
        public byte[] Key { get; set; }
        public ConcurrentDictionary<string, PushRegistration> Registrations { get; } = new();
        public ConcurrentDictionary<string, long> FirstServed { get; } = new();

        public string Sign(string payload) => Convert.ToHexString(HMACSHA256.HashData(Key, Encoding.UTF8.GetBytes(payload))).ToLowerInvariant();

        public bool IsValidToken(string token) =>
            token?.Split('.') is { Length: 3 } parts && long.TryParse(parts[0], out var expiresAt)
            && CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(Sign(parts[0] + "." + parts[1])), Encoding.UTF8.GetBytes(parts[2]))
            && expiresAt > DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public static class ServerApp
    {
        public static WebApplication Create(ServerOptions options, TextWriter log, ServerState state = null)
        {
            state ??= new ServerState();
            state.Key = SHA256.HashData(Encoding.UTF8.GetBytes(options.User + "\n" + options.Password));
            var read = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var data = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(options.DataPath), read);
            var quizzes = data.Quizzes ?? new List<Quiz>();
            var notifications = data.Notifications ?? new List<Notification>();

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{options.Port}");
            builder.Services.Configure<JsonOptions>(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.PropertyNameCaseInsensitive = true;
            });
            var app = builder.Build();

            app.Use(async (ctx, next) =>
            {
                await next();
                lock (log) log.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
            });

            var v1 = app.MapGroup("/v1");
            v1.MapPost("/login", (LoginRequest body) =>
            {
                if (body == null || body.UserName != options.User || body.Password != options.Password)
                    return Results.Unauthorized();
                var expiresAt = DateTimeOffset.UtcNow.Add(options.TokenLifetime).ToUnixTimeMilliseconds();
                var payload = expiresAt + "." + Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                return Results.Ok(new { Token = payload + "." + state.Sign(payload), ExpiresAt = DateTimeOffset.FromUnixTimeMilliseconds(expiresAt).UtcDateTime });
            });

            var api = v1.MapGroup("").AddEndpointFilter(async (ctx, next) =>
                state.IsValidToken(ctx.HttpContext.Request.Headers["authToken"].FirstOrDefault())
                    ? await next(ctx)
                    : Results.Unauthorized());

            api.MapPost("/register", (PushRegistration body) =>
            {
                if (string.IsNullOrEmpty(body?.PushId)) return Results.BadRequest(new { status = "missing PushId" });
                state.Registrations[body.PushId] = body with { Active = true };
                lock (log) log.WriteLine($"register push id={body.PushId} registerStatus={body.RegisterStatus} os={body.OsName}");
                return Results.Ok(new { status = "success" });
            });
            api.MapPost("/unregister", (PushRegistration body) =>
            {
                if (string.IsNullOrEmpty(body?.PushId)) return Results.BadRequest(new { status = "missing PushId" });
                if (!state.Registrations.ContainsKey(body.PushId)) return Results.NotFound(new { status = "unknown PushId" });
                // RegisterStatus true: the app keeps its registration and only pauses pushes (it schedules
                // local reminders instead), so the server keeps the device, inactive; false removes it.
                if (body.RegisterStatus) state.Registrations[body.PushId] = body with { Active = false };
                else state.Registrations.TryRemove(body.PushId, out _);
                lock (log) log.WriteLine($"unregister push id={body.PushId} registerStatus={body.RegisterStatus} os={body.OsName}");
                return Results.Ok(new { status = "success" });
            });

            api.MapGet("/quiz/get", () => Results.Ok(quizzes));
            api.MapGet("/getquizzes", (string quizId) =>
                quizzes.FirstOrDefault(q => q.Id == quizId) is { } quiz ? Results.Ok(quiz.Questions) : Results.NotFound());

            // A notification without DateSent is served as sent when it is first asked for (a list at one time).
            Notification Served(Notification n, long now) => n with { DateSent = n.DateSent ?? state.FirstServed.GetOrAdd(n.Id, now) };
            api.MapGet("/notifications", (HttpRequest request) =>
            {
                var ids = request.Query["notificationIds"];
                var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                return Results.Ok((ids.Count == 0
                    ? notifications
                    : ids.Select(id => notifications.FirstOrDefault(n => n.Id == id)).Where(n => n != null)).Select(n => Served(n, now)).ToList());
            });
            api.MapGet("/notifications/{id}", (string id) =>
                notifications.FirstOrDefault(n => n.Id == id) is { } n ? Results.Ok(Served(n, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())) : Results.NotFound());

            return app;
        }
    }
}

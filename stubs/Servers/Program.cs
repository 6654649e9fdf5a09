// Stand-in for the app's servers, run on this machine (not their code): one ASP.NET Core program
// on 127.0.0.1 that answers the calls the app makes to its backend (user profile and service
// manager calls, coach chat, voice intents; Backend.cs) and to its OIDC sign-in authority
// (Authority.cs). The flags file (flags.json) points every server setting of the app here.
//   dotnet run --project stubs/Servers -- --urls http://127.0.0.1:5080 [--flags FILE] [--sync FOLDER] [--region US]
// --flags: the LaunchDarkly stand-in's flags file, served as the flag defaults (default: flags.json
//   in the content root, which is stubs/Servers under dotnet run);
// --sync: the folder standing for the sync server, where documents are counted and the content of
//   sync-content is published at start (default: pelnoro/sync in the temp folder, as flags.json's
//   sync-gateway-options url says); its sessions/ folder holds the live sync sessions, each with the
//   channels its user may read, for the sync stand-in's replicator;
// --region: the country answered for the caller's IP (there is no geo-IP lookup on loopback).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging;

namespace Pelnoro.Servers
{
    public static class ServersProgram
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Puts the content documents the sync server holds (sync-content beside the program:
        /// articles, Q&A, recipes, medications, the content master and reference lookups) into
        /// the sync folder; a document already there is kept.
        /// </summary>
        static void PublishContent(string syncFolder)
        {
            var content = Path.Combine(AppContext.BaseDirectory, "sync-content");
            if (!Directory.Exists(content))
            {
                return;
            }

            Directory.CreateDirectory(syncFolder);
            foreach (var file in Directory.GetFiles(content, "*.json"))
            {
                var target = Path.Combine(syncFolder, Path.GetFileName(file));
                if (!File.Exists(target))
                {
                    File.Copy(file, target);
                }
            }
        }

        /// <summary>Builds the program with its endpoints; the caller starts it.</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var config = builder.Configuration;
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();

            var flagsFile = Path.GetFullPath(config["flags"] ?? "flags.json", builder.Environment.ContentRootPath);
            var syncFolder = config["sync"] ?? Path.Combine(Path.GetTempPath(), "pelnoro", "sync");
            var region = config["region"] ?? "US";
            var sessions = new SyncSessions(syncFolder, region);
            PublishContent(syncFolder);

            var backend = new Backend(sessions, flagsFile, syncFolder, region, app.Logger);
            new Authority(sessions, backend.CreateAccount, app.Logger).Map(app);
            backend.Map(app);
            return app;
        }
    }

    /// <summary>
    /// Sync sessions started for signed-in users. A session is known to others only by its id
    /// string, which the app hands to the sync stand-in's replicator as its session cookie. Each
    /// live session is a file in the sync folder's sessions/ folder, named by its id, with the user
    /// lookup id and the channels the user may read: the user's own (the user lookup id) and the
    /// region's content channels.
    /// </summary>
    public sealed class SyncSessions
    {
        public const string CookieName = "SyncGatewaySession";

        static readonly TimeSpan Ttl = TimeSpan.FromHours(24);

        readonly string folder;
        readonly string region;

        public SyncSessions(string syncFolder, string region)
        {
            folder = Path.Combine(syncFolder, "sessions");
            this.region = region;
        }

        /// <summary>Starts a session and answers it in the app's SyncSessionCookie JSON shape.</summary>
        public Dictionary<string, object> Start(string userLookupId)
        {
            var sessionId = RandomNumberGenerator.GetHexString(40, true);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, sessionId + ".json"), JsonSerializer.Serialize(new Dictionary<string, object>
            {
                ["userlookup_id"] = userLookupId,
                ["channels"] = new[] { userLookupId, "content-" + region, "content_startup-" + region }
            }));
            return new Dictionary<string, object>
            {
                ["cookie_name"] = CookieName,
                ["expires"] = DateTimeOffset.UtcNow + Ttl,
                ["session_id"] = sessionId,
                ["userlookup_id"] = userLookupId,
                ["is_anon"] = false
            };
        }

        /// <summary>Ends every session of the user; answers how many were ended.</summary>
        public int End(string userLookupId)
        {
            var ended = Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.json")
                    .Where(f => JsonNode.Parse(File.ReadAllText(f))?["userlookup_id"]?.GetValue<string>() == userLookupId).ToList()
                : new List<string>();
            ended.ForEach(File.Delete);
            return ended.Count;
        }
    }
}

// Stand-in for the app's backend (not its code): the user profile calls (sync session start and
// end, email verification), the service manager calls (region of the caller, documents of a type
// in the sync folder, flag defaults from the flags file), and a plain coach chat and voice intent
// service whose answers are built from the message sent, and a Caldara account service that refuses
// every provisioning. Bodies are the app's own JSON shapes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Pelnoro.Servers
{
    public sealed class Backend
    {
        /// <summary>The author id the app gives the coach (ChatService.CHAT_BOT_NAME).</summary>
        const string ChatBotName = "dhcore-chatbot";

        /// <summary>Top-level keys of the app's LdMobileDefaultValues.</summary>
        static readonly string[] DefaultValueKeys =
        {
            "app-unsupported-versions", "region-list", "privacy-content-master-id", "tnc-content-master-id",
            "management-auth-key", "reserved-content-ids-onboarding"
        };

        /// <summary>Keys of the app's RegionalValues, one entry per country of region-list.</summary>
        static readonly string[] RegionalValueKeys =
        {
            "supported-languages", "appconfiguration-service-options", "slim-sync-max-timeout",
            "appconfiguration-client-auth-options", "privacy-notice-fallback", "terms-and-conditions-fallback",
            "goals-enabled", "init-channels", "sync-gateway-options"
        };

        readonly SyncSessions sessions;
        readonly string flagsFile;
        readonly string syncFolder;
        readonly string region;
        readonly ILogger logger;

        public Backend(SyncSessions sessions, string flagsFile, string syncFolder, string region, ILogger logger)
        {
            this.sessions = sessions;
            this.flagsFile = flagsFile;
            this.syncFolder = syncFolder;
            this.region = region;
            this.logger = logger;
        }

        public void Map(WebApplication app)
        {
            app.MapPost("/userprofile/authSession", async (HttpRequest request) =>
            {
                var lookupId = (await ReadBody(request))?["userlookup_id"]?.GetValue<string>();
                return string.IsNullOrEmpty(lookupId)
                    ? Results.BadRequest("userlookup_id is required")
                    : Results.Json(sessions.Start(lookupId));
            });

            app.MapDelete("/userprofile/authSession", async (HttpRequest request) =>
            {
                var lookupId = (await ReadBody(request))?["userlookup_id"]?.GetValue<string>();
                return string.IsNullOrEmpty(lookupId)
                    ? Results.BadRequest("userlookup_id is required")
                    : Results.Json(new { ended = sessions.End(lookupId) });
            });

            // Every user of the sign-in stand-in has a verified email address.
            app.MapPost("/userprofile/hasUserVerifiedEmailAddress", () => Results.Json(new { value = true }));

            app.MapPost("/userprofile/resendAuthenticationVerificationEmailMessage", async (HttpRequest request) =>
            {
                var lookupId = (await ReadBody(request))?["userlookup_id"]?.GetValue<string>();
                logger.LogInformation("Verification email asked for user lookup id {LookupId} (no mail is sent here)", lookupId);
                return Results.Json(new { value = true });
            });

            app.MapGet("/servicemanager/getRegionFromIp", () => Results.Text(region));

            app.MapGet("/servicemanager/GetDocTypeCount", (string docType, string idmUserId) =>
                Results.Json(CountDocuments(docType, idmUserId)));

            app.MapGet("/servicemanager/getLdDefaultValues", () =>
                File.Exists(flagsFile) ? Results.Json(DefaultValues(JsonNode.Parse(File.ReadAllText(flagsFile)).AsObject()))
                                       : Results.NotFound());

            app.MapPost("/chat/v2", async (HttpRequest request) =>
                await ReadBody(request) is JsonObject message ? Results.Json(Reply(message)) : Results.BadRequest());

            app.MapPost("/chat/v2/cognitive", async (HttpRequest request) =>
                Results.Json(Intents((await ReadBody(request))?["raw"]?.GetValue<string>() ?? string.Empty)));

            // Caldara meter accounts are a licence: provisioning a user and checking one are
            // always refused here, so the app's LicenseValidation path stays in force.
            app.MapPost("/caldara/organizations/{org}/users", () => Results.StatusCode(StatusCodes.Status403Forbidden));
            app.MapGet("/caldara/organizations/{org}/users/{uid}", () => Results.StatusCode(StatusCodes.Status403Forbidden));
        }

        static async Task<JsonObject> ReadBody(HttpRequest request)
        {
            if (request.ContentLength == 0)
            {
                return null;
            }

            return await JsonNode.ParseAsync(request.Body) as JsonObject;
        }

        /// <summary>
        /// Counts the JSON documents in the sync folder and its subfolders whose docType is the one
        /// asked for; a document that names another subject is not the user's.
        /// </summary>
        int CountDocuments(string docType, string subjectId)
        {
            if (!Directory.Exists(syncFolder))
            {
                return 0;
            }

            var count = 0;
            foreach (var file in Directory.EnumerateFiles(syncFolder, "*.json", SearchOption.AllDirectories))
            {
                JsonObject document;
                try
                {
                    document = JsonNode.Parse(File.ReadAllText(file)) as JsonObject;
                }
                catch (Exception e) when (e is IOException || e is JsonException)
                {
                    continue;
                }

                var subject = Text(document?["subjectId"]);
                if (Text(document?["docType"]) == docType &&
                    (string.IsNullOrEmpty(subjectId) || string.IsNullOrEmpty(subject) || subject == subjectId))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// A new user's account on the sync server: the user lookup document (the user lookup id
        /// of the sign-in), the user document it names and the user's stats, all in the user
        /// lookup's channel. An account that exists is kept.
        /// </summary>
        public void CreateAccount(string user)
        {
            var lookupId = Authority.UserLookupId(user);
            var lookupFile = Path.Combine(syncFolder, lookupId + ".json");
            if (File.Exists(lookupFile))
            {
                return;
            }

            var userId = Guid.NewGuid().ToString("N");
            var now = DateTimeOffset.Now.ToString("o");
            JsonObject Document(string id, string docType) => new JsonObject
            {
                ["_id"] = id, ["_rev"] = "1-" + Guid.NewGuid().ToString("N"), ["id"] = id, ["docType"] = docType,
                ["subjectId"] = userId, ["createdOn"] = now, ["modifiedOn"] = now, ["channels"] = new JsonArray(lookupId)
            };

            var patient = Document(userId, "idmuser");
            patient["contentType"] = "fhir";
            patient["fhirType"] = "Patient";
            patient["fhirVersion"] = "R4";
            patient["fhirobject"] = new JsonObject { ["resourceType"] = "Patient", ["id"] = userId };
            var lookup = Document(lookupId, "userlookup");
            lookup["idmUserId"] = userId;
            lookup["userName"] = user;
            var stats = Document("sta.." + userId, "userstats");
            stats["userId"] = userId;
            Directory.CreateDirectory(syncFolder);
            File.WriteAllText(Path.Combine(syncFolder, userId + ".json"), patient.ToJsonString());
            File.WriteAllText(Path.Combine(syncFolder, stats["_id"] + ".json"), stats.ToJsonString());
            File.WriteAllText(lookupFile, lookup.ToJsonString());
            logger.LogInformation("Account created for {User}: user lookup id {LookupId}, user id {UserId}", user, lookupId, userId);
        }

        static string Text(JsonNode node) =>
            node is JsonValue value && value.TryGetValue(out string text) ? text : null;

        /// <summary>
        /// The flag defaults in the app's LdMobileDefaultValues shape: its top-level keys from the
        /// flags, and under region-vals one entry for each country of region-list with the regional keys.
        /// </summary>
        static JsonObject DefaultValues(JsonObject flags)
        {
            var result = new JsonObject();
            foreach (var key in DefaultValueKeys.Where(flags.ContainsKey))
            {
                result[key] = flags[key]?.DeepClone();
            }

            var regionalValues = new JsonArray();
            foreach (var country in (flags["region-list"] as JsonArray ?? new JsonArray()).Select(Text))
            {
                var values = new JsonObject { ["country"] = country };
                foreach (var key in RegionalValueKeys.Where(flags.ContainsKey))
                {
                    values[key] = flags[key]?.DeepClone();
                }

                regionalValues.Add(values);
            }

            result["region-vals"] = regionalValues;
            return result;
        }

        /// <summary>
        /// The coach's reply: the message sent, now from the coach, with one text attachment that
        /// repeats what the user wrote.
        /// </summary>
        static JsonObject Reply(JsonObject message)
        {
            var reply = (JsonObject)message.DeepClone();
            var attachments = Field(message, "Attachments") as JsonArray ?? new JsonArray();
            var written = string.Join(" ", attachments.OfType<JsonObject>().Select(a => Text(Field(a, "Text"))).Where(t => !string.IsNullOrEmpty(t)));
            var type = attachments.OfType<JsonObject>().Select(a => Field(a, "Type")).FirstOrDefault(t => t != null);

            // The app keeps message ids as numbers.
            Set(reply, "MessageId", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            Set(reply, "AuthorId", ChatBotName);
            Set(reply, "IsUserMessage", false);
            Set(reply, "DateTime", DateTimeOffset.Now.ToString("o"));
            Set(reply, "Attachments", new JsonArray(new JsonObject
            {
                ["Type"] = type?.DeepClone() ?? 0,
                ["Text"] = $"You wrote: {written}"
            }));
            return reply;
        }

        /// <summary>
        /// Voice intents in the app's CognitiveIntentRecommendation shape: each number said is a
        /// builtin.number entity, and a value to log is the intent when there is one.
        /// </summary>
        static object Intents(string raw)
        {
            var numbers = Regex.Matches(raw, @"\d+(?:[.,]\d+)?");
            return new
            {
                query = raw,
                intents = numbers.Count > 0 ? new[] { new { intent = "LogValue", score = 1.0 } } : Array.Empty<object>(),
                entities = numbers.Select(m => new
                {
                    entity = m.Value,
                    type = "builtin.number",
                    startIndex = m.Index,
                    endIndex = m.Index + m.Length - 1,
                    resolution = new { value = m.Value.Replace(',', '.') }
                })
            };
        }

        /// <summary>The property of that name in any letter case, as the app's JSON reader matches it.</summary>
        static JsonNode Field(JsonObject json, string name) =>
            json.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

        static void Set(JsonObject json, string name, JsonNode value)
        {
            var key = json.Select(p => p.Key).FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase)) ?? name;
            json[key] = value;
        }
    }
}

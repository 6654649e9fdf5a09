// Stand-in for the app's OIDC sign-in authority (not its code): discovery document, key set,
// authorize, token and userinfo endpoints, enough for IdentityModel.OidcClient's code flow with
// PKCE. There is no login page: the browser names the user with login_hint on the authorize URL,
// and the authorize endpoint redirects at once to the app's callback with a code. Tokens are
// RS256-signed with a key made at start. The id token carries the claims the app reads under its
// claims prefix (remember-me, email opt-in, nickname, support id, user metadata locale and a sync
// session started for the user). The user lookup id is the first 32 hex digits of the SHA-256 of
// the lower-cased user name. A sign-up (authorize with firstScreen=signUp) creates the user's
// account.
using System;
using System.Buffers.Text;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Pelnoro.Servers
{
    public sealed class Authority
    {
        /// <summary>The app's default claims prefix (flag appconfiguration-client-auth-options, authIdTknProp).</summary>
        public const string ClaimsPrefix = "https://identity-claims.example/";

        static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(5);
        static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        readonly RSA key = RSA.Create(2048);
        readonly string keyId = RandomNumberGenerator.GetHexString(16, true);
        readonly ConcurrentDictionary<string, Grant> codes = new ConcurrentDictionary<string, Grant>();
        readonly ConcurrentDictionary<string, Grant> refreshTokens = new ConcurrentDictionary<string, Grant>();
        readonly ConcurrentDictionary<string, Grant> accessTokens = new ConcurrentDictionary<string, Grant>();
        readonly SyncSessions sessions;
        readonly Action<string> signUp;
        readonly ILogger logger;

        /// <summary>What the user was granted at authorize.</summary>
        sealed record Grant(string User, string ClientId, string RedirectUri, string Nonce, string CodeChallenge,
            string Audience, string Scope, string Locale, DateTimeOffset Expires);

        public Authority(SyncSessions sessions, Action<string> signUp, ILogger logger)
        {
            this.sessions = sessions;
            this.signUp = signUp;
            this.logger = logger;
        }

        public static string UserLookupId(string user)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(user.Trim().ToLowerInvariant()));
            return Convert.ToHexStringLower(hash).Substring(0, 32);
        }

        public void Map(WebApplication app)
        {
            app.MapGet("/.well-known/openid-configuration", (HttpRequest request) =>
            {
                var issuer = Issuer(request);
                return Results.Json(new Dictionary<string, object>
                {
                    ["issuer"] = issuer,
                    ["authorization_endpoint"] = issuer + "/authorize",
                    ["token_endpoint"] = issuer + "/oauth/token",
                    ["userinfo_endpoint"] = issuer + "/userinfo",
                    ["jwks_uri"] = issuer + "/.well-known/jwks.json",
                    ["response_types_supported"] = new[] { "code" },
                    ["grant_types_supported"] = new[] { "authorization_code", "refresh_token" },
                    ["subject_types_supported"] = new[] { "public" },
                    ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
                    ["code_challenge_methods_supported"] = new[] { "S256" },
                    ["scopes_supported"] = new[] { "openid", "profile", "email", "offline_access" }
                });
            });

            app.MapGet("/.well-known/jwks.json", () =>
            {
                var parameters = key.ExportParameters(false);
                return Results.Json(new
                {
                    keys = new[]
                    {
                        new
                        {
                            kty = "RSA", use = "sig", alg = "RS256", kid = keyId,
                            n = Base64Url.EncodeToString(parameters.Modulus),
                            e = Base64Url.EncodeToString(parameters.Exponent)
                        }
                    }
                });
            });

            app.MapGet("/authorize", Authorize);
            app.MapPost("/oauth/token", Token);
            app.MapGet("/userinfo", UserInfo);
        }

        static string Issuer(HttpRequest request) => $"{request.Scheme}://{request.Host}";

        IResult Authorize(HttpRequest request)
        {
            var query = request.Query;
            string clientId = query["client_id"], redirectUri = query["redirect_uri"], user = query["login_hint"];
            if (query["response_type"] != "code" || string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(redirectUri))
            {
                return Results.BadRequest("response_type=code, client_id and redirect_uri are required");
            }

            string answer;
            if (string.IsNullOrWhiteSpace(user))
            {
                answer = "error=login_required&error_description=" + Uri.EscapeDataString("name the user with login_hint");
            }
            else
            {
                if (query["firstScreen"] == "signUp")
                {
                    signUp(user.Trim());
                }

                var code = RandomNumberGenerator.GetHexString(32, true);
                codes[code] = new Grant(user.Trim(), clientId, redirectUri, query["nonce"], query["code_challenge"],
                    query["audience"], query["scope"], query["languageCode"], DateTimeOffset.UtcNow + CodeLifetime);
                answer = "code=" + code;
            }

            answer += "&state=" + Uri.EscapeDataString(query["state"].ToString());
            // Any client_id and redirect_uri are accepted and redirected to, where an OIDC
            // provider redirects only to a callback registered for that client.
            return Results.Redirect(redirectUri + (redirectUri.Contains('?') ? "&" : "?") + answer);
        }

        async Task<IResult> Token(HttpRequest request)
        {
            var form = await request.ReadFormAsync();
            Grant grant;
            string refreshToken;
            switch (form["grant_type"].ToString())
            {
                case "authorization_code":
                    if (!codes.TryRemove(form["code"].ToString(), out grant) || grant.Expires < DateTimeOffset.UtcNow ||
                        grant.RedirectUri != form["redirect_uri"] || grant.ClientId != form["client_id"] ||
                        !ChallengeMet(grant.CodeChallenge, form["code_verifier"]))
                    {
                        return Results.BadRequest(new { error = "invalid_grant" });
                    }

                    refreshToken = RandomNumberGenerator.GetHexString(48, true);
                    refreshTokens[refreshToken] = grant;
                    break;
                case "refresh_token":
                    // The refresh token is not replaced: the answer repeats the one sent, and it
                    // stays valid for as long as the process runs, with no expiry of its own.
                    refreshToken = form["refresh_token"];
                    if (refreshToken == null || !refreshTokens.TryGetValue(refreshToken, out grant))
                    {
                        return Results.BadRequest(new { error = "invalid_grant" });
                    }

                    grant = grant with { Nonce = null };
                    break;
                default:
                    return Results.BadRequest(new { error = "unsupported_grant_type" });
            }

            var issuer = Issuer(request);
            var now = DateTimeOffset.UtcNow;
            var lookupId = UserLookupId(grant.User);
            var syncSession = sessions.Start(lookupId);
            logger.LogInformation("Signed in {User}: user lookup id {LookupId}, sync session {Session}",
                grant.User, lookupId, syncSession["session_id"]);

            var idClaims = UserClaims(grant);
            idClaims["iss"] = issuer;
            idClaims["aud"] = grant.ClientId;
            idClaims["iat"] = now.ToUnixTimeSeconds();
            idClaims["exp"] = (now + TokenLifetime).ToUnixTimeSeconds();
            if (grant.Nonce != null)
            {
                idClaims["nonce"] = grant.Nonce;
            }

            var at = grant.User.IndexOf('@');
            if (at >= 0)
            {
                idClaims[ClaimsPrefix + "email_domain"] = grant.User.Substring(at + 1);
            }

            idClaims[ClaimsPrefix + "rememberme"] = true;
            idClaims[ClaimsPrefix + "emailoptin"] = false;
            idClaims[ClaimsPrefix + "nickname"] = idClaims["nickname"];
            idClaims[ClaimsPrefix + "supportidentifier"] = lookupId;
            idClaims[ClaimsPrefix + "syncsession"] = syncSession;

            var accessToken = Sign(new Dictionary<string, object>
            {
                ["iss"] = issuer,
                ["sub"] = idClaims["sub"],
                ["aud"] = grant.Audience ?? grant.ClientId,
                ["azp"] = grant.ClientId,
                ["scope"] = grant.Scope,
                ["iat"] = now.ToUnixTimeSeconds(),
                ["exp"] = (now + TokenLifetime).ToUnixTimeSeconds()
            });
            accessTokens[accessToken] = grant;

            return Results.Json(new Dictionary<string, object>
            {
                ["access_token"] = accessToken,
                ["id_token"] = Sign(idClaims),
                ["refresh_token"] = refreshToken,
                ["token_type"] = "Bearer",
                ["expires_in"] = (int)TokenLifetime.TotalSeconds,
                ["scope"] = grant.Scope
            });
        }

        IResult UserInfo(HttpRequest request)
        {
            var authorization = request.Headers.Authorization.ToString();
            // Only access tokens issued by this process are accepted, but their exp claim is not
            // checked here, whereas a provider refuses an expired bearer token.
            if (!authorization.StartsWith("Bearer ", StringComparison.Ordinal) ||
                !accessTokens.TryGetValue(authorization.Substring(7), out var grant))
            {
                return Results.Unauthorized();
            }

            return Results.Json(UserClaims(grant));
        }

        /// <summary>The user's profile claims, as userinfo answers them and the id token holds them.</summary>
        static Dictionary<string, object> UserClaims(Grant grant)
        {
            var at = grant.User.IndexOf('@');
            var claims = new Dictionary<string, object>
            {
                ["sub"] = "auth0|" + UserLookupId(grant.User),
                ["name"] = grant.User,
                ["nickname"] = at > 0 ? grant.User.Substring(0, at) : grant.User,
                ["email"] = grant.User,
                ["email_verified"] = true
            };
            if (!string.IsNullOrEmpty(grant.Locale))
            {
                claims[ClaimsPrefix + "usermetadata"] = new Dictionary<string, string> { ["locale"] = grant.Locale };
            }

            return claims;
        }

        /// <summary>PKCE: the verifier's SHA-256 must give the challenge sent at authorize.</summary>
        static bool ChallengeMet(string challenge, string verifier)
        {
            if (string.IsNullOrEmpty(challenge))
            {
                return true;
            }

            return verifier != null &&
                   Base64Url.EncodeToString(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) == challenge;
        }

        string Sign(Dictionary<string, object> claims)
        {
            var header = Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(
                new Dictionary<string, string> { ["alg"] = "RS256", ["typ"] = "JWT", ["kid"] = keyId }));
            var payload = Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(claims));
            var signature = key.SignData(Encoding.ASCII.GetBytes(header + "." + payload),
                HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return header + "." + payload + "." + Base64Url.EncodeToString(signature);
        }
    }
}

// Stand-in for the app's server: a small HTTP server on 127.0.0.1 that keeps accounts and sessions in
// memory and serves one room from a room file, for ManagerServerCommunication's calls under /mobile/.
// Usage: Server ROOM_FILE; settings: SERVER_PORT (5080 by default), FB_SECRET (the secret that a social
// sign-up must send; unset, every social sign-up is refused).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

namespace Server
{
    public static class Program
    {
        private const string SESSION = "session=";

        private static readonly Dictionary<string, string> _passwords = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> _accountIds = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();

        public static void Main(string[] args)
        {
            var roomFile = Path.GetFullPath(args[0]);
            var address = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("SERVER_PORT") ?? "5080") + "/";
            var secret = Environment.GetEnvironmentVariable("FB_SECRET");
            var listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            Console.WriteLine("Server stand-in at " + address + "mobile/, room " + roomFile);
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(context, roomFile, address, secret);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private static void Answer(HttpListenerContext context, string roomFile, string address, string secret)
        {
            var request = context.Request;
            var response = context.Response;
            var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
            var account = SessionAccount(request.Headers["Cookie"]);
            var route = request.HttpMethod + " " + request.Url.AbsolutePath;
            switch (route)
            {
                case "POST /mobile/signUp" when form["fbId"] != null:
                    if (string.IsNullOrEmpty(secret) || form["secret"] != secret)
                    {
                        Error(response, 403, "Social login refused");
                    }
                    else
                    {
                        StartSession(response, Account("fb:" + form["fbId"]));
                    }
                    break;
                case "POST /mobile/signUp":
                    if (string.IsNullOrEmpty(form["email"]) || string.IsNullOrEmpty(form["password"]))
                    {
                        Error(response, 400, "Email and password are required");
                    }
                    else if (_passwords.ContainsKey(form["email"]))
                    {
                        Error(response, 409, "This email is already registered");
                    }
                    else
                    {
                        _passwords[form["email"]] = form["password"];
                        StartSession(response, Account(form["email"]));
                    }
                    break;
                case "POST /mobile/signIn":
                    if (form["email"] != null && _passwords.TryGetValue(form["email"], out var password) && password == form["password"])
                    {
                        StartSession(response, Account(form["email"]));
                    }
                    else
                    {
                        Error(response, 401, "Wrong email or password");
                    }
                    break;
                case "GET /mobile/signOut" when account != null:
                    _sessions.Remove(SessionToken(request.Headers["Cookie"]));
                    Json(response, 200, new JsonObject());
                    break;
                case "POST /mobile/forgotPass":
                    if (form["email"] != null && _passwords.ContainsKey(form["email"]))
                    {
                        Console.WriteLine("A password reset mail would go to " + form["email"]);
                        Json(response, 200, new JsonObject());
                    }
                    else
                    {
                        Error(response, 404, "No account with this email");
                    }
                    break;
                case "GET /mobile/room/initialRoom" when account != null:
                    var room = JsonNode.Parse(File.ReadAllText(roomFile));
                    foreach (var item in room["contentItems"].AsArray())
                    {
                        item["thumbnail"] = address + "thumbnails/" + Uri.EscapeDataString((string)item["thumbnail"]);
                    }
                    Json(response, 200, room);
                    break;
                case "GET /mobile/signOut":
                case "GET /mobile/room/initialRoom":
                    Error(response, 401, "No session");
                    break;
                default:
                    var thumbnail = Path.Combine(Path.GetDirectoryName(roomFile), Path.GetFileName(request.Url.LocalPath));
                    if (request.Url.AbsolutePath.StartsWith("/thumbnails/") && File.Exists(thumbnail))
                    {
                        response.ContentType = "image/png";
                        var bytes = File.ReadAllBytes(thumbnail);
                        response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    else
                    {
                        Error(response, 404, "Not found: " + route);
                    }
                    break;
            }
        }

        /// <summary>
        /// The account's id, made the first time that the login is seen.
        /// </summary>
        private static string Account(string login)
        {
            if (!_accountIds.TryGetValue(login, out var id))
            {
                id = Guid.NewGuid().ToString("N");
                _accountIds[login] = id;
            }

            return id;
        }

        private static void StartSession(HttpListenerResponse response, string accountId)
        {
            var token = Guid.NewGuid().ToString("N");
            _sessions[token] = accountId;
            response.AppendHeader("Set-Cookie", SESSION + token);
            Json(response, 200, new JsonObject { ["id"] = accountId, ["role"] = 0 });
        }

        private static string SessionToken(string cookie)
        {
            foreach (var part in (cookie ?? string.Empty).Split(';'))
            {
                if (part.Trim().StartsWith(SESSION))
                {
                    return part.Trim().Substring(SESSION.Length);
                }
            }

            return null;
        }

        private static string SessionAccount(string cookie)
        {
            var token = SessionToken(cookie);
            return token != null && _sessions.TryGetValue(token, out var account) ? account : null;
        }

        private static void Error(HttpListenerResponse response, int status, string message) =>
            Json(response, status, new JsonObject { ["error"] = message });

        private static void Json(HttpListenerResponse response, int status, JsonNode body)
        {
            var bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}

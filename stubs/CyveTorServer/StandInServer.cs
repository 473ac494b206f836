// Stand-in for the CyveTor server (its v3 timeline and v2 client APIs) and for the Google Places nearby search.
// Timelines, their change logs and the client states are kept in memory, as clients send them; places for the
// nearby search, icons and the help texts of error codes come from the data folder given at start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyveTor.StandIn.Server
{
    public sealed class StandInServer : IDisposable
    {
        const int GroupListEntityType = 2;

        readonly HttpListener listener = new HttpListener();
        readonly string dataFolder;
        readonly string token;
        readonly object sync = new object();
        readonly Dictionary<string, Timeline> timelines = new Dictionary<string, Timeline>();
        Thread thread;

        public StandInServer(int port, string dataFolder, string token)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            Url = $"http://127.0.0.1:{port}/";
            this.dataFolder = dataFolder;
            this.token = token;
            listener.Prefixes.Add(Url);
        }

        public string Url { get; }

        /// <summary>The last state each client published, by its database id.</summary>
        public Dictionary<string, JObject> ClientStates { get; } = new Dictionary<string, JObject>();

        public event Action<string> Log;

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "CyveTorServer" };
            thread.Start();
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }

        /// <summary>The timeline's changes as the server holds them, oldest first.</summary>
        public JObject[] GetChanges(string timelineKey)
        {
            lock (sync)
                return timelines.TryGetValue(timelineKey, out var timeline) ? timeline.Changes.Select(c => c.Resource).ToArray() : new JObject[0];
        }

        public string[] TimelineKeys()
        {
            lock (sync)
                return timelines.Keys.ToArray();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            var query = request.QueryString;
            Response response;
            try
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();

                if (segments.Length > 2 && segments[0] == "api" && segments[2] != "errorcodes" && token != null && request.Headers["Authorization"] != "Bearer " + token)
                    response = Error(HttpStatusCode.Unauthorized, "AuthenticationRequired", "The server needs you to sign in.");
                else
                    response = Route(request.HttpMethod, segments, query, body) ?? Error(HttpStatusCode.MethodNotAllowed, "MethodNotAllowed", request.HttpMethod + " " + path);
            }
            catch (Exception exception)
            {
                response = Error(HttpStatusCode.BadRequest, "BadRequest", exception.Message);
            }

            Log?.Invoke($"{request.HttpMethod} {request.Url.PathAndQuery} -> {(int)response.Status}");
            try
            {
                context.Response.StatusCode = (int)response.Status;
                context.Response.ContentType = response.ContentType;
                context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
                context.Response.Close();
            }
            catch (Exception exception) when (!listener.IsListening || exception is ObjectDisposedException)
            {
                // the server was stopped while it answered (its responses are disposed before it stops listening)
            }
        }

        Response Route(string method, string[] s, System.Collections.Specialized.NameValueCollection query, string body)
        {
            if (Is(s, "api", "v3", "timelines") && s.Length == 3)
                return method == "GET" ? ListTimelines(query) : method == "POST" ? CreateTimeline(JObject.Parse(body)) : null;
            if (Is(s, "api", "v3", "timelines") && s.Length == 4)
                return method == "GET" ? GetTimeline(s[3]) : method == "DELETE" ? DeleteTimeline(s[3]) : null;
            if (Is(s, "api", "v3", "timelines") && s.Length == 5 && s[4] == "changes")
                return method == "GET" ? GetChanges(s[3], long.Parse(query["after"] ?? "0", CultureInfo.InvariantCulture), int.Parse(query["count"] ?? "500", CultureInfo.InvariantCulture))
                    : method == "POST" ? PushChanges(s[3], JObject.Parse(body)) : null;
            if (Is(s, "api", "v2", "clientstate") && method == "PUT")
                return PublishClientState(JObject.Parse(body));
            if (Is(s, "api", "v2", "tagcombinationlists") && method == "GET")
                return TagCombinationLists();
            if (Is(s, "api", "v2", "errorcodes") && s.Length == 4 && method == "GET")
                return ErrorCodeHelp(s[3], query["culture"]);
            if (Is(s, "maps", "api", "place", "nearbysearch", "json") && method == "GET")
                return NearbySearch(query["location"], double.Parse(query["radius"] ?? "100", CultureInfo.InvariantCulture));
            if (Is(s, "icons") && s.Length == 2 && method == "GET")
                return Icon(s[1]);
            return Error(HttpStatusCode.NotFound, "NotFound", "No such resource: " + string.Join("/", s));
        }

        static bool Is(string[] segments, params string[] prefix) => segments.Length >= prefix.Length && prefix.Select((p, i) => segments[i] == p).All(b => b);

        Response ListTimelines(System.Collections.Specialized.NameValueCollection query)
        {
            var environmentId = query["environmentId"];
            var schemaType = query["schemaType"];
            var skipShared = query["skipSharedTimelines"] == "true";
            lock (sync)
            {
                var found = timelines.Values
                    .Where(t => string.IsNullOrEmpty(schemaType) || string.Equals(t.SchemaName, schemaType, StringComparison.OrdinalIgnoreCase))
                    .Where(t => string.IsNullOrEmpty(environmentId) || t.EnvironmentId == environmentId)
                    .Where(t => !skipShared || t.EnvironmentId != null)
                    .Select(ToResource)
                    .ToArray();
                return Json(new JObject { ["Timelines"] = new JArray(found) });
            }
        }

        Response GetTimeline(string key)
        {
            lock (sync)
                return timelines.TryGetValue(key, out var timeline) ? Json(ToResource(timeline)) : TimelineNotFound(key);
        }

        Response CreateTimeline(JObject resource)
        {
            lock (sync)
            {
                var key = (string)resource["TimelineKey"] ?? Guid.NewGuid().ToString();
                if (!timelines.TryGetValue(key, out var timeline))
                {
                    timeline = new Timeline
                    {
                        Key = key,
                        UpdateProtocol = (string)resource["UpdateProtocol"] ?? "ChangeLog",
                        SchemaName = (string)resource["Schema"]?["Name"],
                        EnvironmentId = (string)resource["HomeEnvironment"]?["EnvironmentId"],
                        Random = Guid.NewGuid().ToString("N").Substring(0, 12),
                        UpdatedUtc = DateTime.UtcNow
                    };
                    timelines.Add(key, timeline);
                }

                return Json(ToResource(timeline));
            }
        }

        Response DeleteTimeline(string key)
        {
            lock (sync)
                return timelines.Remove(key) ? new Response(HttpStatusCode.NoContent) : TimelineNotFound(key);
        }

        Response GetChanges(string key, long after, int count)
        {
            lock (sync)
            {
                if (!timelines.TryGetValue(key, out var timeline))
                    return TimelineNotFound(key);
                var changes = timeline.Changes.Where(c => c.Sequence > after).Take(count).Select(c => c.Resource);
                return Json(new JObject { ["Timeline"] = ToResource(timeline), ["Changes"] = new JArray(changes) });
            }
        }

        Response PushChanges(string key, JObject body)
        {
            lock (sync)
            {
                if (!timelines.TryGetValue(key, out var timeline))
                    return TimelineNotFound(key);
                var committed = new JArray();
                foreach (JObject change in (JArray)body["Changes"] ?? new JArray())
                {
                    var privateId = (string)change["ChangeId"];
                    var existing = timeline.Changes.FirstOrDefault(c => c.PrivateId == privateId);
                    if (existing == null)
                    {
                        var sequence = timeline.Changes.Count + 1L;
                        var resource = (JObject)change.DeepClone();
                        resource["ChangeId"] = timeline.Random + ":" + sequence.ToString(CultureInfo.InvariantCulture);
                        existing = new Change { Sequence = sequence, PrivateId = privateId, Resource = resource };
                        timeline.Changes.Add(existing);
                    }

                    committed.Add(new JObject { ["PrivateChangeId"] = privateId, ["PublicChangeId"] = existing.Resource["ChangeId"] });
                }

                timeline.UpdatedUtc = DateTime.UtcNow;
                return Json(new JObject { ["Timeline"] = ToResource(timeline), ["Committed"] = committed });
            }
        }

        Response PublishClientState(JObject state)
        {
            var databaseId = (string)state["ClientEnvironment"]?["DatabaseId"] ?? string.Empty;
            lock (ClientStates)
                ClientStates[databaseId] = state;
            var stopwatch = state["StopwatchState"] as JObject;
            Log?.Invoke($"client state of {databaseId} ({state["ClientEnvironment"]?["DeviceName"]}): " +
                        (stopwatch == null ? "no stopwatch running" : $"stopwatch {string.Join(",", stopwatch["Tags"] ?? new JArray())} since {stopwatch["StartTime"]}"));
            return new Response(HttpStatusCode.NoContent);
        }

        /// <summary>One list with every tag combination the clients' tag timelines hold.</summary>
        Response TagCombinationLists()
        {
            lock (sync)
            {
                var combinations = timelines.Values
                    .Where(t => t.SchemaName == "CyveTor/Tags")
                    .SelectMany(t => t.Changes)
                    .Where(c => (int)c.Resource["EntityType"] == GroupListEntityType && c.Resource["Values"]?["Deleted"]?.Value<bool>() != true)
                    .Select(c => (string)c.Resource["Values"]?["Name"])
                    .Where(name => !string.IsNullOrWhiteSpace(name))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .Select(name => new JArray(name.Split(',').Select(tag => tag.Trim()).Where(tag => tag.Length > 0)));
                return Json(new JArray(new JObject { ["Name"] = "Tag combinations", ["TagCombinations"] = new JArray(combinations) }));
            }
        }

        /// <summary>Help for the server's error codes, from errorcodes.json in the data folder ({ code: { Message, HelpUrl } }).</summary>
        Response ErrorCodeHelp(string errorCode, string culture)
        {
            var file = dataFolder == null ? null : Path.Combine(dataFolder, "errorcodes.json");
            var help = file != null && File.Exists(file) ? JObject.Parse(File.ReadAllText(file))[errorCode] as JObject : null;
            return help == null
                ? Error(HttpStatusCode.NotFound, "NotFound", "No help for " + errorCode)
                : Json(new JObject { ["ErrorCode"] = errorCode, ["Message"] = help["Message"], ["HelpUrl"] = help["HelpUrl"] });
        }

        /// <summary>The places of places.json in the data folder ([{ name, vicinity, lat, lng, types }]) within the radius, nearest first.</summary>
        Response NearbySearch(string location, double radius)
        {
            var parts = (location ?? string.Empty).Split(',');
            var lat = double.Parse(parts[0], CultureInfo.InvariantCulture);
            var lng = double.Parse(parts[1], CultureInfo.InvariantCulture);
            var file = dataFolder == null ? null : Path.Combine(dataFolder, "places.json");
            var places = file != null && File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : new JArray();
            var results = places
                .Select(p => (Place: p, Distance: DistanceInMeters(lat, lng, (double)p["lat"], (double)p["lng"])))
                .Where(p => p.Distance <= radius)
                .OrderBy(p => p.Distance)
                .Select(p => new JObject
                {
                    ["name"] = p.Place["name"],
                    ["vicinity"] = p.Place["vicinity"],
                    ["types"] = p.Place["types"] ?? new JArray(),
                    ["icon"] = p.Place["icon"] == null ? null : Url + "icons/" + p.Place["icon"],
                    ["geometry"] = new JObject { ["location"] = new JObject { ["lat"] = p.Place["lat"], ["lng"] = p.Place["lng"] } }
                })
                .ToArray();
            return Json(new JObject { ["status"] = results.Any() ? "OK" : "ZERO_RESULTS", ["results"] = new JArray(results) });
        }

        Response Icon(string name)
        {
            var file = dataFolder == null ? null : Path.Combine(dataFolder, "icons", Path.GetFileName(name));
            return file != null && File.Exists(file)
                ? new Response(HttpStatusCode.OK, File.ReadAllBytes(file), "image/png")
                : Error(HttpStatusCode.NotFound, "NotFound", "No icon " + name);
        }

        static double DistanceInMeters(double lat1, double lng1, double lat2, double lng2)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Radians(lat2 - lat1) / 2), 2) + Math.Cos(Radians(lat1)) * Math.Cos(Radians(lat2)) * Math.Pow(Math.Sin(Radians(lng2 - lng1) / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(a));
        }

        JObject ToResource(Timeline timeline)
        {
            var last = timeline.Changes.LastOrDefault();
            return new JObject
            {
                ["TimelineKey"] = timeline.Key,
                ["UpdateProtocol"] = timeline.UpdateProtocol,
                ["LastChangeId"] = last?.Resource["ChangeId"],
                ["HomeEnvironment"] = new JObject { ["EnvironmentId"] = timeline.EnvironmentId },
                ["Schema"] = new JObject { ["Name"] = timeline.SchemaName },
                ["LastUpdate"] = new JObject { ["UpdatedUtcTime"] = timeline.UpdatedUtc },
                ["Links"] = new JArray(new JObject { ["Rel"] = "self", ["Href"] = Url + "api/v3/timelines/" + Uri.EscapeDataString(timeline.Key) })
            };
        }

        static Response TimelineNotFound(string key) => Error(HttpStatusCode.NotFound, "TimelineNotFound", "The server has no timeline " + key);

        static Response Error(HttpStatusCode status, string errorCode, string message) => Json(new JObject { ["ErrorCode"] = errorCode, ["Message"] = message }, status);

        static Response Json(JToken token, HttpStatusCode status = HttpStatusCode.OK) => new Response(status, Encoding.UTF8.GetBytes(token.ToString(Formatting.None)), "application/json");

        sealed class Response
        {
            public Response(HttpStatusCode status, byte[] body = null, string contentType = null)
            {
                Status = status;
                Body = body ?? new byte[0];
                ContentType = contentType;
            }

            public HttpStatusCode Status { get; }
            public byte[] Body { get; }
            public string ContentType { get; }
        }

        sealed class Timeline
        {
            public string Key;
            public string UpdateProtocol;
            public string SchemaName;
            public string EnvironmentId;
            public string Random;
            public DateTime UpdatedUtc;
            public readonly List<Change> Changes = new List<Change>();
        }

        sealed class Change
        {
            public long Sequence;
            public string PrivateId;
            public JObject Resource;
        }
    }
}

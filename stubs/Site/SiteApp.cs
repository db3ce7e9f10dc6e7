// Stand-in for the IxnoVik web site (see shared API contract): a minimal API that answers the app's calls from
// the customers in a JSON data file; tokens issued, tokens forgotten and contact changes live in memory.
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace IxnoVik.Site
{
    internal class Address { public string HouseNumber { get; set; } public string FlatNumber { get; set; } public string AddressLine1 { get; set; } public string AddressLine2 { get; set; } public string PostCode { get; set; } }
    internal class ClaimJob { public string JobNumber { get; set; } public string JobStatus { get; set; } public string DisplayJobStatus { get; set; } public DateTime AppointmentDate { get; set; } public Address ClaimAddress { get; set; } }
    internal class Policy { public string PolicyNumber { get; set; } public string Name { get; set; } public string Status { get; set; } public List<ClaimJob> ClaimJobs { get; set; } = new(); }
    internal class Contact { public string Email { get; set; } public string MobileNumber { get; set; } public string HomeNumber { get; set; } public string WorkNumber { get; set; } public bool ReceiveEmailCommunication { get; set; } public bool ReceiveSmsCommunication { get; set; } }
    internal class Customer { public string Surname { get; set; } public string Initial { get; set; } public string PostCode { get; set; } public string Username { get; set; } public string Password { get; set; } public Contact Contact { get; set; } = new(); public List<Policy> Policies { get; set; } = new(); }
    internal class SiteData { public List<Customer> Customers { get; set; } = new(); }

    public static class SiteApp
    {
        public static WebApplication Create(string[] args, string dataFile = null)
        {
            var b = WebApplication.CreateBuilder(args);
            b.Logging.SetMinimumLevel(LogLevel.Warning);
            if (string.IsNullOrEmpty(b.Configuration["urls"])) b.WebHost.UseUrls("http://127.0.0.1:5080");
            b.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower);
            var app = b.Build();

            var path = dataFile ?? Path.Combine(Path.GetDirectoryName(typeof(SiteApp).Assembly.Location), "site-data.json");
            var customers = JsonSerializer.Deserialize<SiteData>(Regex.Replace(File.ReadAllText(path), @"\{today\+(\d+)\}",
                m => DateTime.Today.AddDays(int.Parse(m.Groups[1].Value)).ToString("yyyy-MM-dd")), new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower }).Customers;
            var gate = new object();
            var access = new Dictionary<string, (string User, string Refresh, DateTime Expires)>();
            var refresh = new Dictionary<string, string>();

            static string N(string s) => (s ?? "").Replace(" ", "").ToUpperInvariant();
            static string E(string s) => WebUtility.HtmlEncode(s);
            static async Task<IFormCollection> Form(HttpRequest r) => r.HasFormContentType ? await r.ReadFormAsync() : new FormCollection(null);
            Customer Person(Func<string, string> v) => customers.FirstOrDefault(c => string.Equals(c.Surname, v("surname"), StringComparison.OrdinalIgnoreCase)
                && string.Equals(c.Initial, v("initial"), StringComparison.OrdinalIgnoreCase) && N(c.PostCode) == N(v("post_code")));
            Customer Find(Func<string, string> v) => Person(v) is Customer c && (c.Policies.Any(p => p.PolicyNumber == v("policy_number"))
                || c.Policies.Count == 0 && string.IsNullOrEmpty(v("policy_number"))) ? c : null;
            void Post(string route, Func<Customer, IFormCollection, IResult> h) => app.MapPost(route, async (HttpRequest r) =>
            {
                var f = await Form(r);
                lock (gate) { var c = Find(k => f[k]); return c == null ? Results.NotFound() : h(c, f); }
            });

            app.MapPost("token", async (HttpRequest r) =>
            {
                var f = await Form(r);
                lock (gate)
                {
                    string user = null;
                    if (f["grant_type"] == "password")
                        user = customers.FirstOrDefault(c => c.Username != null && string.Equals(c.Username, f["username"], StringComparison.OrdinalIgnoreCase) && c.Password == f["password"])?.Username;
                    else if (f["grant_type"] == "refresh_token" && refresh.Remove(f["refresh_token"].ToString(), out var u))
                        user = u;
                    if (user == null) return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                    string a = Guid.NewGuid().ToString(), rt = Guid.NewGuid().ToString();
                    access[a] = (user, rt, DateTime.UtcNow.AddSeconds(3600));
                    refresh[rt] = user;
                    return Results.Json(new { access_token = a, refresh_token = rt, token_type = "bearer", expires_in = 3600, scope = "app" });
                }
            });

            app.MapGet("uk/app/user", (HttpRequest r) =>
            {
                var h = r.Headers.Authorization.ToString();
                lock (gate)
                {
                    if (!h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || !access.TryGetValue(h[7..].Trim(), out var t) || t.Expires < DateTime.UtcNow)
                        return Results.Unauthorized();
                    var c = customers.First(c => c.Username == t.User);
                    var p = c.Policies.FirstOrDefault(p => p.Status == "active") ?? c.Policies.FirstOrDefault();
                    return Results.Json(new { username = c.Username, surname = c.Surname, initial = c.Initial, policy_number = p?.PolicyNumber, post_code = c.PostCode });
                }
            });

            app.MapPost("uk/app/link-account", async (HttpRequest r) =>
            {
                var f = await Form(r);
                var c = Person(k => f[k]);
                var p = c?.Policies.FirstOrDefault(p => p.PolicyNumber == f["policy_number"]);
                var (code, message) = c == null ? ("004", "We could not find a customer with these details.")
                    : p?.Status == "active" ? ("001", $"Your account is now linked to policy {p.PolicyNumber}.")
                    : p?.Status == "cancelled" ? ("003", $"Policy {p.PolicyNumber} has been cancelled.")
                    : ("002", "We found your details, but you have no active policy with this number.");
                return Results.Json(new { code, message });
            });

            Post("uk/app/delete-data", (c, f) =>
            {
                var rt = f["refresh_token"].ToString();
                refresh.Remove(rt);
                foreach (var k in access.Where(a => a.Value.Refresh == rt).Select(a => a.Key).ToList()) access.Remove(k);
                return Results.Json(new { });
            });

            Post("uk/app/policies", (c, f) => Results.Content("<!DOCTYPE html><html><body><h1>Your policies</h1>"
                + (c.Policies.Count == 0 ? "<p>You have no policies.</p>" : string.Concat(c.Policies.Select(p =>
                    $"<div class=\"policy\"><h2>{E(p.Name)}</h2><p>Policy {E(p.PolicyNumber)} ({E(p.Status)})</p>"
                    + $"<a href=\"/uk/documents/{E(p.PolicyNumber)}.pdf\">Policy document</a> <a href=\"tel:01632960000\">Call us about this policy</a></div>")))
                + "</body></html>", "text/html; charset=utf-8"));

            app.MapGet("uk/ClaimsV3/make-a-claim", (HttpRequest r) =>
            {
                Customer c;
                lock (gate) c = Find(k => r.Query[k]);
                if (c == null) return Results.NotFound();
                var p = c.Policies.FirstOrDefault(p => p.PolicyNumber == r.Query["policy_number"]);
                return Results.Content("<!DOCTYPE html><html><body><h1>Make a claim</h1>" + (p == null ? "<p>You have no policy to claim on.</p>"
                    : $"<p>{E(p.Name)} {E(p.PolicyNumber)}</p><form method=\"get\" action=\"/uk/claims/complete\"><input type=\"hidden\" name=\"policy_number\" value=\"{E(p.PolicyNumber)}\">"
                    + "<label>What is wrong? <textarea name=\"fault\"></textarea></label><button type=\"submit\">Send claim</button></form>")
                    + "<a href=\"/uk/claims/complete\">Finish</a></body></html>", "text/html; charset=utf-8");
            });

            Post("uk/app/appointments", (c, f) => Results.Json(c.Policies.Select(p => new { p.PolicyNumber, p.Name, p.ClaimJobs }).ToList()));

            Post("uk/app/contact-details", (c, f) => Results.Json(new { c.Contact.Email, c.Contact.MobileNumber, c.Contact.HomeNumber, c.Contact.WorkNumber,
                c.Contact.ReceiveEmailCommunication, c.Contact.ReceiveSmsCommunication, Policies = c.Policies.Select(p => p.Name + " " + p.PolicyNumber).ToList() }));

            Post("uk/app/contact-details/update", (c, f) =>
            {
                string V(string k) => f[k].ToString().Trim();
                var d = new Contact { Email = V("email"), MobileNumber = V("mobile_number"), HomeNumber = V("home_number"), WorkNumber = V("work_number"),
                    ReceiveEmailCommunication = bool.TryParse(V("receive_email_communication"), out var e) && e, ReceiveSmsCommunication = bool.TryParse(V("receive_sms_communication"), out var s) && s };
                var errors = new List<string>();
                if (!Regex.IsMatch(d.Email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) errors.Add("Please enter a valid email address.");
                foreach (var (n, v) in new[] { ("mobile", d.MobileNumber), ("home", d.HomeNumber), ("work", d.WorkNumber) })
                    if (v != "" && !Regex.IsMatch(v, @"^0\d{9,15}$")) errors.Add($"Please enter a valid {n} number.");
                if (errors.Count == 0) c.Contact = d;
                return Results.Json(new { is_valid = errors.Count == 0, errors });
            });
            return app;
        }
    }
}

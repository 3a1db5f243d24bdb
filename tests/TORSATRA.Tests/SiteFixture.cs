/*
 * Builds one site per test collection. It makes a temp folder, starts a TdsServer on a port the OS
 * chooses, loads it with the schema scripts from the output's Database folder, and points the
 * site's connection string at it. Tests reach the site through HTTP clients from NewClient or
 * SignInAsync, through the site's own context via Db, and through raw SQL via Sql. Dispose stops
 * the site first, then the server, then removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using SqlServerStandIn;
using TORSATRA.Data;
using Xunit;

namespace TORSATRA.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in with the product's schema on a free port and the site pointed at it.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        /// <summary>
        /// SignInAsync posts these credentials by default and asserts a redirect, so the site's
        /// database must already hold this account.
        /// </summary>
        public const string AdminUser = "admin@torsatra.local";
        public const string AdminPassword = "Admin#12345";

        private readonly string _folder;
        private readonly TdsServer _server;

        public SiteFixture()
        {
            _folder = Path.Combine(Path.GetTempPath(), "torsatra-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            // Port 0 lets the server pick a free port. The connection string below reads that port
            // back from _server.Port.
            _server = TdsServer.Start(0, Path.Combine(_folder, "torsatra.db"), Path.Combine(AppContext.BaseDirectory, "Database"));
            ConnectionString = $"Server=127.0.0.1,{_server.Port};Database=TORSATRA;User Id=sa;Password=x;Encrypt=False;TrustServerCertificate=True";
            // The setting overrides the site's TORSATRADbContext connection string, so the site
            // uses the server started above.
            Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b =>
                b.UseSetting("ConnectionStrings:TORSATRADbContext", ConnectionString));
        }

        public string ConnectionString { get; }

        public WebApplicationFactory<Program> Factory { get; }

        /// <summary>
        /// With auto-redirect off, tests see the 302 responses they assert on. The factory's client
        /// keeps cookies by default, which is how the sign-in and antiforgery cookies carry over to
        /// later requests.
        /// </summary>
        public HttpClient NewClient() =>
            Factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        /// <summary>A client signed in through Identity's login page.</summary>
        public async Task<HttpClient> SignInAsync(string user = AdminUser, string password = AdminPassword)
        {
            var client = NewClient();
            var response = await client.PostFormAsync("/Identity/Account/Login", "/Identity/Account/Login", new Dictionary<string, string>
            {
                ["Input.Email"] = user,
                ["Input.Password"] = password,
                ["Input.RememberMe"] = "false",
            });
            // A failed login shows the page again instead of redirecting, so this assert catches
            // bad credentials.
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            return client;
        }

        /// <summary>Runs code on the site's own database context.</summary>
        public T Db<T>(Func<TORSATRADbContext, T> work)
        {
            // Each call gets its own scope and context, and the context is disposed when the scope
            // ends. Entities returned by work are no longer tracked afterward.
            using var scope = Factory.Services.CreateScope();
            return work(scope.ServiceProvider.GetRequiredService<TORSATRADbContext>());
        }

        /// <summary>Runs SQL with parameters @p0, @p1, ... and returns the first value (NULL as null).</summary>
        public object Sql(string sql, params object[] args)
        {
            using var connection = new SqlConnection(ConnectionString);
            connection.Open();
            using var command = new SqlCommand(sql, connection);
            for (var i = 0; i < args.Length; i++)
            {
                // Parameters are named by position, so args[0] is @p0. A null argument is sent as
                // SQL NULL.
                command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            }
            var result = command.ExecuteScalar();
            // ExecuteScalar also returns null when the query yields no rows.
            return result is DBNull ? null : result;
        }

        public void Dispose()
        {
            // The site is disposed before the server, so it has stopped using its connections
            // before the server goes away.
            Factory.Dispose();
            _server.Dispose();
            // An IOException is ignored, which leaves the folder behind if a file in it is still
            // in use.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Classes marked [Collection("site")] share one SiteFixture instance, and xUnit runs tests in
    /// the same collection one after another, not in parallel.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }

    public static class HttpClientForms
    {
        /// <summary>
        /// The match depends on the attributes appearing in the order name, type, value, as in the
        /// rendered hidden input.
        /// </summary>
        private static readonly Regex Token = new Regex("name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"");

        /// <summary>A page's HTML with its entities decoded.</summary>
        public static async Task<string> GetPageAsync(this HttpClient client, string url) => WebUtility.HtmlDecode(await client.GetStringAsync(url));

        /// <summary>Opens the page that holds the form, then posts the fields with its antiforgery token.</summary>
        public static async Task<HttpResponseMessage> PostFormAsync(this HttpClient client, string formPage, string action, IEnumerable<KeyValuePair<string, string>> fields)
        {
            // Fetching the form page first gets the token and also sets the antiforgery cookie on
            // the client. If no token is found, the fields are posted without one.
            var page = await client.GetStringAsync(formPage);
            var all = fields.ToList();
            var token = Token.Match(page);
            if (token.Success)
            {
                // The token is HTML-decoded because it was read from raw markup.
                all.Add(new KeyValuePair<string, string>("__RequestVerificationToken", WebUtility.HtmlDecode(token.Groups[1].Value)));
            }
            return await client.PostAsync(action, new FormUrlEncodedContent(all));
        }
    }
}

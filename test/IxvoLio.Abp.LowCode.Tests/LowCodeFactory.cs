/*
 * Runs the app in memory for tests and wraps calls under api/lowCode/ that assert the status code
 * and turn the answer into JSON. CallAsync does the work, and GetAsync, PostAsync, CreateAsync and
 * ReadAsync are thin forms of it. PublishedTableAsync chains these calls to build and publish a
 * table. A test class that takes this fixture shares one instance, and so one database, across all
 * of its tests.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace IxvoLio.Abp.LowCode.Tests;

// The real host, each factory on its own SQLite file and blob folder.
public class LowCodeFactory : WebApplicationFactory<Program>
{
    /// <summary>
    /// Created when the factory is built; it holds the database file and the blobs that the export
    /// tests read.
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("lowcode").FullName;

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // These settings override the app's configuration before the host is built.
        builder.UseSetting("ConnectionStrings:Default", $"Data Source={Path.Combine(Folder, "lowcode.db")}");
        builder.UseSetting("BlobFolder", Folder);
    }

    public async Task<JsonNode?> CallAsync(HttpMethod method, string url, object? body = null, HttpStatusCode status = HttpStatusCode.OK)
    {
        // Content that is already HttpContent, such as a multipart form, is sent as it is; any
        // other non-null body is serialised as JSON.
        var response = await CreateClient().SendAsync(new HttpRequestMessage(method, "api/lowCode/" + url)
        {
            Content = body as HttpContent ?? (body == null ? null : JsonContent.Create(body))
        });
        // The status is asserted before the body is read, so an unexpected code fails the test at
        // this point.
        Assert.Equal(status, response.StatusCode);
        var text = await response.Content.ReadAsStringAsync();
        // A plain-text answer such as an id or a count becomes a JSON string, an empty body such
        // as a 204 becomes null, and anything else is parsed.
        return response.Content.Headers.ContentType?.MediaType == "text/plain" ? JsonValue.Create(text)
            : text.Length == 0 ? null : JsonNode.Parse(text);
    }

    public Task<JsonNode?> GetAsync(string url, HttpStatusCode status = HttpStatusCode.OK) => CallAsync(HttpMethod.Get, url, null, status);

    public Task<JsonNode?> PostAsync(string url, object? body, HttpStatusCode status = HttpStatusCode.OK) => CallAsync(HttpMethod.Post, url, body, status);

    /// <summary>
    /// The answer must have an "id" property, or the cast fails.
    /// </summary>
    public async Task<string> CreateAsync(string url, object body) => (string)(await PostAsync(url, body))!["id"]!;

    // The text at a path such as "items/0/name" of the answer; a GET unless a body or method is given.
    public async Task<string?> ReadAsync(string url, string path = "", object? body = null, HttpMethod? method = null)
    {
        var node = await CallAsync(method ?? (body == null ? HttpMethod.Get : HttpMethod.Post), url, body);
        foreach (var step in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            // Numeric steps index arrays and other steps name properties, so "items/0/name" takes
            // the first item's name; a missing step throws.
            node = int.TryParse(step, out var index) ? node![index] : node![step];
        }
        // An empty path returns the whole answer, and a string value comes back without quotes.
        return node?.ToString();
    }

    // A published table "Person" in a new package, with fields given as "Code:type"; returns the package, table and field ids.
    public async Task<(string Package, string Table, List<string> Fields)> PublishedTableAsync(params string[] fields)
    {
        // A random namespace keeps each package apart, because packages are looked up by
        // namespace.
        var package = await CreateAsync("package", new { nameSpace = "n" + Guid.NewGuid().ToString("N") });
        var table = await CreateAsync("table", new { packageId = package, code = "Person", name = "人员" });
        var ids = new List<string>();
        foreach (var field in fields)
        {
            // For "Age:2", field[..^2] is "Age" and '2' - '0' is 2, so only one-digit types and a
            // one-character separator work.
            ids.Add(await CreateAsync("field", new { tableId = table, code = field[..^2], fieldType = field[^1] - '0' }));
        }
        await GetAsync($"table/publish/{table}");
        return (package, table, ids);
    }
}

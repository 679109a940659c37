using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace IxvoLio.Abp.LowCode.Tests;

// The real host, each factory on its own SQLite file and blob folder.
public class LowCodeFactory : WebApplicationFactory<Program>
{
    public string Folder { get; } = Directory.CreateTempSubdirectory("lowcode").FullName;

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:Default", $"Data Source={Path.Combine(Folder, "lowcode.db")}");
        builder.UseSetting("BlobFolder", Path.Combine(Folder, "blobs"));
    }

    public async Task<JsonNode?> CallAsync(HttpMethod method, string url, object? body = null, HttpStatusCode status = HttpStatusCode.OK)
    {
        var response = await CreateClient().SendAsync(new HttpRequestMessage(method, "api/lowCode/" + url)
        {
            Content = body as HttpContent ?? (body == null ? null : JsonContent.Create(body))
        });
        Assert.Equal(status, response.StatusCode);
        var text = await response.Content.ReadAsStringAsync();
        return response.Content.Headers.ContentType?.MediaType == "text/plain" ? JsonValue.Create(text)
            : text.Length == 0 ? null : JsonNode.Parse(text);
    }

    public Task<JsonNode?> GetAsync(string url, HttpStatusCode status = HttpStatusCode.OK) => CallAsync(HttpMethod.Get, url, null, status);

    public Task<JsonNode?> PostAsync(string url, object? body, HttpStatusCode status = HttpStatusCode.OK) => CallAsync(HttpMethod.Post, url, body, status);

    public async Task<string> CreateAsync(string url, object body) => (string)(await PostAsync(url, body))!["id"]!;
}

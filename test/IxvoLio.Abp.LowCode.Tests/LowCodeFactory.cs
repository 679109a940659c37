using System.Net.Http.Json;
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

    public async Task<T> GetAsync<T>(string url) => (await CreateClient().GetFromJsonAsync<T>(url))!;

    public async Task<T> PostAsync<T>(string url, object? body)
    {
        var response = await CreateClient().PostAsJsonAsync(url, body);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }
}

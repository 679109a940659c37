/*
 * Integration tests for Excel import and export and for the office downloads, using MiniExcel to
 * write input sheets and read back the output. TableAsync publishes a table with one row (安, 30)
 * and stores the package and table ids. The Form helper and the routes then use those ids.
 * Exported files land in the factory's blob folder, where Blob reads them back.
 */
using System.Net;
using System.Net.Http.Json;
using MiniExcelLibs;

namespace IxvoLio.Abp.LowCode.Tests;

public class OfficeTests(LowCodeFactory factory) : IClassFixture<LowCodeFactory>
{
    private string _package = "", _table = "";

    // A published table with one row; returns the row's id.
    private async Task<string> TableAsync()
    {
        (_package, _table, _) = await factory.PublishedTableAsync("Name:1", "Age:2");
        return (await factory.ReadAsync($"datamodel/{_table}", "", new { Name = "安", Age = "30" }))!;
    }

    private MultipartFormDataContent Form(object[] rows)
    {
        var file = new MemoryStream();
        file.SaveAs(rows);
        // The form parts are TableId and File, and the sheet headers come from the anonymous
        // type's property names.
        return new() { { new StringContent(_table), "TableId" }, { new ByteArrayContent(file.ToArray()), "File", "data.xlsx" } };
    }

    private async Task<byte[]> DownloadAsync(string url, object? body = null, string extension = "")
    {
        // This posts directly rather than through CallAsync, so the status is not asserted and the
        // raw bytes are kept.
        var response = await factory.CreateClient().PostAsync("api/lowCode/office/" + url, body == null ? null : JsonContent.Create(body));
        // With the default empty extension, this check always passes.
        Assert.EndsWith(extension, response.Content.Headers.ContentDisposition?.FileNameStar ?? "");
        return await response.Content.ReadAsByteArrayAsync();
    }

    /// <summary>
    /// Query(true) takes the first row as headers, so each row is a dictionary keyed by header.
    /// </summary>
    private static List<IDictionary<string, object>> Rows(Stream xlsx) => xlsx.Query(true).Cast<IDictionary<string, object>>().ToList();

    private List<IDictionary<string, object>> Blob(string name) => Rows(File.OpenRead(Path.Combine(factory.Folder, name)));

    [Fact]
    public async Task Import_inserts_a_row_per_sheet_row_and_refuses_unknown_headers()
    {
        await TableAsync();
        // Two form rows, one row from the blob and the seeded row make the 4 counted below.
        await factory.PostAsync("datamodel/import", Form([new { Name = "甲", Age = 5 }, new { Name = "乙", Age = 6 }]));
        MiniExcel.SaveAs(Path.Combine(factory.Folder, "in.xlsx"), new[] { new { Name = "丙" } });
        await factory.PostAsync("datamodel/import-by-blob", new { tableId = _table, blobName = "in.xlsx" });
        Assert.Equal("4", await factory.ReadAsync($"datamodel/{_table}/count", method: HttpMethod.Post));
        // A header that is not a field code is refused with 403.
        await factory.PostAsync("datamodel/import", Form([new { Bogus = "x" }]), HttpStatusCode.Forbidden);
    }

    [Fact]
    public async Task Export_writes_the_filtered_rows_to_a_blob_plain_or_by_template()
    {
        await TableAsync();
        await factory.PostAsync($"datamodel/{_table}", new { Name = "乙" });
        var filter = new { conditions = new[] { new { field = "Name", @operator = "=", value = "安" } } };
        await factory.PostAsync("datamodel/export", new { tableId = _table, filter, blobName = "out.xlsx" });
        // The filter keeps only 安, and MiniExcel reads the number back as a double.
        Assert.Equal(30.0, Blob("out.xlsx").Single()["Age"]);
        // The template has the header 名字 and a {{rows.Name}} placeholder, which is filled once for
        // each exported row.
        MiniExcel.SaveAs(Path.Combine(factory.Folder, "template.xlsx"), new[] { new { 名字 = "{{rows.Name}}" } });
        // This export has no filter, so both rows are written.
        await factory.PostAsync("datamodel/export-by-template", new { tableId = _table, blobName = "out.xlsx", templateBlobName = "template.xlsx" });
        Assert.Equal(["安", "乙"], Blob("out.xlsx").Select(r => r["名字"]));
    }

    [Fact]
    public async Task Office_exports_tables_fields_and_a_row_as_pdf()
    {
        var id = await TableAsync();
        // ExportTable lists the package's tables by name, and "人员" is the name that
        // PublishedTableAsync gives.
        Assert.Equal("人员", Rows(new MemoryStream(await DownloadAsync($"ExportTable?packageId={_package}", extension: ".xlsx"))).Single()["Name"]);
        // Row 1 is Age, whose type is written as its name.
        Assert.Equal("数字", Rows(new MemoryStream(await DownloadAsync($"ExportField?tableId={_table}", extension: ".xlsx")))[1]["FieldType"]);
        // A PDF starts with the bytes "%PDF".
        Assert.Equal("%PDF"u8.ToArray(), (await DownloadAsync("DownLoadTemplate", new { tableId = _table, id }))[..4]);
        // An unknown row id gives an empty download.
        Assert.Empty(await DownloadAsync("DownLoadTemplate", new { tableId = _table, id = "none" }));
    }
}

using System.Net;
using System.Text.Json.Nodes;

namespace IxvoLio.Abp.LowCode.Tests;

public class DataModelTests(LowCodeFactory factory) : IClassFixture<LowCodeFactory>
{
    // A published table with a text, a number, a date-time and a boolean field.
    private async Task<string> PublishedTableAsync()
    {
        var package = await factory.CreateAsync("package", new { nameSpace = "ns" + Guid.NewGuid().ToString("N") });
        var table = await factory.CreateAsync("table", new { packageId = package, code = "Person" });
        foreach (var (code, type) in new[] { ("Name", 1), ("Age", 2), ("Born", 3), ("Vip", 4) })
        {
            await factory.CreateAsync("field", new { tableId = table, code, fieldType = type });
        }
        await factory.GetAsync($"table/publish/{table}");
        return table;
    }

    private async Task<string> SeedAsync(string table)
    {
        await factory.PostAsync($"datamodel/{table}/insert-many", new[] { new { Name = "Bob", Age = "40", ParentId = "p" }, new { Name = "Cy", Age = "20", ParentId = "q" } });
        return (string)(await factory.PostAsync($"datamodel/{table}", new { name = "Ann", age = "30", born = "2000-01-02 03:04:05", vip = "true", ParentId = "p" }))!;
    }

    private static object Where(string field, string op, string value) => new { conditions = new[] { new { field, @operator = op, value } } };

    [Fact]
    public async Task Publish_creates_the_table_and_adds_later_fields_keeping_rows()
    {
        var table = await PublishedTableAsync();
        Assert.True((bool)(await factory.GetAsync($"table/{table}"))!["isPublished"]!);
        var id = await SeedAsync(table);
        await factory.CreateAsync("field", new { tableId = table, code = "City", fieldType = 1 });
        await factory.GetAsync($"table/publish/{table}");
        await factory.CallAsync(HttpMethod.Put, $"datamodel/{table}?id={id}", new { City = "Rome" });
        Assert.Equal("Ann", (string?)(await factory.GetAsync($"datamodel/{table}/{id}"))!["Name"]);
        Assert.Equal("Rome", (string?)(await factory.GetAsync($"datamodel/{table}/{id}"))!["City"]);
    }

    [Fact]
    public async Task Insert_returns_ids_or_count()
    {
        var table = await PublishedTableAsync();
        Assert.Equal("given", (string?)await factory.PostAsync($"datamodel/{table}", new { Id = "given", Name = "A" }));
        Assert.Equal(2, (await factory.PostAsync($"datamodel/{table}/insert-many", new[] { new { Name = "B" }, new { Name = "C" } }))!.AsArray().Count);
        Assert.Equal(1, (int)(await factory.PostAsync($"datamodel/{table}/insert-all", new[] { new { Name = "D" } }))!);
        Assert.Equal(4, (long)(await factory.PostAsync($"datamodel/{table}/count", null))!);
    }

    [Fact]
    public async Task Read_gets_rows_columns_lists_counts_and_pages()
    {
        var table = await PublishedTableAsync();
        var id = await SeedAsync(table);
        var row = (await factory.GetAsync($"datamodel/{table}/{id}?fields=name&fields=AGE"))!.AsObject();
        Assert.Equal("Name:\"Ann\" Age:30", string.Join(" ", row.Select(c => $"{c.Key}:{c.Value!.ToJsonString()}")));
        await factory.GetAsync($"datamodel/{table}/absent", HttpStatusCode.NoContent);
        var list = (await factory.PostAsync($"datamodel/{table}/list", new { conditions = new[] { new { field = "Age", @operator = ">", value = "25" } }, sorting = "Age desc" }))!.AsArray();
        Assert.Equal(["Bob", "Ann"], list.Select(r => (string?)r!["Name"]));
        Assert.Equal(1, (long)(await factory.PostAsync($"datamodel/{table}/count", Where("Vip", "=", "是")))!);
        var page = await factory.PostAsync($"datamodel/{table}/page?skipCount=1&maxResultCount=1", new { sorting = "Age" });
        Assert.Equal(3, (int)page!["totalCount"]!);
        Assert.Equal("Ann", (string?)page["items"]![0]!["Name"]);
    }

    [Fact]
    public async Task Update_changes_one_row_many_rows_or_the_filtered_rows()
    {
        var table = await PublishedTableAsync();
        var id = await SeedAsync(table);
        Assert.Equal(1, (int)(await factory.CallAsync(HttpMethod.Put, $"datamodel/{table}?id={id}", new { Age = "31" }))!);
        var ids = await factory.CallAsync(HttpMethod.Put, $"datamodel/{table}/update-many", new object[] { new { Id = id, Age = 32, Vip = false } });
        Assert.Equal(id, (string?)ids![0]);
        Assert.Equal(2, (int)(await factory.CallAsync(HttpMethod.Put, $"datamodel/{table}/by-filter", new { filter = Where("ParentId", "=", "p"), data = new { Name = "P" } }))!);
        var row = await factory.GetAsync($"datamodel/{table}/{id}");
        Assert.Equal("P 32 0", $"{row!["Name"]} {row["Age"]} {row["Vip"]}");
    }

    [Fact]
    public async Task Delete_by_id_parent_and_filter_return_counts()
    {
        var table = await PublishedTableAsync();
        var id = await SeedAsync(table);
        Assert.Equal(1, (int)(await factory.CallAsync(HttpMethod.Delete, $"datamodel/{table}?id={id}"))!);
        Assert.Equal(1, (int)(await factory.CallAsync(HttpMethod.Delete, $"datamodel/{table}/by-parentId?parentId=p"))!);
        Assert.Equal(0, (int)(await factory.PostAsync($"datamodel/{table}/delete-by-filter", Where("Name", "=", "none")))!);
        Assert.Equal(1, (int)(await factory.PostAsync($"datamodel/{table}/delete-by-filter", null))!);
    }

    [Fact]
    public async Task Aggregates_return_invariant_text_and_empty_without_rows()
    {
        var table = await PublishedTableAsync();
        await SeedAsync(table);
        Assert.Equal("30", (string?)await factory.PostAsync($"datamodel/{table}/average?field=age", null));
        Assert.Equal("70", (string?)await factory.PostAsync($"datamodel/{table}/sum?field=Age", Where("ParentId", "=", "p")));
        Assert.Equal("40", (string?)await factory.PostAsync($"datamodel/{table}/max?field=Age", null));
        Assert.Equal("", (string?)await factory.PostAsync($"datamodel/{table}/min?field=Age", Where("Age", ">", "100")));
    }

    [Fact]
    public async Task Standard_values_come_from_the_field_type_providers()
    {
        var table = await PublishedTableAsync();
        var id = await SeedAsync(table);
        var row = await factory.GetAsync($"datamodel/standard/{table}/{id}");
        Assert.Equal("是 2000-01-02 03:04:05 p", $"{row!["Vip"]!["text"]} {row["Born"]!["text"]} {row["ParentId"]!["text"]}");
        Assert.Equal(3, (await factory.PostAsync($"datamodel/standard/{table}/list", null))!.AsArray().Count);
        var page = await factory.PostAsync($"datamodel/standard/{table}/page?maxResultCount=1", Where("Name", "=", "Cy"));
        Assert.Equal(20, (int)page!["items"]![0]!["Age"]!["value"]!);
    }

    [Fact]
    public async Task Convert_by_type_and_by_field_and_null_stays_null()
    {
        var converted = await factory.PostAsync("datamodel/convert", new { fieldType = 3, value = "2020-5-6" });
        Assert.Equal("2020-05-06 00:00:00", (string?)converted!["text"]);
        var field = await factory.CreateAsync("field", new { tableId = Guid.NewGuid(), code = "Flag", fieldType = 4 });
        Assert.Equal("否", (string?)(await factory.PostAsync("datamodel/convert-by-fieldId", new { fieldId = field, value = "0" }))!["text"]);
        await factory.PostAsync("datamodel/convert", new { fieldType = 2 }, HttpStatusCode.NoContent);
    }

    [Fact]
    public async Task Verify_unique_leaves_out_the_given_row()
    {
        var table = await PublishedTableAsync();
        var id = await SeedAsync(table);
        Assert.False((bool)(await factory.PostAsync("datamodel/verify-unique", new { tableId = table, field = "Name", value = "Ann" }))!);
        Assert.True((bool)(await factory.PostAsync("datamodel/verify-unique", new { tableId = table, field = "Name", value = "Ann", id }))!);
    }

    [Fact]
    public async Task Unknown_names_tables_and_unparsable_values_are_refused()
    {
        var table = await PublishedTableAsync();
        await factory.PostAsync($"datamodel/{table}", new { Bogus = "x" }, HttpStatusCode.Forbidden);
        await factory.PostAsync($"datamodel/{table}/list", Where("Bogus", "=", "x"), HttpStatusCode.Forbidden);
        await factory.PostAsync($"datamodel/{table}/list", Where("Name", "; drop", "x"), HttpStatusCode.Forbidden);
        await factory.PostAsync($"datamodel/{table}/list", new { sorting = "Bogus desc" }, HttpStatusCode.Forbidden);
        await factory.PostAsync($"datamodel/{table}/list", new { sorting = "Name sideways" }, HttpStatusCode.Forbidden);
        await factory.GetAsync($"datamodel/{table}/x?fields=Bogus", HttpStatusCode.Forbidden);
        await factory.PostAsync($"datamodel/{table}/sum?field=Bogus", null, HttpStatusCode.Forbidden);
        await factory.PostAsync($"datamodel/{Guid.NewGuid()}/count", null, HttpStatusCode.NotFound);
        await factory.PostAsync("datamodel/convert", new { fieldType = 2, value = "abc" }, HttpStatusCode.Forbidden);
        await factory.PostAsync($"datamodel/{table}", new { Age = "abc" }, HttpStatusCode.Forbidden);
    }
}

/*
 * Integration tests for the runtime data routes under datamodel/, which read and write the rows of
 * a published table. Each test calls SeedAsync first. SeedAsync publishes a new table, stores its
 * id in _table and inserts three rows: Bob (40, parent p), Cy (20, parent q) and Ann (30, parent
 * p). The local PostAsync rewrites a "T/" in a route to that table id. The tests cover insert,
 * read, update, delete, aggregates, display values, conversion, uniqueness and refusal of unknown
 * names or bad values.
 */
using System.Net;

namespace IxvoLio.Abp.LowCode.Tests;

public class DataModelTests(LowCodeFactory factory) : IClassFixture<LowCodeFactory>
{
    /// <summary>
    /// Empty until SeedAsync runs, so the "T/" rewrite only works after seeding.
    /// </summary>
    private string _table = "";

    // A published table with a text, a number, a date-time and a boolean field, and three rows; returns Ann's id.
    private async Task<string> SeedAsync()
    {
        // Types 1 to 4 are text, number, date-time and boolean.
        _table = (await factory.PublishedTableAsync("Name:1", "Age:2", "Born:3", "Vip:4")).Table;
        await factory.PostAsync($"datamodel/{_table}/insert-many", new[] { new { Name = "Bob", Age = "40", ParentId = "p" }, new { Name = "Cy", Age = "20", ParentId = "q" } });
        // A single insert answers the new id as plain text, so parent p ends up holding Ann and
        // Bob.
        return (await factory.ReadAsync($"datamodel/{_table}", "", new { name = "Ann", age = "30", born = "2000-01-02 03:04:05", vip = "true", ParentId = "p" }))!;
    }

    /// <summary>
    /// Every "T/" is replaced, so "standard/T/list" becomes "standard/{table}/list"; a null body
    /// with no method still posts.
    /// </summary>
    private Task<string?> PostAsync(string url, object? body = null, string path = "")
        => factory.ReadAsync($"datamodel/{url.Replace("T/", _table + "/")}", path, body, HttpMethod.Post);

    /// <summary>
    /// A filter body with one condition, with the operator given as "operator".
    /// </summary>
    private static object Where(string field, string op, string value) => new { conditions = new[] { new { field, @operator = op, value } } };

    [Fact]
    public async Task Publish_again_adds_later_fields_keeping_rows()
    {
        var id = await SeedAsync();
        Assert.Equal("true", await factory.ReadAsync($"table/{_table}", "isPublished"));
        // City is added after the first publish, and publishing again must add its column to the
        // existing rows.
        await factory.CreateAsync("field", new { tableId = _table, code = "City", fieldType = 1 });
        await factory.GetAsync($"table/publish/{_table}");
        await factory.CallAsync(HttpMethod.Put, $"datamodel/{_table}?id={id}", new { City = "Rome" });
        Assert.Equal("Rome", await factory.ReadAsync($"datamodel/{_table}/{id}", "City"));
    }

    [Fact]
    public async Task Insert_returns_ids_or_count()
    {
        await SeedAsync();
        // An Id given in the body is kept and returned as is.
        Assert.Equal("given", await PostAsync("T/", new { Id = "given" }));
        // insert-many answers an array of ids, so index 1 exists for two rows.
        Assert.NotNull(await PostAsync("T/insert-many", new[] { new { Name = "B" }, new { Name = "C" } }, "1"));
        // insert-all answers a count instead of ids.
        Assert.Equal("1", await PostAsync("T/insert-all", new[] { new { Name = "D" } }));
        // Three seeded rows plus 1, 2 and 1 inserted above make 7.
        Assert.Equal("7", await PostAsync("T/count"));
    }

    [Fact]
    public async Task Read_gets_rows_columns_lists_counts_and_pages()
    {
        var id = await SeedAsync();
        // The fields parameters match column codes regardless of case, only those columns come
        // back, and Age comes back as the number 30.
        Assert.Equal("""{"Name":"Ann","Age":30}""", (await factory.GetAsync($"datamodel/{_table}/{id}?fields=name&fields=AGE"))!.ToJsonString());
        // An unknown id gives 204.
        await factory.GetAsync($"datamodel/{_table}/absent", HttpStatusCode.NoContent);
        // Age > 25 keeps Bob (40) and Ann (30), and "Age desc" puts Bob first.
        var list = await factory.PostAsync($"datamodel/{_table}/list", new { conditions = new[] { new { field = "Age", @operator = ">", value = "25" } }, sorting = "Age desc" });
        Assert.Equal(["Bob", "Ann"], list!.AsArray().Select(r => (string?)r!["Name"]));
        // Ascending by Age the order is Cy, Ann, Bob; skipping 1 and taking 1 gives Ann, while
        // totalCount still counts all 3.
        var page = await factory.PostAsync($"datamodel/{_table}/page?skipCount=1&maxResultCount=1", new { sorting = "Age" });
        Assert.Equal("3 Ann", $"{page!["totalCount"]} {page["items"]![0]!["Name"]}");
    }

    [Fact]
    public async Task Update_changes_one_row_many_rows_or_the_filtered_rows()
    {
        var id = await SeedAsync();
        Assert.Equal("1", await factory.ReadAsync($"datamodel/{_table}?id={id}", "", new { Age = "31" }, HttpMethod.Put));
        // update-many answers the ids it changed; the number and boolean are sent as JSON values,
        // not text.
        Assert.Equal(id, await factory.ReadAsync($"datamodel/{_table}/update-many", "0", new object[] { new { Id = id, Age = 32, Vip = false } }, HttpMethod.Put));
        // ParentId p matches Ann and Bob, so 2 rows change.
        Assert.Equal("2", await factory.ReadAsync($"datamodel/{_table}/by-filter", "", new { filter = Where("ParentId", "=", "p"), data = new { Name = "P" } }, HttpMethod.Put));
        var row = await factory.GetAsync($"datamodel/{_table}/{id}");
        // Name comes from the filter update, Age from update-many, and false reads back as 0.
        Assert.Equal("P 32 0", $"{row!["Name"]} {row["Age"]} {row["Vip"]}");
    }

    [Fact]
    public async Task Delete_by_id_parent_and_filter_return_counts()
    {
        var id = await SeedAsync();
        Assert.Equal("1", await factory.ReadAsync($"datamodel/{_table}?id={id}", method: HttpMethod.Delete));
        // Ann is already deleted, so only Bob remains under parent p.
        Assert.Equal("1", await factory.ReadAsync($"datamodel/{_table}/by-parentId?parentId=p", method: HttpMethod.Delete));
        // With no filter, only Cy is left to delete.
        Assert.Equal("1", await PostAsync("T/delete-by-filter"));
    }

    [Fact]
    public async Task Aggregates_return_invariant_text_and_empty_without_rows()
    {
        await SeedAsync();
        // The field name matches regardless of case: (40 + 20 + 30) / 3 = 30.
        Assert.Equal("30", await PostAsync("T/average?field=age"));
        // The rows under parent p are Ann and Bob: 30 + 40 = 70.
        Assert.Equal("70", await PostAsync("T/sum?field=Age", Where("ParentId", "=", "p")));
        // No row has Age over 100, so the answer is empty text.
        Assert.Equal("", await PostAsync("T/min?field=Age", Where("Age", ">", "100")));
    }

    [Fact]
    public async Task Standard_values_come_from_the_field_type_providers()
    {
        var id = await SeedAsync();
        var row = await factory.GetAsync($"datamodel/standard/{_table}/{id}");
        // Each cell holds a value and a text: true shows as 是, the date-time as "yyyy-MM-dd
        // HH:mm:ss", and ParentId as its raw value.
        Assert.Equal("是 2000-01-02 03:04:05 p", $"{row!["Vip"]!["text"]} {row["Born"]!["text"]} {row["ParentId"]!["text"]}");
        Assert.Equal("Bob", await PostAsync("standard/T/list", null, "0/Name/value"));
        // The filter keeps only Cy, whose Age value is 20.
        Assert.Equal("20", await PostAsync("standard/T/page", Where("Name", "=", "Cy"), "items/0/Age/value"));
    }

    [Fact]
    public async Task Convert_by_type_and_by_field_and_null_stays_null()
    {
        // A loose date is normalised to a padded date with a zero time.
        Assert.Equal("2020-05-06 00:00:00", await PostAsync("convert", new { fieldType = 3, value = "2020-5-6" }, "text"));
        // The field's table id points at nothing, because conversion needs only the field's type.
        var field = await factory.CreateAsync("field", new { tableId = Guid.NewGuid(), code = "Flag", fieldType = 4 });
        // For a boolean, "0" shows as 否.
        Assert.Equal("否", await PostAsync("convert-by-fieldId", new { fieldId = field, value = "0" }, "text"));
        // With no value the answer is null, given as 204.
        await factory.PostAsync("datamodel/convert", new { fieldType = 2 }, HttpStatusCode.NoContent);
    }

    [Fact]
    public async Task Verify_unique_leaves_out_the_given_row()
    {
        var id = await SeedAsync();
        Assert.Equal("false", await PostAsync("verify-unique", new { tableId = _table, field = "Name", value = "Ann" }));
        // Passing Ann's own id leaves her row out, so the name counts as unique.
        Assert.Equal("true", await PostAsync("verify-unique", new { tableId = _table, field = "Name", value = "Ann", id }));
    }

    [Fact]
    public async Task Unknown_names_tables_and_unparsable_values_are_refused()
    {
        await SeedAsync();
        // A column that the table does not have is refused with 403.
        await factory.PostAsync($"datamodel/{_table}", new { Bogus = "x" }, HttpStatusCode.Forbidden);
        // An operator that is not recognised is refused.
        await factory.PostAsync($"datamodel/{_table}/list", Where("Name", "; drop", "x"), HttpStatusCode.Forbidden);
        // A sort direction other than the known ones is refused.
        await factory.PostAsync($"datamodel/{_table}/list", new { sorting = "Name sideways" }, HttpStatusCode.Forbidden);
        // An unknown table id gives 404, not 403.
        await factory.PostAsync($"datamodel/{Guid.NewGuid()}/count", null, HttpStatusCode.NotFound);
        // Text that does not parse as a number is refused for Age.
        await factory.PostAsync($"datamodel/{_table}", new { Age = "abc" }, HttpStatusCode.Forbidden);
    }
}

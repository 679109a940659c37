/*
 * Integration tests for the definition routes: packages, package groups, tables, fields, groups,
 * table groups and designs, all called through LowCodeFactory. Parent ids are often fresh Guids
 * that point at no record. This means a parent filter returns only what the test itself made, even
 * though the class fixture's database is shared across tests. The tests check CRUD, lookups by
 * code, namespace or ids, the package-group tree, the published state of designs, and error
 * statuses.
 */
using System.Net;
using System.Text.Json.Nodes;

namespace IxvoLio.Abp.LowCode.Tests;

public class DefinitionTests(LowCodeFactory factory) : IClassFixture<LowCodeFactory>
{
    [Fact]
    public async Task FieldType_lists_the_four_providers()
    {
        // The answer maps type numbers to names, and joining them in order gives 1 text, 2 number,
        // 3 date-time and 4 boolean.
        var types = (await factory.GetAsync("assist/FieldType"))!.AsObject();
        Assert.Equal("1文本2数字3日期时间4布尔", string.Concat(types.Select(t => t.Key + t.Value)));
    }

    /// <summary>
    /// Each row names a route, the property that holds the parent id, and a text property that is
    /// set to "a" and then "b".
    /// </summary>
    [Theory]
    [InlineData("package", "packageGroupId", "nameSpace")]
    [InlineData("packagegroup", "parentId", "name")]
    [InlineData("table", "packageId", "code")]
    [InlineData("field", "tableId", "code")]
    [InlineData("group", "parentId", "code")]
    public async Task Crud_routes_work_with_the_parent_filter(string route, string parentKey, string property)
    {
        // A new parent means the filter on the next read finds this record only.
        var parent = Guid.NewGuid();
        // A JsonObject is used because the property names change with each row.
        var id = await factory.CreateAsync(route, new JsonObject { [parentKey] = parent, [property] = "a" });
        await factory.CallAsync(HttpMethod.Put, $"{route}?id={id}", new JsonObject { [parentKey] = parent, [property] = "b" });
        // A parent filter on the bare route answers a page, so the record sits at items/0.
        Assert.Equal("b", await factory.ReadAsync($"{route}?{parentKey}={parent}", $"items/0/{property}"));
        await factory.CallAsync(HttpMethod.Delete, $"{route}?id={id}");
        // After the delete, reading by id gives 404.
        await factory.GetAsync($"{route}/{id}", HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task Package_exist_and_find_go_by_namespace()
    {
        var id = await factory.CreateAsync("package", new { nameSpace = "crm" });
        // exist answers plain text, which ReadAsync returns as "true".
        Assert.Equal("true", await factory.ReadAsync("package/exist?nameSpace=crm"));
        Assert.Equal(id, await factory.ReadAsync("package/find?nameSpace=crm", "id"));
    }

    [Fact]
    public async Task Package_groups_form_a_tree_filtered_by_flag()
    {
        // This builds the tree root (flag 1) → child (flag 2) → leaf (flag 2).
        var root = await factory.CreateAsync("packagegroup", new { name = "root", flag = 1 });
        var child = await factory.CreateAsync("packagegroup", new { name = "child", flag = 2, parentId = root });
        var leaf = await factory.CreateAsync("packagegroup", new { name = "leaf", flag = 2, parentId = child });
        // check answers true for root, which has a child.
        Assert.Equal("true", await factory.ReadAsync($"packagegroup/check?packageGroupId={root}"));
        // package/{root} returns the subtree, so the leaf sits two levels down.
        Assert.Equal(leaf, await factory.ReadAsync($"packagegroup/package/{root}", "children/0/children/0/id"));
        // Without a flag, root appears with its one child below it.
        Assert.Contains((await factory.GetAsync("packagegroup/list"))!.AsArray(), g => (string?)g!["id"] == root && g["children"]!.AsArray().Count == 1);
        // With flag=2, root is left out and child is listed at the top, still holding leaf.
        Assert.Equal(leaf, (string?)(await factory.GetAsync("packagegroup/list?flag=2"))!.AsArray().Single(g => (string?)g!["id"] == child)!["children"]![0]!["id"]);
    }

    [Fact]
    public async Task Tables_are_found_by_package_code_namespace_and_ids()
    {
        var package = await factory.CreateAsync("package", new { nameSpace = "sales" });
        var id = await factory.CreateAsync("table", new { packageId = package, code = "Order" });
        Assert.Equal(id, await factory.ReadAsync($"table/by-code?packageId={package}&code=Order", "id"));
        Assert.Equal(id, await factory.ReadAsync("table/by-package-code?packageNameSpace=sales&code=Order", "id"));
        // A body turns this into a POST of table ids.
        Assert.Equal(id, await factory.ReadAsync("table/list", "0/id", new[] { id }));
        Assert.Equal("true", await factory.ReadAsync($"table/exist?packageId={package}&code=Order"));
    }

    [Fact]
    public async Task Fields_are_found_by_table_code_and_ids()
    {
        // The table id points at nothing, yet fields can still be created and read under it.
        var table = Guid.NewGuid();
        var id = await factory.CreateAsync("field", new { tableId = table, code = "Name", fieldType = 1 });
        Assert.Equal(id, await factory.ReadAsync($"field/by-code?tableId={table}&code=Name", "id"));
        Assert.Equal(id, await factory.ReadAsync($"field/list/{table}", "0/id"));
        Assert.Equal(id, await factory.ReadAsync("field/list", "0/id", new[] { id }));
    }

    [Fact]
    public async Task Groups_list_all_and_find_at_the_top_level_without_parent()
    {
        var top = await factory.CreateAsync("group", new { code = "g" });
        var below = await factory.CreateAsync("group", new { code = "g", parentId = top });
        // find without a parentId looks only at the top level, so it returns top and not below,
        // although both have code g.
        Assert.Equal(top, await factory.ReadAsync("group/find?code=g", "id"));
        Assert.Equal(below, await factory.ReadAsync($"group/all?parentId={top}", "0/id"));
    }

    [Fact]
    public async Task Table_groups_page_by_post_and_list_by_ids()
    {
        var id = await factory.CreateAsync("tablegroup", new { name = "tg" });
        await factory.CallAsync(HttpMethod.Put, $"tablegroup?id={id}", new { name = "tg2" });
        // This list is posted with a paging body and answers a page.
        Assert.Equal("tg2", await factory.ReadAsync("tablegroup/list", "items/0/name", new { maxResultCount = 5 }));
        Assert.Equal(id, await factory.ReadAsync("tablegroup/tablegrouplist", "0/id", new[] { id }));
        await factory.CallAsync(HttpMethod.Delete, $"tablegroup?id={id}");
        // After the delete, the get by id gives 404.
        await factory.GetAsync($"tablegroup?id={id}", HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task Designs_save_publish_and_keep_published_state()
    {
        var table = Guid.NewGuid();
        // Saving without an id creates the design and answers its id.
        var id = await factory.CreateAsync("design/save", new { name = "form", tableId = table });
        await factory.PostAsync($"design/publish/{id}", null);
        // Saving a published design again with the same id keeps it published.
        Assert.Equal("true", await factory.ReadAsync("design/save", "isPublished", new { id, name = "form2", tableId = table }));
        // Publishing with an unknown id creates a new design that is already published.
        Assert.Equal("true", await factory.ReadAsync("design/publish", "isPublished", new { id = Guid.NewGuid(), name = "new", tableId = table }));
        // Both designs belong to the table, so the page counts 2.
        Assert.Equal("2", await factory.ReadAsync($"design?tableId={table}", "totalCount"));
    }

    [Fact]
    public async Task Errors_answer_not_found_bad_request_and_null()
    {
        // An unknown code gives 404 on by-code, but 204 on table/find.
        await factory.GetAsync($"field/by-code?tableId={Guid.NewGuid()}&code=x", HttpStatusCode.NotFound);
        // A package without a nameSpace gives 400.
        await factory.PostAsync("package", new { name = "no namespace" }, HttpStatusCode.BadRequest);
        await factory.GetAsync($"table/find?packageId={Guid.NewGuid()}&code=x", HttpStatusCode.NoContent);
    }
}

using System.Net;
using System.Text.Json.Nodes;

namespace IxvoLio.Abp.LowCode.Tests;

public class DefinitionTests(LowCodeFactory factory) : IClassFixture<LowCodeFactory>
{
    [Theory]
    [InlineData("package", "packageGroupId", "nameSpace")]
    [InlineData("packagegroup", "parentId", "name")]
    [InlineData("table", "packageId", "code")]
    [InlineData("field", "tableId", "code")]
    [InlineData("group", "parentId", "code")]
    public async Task Crud_routes_work_with_the_parent_filter(string route, string parentKey, string property)
    {
        var parent = Guid.NewGuid();
        var id = await factory.CreateAsync(route, new JsonObject { [parentKey] = parent, [property] = "a" });
        await factory.CallAsync(HttpMethod.Put, $"{route}?id={id}", new JsonObject { [parentKey] = parent, [property] = "b" });
        Assert.Equal("b", (string?)(await factory.GetAsync($"{route}/{id}"))![property]);
        var page = await factory.GetAsync($"{route}?{parentKey}={parent}");
        Assert.Equal(1, (int)page!["totalCount"]!);
        await factory.CallAsync(HttpMethod.Delete, $"{route}?id={id}");
        await factory.GetAsync($"{route}/{id}", HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task Package_exist_and_find_go_by_namespace()
    {
        await factory.CreateAsync("package", new { nameSpace = "crm" });
        Assert.True((bool)(await factory.GetAsync("package/exist?nameSpace=crm"))!);
        Assert.False((bool)(await factory.GetAsync("package/exist?nameSpace=hr"))!);
        Assert.Equal("crm", (string?)(await factory.GetAsync("package/find?nameSpace=crm"))!["nameSpace"]);
    }

    [Fact]
    public async Task Package_groups_form_a_tree_filtered_by_flag()
    {
        var root = await factory.CreateAsync("packagegroup", new { name = "root", flag = 1 });
        var child = await factory.CreateAsync("packagegroup", new { name = "child", flag = 2, parentId = root });
        await factory.CreateAsync("packagegroup", new { name = "leaf", flag = 2, parentId = child });
        Assert.True((bool)(await factory.GetAsync($"packagegroup/check?packageGroupId={root}"))!);
        Assert.False((bool)(await factory.GetAsync($"packagegroup/check?packageGroupId={Guid.NewGuid()}"))!);
        var tree = await factory.GetAsync($"packagegroup/package/{root}");
        Assert.Equal("leaf", (string?)tree!["children"]![0]!["children"]![0]!["name"]);
        var all = (await factory.GetAsync("packagegroup/list"))!.AsArray();
        Assert.Contains(all, g => (string?)g!["id"] == root && g["children"]!.AsArray().Count == 1);
        var flagged = (await factory.GetAsync("packagegroup/list?flag=2"))!.AsArray();
        Assert.DoesNotContain(flagged, g => (string?)g!["id"] == root);
        Assert.Contains(flagged, g => (string?)g!["id"] == child && g["children"]!.AsArray().Count == 1);
    }

    [Fact]
    public async Task Tables_are_found_by_package_code_namespace_and_ids()
    {
        var package = await factory.CreateAsync("package", new { nameSpace = "sales" });
        var id = await factory.CreateAsync("table", new { packageId = package, code = "Order" });
        await factory.CreateAsync("table", new { packageId = package, code = "Item" });
        Assert.Equal(2, (await factory.GetAsync($"table/all?packageId={package}"))!.AsArray().Count);
        Assert.Equal(id, (string?)(await factory.GetAsync($"table/by-code?packageId={package}&code=Order"))!["id"]);
        Assert.Equal(id, (string?)(await factory.GetAsync($"table/find?packageId={package}&code=Order"))!["id"]);
        Assert.Equal(id, (string?)(await factory.GetAsync("table/by-package-code?packageNameSpace=sales&code=Order"))!["id"]);
        Assert.Equal(2, (await factory.GetAsync($"table/list/{package}"))!.AsArray().Count);
        Assert.Equal("Order", (string?)(await factory.PostAsync("table/list", new[] { id }))![0]!["code"]);
        Assert.True((bool)(await factory.GetAsync($"table/exist?packageId={package}&code=Item"))!);
    }

    [Fact]
    public async Task Fields_are_found_by_table_code_and_ids()
    {
        var table = Guid.NewGuid();
        var id = await factory.CreateAsync("field", new { tableId = table, code = "Name", fieldType = 1 });
        Assert.True((bool)(await factory.GetAsync($"field/exist?tableId={table}&code=Name"))!);
        Assert.Equal(id, (string?)(await factory.GetAsync($"field/by-code?tableId={table}&code=Name"))!["id"]);
        Assert.Equal(id, (string?)(await factory.GetAsync($"field/find?tableId={table}&code=Name"))!["id"]);
        Assert.Equal(id, (string?)(await factory.GetAsync($"field/list/{table}"))![0]!["id"]);
        Assert.Equal("Name", (string?)(await factory.PostAsync("field/list", new[] { id }))![0]!["code"]);
    }

    [Fact]
    public async Task Groups_list_all_and_find_at_the_top_level_without_parent()
    {
        var top = await factory.CreateAsync("group", new { code = "g" });
        var below = await factory.CreateAsync("group", new { code = "g", parentId = top });
        Assert.Equal(top, (string?)(await factory.GetAsync("group/find?code=g"))!["id"]);
        Assert.Equal(below, (string?)(await factory.GetAsync($"group/find?parentId={top}&code=g"))!["id"]);
        Assert.Equal(below, (string?)(await factory.GetAsync($"group/all?parentId={top}"))![0]!["id"]);
    }

    [Fact]
    public async Task Table_groups_page_by_post_and_list_by_ids()
    {
        var id = await factory.CreateAsync("tablegroup", new { name = "tg" });
        await factory.CallAsync(HttpMethod.Put, $"tablegroup?id={id}", new { name = "tg2" });
        Assert.Equal("tg2", (string?)(await factory.GetAsync($"tablegroup?id={id}"))!["name"]);
        Assert.True((int)(await factory.PostAsync("tablegroup/list", new { maxResultCount = 5 }))!["totalCount"]! >= 1);
        Assert.Equal("tg2", (string?)(await factory.PostAsync("tablegroup/tablegrouplist", new[] { id }))![0]!["name"]);
        await factory.CallAsync(HttpMethod.Delete, $"tablegroup?id={id}");
        await factory.GetAsync($"tablegroup?id={id}", HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task Designs_save_publish_and_keep_published_state()
    {
        var table = Guid.NewGuid();
        var id = await factory.CreateAsync("design/save", new { name = "form", tableId = table });
        Assert.True((bool)(await factory.PostAsync($"design/publish/{id}", null))!["isPublished"]!);
        var saved = await factory.PostAsync("design/save", new { id, name = "form2", tableId = table, content = "{}" });
        Assert.True((bool)saved!["isPublished"]!);
        Assert.Equal("form2", (string?)(await factory.GetAsync($"design/{id}"))!["name"]);
        var published = await factory.PostAsync("design/publish", new { id = Guid.NewGuid(), name = "new", tableId = table });
        Assert.True((bool)published!["isPublished"]!);
        Assert.Equal(2, (int)(await factory.GetAsync($"design?tableId={table}"))!["totalCount"]!);
    }

    [Fact]
    public async Task Errors_answer_not_found_bad_request_and_null()
    {
        await factory.GetAsync($"package/{Guid.NewGuid()}", HttpStatusCode.NotFound);
        await factory.CallAsync(HttpMethod.Put, $"table?id={Guid.NewGuid()}", new { code = "x" }, HttpStatusCode.NotFound);
        await factory.GetAsync($"table/by-code?packageId={Guid.NewGuid()}&code=x", HttpStatusCode.NotFound);
        await factory.GetAsync($"field/by-code?tableId={Guid.NewGuid()}&code=x", HttpStatusCode.NotFound);
        await factory.PostAsync($"design/publish/{Guid.NewGuid()}", null, HttpStatusCode.NotFound);
        await factory.PostAsync("package", new { name = "no namespace" }, HttpStatusCode.BadRequest);
        await factory.PostAsync("field", new { tableId = Guid.NewGuid() }, HttpStatusCode.BadRequest);
        await factory.GetAsync("package/find?nameSpace=none", HttpStatusCode.NoContent);
        await factory.GetAsync($"table/find?packageId={Guid.NewGuid()}&code=x", HttpStatusCode.NoContent);
    }
}

/*
 * Integration tests for the apply definition tree (apply, table group, apply table, field group,
 * apply fields), run over HTTP through the shared LowCodeFactory fixture. Each test first builds a
 * fresh tree with TreeAsync, which tags it with a random provider key. Lookups by that key or by
 * the new ids then see only this test's rows, even though the tests of the class share one
 * database. The tests cover CRUD with removal of children, nested reads, row data by business
 * value, required-field checks and the error status codes.
 */
using System.Net;

namespace IxvoLio.Abp.LowCode.Tests;

public class ApplyTests(LowCodeFactory factory) : IClassFixture<LowCodeFactory>
{
    /// <summary>
    /// Ids of each level of the tree, with Key as the random provider key given to the apply.
    /// </summary>
    private record Tree(string Key, string Table, string Apply, string Group, string ApplyTable, string FieldGroup);

    // A published table with a required Name and an optional Age, and an apply that shows both.
    private async Task<Tree> TreeAsync()
    {
        // A random key keeps the ApplyList, AppTableGroupList and StructData lookups to this tree.
        var key = Guid.NewGuid().ToString();
        // In LowCodeFactory's "Code:type" form this gives Name as text (type 1) and Age as a
        // number (type 2), so fields[0] is Name and fields[1] is Age.
        var (_, table, fields) = await factory.PublishedTableAsync("Name:1", "Age:2");
        var apply = await factory.CreateAsync("apply", new { name = "app", providerKey = key });
        var group = await factory.CreateAsync("applytablegroup", new { applyId = apply, name = "g" });
        var applyTable = await factory.CreateAsync("applytable", new { applyTableGroupId = group, tableId = table });
        var fieldGroup = await factory.CreateAsync("applyfieldgroup", new { applyTableId = applyTable, name = "fg" });
        // Only Name is required, and the checks below rely on that.
        await factory.CreateAsync("applyfield", new { applyFieldGroupId = fieldGroup, fieldId = fields[0], isRequired = true });
        await factory.CreateAsync("applyfield", new { applyFieldGroupId = fieldGroup, fieldId = fields[1] });
        return new Tree(key, table, apply, group, applyTable, fieldGroup);
    }

    [Fact]
    public async Task Crud_routes_work_and_children_go_with_their_parent()
    {
        var tree = await TreeAsync();
        // The PUT sends the whole body again, including the parent id that the list filter on the
        // next line uses.
        await factory.CallAsync(HttpMethod.Put, $"applyfieldgroup?id={tree.FieldGroup}", new { applyTableId = tree.ApplyTable, name = "fg2" });
        Assert.Equal("fg2", await factory.ReadAsync($"applyfieldgroup?applyTableId={tree.ApplyTable}", "items/0/name"));
        // Deleting the top apply must make the field group, three levels down, answer 404.
        await factory.CallAsync(HttpMethod.Delete, $"apply?id={tree.Apply}");
        await factory.GetAsync($"applyfieldgroup/{tree.FieldGroup}", HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task Definitions_are_read_with_what_lies_below_them()
    {
        var tree = await TreeAsync();
        // A body turns this read into a POST of provider keys; "other" matches nothing, so the
        // first item is this apply.
        Assert.Equal(tree.Apply, await factory.ReadAsync("apply/ApplyList", "0/id", new[] { tree.Key, "other" }));
        // The path walks the nested arrays from the apply down to its first field group.
        Assert.Equal(tree.FieldGroup, await factory.ReadAsync($"apply/Apply/{tree.Apply}", "applyTableGroups/0/applyTables/0/applyFieldGroups/0/id"));
        Assert.Equal(tree.Group, await factory.ReadAsync($"apply/AppTableGroupList?providerKey={tree.Key}", "0/id"));
        Assert.Equal(tree.ApplyTable, await factory.ReadAsync($"applytablegroup/ApplyTableGroup?appTableGroupId={tree.Group}", "applyTables/0/id"));
        Assert.Equal(tree.FieldGroup, await factory.ReadAsync($"applytable/ApplyTable?applyTableId={tree.ApplyTable}", "applyFieldGroups/0/id"));
        // Index 1 exists only if both apply fields are listed.
        Assert.NotNull(await factory.ReadAsync($"applyfieldgroup/ApplyFieldGroup?applyFieldGroupId={tree.FieldGroup}", "applyFields/1"));
        var detail = (await factory.GetAsync($"applytable/TableList?appTableGroupId={tree.Group}"))![0]!;
        // The table code is "Person" and the single required field is Name, which joins to "Person
        // Name".
        Assert.Equal("Person Name", $"{detail["code"]} {detail["fields"]!.AsArray().Single(f => (bool)f!["isRequired"]!)!["code"]}");
        // The second field listed is Age, whose field type is 2.
        Assert.Equal("2", await factory.ReadAsync($"applyfield/FieldList?appFieldGroupId={tree.FieldGroup}", "1/fieldType"));
    }

    [Fact]
    public async Task Struct_data_reads_the_rows_of_each_table_by_business_key()
    {
        var tree = await TreeAsync();
        // ParentId carries the business value: u1 for Ann and u2 for Bob.
        await factory.PostAsync($"datamodel/{tree.Table}/insert-many", new[] { new { Name = "Ann", ParentId = "u1" }, new { Name = "Bob", ParentId = "u2" } });
        // The answer is keyed by table code, and bussinessVal=u1 picks Ann's row only.
        var data = await factory.GetAsync($"applytable/StructData?providerKey={tree.Key}&tableGroupId={tree.Group}&bussinessVal=u1");
        Assert.Equal("Ann", (string?)data!["Person"]!.AsArray().Single()!["Name"]);
    }

    [Fact]
    public async Task Checks_name_the_blank_required_fields()
    {
        var tree = await TreeAsync();
        // The answer is an array of required field codes found blank; Age is optional, so only
        // Name can appear.
        Assert.Equal("Name", await factory.ReadAsync("applytable/CheckData", "0", new { applyTableId = tree.ApplyTable, data = new { name = " ", Age = "3" } }));
        // The u1 row lacks Name and the u2 row has it.
        await factory.PostAsync($"datamodel/{tree.Table}", new { Age = "5", ParentId = "u1" });
        await factory.PostAsync($"datamodel/{tree.Table}", new { Name = "Bob", ParentId = "u2" });
        var check = $"applytable/SpeedCheckData?providerKey={tree.Key}&bussinessVal=";
        Assert.Equal("Name", await factory.ReadAsync(check + "u1", "0"));
        Assert.Equal("[]", await factory.ReadAsync(check + "u2"));
        // A business value with no row at all still reports Name, so a missing row counts as
        // blank.
        Assert.Equal("Name", await factory.ReadAsync(check + "none", "0"));
    }

    [Fact]
    public async Task Errors_answer_bad_request_null_and_not_found()
    {
        var tree = await TreeAsync();
        // Leaving out providerKey gives 400.
        await factory.GetAsync("apply/AppTableGroupList", HttpStatusCode.BadRequest);
        // An unknown provider key gives 204 with no body, which is a null answer.
        await factory.GetAsync($"applytable/StructData?providerKey=wrong&tableGroupId={tree.Group}&bussinessVal=u1", HttpStatusCode.NoContent);
        // An apply table id that does not exist gives 404.
        await factory.PostAsync("applytable/CheckData", new { applyTableId = Guid.NewGuid(), data = new { } }, HttpStatusCode.NotFound);
    }
}

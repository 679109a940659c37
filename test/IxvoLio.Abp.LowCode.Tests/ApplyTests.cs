using System.Net;

namespace IxvoLio.Abp.LowCode.Tests;

public class ApplyTests(LowCodeFactory factory) : IClassFixture<LowCodeFactory>
{
    private record Tree(string Key, string Table, string Apply, string Group, string ApplyTable, string FieldGroup);

    // A published table with a required Name and an optional Age, and an apply that shows both.
    private async Task<Tree> TreeAsync()
    {
        var key = Guid.NewGuid().ToString();
        var package = await factory.CreateAsync("package", new { nameSpace = "a" + key[..8] });
        var table = await factory.CreateAsync("table", new { packageId = package, code = "Person" });
        var name = await factory.CreateAsync("field", new { tableId = table, code = "Name", name = "姓名", fieldType = 1 });
        var age = await factory.CreateAsync("field", new { tableId = table, code = "Age", fieldType = 2 });
        await factory.GetAsync($"table/publish/{table}");
        var apply = await factory.CreateAsync("apply", new { name = "app", providerKey = key });
        var group = await factory.CreateAsync("applytablegroup", new { applyId = apply, name = "g" });
        var applyTable = await factory.CreateAsync("applytable", new { applyTableGroupId = group, tableId = table });
        var fieldGroup = await factory.CreateAsync("applyfieldgroup", new { applyTableId = applyTable, name = "fg" });
        await factory.CreateAsync("applyfield", new { applyFieldGroupId = fieldGroup, fieldId = name, isRequired = true });
        await factory.CreateAsync("applyfield", new { applyFieldGroupId = fieldGroup, fieldId = age, isRequired = false });
        return new Tree(key, table, apply, group, applyTable, fieldGroup);
    }

    [Fact]
    public async Task Crud_routes_work_and_children_go_with_their_parent()
    {
        var tree = await TreeAsync();
        await factory.CallAsync(HttpMethod.Put, $"applyfieldgroup?id={tree.FieldGroup}", new { applyTableId = tree.ApplyTable, name = "fg2" });
        Assert.Equal("fg2", (string?)(await factory.GetAsync($"applyfieldgroup?applyTableId={tree.ApplyTable}"))!["items"]![0]!["name"]);
        Assert.Equal(2, (int)(await factory.GetAsync($"applyfield?applyFieldGroupId={tree.FieldGroup}"))!["totalCount"]!);
        await factory.CallAsync(HttpMethod.Delete, $"apply?id={tree.Apply}");
        await factory.GetAsync($"apply/{tree.Apply}", HttpStatusCode.NotFound);
        await factory.GetAsync($"applyfieldgroup/{tree.FieldGroup}", HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task Definitions_are_read_with_what_lies_below_them()
    {
        var tree = await TreeAsync();
        Assert.Equal(tree.Apply, (string?)(await factory.PostAsync("apply/ApplyList", new[] { tree.Key, "other" }))![0]!["id"]);
        var apply = await factory.GetAsync($"apply/Apply/{tree.Apply}");
        Assert.Equal(2, apply!["applyTableGroups"]![0]!["applyTables"]![0]!["applyFieldGroups"]![0]!["applyFields"]!.AsArray().Count);
        Assert.Equal(tree.Group, (string?)(await factory.GetAsync($"apply/AppTableGroupList?providerKey={tree.Key}"))![0]!["id"]);
        Assert.Equal(tree.ApplyTable, (string?)(await factory.GetAsync($"applytablegroup/ApplyTableGroup?appTableGroupId={tree.Group}"))!["applyTables"]![0]!["id"]);
        Assert.Equal(tree.FieldGroup, (string?)(await factory.GetAsync($"applytable/ApplyTable?applyTableId={tree.ApplyTable}"))!["applyFieldGroups"]![0]!["id"]);
        Assert.Equal(2, (await factory.GetAsync($"applyfieldgroup/ApplyFieldGroup?applyFieldGroupId={tree.FieldGroup}"))!["applyFields"]!.AsArray().Count);
        var detail = (await factory.GetAsync($"applytable/TableList?appTableGroupId={tree.Group}"))![0]!;
        var required = detail["fields"]!.AsArray().Single(f => (bool)f!["isRequired"]!)!;
        Assert.Equal("Person Name 姓名", $"{detail["code"]} {required["code"]} {required["name"]}");
        var fields = (await factory.GetAsync($"applyfield/FieldList?appFieldGroupId={tree.FieldGroup}"))!.AsArray();
        Assert.Equal(2, (int)fields.Single(f => (string?)f!["code"] == "Age")!["fieldType"]!);
    }

    [Fact]
    public async Task Struct_data_reads_the_rows_of_each_table_by_business_key()
    {
        var tree = await TreeAsync();
        await factory.PostAsync($"datamodel/{tree.Table}/insert-many", new[] { new { Name = "Ann", ParentId = "u1" }, new { Name = "Bob", ParentId = "u2" } });
        var data = await factory.GetAsync($"applytable/StructData?providerKey={tree.Key}&tableGroupId={tree.Group}&bussinessVal=u1");
        Assert.Equal("Ann", (string?)data!["Person"]!.AsArray().Single()!["Name"]);
        var byName = await factory.GetAsync($"applytable/StructData?providerKey={tree.Key}&tableGroupId={tree.Group}&bussinessVal=Bob&bussinessKey=name");
        Assert.Equal("u2", (string?)byName!["Person"]![0]!["ParentId"]);
    }

    [Fact]
    public async Task Checks_name_the_blank_required_fields()
    {
        var tree = await TreeAsync();
        Assert.Equal("姓名", (string?)(await factory.PostAsync("applytable/CheckData", new { applyTableId = tree.ApplyTable, data = new { name = " ", Age = "3" } }))![0]);
        Assert.Empty((await factory.PostAsync("applytable/CheckData", new { applyTableId = tree.ApplyTable, data = new { NAME = "Ann" } }))!.AsArray());
        await factory.PostAsync($"datamodel/{tree.Table}", new { Age = "5", ParentId = "u1" });
        await factory.PostAsync($"datamodel/{tree.Table}", new { Name = "Bob", ParentId = "u2" });
        Assert.Equal("姓名", (string?)(await factory.GetAsync($"applytable/SpeedCheckData?providerKey={tree.Key}&bussinessVal=u1"))![0]);
        Assert.Empty((await factory.GetAsync($"applytable/SpeedCheckData?providerKey={tree.Key}&bussinessVal=u2"))!.AsArray());
        Assert.Single((await factory.GetAsync($"applytable/SpeedCheckData?providerKey={tree.Key}&bussinessVal=none"))!.AsArray());
    }

    [Fact]
    public async Task Errors_answer_bad_request_null_and_not_found()
    {
        var tree = await TreeAsync();
        await factory.GetAsync("apply/AppTableGroupList", HttpStatusCode.BadRequest);
        await factory.GetAsync($"applytable/StructData?providerKey=wrong&tableGroupId={tree.Group}&bussinessVal=u1", HttpStatusCode.NoContent);
        await factory.GetAsync($"applytable/ApplyTable?applyTableId={Guid.NewGuid()}", HttpStatusCode.NotFound);
        await factory.PostAsync("applytable/CheckData", new { applyTableId = Guid.NewGuid(), data = new { } }, HttpStatusCode.NotFound);
    }
}

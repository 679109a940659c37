/*
 * Application services for the app tree of apply, table group, table, field group and field
 * records, each built on the generic CRUD base and narrowing lists by an optional parent id.
 * Beyond CRUD, ApplyTableAppService joins app tables with their table and field definitions and
 * with rows read through IDataModelAppService. It returns either a group's data keyed by table
 * code or the names of required fields left blank. ApplyFieldAppService.DetailsAsync pairs app
 * fields with their field definitions, and the table service calls it for both listing and
 * checking.
 */
using IxvoLio.Abp.LowCode.Dtos.ApplyDtos;
using IxvoLio.Abp.LowCode.Dtos.ApplyFieldDtos;
using IxvoLio.Abp.LowCode.Dtos.ApplyFieldGroupDtos;
using IxvoLio.Abp.LowCode.Dtos.ApplyTableDtos;
using IxvoLio.Abp.LowCode.Dtos.ApplyTableGroupDtos;
using Mapster;

namespace IxvoLio.Abp.LowCode.Application;

public class ApplyAppService(LowCodeDbContext dbContext)
    : LowCodeCrudAppService<Apply, ApplyDto, ApplyListDto, CreateOrUpdateApplyDto, CreateOrUpdateApplyDto>(dbContext), IApplyAppService
{
    /// <summary>
    /// Loads the full tree down to the fields, so GetAsync and ApplyAsync return an apply with its
    /// nested groups, tables and fields.
    /// </summary>
    protected override IQueryable<Apply> WithDetails
        => Query.Include(a => a.ApplyTableGroups).ThenInclude(g => g.ApplyTables).ThenInclude(t => t.ApplyFieldGroups).ThenInclude(g => g.ApplyFields);

    public Task<List<ApplyDto>> ApplyListAsync(IEnumerable<string> providerKeys)
    {
        // Materialized once so the query gets a plain list for Contains; ListAsync reads through
        // Query, not WithDetails, so the nested groups are not included here.
        var keys = providerKeys.ToList();
        return ListAsync(a => keys.Contains(a.ProviderKey));
    }

    public Task<ApplyDto> ApplyAsync(Guid applyId) => GetAsync(applyId);

    public async Task<List<ApplyTableGroupDto>> AppTableGroupListAsync(string providerKey)
        => (await DbContext.ApplyTableGroupsOf(providerKey).ToListAsync()).Adapt<List<ApplyTableGroupDto>>();

    /// <summary>
    /// A null ProviderKey leaves the list unfiltered; the other Filter overrides in this file
    /// follow the same rule with their parent id.
    /// </summary>
    protected override IQueryable<Apply> Filter(IQueryable<Apply> query, ApplyListDto input)
        => query.Where(a => input.ProviderKey == null || a.ProviderKey == input.ProviderKey);
}

public class ApplyTableGroupAppService(LowCodeDbContext dbContext)
    : LowCodeCrudAppService<ApplyTableGroup, ApplyTableGroupDto, ApplyTableGroupListDto, CreateOrUpdateApplyTableGroupDto, CreateOrUpdateApplyTableGroupDto>(dbContext), IApplyTableGroupAppService
{
    protected override IQueryable<ApplyTableGroup> WithDetails => DbContext.ApplyTableGroupTrees;

    public Task<ApplyTableGroupDto> ApplyTableGroupAsync(Guid appTableGroupId) => GetAsync(appTableGroupId);

    protected override IQueryable<ApplyTableGroup> Filter(IQueryable<ApplyTableGroup> query, ApplyTableGroupListDto input)
        => query.Where(g => input.ApplyId == null || g.ApplyId == input.ApplyId);
}

public class ApplyTableAppService(LowCodeDbContext dbContext, IDataModelAppService dataModelAppService)
    : LowCodeCrudAppService<ApplyTable, ApplyTableDto, ApplyTableListDto, CreateOrUpdateApplyTableDto, CreateOrUpdateApplyTableDto>(dbContext), IApplyTableAppService
{
    protected override IQueryable<ApplyTable> WithDetails => DbContext.ApplyTableTrees;

    public Task<ApplyTableDto> ApplyTableAsync(Guid applyTableId) => GetAsync(applyTableId);

    public async Task<List<TableDetailDto>> TableListAsync(Guid appTableGroupId)
    {
        var details = new List<TableDetailDto>();
        // Issues one Tables lookup and one DetailsAsync query per app table; when the table
        // definition is gone, Code and Name come back null and Fields still lists the fields whose
        // definitions remain.
        foreach (var applyTable in await DbContext.ApplyTableTrees.Where(t => t.ApplyTableGroupId == appTableGroupId).ToListAsync())
        {
            var table = await DbContext.Tables.FindAsync(applyTable.TableId);
            details.Add(new TableDetailDto
            {
                Id = applyTable.Id, TableId = applyTable.TableId, Code = table?.Code!, Name = table?.Name,
                Fields = await ApplyFieldAppService.DetailsAsync(DbContext, applyTable.ApplyFieldGroups.SelectMany(g => g.ApplyFields))
            });
        }
        return details;
    }

    // Each table's rows keyed by table code; null when the group is not the provider key's.
    public async Task<object?> StructDataAsync(string providerKey, Guid tableGroupId, string bussinessVal, string bussinessKey)
    {
        // Only groups returned by ApplyTableGroupsOf for this provider key count, so a group id
        // belonging to another provider gives null rather than data.
        var group = await DbContext.ApplyTableGroupsOf(providerKey).FirstOrDefaultAsync(g => g.Id == tableGroupId);
        if (group == null)
        {
            return null;
        }
        var data = new Dictionary<string, object>();
        foreach (var applyTable in group.ApplyTables)
        {
            var table = await DbContext.Tables.FindAsync(applyTable.TableId);
            // The filter is bussinessKey = bussinessVal, e.g. key OrderNo and value A1 read every
            // row of that table whose OrderNo is A1; a missing table definition falls back to the
            // table id as key, and two app tables with one table code leave only the later one's
            // rows.
            data[table?.Code ?? applyTable.TableId.ToString()] = await dataModelAppService.GetListAsync(applyTable.TableId, DataModelAppService.Equal(bussinessKey, bussinessVal));
        }
        return data;
    }

    public async Task<List<string>> CheckDataAsync(CheckDataDto checkDataDto)
    {
        // Copied into a case-insensitive dictionary so a field code Name also finds a key sent as
        // name; a code absent from Data yields null and counts as missing.
        var data = new Dictionary<string, string?>(checkDataDto.Data, StringComparer.OrdinalIgnoreCase);
        // GetEntityAsync reads through WithDetails, which gives MissingAsync the table's field
        // groups and fields.
        return await MissingAsync(await GetEntityAsync(checkDataDto.ApplyTableId), code => data.GetValueOrDefault(code));
    }

    public async Task<List<string>> SpeedCheckDataAsync(string providerKey, string bussinessVal, string bussinessKey)
    {
        var missing = new List<string>();
        // Covers every app table of every group of the provider key, appending each table's
        // missing names in that order.
        foreach (var applyTable in (await DbContext.ApplyTableGroupsOf(providerKey).ToListAsync()).SelectMany(g => g.ApplyTables))
        {
            // Only the first matching row is checked; with no row every required field is
            // reported, since the lookup returns null for each code.
            var row = (await dataModelAppService.GetListAsync(applyTable.TableId, DataModelAppService.Equal(bussinessKey, bussinessVal))).FirstOrDefault();
            missing.AddRange(await MissingAsync(applyTable, code => row != null && row.TryGetValue(code, out var value) ? Convert.ToString(value) : null));
        }
        return missing;
    }

    // The names of the required fields whose value is blank.
    private async Task<List<string>> MissingAsync(ApplyTable applyTable, Func<string, string?> valueOf)
    {
        // Only required fields are considered; DetailsAsync then drops any whose field definition
        // no longer exists, so those are never reported.
        var required = applyTable.ApplyFieldGroups.SelectMany(g => g.ApplyFields).Where(f => f.IsRequired);
        return (await ApplyFieldAppService.DetailsAsync(DbContext, required))
            .Where(f => string.IsNullOrWhiteSpace(valueOf(f.Code)))
            .Select(f => string.IsNullOrEmpty(f.Name) ? f.Code : f.Name)
            .ToList();
    }

    protected override IQueryable<ApplyTable> Filter(IQueryable<ApplyTable> query, ApplyTableListDto input)
        => query.Where(t => input.ApplyTableGroupId == null || t.ApplyTableGroupId == input.ApplyTableGroupId);
}

public class ApplyFieldGroupAppService(LowCodeDbContext dbContext)
    : LowCodeCrudAppService<ApplyFieldGroup, ApplyFieldGroupDto, ApplyFieldGroupListDto, CreateOrUpdateApplyFieldGroupDto, CreateOrUpdateApplyFieldGroupDto>(dbContext), IApplyFieldGroupAppService
{
    protected override IQueryable<ApplyFieldGroup> WithDetails => Query.Include(g => g.ApplyFields);

    public Task<ApplyFieldGroupDto> ApplyFieldGroupAsync(Guid applyFieldGroupId) => GetAsync(applyFieldGroupId);

    protected override IQueryable<ApplyFieldGroup> Filter(IQueryable<ApplyFieldGroup> query, ApplyFieldGroupListDto input)
        => query.Where(g => input.ApplyTableId == null || g.ApplyTableId == input.ApplyTableId);
}

public class ApplyFieldAppService(LowCodeDbContext dbContext)
    : LowCodeCrudAppService<ApplyField, ApplyFieldDto, ApplyFieldListDto, CreateOrUpdateApplyFieldDto, CreateOrUpdateApplyFieldDto>(dbContext), IApplyFieldAppService
{
    public async Task<List<FieldDetailDto>> FieldListAsync(Guid appFieldGroupId)
        => await DetailsAsync(DbContext, await Query.Where(f => f.ApplyFieldGroupId == appFieldGroupId).ToListAsync());

    // Each app field with the code, name and type of the field it stands for.
    internal static async Task<List<FieldDetailDto>> DetailsAsync(LowCodeDbContext dbContext, IEnumerable<ApplyField> applyFields)
    {
        // Materialized once because the sequence is read twice, for the ids and for the result.
        var list = applyFields.ToList();
        var ids = list.Select(f => f.FieldId).ToList();
        // One query fetches all referenced definitions, keyed by field id.
        var fields = await dbContext.Fields.Where(f => ids.Contains(f.Id)).ToDictionaryAsync(f => f.Id);
        // Keeps the input order and skips app fields whose definition is missing, so the result
        // can be shorter than the input; IsRequired comes from the app field, not the definition.
        return list.Where(f => fields.ContainsKey(f.FieldId)).Select(f => new FieldDetailDto
        {
            Id = f.Id, FieldId = f.FieldId, Code = fields[f.FieldId].Code, Name = fields[f.FieldId].Name,
            FieldType = fields[f.FieldId].FieldType, IsRequired = f.IsRequired
        }).ToList();
    }

    protected override IQueryable<ApplyField> Filter(IQueryable<ApplyField> query, ApplyFieldListDto input)
        => query.Where(f => input.ApplyFieldGroupId == null || f.ApplyFieldGroupId == input.ApplyFieldGroupId);
}

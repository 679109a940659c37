/*
 * CRUD services for the definition records: package groups, packages, tables, fields, groups,
 * table groups and designs, each built on the generic CRUD base with lookups by code, namespace or
 * parent. Package groups are returned as trees assembled in memory from one flat list. Publishing
 * a table turns its definition into a data table, creating it or adding columns through statements
 * on the context's connection, then marks the definition published. Publishing a design only saves
 * the flag.
 */
using Dapper;
using IxvoLio.Abp.LowCode.Dtos.DesignDtos;
using IxvoLio.Abp.LowCode.Dtos.FieldDtos;
using IxvoLio.Abp.LowCode.Dtos.GroupDtos;
using IxvoLio.Abp.LowCode.Dtos.PackageDtos;
using IxvoLio.Abp.LowCode.Dtos.PackageGroupDtos;
using IxvoLio.Abp.LowCode.Dtos.TableDtos;
using IxvoLio.Abp.LowCode.Dtos.TableGroupDtos;
using Volo.Abp.Domain.Entities;

namespace IxvoLio.Abp.LowCode.Application;

public class PackageGroupAppService(LowCodeDbContext dbContext)
    : LowCodeCrudAppService<PackageGroup, PackageGroupDto, PackageGroupListDto, CreateOrUpdatePackageGroupDto, CreateOrUpdatePackageGroupDto>(dbContext), IPackageGroupAppService
{
    /// <summary>
    /// True when the group has at least one child group.
    /// </summary>
    public Task<bool> CheckAsync(Guid packageGroupId) => Query.AnyAsync(g => g.ParentId == packageGroupId);

    public async Task<PackageGroupDto> PackageGroupAsync(Guid packageGroupId)
        => Tree(await GetEntityAsync(packageGroupId), await Query.ToListAsync());

    public async Task<List<PackageGroupDto>> List(int flag)
    {
        // A flag of -1 takes groups of every flag.
        var groups = await Query.Where(g => flag == -1 || g.Flag == flag).ToListAsync();
        // A group is a root when its parent is not in the loaded list, so a group whose parent has
        // another flag is returned as a root too.
        return groups.Where(g => groups.All(parent => parent.Id != g.ParentId)).Select(g => Tree(g, groups)).ToList();
    }

    protected override IQueryable<PackageGroup> Filter(IQueryable<PackageGroup> query, PackageGroupListDto input)
        => query.Where(g => input.ParentId == null || g.ParentId == input.ParentId);

    private PackageGroupDto Tree(PackageGroup group, List<PackageGroup> groups)
    {
        var dto = Map(group);
        // Recurses through the flat list; each level scans all groups for children.
        dto.Children = groups.Where(g => g.ParentId == group.Id).Select(g => Tree(g, groups)).ToList();
        return dto;
    }
}

public class PackageAppService(LowCodeDbContext dbContext)
    : LowCodeCrudAppService<Package, PackageDto, PackageListDto, CreatePackageDto, UpdatePackageDto>(dbContext), IPackageAppService
{
    public Task<bool> ExistAsync(string nameSpace) => Query.AnyAsync(p => p.NameSpace == nameSpace);

    public Task<PackageDto?> FindAsync(string nameSpace) => FirstOrNullAsync(p => p.NameSpace == nameSpace);

    protected override IQueryable<Package> Filter(IQueryable<Package> query, PackageListDto input)
        => query.Where(p => input.PackageGroupId == null || p.PackageGroupId == input.PackageGroupId);
}

public class TableAppService(LowCodeDbContext dbContext, IFieldTypeProviderManager fieldTypeProviderManager)
    : LowCodeCrudAppService<Table, TableDto, TableListDto, CreateTableDto, UpdateTableDto>(dbContext), ITableAppService
{
    /// <summary>
    /// Throws with the code as key when the package has no table of that code.
    /// </summary>
    public async Task<TableDto> GetAsync(Guid packageId, string code)
        => await FindAsync(packageId, code) ?? throw new EntityNotFoundException(typeof(Table), code);

    // Creates the data table, or adds the columns of the fields created since it was published.
    public async Task PublishAsync(Guid id)
    {
        var table = await GetEntityAsync(id);
        // GetEntityAsync makes an unknown id throw before any DDL runs; LoadAsync then supplies
        // the name and columns to publish.
        var data = await DataTableInfo.LoadAsync(DbContext, fieldTypeProviderManager, id);
        var existing = (await data.Connection.QueryAsync<string>("SELECT name FROM pragma_table_info(@name)", new { name = data.TableName })).ToList();
        if (existing.Count == 0)
        {
            // Created with only Id and ParentId; the field columns are added by the loop below
            // like any later field.
            await data.Connection.ExecuteAsync($"CREATE TABLE {data.Name} (\"Id\" TEXT PRIMARY KEY, \"ParentId\" TEXT)");
            existing = ["Id", "ParentId"];
        }
        // Names are compared case-insensitively; republishing only adds columns and never drops or
        // changes existing ones.
        foreach (var column in data.Columns.Where(c => !existing.Contains(c.Key, StringComparer.OrdinalIgnoreCase)))
        {
            // The column type comes from the field's type provider.
            await data.Connection.ExecuteAsync($"ALTER TABLE {data.Name} ADD COLUMN {DataTableInfo.Quote(column.Key)} {column.Value.ColumnType}");
        }
        // Marked published only after every statement has run, so a failing statement leaves the
        // flag as it was.
        table.IsPublished = true;
        await DbContext.SaveChangesAsync();
    }

    public Task<TableDto?> FindAsync(Guid packageId, string code) => FirstOrNullAsync(t => t.PackageId == packageId && t.Code == code);

    public Task<TableDto?> FindAsync(string packageNameSpace, string code)
        => FirstOrNullAsync(t => t.Code == code && DbContext.Packages.Any(p => p.Id == t.PackageId && p.NameSpace == packageNameSpace));

    public Task<List<TableDto>> GetListAsync(Guid packageId) => ListAsync(t => t.PackageId == packageId);

    public Task<List<TableDto>> GetListAsync(ICollection<Guid> ids) => ListAsync(t => ids.Contains(t.Id));

    public Task<bool> ExistAsync(Guid packageId, string code) => Query.AnyAsync(t => t.PackageId == packageId && t.Code == code);

    protected override IQueryable<Table> Filter(IQueryable<Table> query, TableListDto input)
        => query.Where(t => input.PackageId == null || t.PackageId == input.PackageId);
}

public class FieldAppService(LowCodeDbContext dbContext)
    : LowCodeCrudAppService<Field, FieldDto, FieldListDto, CreateFieldDto, UpdateFieldDto>(dbContext), IFieldAppService
{
    public Task<bool> ExistAsync(Guid tableId, string code) => Query.AnyAsync(f => f.TableId == tableId && f.Code == code);

    public async Task<FieldDto> GetAsync(Guid tableId, string code)
        => await FindAsync(tableId, code) ?? throw new EntityNotFoundException(typeof(Field), code);

    public Task<FieldDto?> FindAsync(Guid tableId, string code) => FirstOrNullAsync(f => f.TableId == tableId && f.Code == code);

    public Task<List<FieldDto>> GetListAsync(Guid tableId) => ListAsync(f => f.TableId == tableId);

    public Task<List<FieldDto>> GetListAsync(ICollection<Guid> ids) => ListAsync(f => ids.Contains(f.Id));

    protected override IQueryable<Field> Filter(IQueryable<Field> query, FieldListDto input)
        => query.Where(f => input.TableId == null || f.TableId == input.TableId);
}

public class GroupAppService(LowCodeDbContext dbContext)
    : LowCodeCrudAppService<Group, GroupDto, GroupListDto, CreateGroupDto, UpdateGroupDto>(dbContext), IGroupAppService
{
    /// <summary>
    /// A null parentId matches groups without a parent.
    /// </summary>
    public Task<GroupDto?> FindAsync(Guid? parentId, string code) => FirstOrNullAsync(g => g.ParentId == parentId && g.Code == code);

    protected override IQueryable<Group> Filter(IQueryable<Group> query, GroupListDto input)
        => query.Where(g => input.ParentId == null || g.ParentId == input.ParentId);
}

public class TableGroupAppService(LowCodeDbContext dbContext)
    : LowCodeCrudAppService<TableGroup, TableGroupDto, TableGroupListDto, CreateOrUpdateTableGroupDto, CreateOrUpdateTableGroupDto>(dbContext), ITableGroupAppService
{
    public Task<List<TableGroupDto>> TableGroupListAsync(IEnumerable<Guid> tableGroupIdList)
    {
        // Materialized once so Contains gets a plain list.
        var ids = tableGroupIdList.ToList();
        return ListAsync(g => ids.Contains(g.Id));
    }
}

public class DesignAppService(LowCodeDbContext dbContext)
    : LowCodeCrudAppService<Design, DesignDto, DesignListDto, CreateDesignDto, CreateDesignDto>(dbContext), IDesignAppService
{
    public async Task<DesignDto> SaveAsync(CreateDesignDto input)
        => input.Id is { } id && await Query.AnyAsync(d => d.Id == id) ? await UpdateAsync(id, input) : await CreateAsync(input);

    /// <summary>
    /// Saves first, then publishes by the saved id.
    /// </summary>
    public async Task<DesignDto> PublishAsync(CreateDesignDto input) => await PublishAsync((await SaveAsync(input)).Id!.Value);

    public async Task<DesignDto> PublishAsync(Guid id)
    {
        var design = await GetEntityAsync(id);
        design.IsPublished = true;
        await DbContext.SaveChangesAsync();
        return Map(design);
    }

    protected override IQueryable<Design> Filter(IQueryable<Design> query, DesignListDto input)
        => query.Where(d => input.TableId == null || d.TableId == input.TableId);
}

/*
 * EF Core context of the module, with one set per entity and prebuilt queries that load the apply
 * tree. The tree queries chain Include and ThenInclude, so each result comes with every nested
 * level in one query.
 */
namespace IxvoLio.Abp.LowCode.EntityFrameworkCore;

public class LowCodeDbContext(DbContextOptions<LowCodeDbContext> options) : DbContext(options)
{
    /// <summary>
    /// Each property calls Set&lt;T&gt;() when it is read, so no set needs assigning in a
    /// constructor.
    /// </summary>
    public DbSet<PackageGroup> PackageGroups => Set<PackageGroup>();
    public DbSet<Package> Packages => Set<Package>();
    public DbSet<Table> Tables => Set<Table>();
    public DbSet<Field> Fields => Set<Field>();
    public DbSet<Group> Groups => Set<Group>();
    public DbSet<TableGroup> TableGroups => Set<TableGroup>();
    public DbSet<Design> Designs => Set<Design>();
    public DbSet<Apply> Applies => Set<Apply>();
    public DbSet<ApplyTableGroup> ApplyTableGroups => Set<ApplyTableGroup>();
    public DbSet<ApplyTable> ApplyTables => Set<ApplyTable>();
    public DbSet<ApplyFieldGroup> ApplyFieldGroups => Set<ApplyFieldGroup>();
    public DbSet<ApplyField> ApplyFields => Set<ApplyField>();

    // The apply tree below a table group and below a table, loaded whole.
    public IQueryable<ApplyTableGroup> ApplyTableGroupTrees
        => ApplyTableGroups.Include(g => g.ApplyTables).ThenInclude(t => t.ApplyFieldGroups).ThenInclude(g => g.ApplyFields);

    public IQueryable<ApplyTable> ApplyTableTrees => ApplyTables.Include(t => t.ApplyFieldGroups).ThenInclude(g => g.ApplyFields);

    /// <summary>
    /// ApplyTableGroup has no navigation to its Apply, so the provider key is matched with a
    /// correlated Any over Applies. The groups still carry the full tree includes.
    /// </summary>
    public IQueryable<ApplyTableGroup> ApplyTableGroupsOf(string providerKey)
        => ApplyTableGroupTrees.Where(g => Applies.Any(a => a.Id == g.ApplyId && a.ProviderKey == providerKey));
}

using IxvoLio.Abp.LowCode.Entities;
using Microsoft.EntityFrameworkCore;

namespace IxvoLio.Abp.LowCode.EntityFrameworkCore;

public class LowCodeDbContext(DbContextOptions<LowCodeDbContext> options) : DbContext(options)
{
    public DbSet<PackageGroup> PackageGroups => Set<PackageGroup>();
    public DbSet<Package> Packages => Set<Package>();
    public DbSet<Table> Tables => Set<Table>();
    public DbSet<Field> Fields => Set<Field>();
    public DbSet<Group> Groups => Set<Group>();
    public DbSet<TableGroup> TableGroups => Set<TableGroup>();
    public DbSet<Design> Designs => Set<Design>();
}

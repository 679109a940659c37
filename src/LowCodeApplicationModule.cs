/*
 * Wires the module's EF Core context to SQLite through the Default connection string and creates
 * the database schema at startup.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Modularity;

namespace IxvoLio.Abp.LowCode;

[DependsOn(typeof(LowCodeApplicationContractsModule))]
public class LowCodeApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
        => context.Services.AddDbContext<LowCodeDbContext>((services, options)
            => options.UseSqlite(services.GetRequiredService<IConfiguration>().GetConnectionString("Default")));

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        using var scope = context.ServiceProvider.CreateScope();
        // The context is scoped, so a scope is created to resolve it. EnsureCreated builds the
        // tables from the model and does nothing if the database already has tables.
        scope.ServiceProvider.GetRequiredService<LowCodeDbContext>().Database.EnsureCreated();
    }
}

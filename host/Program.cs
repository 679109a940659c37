/*
 * Starts the web host: registers the module tree rooted at LowCodeHostModule, builds the app,
 * initializes the ABP modules against its service provider, then maps controllers and runs.
 */
using IxvoLio.Abp.LowCode;
using Volo.Abp;
using Volo.Abp.Modularity;

var builder = WebApplication.CreateBuilder(args);
await builder.Services.AddApplicationAsync<LowCodeHostModule>();
var app = builder.Build();
await app.Services.GetRequiredService<IAbpApplicationWithExternalServiceProvider>().InitializeAsync(app.Services);
app.MapControllers();
await app.RunAsync();

[DependsOn(typeof(LowCodeHttpApiModule), typeof(LowCodeApplicationModule))]
public class LowCodeHostModule : AbpModule;

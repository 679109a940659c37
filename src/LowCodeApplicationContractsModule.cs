/*
 * Registers LowCodeResource with ABP localization, so the module's texts can be looked up under
 * that resource type.
 */
using IxvoLio.Abp.LowCode.Localization;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;

namespace IxvoLio.Abp.LowCode;

public class LowCodeApplicationContractsModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
        => Configure<AbpLocalizationOptions>(options => options.Resources.Add<LowCodeResource>());
}

/*
 * Wires the HTTP API layer: it registers this assembly's controllers with MVC, layers ABP UI texts
 * under LowCodeResource, and changes how one import DTO is bound.
 */
using Localization.Resources.AbpUi;
using Microsoft.Extensions.DependencyInjection;
using IxvoLio.Abp.LowCode.Localization;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;

namespace IxvoLio.Abp.LowCode;

[DependsOn(
    typeof(LowCodeApplicationContractsModule),
    typeof(AbpAspNetCoreMvcModule))]
public class LowCodeHttpApiModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        PreConfigure<IMvcBuilder>(mvcBuilder =>
        {
            // IfNotExists keeps the assembly from being added twice when it is already an
            // application part.
            mvcBuilder.AddApplicationPartIfNotExists(typeof(LowCodeHttpApiModule).Assembly);
        });
    }

    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AbpLocalizationOptions>(options =>
        {
            options.Resources.Get<LowCodeResource>().AddBaseTypes(typeof(AbpUiResource));
        });

        Configure<AbpAspNetCoreMvcOptions>(options =>
        {
            // Excluded types are not bound from the JSON body, so DataModelImportDto is bound from
            // form values instead.
            options.ConventionalControllers.FormBodyBindingIgnoredTypes
                .Add(typeof(DataModelImportDto));
        });
    }
}

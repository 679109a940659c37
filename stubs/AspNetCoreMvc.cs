// Stand-in for Volo.Abp.AspNetCore.Mvc (not served): controller base, options, and the MVC module
// with ABP's DTO body binding, 400 on invalid input and 404/403 for the ABP exceptions.
using System.ComponentModel;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Modularity;

namespace Volo.Abp.AspNetCore.Mvc;

/// <summary>
/// This base only adds LocalizationResource, whereas ABP's AbpControllerBase also offers services
/// such as ObjectMapper, CurrentUser and the localizer L.
/// </summary>
public abstract class AbpControllerBase : ControllerBase
{
    protected Type? LocalizationResource { get; set; }
}

public class AbpAspNetCoreMvcOptions
{
    public ConventionalControllerOptions ConventionalControllers { get; } = new();
}

public class ConventionalControllerOptions
{
    public HashSet<Type> FormBodyBindingIgnoredTypes { get; } = [];
}

public class AbpAspNetCoreMvcModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        var mvcBuilder = context.Services.AddControllers();
        context.Services.ExecutePreConfiguredActions(mvcBuilder);
        context.Services.AddSingleton<IConfigureOptions<MvcOptions>, AbpMvcOptionsSetup>();
    }
}

public class AbpMvcOptionsSetup(IOptions<AbpAspNetCoreMvcOptions> abpOptions) : IConfigureOptions<MvcOptions>, IActionModelConvention, IActionFilter, IExceptionFilter
{
    private static readonly string[] NoBodyMethods = ["GET", "DELETE", "HEAD"];

    public void Configure(MvcOptions options)
    {
        options.Conventions.Add(this);
        options.Filters.Add(this);
    }

    // A complex parameter with no binding attribute is read from the JSON body, as ABP does.
    public void Apply(ActionModel action)
    {
        if (action.Attributes.OfType<HttpMethodAttribute>().SelectMany(a => a.HttpMethods).Any(NoBodyMethods.Contains))
        {
            return;
        }
        foreach (var parameter in action.Parameters.Where(p => p.BindingInfo?.BindingSource == null && p.Name != "id"
                     && !TypeDescriptor.GetConverter(p.ParameterType).CanConvertFrom(typeof(string))
                     && !abpOptions.Value.ConventionalControllers.FormBodyBindingIgnoredTypes.Contains(p.ParameterType)))
        {
            parameter.BindingInfo = BindingInfo.GetBindingInfo([new FromBodyAttribute()]);
        }
    }

    public void OnActionExecuting(ActionExecutingContext context)
    {
        if (!context.ModelState.IsValid)
        {
            context.Result = new BadRequestObjectResult(new { error = new { message = "Validation failed", validationErrors = new SerializableError(context.ModelState) } });
        }
    }

    public void OnActionExecuted(ActionExecutedContext context) { }

    public void OnException(ExceptionContext context)
    {
        var status = context.Exception switch { EntityNotFoundException => 404, UserFriendlyException => 403, _ => 0 };
        // Other exceptions are left unhandled here, whereas ABP's exception filter answers every
        // exception, with status 500 and an error body when no specific code applies.
        if (status != 0)
        {
            context.Result = new ObjectResult(new { error = new { message = context.Exception.Message } }) { StatusCode = status };
        }
    }
}

public static class AbpMvcBuilderExtensions
{
    public static void AddApplicationPartIfNotExists(this IMvcBuilder mvcBuilder, Assembly assembly)
    {
        if (mvcBuilder.PartManager.ApplicationParts.All(p => p.Name != assembly.GetName().Name))
        {
            mvcBuilder.AddApplicationPart(assembly);
        }
    }
}

/*
 * Base for this module's controllers: it groups them under one remote-service name and area and
 * points localization at LowCodeResource.
 */
using Localization.Resources.AbpUi;
using Microsoft.AspNetCore.Mvc;
using IxvoLio.Abp.LowCode.Localization;
using Volo.Abp;
using Volo.Abp.AspNetCore.Mvc;

namespace IxvoLio.Abp.LowCode;

[RemoteService(Name = "LowCodeService")]
[Area("lowCode")]
public abstract class LowCodeController : AbpControllerBase
{
    protected LowCodeController()
    {
        LocalizationResource = typeof(LowCodeResource);
    }
}

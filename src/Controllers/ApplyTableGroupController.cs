/*
 * Exposes application-module records over HTTP under api/lowCode/applytablegroup by forwarding
 * each action, with its arguments unchanged, to the injected IApplyTableGroupAppService and
 * returning its result. Because the controller also implements that interface, every action
 * signature must stay in step with the service's. It holds no state beyond the service reference
 * and adds no logic of its own.
 */
using System;
using System.Threading.Tasks;
using IxvoLio.Abp.LowCode.Dtos.ApplyTableGroupDtos;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Application.Dtos;

namespace IxvoLio.Abp.LowCode.Controllers;

[Route("api/lowCode/applytablegroup")]
public class ApplyTableGroupController : LowCodeController, IApplyTableGroupAppService
{
    private readonly IApplyTableGroupAppService _applyTableGroupAppService;

    public ApplyTableGroupController(IApplyTableGroupAppService applyTableGroupAppService)
    {
        _applyTableGroupAppService = applyTableGroupAppService;
    }

    /// <summary>
    /// 根据id获取应用模块
    /// </summary>
    [HttpGet("{id}")]
    public async Task<ApplyTableGroupDto> GetAsync(Guid id)
    {
        return await _applyTableGroupAppService.GetAsync(id);
    }

    /// <summary>
    /// 获取应用模块
    /// </summary>
    [HttpGet]
    public async Task<PagedResultDto<ApplyTableGroupDto>> GetListAsync(ApplyTableGroupListDto input)
    {
        return await _applyTableGroupAppService.GetListAsync(input);
    }

    /// <summary>
    /// 创建应用模块
    /// </summary>
    [HttpPost]
    public async Task<ApplyTableGroupDto> CreateAsync(CreateOrUpdateApplyTableGroupDto input)
    {
        return await _applyTableGroupAppService.CreateAsync(input);
    }

    /// <summary>
    /// 修改应用模块
    /// </summary>
    [HttpPut]
    public async Task<ApplyTableGroupDto> UpdateAsync(Guid id, CreateOrUpdateApplyTableGroupDto input)
    {
        // The PUT route has no template, so id is bound from the query string rather than the
        // path.
        return await _applyTableGroupAppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// 删除应用模块
    /// </summary>
    [HttpDelete]
    public async Task DeleteAsync(Guid id)
    {
        // As with update, the DELETE route has no template, so id comes from the query string.
        await _applyTableGroupAppService.DeleteAsync(id);
    }

    /// <summary>应用主体表</summary>
    [HttpGet("ApplyTableGroup")]
    public async Task<ApplyTableGroupDto> ApplyTableGroupAsync(Guid appTableGroupId)
    {
        // The route is the literal segment ApplyTableGroup, so appTableGroupId arrives as a query
        // parameter.
        return await _applyTableGroupAppService.ApplyTableGroupAsync(appTableGroupId);
    }
}

/*
 * Exposes package-group records over HTTP under api/lowCode/packagegroup, forwarding each action
 * to the injected IPackageGroupAppService and returning its result unchanged. Besides get, paged
 * list, create, update and delete, it forwards a child-group check, a lookup by a path id and a
 * tree-style list filtered by an integer flag. The controller also implements the service
 * interface, so its action signatures must track the service's.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxvoLio.Abp.LowCode.Dtos.PackageGroupDtos;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Application.Dtos;

namespace IxvoLio.Abp.LowCode.Controllers;

[Route("api/lowCode/packagegroup")]
public class PackageGroupController : LowCodeController, IPackageGroupAppService
{
    private readonly IPackageGroupAppService _packageGroupAppService;

    public PackageGroupController(IPackageGroupAppService packageGroupAppService)
    {
        _packageGroupAppService = packageGroupAppService;
    }

    /// <summary>
    /// 根据id获取包分组
    /// </summary>
    [HttpGet("{id}")]
    public async Task<PackageGroupDto> GetAsync(Guid id)
    {
        // ASP.NET Core routing prefers the literal segments check and list over the {id} template,
        // so GET .../list reaches List rather than this action.
        return await _packageGroupAppService.GetAsync(id);
    }

    /// <summary>
    /// 获取包分组
    /// </summary>
    [HttpGet]
    public async Task<PagedResultDto<PackageGroupDto>> GetListAsync(PackageGroupListDto input)
    {
        return await _packageGroupAppService.GetListAsync(input);
    }

    /// <summary>
    /// 创建包分组
    /// </summary>
    [HttpPost]
    public async Task<PackageGroupDto> CreateAsync(CreateOrUpdatePackageGroupDto input)
    {
        return await _packageGroupAppService.CreateAsync(input);
    }

    /// <summary>
    /// 修改包分组
    /// </summary>
    [HttpPut]
    public async Task<PackageGroupDto> UpdateAsync(Guid id, CreateOrUpdatePackageGroupDto input)
    {
        // With no route template on PUT or DELETE, id is read from the query string.
        return await _packageGroupAppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// 删除包分组
    /// </summary>
    [HttpDelete]
    public async Task DeleteAsync(Guid id)
    {
        await _packageGroupAppService.DeleteAsync(id);
    }

    /// <summary>检查是否有下级包分组</summary>
    [HttpGet("check")]
    public Task<bool> CheckAsync(Guid packageGroupId)
    {
        // Returns the service task directly instead of awaiting it; callers see the same result
        // without an extra async state machine.
        return _packageGroupAppService.CheckAsync(packageGroupId);
    }

    /// <summary>包分支</summary>
    [HttpGet("package/{packageGroupId}")]
    public async Task<PackageGroupDto> PackageGroupAsync(Guid packageGroupId)
    {
        // Unlike CheckAsync, the group id here is taken from the path segment.
        return await _packageGroupAppService.PackageGroupAsync(packageGroupId);
    }

    /// <summary>包分组树视图</summary>
    [HttpGet("list")]
    public async Task<List<PackageGroupDto>> List(int flag = -1)
    {
        // flag falls back to -1 when the query string omits it and is passed through untouched.
        return await _packageGroupAppService.List(flag);
    }
}

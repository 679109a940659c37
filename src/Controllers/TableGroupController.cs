/*
 * Serves table-group operations over HTTP under api/lowCode/tablegroup by passing each request
 * unchanged to an injected ITableGroupAppService and returning its task as is.
 */
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using IxvoLio.Abp.LowCode.Dtos.TableGroupDtos;
using System.Collections.Generic;
using System;
using Volo.Abp.Application.Dtos;

namespace IxvoLio.Abp.LowCode.Controllers;

/// <summary>
/// Implementing the same interface it wraps keeps every action's signature in step with the
/// service.
/// </summary>
[Route("api/lowCode/tablegroup")]
public class TableGroupController : LowCodeController, ITableGroupAppService
{
    private readonly ITableGroupAppService _tableGroupAppService;
    public TableGroupController(ITableGroupAppService tableGroupAppService)
    {
        _tableGroupAppService = tableGroupAppService;
    }

    [HttpPost]
    public Task<TableGroupDto> CreateAsync(CreateOrUpdateTableGroupDto input)
    {
        return _tableGroupAppService.CreateAsync(input);
    }

    /// <summary>
    /// The id has no route placeholder here, so it is not taken from the URL path.
    /// </summary>
    [HttpDelete]
    public Task DeleteAsync(Guid id)
    {
        return _tableGroupAppService.DeleteAsync(id);
    }

    [HttpGet]
    public Task<TableGroupDto> GetAsync(Guid id)
    {
        return _tableGroupAppService.GetAsync(id);
    }

    [HttpPost("list")]
    public Task<PagedResultDto<TableGroupDto>> GetListAsync(TableGroupListDto input)
    {
        return _tableGroupAppService.GetListAsync(input);
    }

    [HttpPut]
    public Task<TableGroupDto> UpdateAsync(Guid id, CreateOrUpdateTableGroupDto input)
    {
        return _tableGroupAppService.UpdateAsync(id, input);
    }

    /// <summary>
    /// Batch lookup by a set of ids gets its own sub-route so it doesn't share the base POST route
    /// used by CreateAsync.
    /// </summary>
    [HttpPost("tablegrouplist")]
    public Task<List<TableGroupDto>> TableGroupListAsync(IEnumerable<Guid> tableGroupIdList)
    {
        return _tableGroupAppService.TableGroupListAsync(tableGroupIdList);
    }
}

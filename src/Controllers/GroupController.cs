/*
 * Exposes groups over HTTP by forwarding each action unchanged to the injected IGroupAppService,
 * which the controller also implements.
 */
using IxvoLio.Abp.LowCode.Dtos.GroupDtos;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Application.Dtos;

namespace IxvoLio.Abp.LowCode.Controllers;


[Route("api/lowCode/group")]
public class GroupController: LowCodeController, IGroupAppService
{
    private readonly IGroupAppService _groupAppService;

    public GroupController(IGroupAppService groupAppService)
    {
        _groupAppService = groupAppService;
    }

    [HttpGet]
    [Route("{id}")]
    public async Task<GroupDto> GetAsync(Guid id)
        => await _groupAppService.GetAsync(id).ConfigureAwait(false);

    [HttpGet]
    public async Task<PagedResultDto<GroupDto>> GetListAsync(GroupListDto input)
        => await _groupAppService.GetListAsync(input).ConfigureAwait(false);

    [HttpPost]
    public async Task<GroupDto> CreateAsync(CreateGroupDto input)
        => await _groupAppService.CreateAsync(input).ConfigureAwait(false);

    /// <summary>
    /// id is not part of the route template, so update and delete take it from outside the path,
    /// such as the query string.
    /// </summary>
    [HttpPut]
    public async Task<GroupDto> UpdateAsync(Guid id, UpdateGroupDto input)
        => await _groupAppService.UpdateAsync(id, input).ConfigureAwait(false);

    [HttpDelete]
    public async Task DeleteAsync(Guid id)
        => await _groupAppService.DeleteAsync(id).ConfigureAwait(false);

    /// <summary>
    /// Uses the same GroupListDto as the paged list but returns a plain list with no total count.
    /// </summary>
    [HttpGet("all")]
    public async Task<List<GroupDto>> GetAllListAsync(GroupListDto input)
        => await _groupAppService.GetAllListAsync(input).ConfigureAwait(false);

    /// <summary>
    /// parentId may be null and is passed to the service as given.
    /// </summary>
    [HttpGet("find")]
    public Task<GroupDto?> FindAsync(Guid? parentId, string code)
        => _groupAppService.FindAsync(parentId, code);
}

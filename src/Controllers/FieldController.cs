/*
 * Exposes field definitions over HTTP. Each action forwards unchanged to the injected
 * IFieldAppService, which the controller also implements, so the overloads here mirror that
 * interface.
 */
using IxvoLio.Abp.LowCode.Dtos.FieldDtos;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Application.Dtos;

namespace IxvoLio.Abp.LowCode.Controllers;


[Route("api/lowCode/field")]
public class FieldController: LowCodeController,IFieldAppService
{
    private readonly IFieldAppService _appService;

    public FieldController(IFieldAppService appService)
    {
        _appService = appService;
    }

    /// <summary>
    /// In ASP.NET Core routing, literal routes such as exist, by-code and find take precedence over
    /// this {id} template, so they are not read as ids.
    /// </summary>
    [HttpGet]
    [Route("{id}")]
    public async Task<FieldDto> GetAsync(Guid id)
        => await _appService.GetAsync(id).ConfigureAwait(false);

    [HttpGet]
    public async Task<PagedResultDto<FieldDto>> GetListAsync(FieldListDto input)
        => await _appService.GetListAsync(input).ConfigureAwait(false);


    [HttpPost]
    public async Task<FieldDto> CreateAsync(CreateFieldDto input)
        => await _appService.CreateAsync(input).ConfigureAwait(false);

    /// <summary>
    /// id is absent from the route template, so update and delete expect it outside the path, for
    /// example in the query string.
    /// </summary>
    [HttpPut]
    public async Task<FieldDto> UpdateAsync(Guid id, UpdateFieldDto input)
        => await _appService.UpdateAsync(id, input).ConfigureAwait(false);

    [HttpDelete]
    public async Task DeleteAsync(Guid id)
    => await _appService.DeleteAsync(id).ConfigureAwait(false);

    [HttpGet("exist")]
    public Task<bool> ExistAsync(Guid tableId, string code)
        => _appService.ExistAsync(tableId, code);

    [HttpGet("by-code")]
    public Task<FieldDto> GetAsync(Guid tableId, string code)
        => _appService.GetAsync(tableId, code);

    /// <summary>
    /// Find may return null where the by-code get cannot, per their declared return types.
    /// </summary>
    [HttpGet("find")]
    public Task<FieldDto?> FindAsync(Guid tableId, string code)
        => _appService.FindAsync(tableId, code);

    [HttpGet("list/{tableId}")]
    public Task<List<FieldDto>> GetListAsync(Guid tableId)
        => _appService.GetListAsync(tableId);

    [HttpPost("list")]
    public Task<List<FieldDto>> GetListAsync(ICollection<Guid> ids)
        => _appService.GetListAsync(ids);
}

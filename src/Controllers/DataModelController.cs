/*
 * Serves HTTP endpoints for rows of dynamic tables, where each route's tableId selects the table
 * and rows travel as string-keyed dictionaries. The controller implements IDataModelAppService
 * itself, and every action forwards its arguments unchanged to the injected service, so all table
 * logic happens there. Filtered reads use POST so the FilterDto can travel in the request, and
 * writes use POST, PUT and DELETE on the same table routes.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp.Application.Dtos;

namespace IxvoLio.Abp.LowCode.Controllers;

[Route("api/lowCode/datamodel")]
public class DataModelController : LowCodeController, IDataModelAppService
{
    private readonly IDataModelAppService _appService;

    public DataModelController(IDataModelAppService appService)
    {
        _appService = appService;
    }

    /// <summary>
    /// parentId is not in the route template, so it is bound from the query string, and the int the
    /// service returns is passed back as is.
    /// </summary>
    [HttpDelete]
    [Route("{tableId}/by-parentId")]
    public async Task<int> DeleteByParentIdAsync(Guid tableId,string parentId)
        => await _appService.DeleteByParentIdAsync(tableId, parentId).ConfigureAwait(false);

    [HttpPost]
    [Route("{tableId}/delete-by-filter")]
    public Task<int> DeleteByFilterAsync(Guid tableId, FilterDto? filter = null)
        => _appService.DeleteByFilterAsync(tableId, filter);

    /// <summary>
    /// Average, sum, max and min all take the column name in field plus an optional filter, and
    /// return the service's result as a string.
    /// </summary>
    [HttpPost("{tableId}/average")]
    public Task<string> GetAverageAsync(Guid tableId, string field, FilterDto? filter = null)
        => _appService.GetAverageAsync(tableId, field, filter);

    [HttpGet]
    [Route("{tableId}/{id}")]
    public async Task<IDictionary<string, object?>?> GetAsync(Guid tableId, string id, string[]? fields = null)
        => await _appService.GetAsync(tableId, id, fields).ConfigureAwait(false);

    /// <summary>
    /// The filter is read from the request body and declared nullable, and a null filter is passed
    /// to the service as is.
    /// </summary>
    [HttpPost]
    [Route("{tableId}/list")]
    public async Task<IEnumerable<IDictionary<string, object?>>> GetListAsync(Guid tableId, [FromBody][AllowNull] FilterDto? filter = null)
        => await _appService.GetListAsync(tableId, filter).ConfigureAwait(false);

    [HttpPost]
    [Route("{tableId}/count")]
    public async Task<long> GetCountAsync(Guid tableId, [FromBody][AllowNull] FilterDto? filter = null)
        => await _appService.GetCountAsync(tableId, filter).ConfigureAwait(false);

    [HttpPost("{tableId}/sum")]
    public Task<string> GetSumAsync(Guid tableId, string field, FilterDto? filter = null)
        => _appService.GetSumAsync(tableId, field, filter);

    [HttpPost("{tableId}/max")]
    public Task<string> GetMaxAsync(Guid tableId, string field, FilterDto? filter = null)
        => _appService.GetMaxAsync(tableId, field, filter);

    [HttpPost("{tableId}/min")]
    public Task<string> GetMinAsync(Guid tableId, string field, FilterDto? filter = null)
        => _appService.GetMinAsync(tableId, field, filter);

    /// <summary>
    /// skipCount defaults to 0 and maxResultCount to 10. For example, skipCount 20 with
    /// maxResultCount 10 asks for the third page of ten rows.
    /// </summary>
    [HttpPost]
    [Route("{tableId}/page")]
    public async Task<PagedResultDto<IDictionary<string, object?>>> GetPagedListAsync(Guid tableId, [FromBody][AllowNull] FilterDto? filter = null,int skipCount = default, int maxResultCount = 10)
        => await _appService.GetPagedListAsync(tableId, filter,skipCount, maxResultCount).ConfigureAwait(false);

    /// <summary>
    /// The standard variants mirror the plain get, list and page actions under a literal standard
    /// prefix, but they map each column name to a StandardDataModelDto instead of a raw value.
    /// </summary>
    [HttpGet]
    [Route("standard/{tableId}/{id}")]
    public Task<IDictionary<string, StandardDataModelDto?>?> GetStandardAsync(Guid tableId, string id, string[]? fields = null)
        => _appService.GetStandardAsync(tableId, id, fields);

    [HttpPost]
    [Route("standard/{tableId}/list")]
    public Task<IEnumerable<IDictionary<string, StandardDataModelDto?>>> GetStandardListAsync(Guid tableId, FilterDto? filter = null)
        => _appService.GetStandardListAsync(tableId, filter);

    [HttpPost]
    [Route("standard/{tableId}/page")]
    public Task<PagedResultDto<IDictionary<string, StandardDataModelDto?>>> GetStandardPagedListAsync(Guid tableId, FilterDto? filter = null, int skipCount = default, int maxResultCount = 10)
        => _appService.GetStandardPagedListAsync(tableId, filter, skipCount, maxResultCount);

    [HttpPost("verify-unique")]
    public Task<bool> VerifyUniqueAsync(VerifyUniqueDto input)
        => _appService.VerifyUniqueAsync(input);

    /// <summary>
    /// Two overloads share this action name and are told apart by route and input type, and the two
    /// import and two export actions below follow the same pattern.
    /// </summary>
    [HttpPost("convert")]
    public Task<StandardDataModelDto?> ConvertDataModelAsync(ConvertDataModelDto input)
        => _appService.ConvertDataModelAsync(input);

    [HttpPost("convert-by-fieldId")]
    public Task<StandardDataModelDto?> ConvertDataModelAsync(ConvertDataModelByFieldIdDto input)
        => _appService.ConvertDataModelAsync(input);

    [HttpPost("import")]
    public Task ImportAsync(DataModelImportDto input)
        => _appService.ImportAsync(input);

    [HttpPost("import-by-blob")]
    public Task ImportAsync(DataModelImportByBlobDto input)
        => _appService.ImportAsync(input);

    [HttpPost("export")]
    public Task ExportAsync(DataModelExportExportDto input)
        => _appService.ExportAsync(input);

    [HttpPost("export-by-template")]
    public Task ExportAsync(DataModelExportByTemplateDto input)
        => _appService.ExportAsync(input);

    // 动态表为非标准的泛型，不使用标准Crud CreateAsync方法无法转化请求体，所以采用Post data /Put data方式

    [HttpPost]
    [Route("{tableId}")]
    public async Task<string> InsertAsync(Guid tableId, Dictionary<string, string?> data)
        => await _appService.InsertAsync(tableId, data).ConfigureAwait(false);
    
    /// <summary>
    /// Insert-many returns a list of strings from the service, while insert-all returns only an
    /// int. Both take each row as a column-to-string dictionary, like the single insert.
    /// </summary>
    [HttpPost]
    [Route("{tableId}/insert-many")]
    public Task<List<string>> InsertManyAsync(Guid tableId, List<Dictionary<string, string?>> list)
        => _appService.InsertManyAsync(tableId,list);

    [HttpPost]
    [Route("{tableId}/insert-all")]
    public Task<int> InsertAllAsync(Guid tableId, List<Dictionary<string, string?>> list)
        => _appService.InsertAllAsync(tableId, list);

    /// <summary>
    /// id is not part of the route template, so a client must send it outside the path, such as in
    /// the query string.
    /// </summary>
    [HttpPut]
    [Route("{tableId}")]
    public async Task<int> UpdateAsync(Guid tableId, string id, Dictionary<string, string?> data)
        => await _appService.UpdateAsync(tableId,id,data).ConfigureAwait(false);

    /// <summary>
    /// Unlike the inserts and the single update, rows here are column-to-object dictionaries, so
    /// their values are not forced to strings.
    /// </summary>
    [HttpPut]
    [Route("{tableId}/update-many")]
    public async Task<List<object?>> UpdateManyAsync(Guid tableId, ICollection<Dictionary<string, object?>> list)
        => await _appService.UpdateManyAsync(tableId, list).ConfigureAwait(false);

    [HttpPut("{tableId}/by-filter")]
    public Task<int> UpdateByFilterAsync(Guid tableId, UpdateManyDto input)
        => _appService.UpdateByFilterAsync(tableId, input);

    /// <summary>
    /// This shares its route with insert and update and is told apart by the HTTP verb, and id
    /// again comes from outside the path.
    /// </summary>
    [HttpDelete]
    [Route("{tableId}")]
    public async Task<int> DeleteAsync(Guid tableId, string id)
        => await _appService.DeleteAsync(tableId,id).ConfigureAwait(false);
    
} 
